using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// The FontData contains font information of a texture based font.
/// </summary>
[Serializable]
public class FontData : ScriptableObject
{
	/// <summary>
	/// Characters that can be used to split a text at.
	/// </summary>
	public static readonly char[] BreakableChars = { ' ', '\t', '\r', '\n' };

	/// <summary>
	/// The glyphs the font asset consists of.
	/// </summary>
	public Glyph[] glyphs;

	/// <summary>
	/// All glyphs mapped by their character code.
	/// </summary>
	[NonSerialized]
	private Dictionary<char, Glyph> glyphMap;

	/// <summary>
	/// The maximum height on any of the font's glyphs.
	/// </summary>
	[NonSerialized]
	float height;

	/// <summary>
	/// Whether the font has already been initialized.
	/// </summary>
	[NonSerialized]
	bool initialized = false;

	/// <summary>
	/// Gets the glyph height.
	/// </summary>
	/// <value>
	/// The maximum height of any glyph.
	/// </value>
	public float Height
	{
		get 
		{ 
			// Initialization is lazy because NonSerialized fields are not restored when the asset
			// is loaded.
			if (!initialized)
			{
				initialize();
			}

			return this.height; 
		}
	}

	/// <summary>
	/// Gets the glyph map.
	/// </summary>
	/// <value>
	/// The glyph map mapping all glyph's character codes to their glyphs.
	/// </value>
	public Dictionary<char, Glyph> GlyphMap
	{
		get 
		{ 
			if (!initialized)
			{
				initialize();
			}

			return this.glyphMap; 
		}
	}
	
	/// <summary>
	/// Initializes this instance.
	/// </summary>
	private void initialize()
	{
		if (glyphs == null)
		{
			throw new UnityException("Glyphs are not set."); 
		}


		height = 0.0f;
		glyphMap = new Dictionary<char, Glyph>();
		foreach (Glyph glyph in glyphs)
		{
			// A later glyph with the same character code replaces an earlier one.
			glyphMap[(char) glyph.charCode] = glyph;

			// Glyph tops are stored as negative yMin values, so the minimum is the tallest glyph;
			// negating it below gives a positive height. With no glyphs the height is 0.
			height = Mathf.Min(height, glyph.vert.yMin);
		}
		height = -height;

		initialized = true;
	}

	/// <summary>
	/// A glyph's rendering and character data.
	/// </summary>
	[Serializable]
	public class Glyph
	{
		/// <summary>
		/// The glyph's position and dimension in the spritemap.
		/// </summary>
		public Rect uv;

		/// <summary>
		/// The glyph's on-screen location and dimension.
		/// </summary>
		public Rect vert;

		/// <summary>
		/// The widht of the glyph.
		/// </summary>
		public float width;

		/// <summary>
		/// The international character code which is represented by the glyph.
		/// </summary>
		public int charCode;
	}
}
