using UnityEngine;

/// <summary>
/// The player's saved progress.
/// </summary>
public static class PlayerData
{
	/// <summary>
	/// Gets the newest level reached; 1 on a fresh install.
	/// </summary>
	public static int PlayerLevel
	{
		get { return PlayerPrefs.HasKey("player_level") ? PlayerPrefs.GetInt("player_level") : 1; }
	}

	/// <summary>
	/// Saves the newest level reached.
	/// </summary>
	/// <param name="levelId">The level identifier.</param>
	public static void SetPlayerLevel(int levelId)
	{
		PlayerPrefs.SetInt("player_level", levelId);
	}

	/// <summary>
	/// Gets the best number of crystals collected in a level, 0 when never saved.
	/// </summary>
	/// <param name="levelId">The level identifier.</param>
	public static int GetCollectedCrystalsForLevel(int levelId)
	{
		return PlayerPrefs.GetInt("level_" + levelId + "_crystals");
	}

	/// <summary>
	/// Gets the number of crystals in a level as saved with its best, 0 when never saved.
	/// </summary>
	/// <param name="levelId">The level identifier.</param>
	public static int GetTotalCrystalsForLevel(int levelId)
	{
		return PlayerPrefs.GetInt("level_" + levelId + "_total_crystals");
	}

	/// <summary>
	/// Saves the crystals collected in a level and the level's number of crystals.
	/// </summary>
	/// <param name="levelId">The level identifier.</param>
	/// <param name="crystals">The crystals collected.</param>
	/// <param name="totalCrystals">The crystals in the level.</param>
	public static void SaveCrystalsForLevel(int levelId, int crystals, int totalCrystals)
	{
		PlayerPrefs.SetInt("level_" + levelId + "_crystals", crystals);
		PlayerPrefs.SetInt("level_" + levelId + "_total_crystals", totalCrystals);
	}
}
