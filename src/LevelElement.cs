using System;

/// <summary>
/// What a kind of level element is and how the player meets it.
/// </summary>
[Serializable]
public class LevelElement
{
	/// <summary>
	/// Whether the player collects the element.
	/// </summary>
	public bool isItem;

	/// <summary>
	/// Whether the element is a crystal, counted when collected.
	/// </summary>
	public bool isCrystal;

	/// <summary>
	/// Whether the player falls into the element unless in the air.
	/// </summary>
	public bool isGap;

	/// <summary>
	/// Whether the element crushes the player unless in the air.
	/// </summary>
	public bool isRock;

	/// <summary>
	/// Whether the element crushes the player unless crouching.
	/// </summary>
	public bool isBeam;
}

/// <summary>
/// One element placed in a level.
/// </summary>
public class LevelElementReference
{
	/// <summary>
	/// Places an element at the given x.
	/// </summary>
	public LevelElementReference(LevelElement element, float startX)
	{
		Element = element;
		StartX = startX;
	}

	/// <summary>
	/// Gets the kind of element.
	/// </summary>
	public LevelElement Element { get; private set; }

	/// <summary>
	/// Gets the x at which the element starts.
	/// </summary>
	public float StartX { get; private set; }
}
