using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Loads a level from its file and knows which element lies where.
/// </summary>
public class LevelLogic : MonoBehaviour
{
	/// <summary>
	/// The number of levels; the first is the tutorial, the last the final level.
	/// </summary>
	public const int LevelCount = 3;

	/// <summary>
	/// Mapping of the level files' symbols to the elements they stand for; ground has none.
	/// </summary>
	private static Dictionary<char, LevelElement> elements;

	/// <summary>
	/// The elements placed in the loaded level, one unit wide each.
	/// </summary>
	private List<LevelElementReference> placedElements = new List<LevelElementReference>();

	/// <summary>
	/// Fills the table of elements.
	/// </summary>
	static LevelLogic()
	{
		elements = new Dictionary<char, LevelElement>();
		elements['_'] = new LevelElement { isGap = true };
		elements['#'] = new LevelElement { isRock = true };
		elements['='] = new LevelElement { isBeam = true };
		elements['*'] = new LevelElement { isItem = true, isCrystal = true };
		elements['$'] = new LevelElement { isItem = true };
	}

	/// <summary>
	/// Gets the identifier of the loaded level.
	/// </summary>
	public int LevelId { get; private set; }

	/// <summary>
	/// Gets the x at which the level is won: its length.
	/// </summary>
	public float Goal { get; private set; }

	/// <summary>
	/// Gets the number of crystals in the level.
	/// </summary>
	public int TotalCrystals { get; private set; }

	/// <summary>
	/// Loads a level from its file, one symbol a unit of length, with all its items.
	/// </summary>
	/// <param name="levelId">The level identifier.</param>
	public void LoadLevel(int levelId)
	{
		string level = Resources.Load<TextAsset>("Levels/Level" + levelId).text.Trim();
		LevelId = levelId;
		Goal = level.Length;
		TotalCrystals = 0;
		placedElements.Clear();
		for (int x = 0; x < level.Length; ++x)
		{
			if (elements.ContainsKey(level[x]))
			{
				placedElements.Add(new LevelElementReference(elements[level[x]], x));
				if (elements[level[x]].isCrystal)
				{
					TotalCrystals++;
				}
			}
		}
	}

	/// <summary>
	/// Removes the item that starts at the given x.
	/// </summary>
	/// <param name="startX">The item's start x.</param>
	public void RemoveItem(float startX)
	{
		placedElements.RemoveAll(element => element.StartX == startX);
	}

	/// <summary>
	/// Gets the element under the given x.
	/// </summary>
	/// <returns>The element, or null on plain ground.</returns>
	/// <param name="x">The x to look at.</param>
	public LevelElementReference GetElementAt(float x)
	{
		return placedElements.Find(element => element.StartX <= x && x < element.StartX + 1.0f);
	}
}
