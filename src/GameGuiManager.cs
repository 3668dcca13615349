using UnityEngine;
using System;

/// <summary>
/// Handles the selection of a level.
/// </summary>
public delegate void SelectLevelEventHandler(int levelId);

/// <summary>
/// Draws the game's screens and raises the events of their buttons.
/// </summary>
public class GameGuiManager : MonoBehaviour
{
	/// <summary>
	/// Raised when a level was selected.
	/// </summary>
	public event SelectLevelEventHandler OnLevelSelected;

	/// <summary>
	/// Raised when the tutorial's start button was clicked.
	/// </summary>
	public event EventHandler OnTutorialFinished;

	/// <summary>
	/// Raised when the retry button was clicked.
	/// </summary>
	public event EventHandler OnRetryButtonClicked;

	/// <summary>
	/// Raised when the menu button was clicked.
	/// </summary>
	public event EventHandler OnMenuButtonClicked;

	/// <summary>
	/// Raised when the outro was clicked away.
	/// </summary>
	public event EventHandler OnOutroClicked;

	/// <summary>
	/// Raised when the continue button of the final level's goal screen was clicked.
	/// </summary>
	public event EventHandler OnWinButtonClicked;

	/// <summary>
	/// The game controller, for the frame rate.
	/// </summary>
	private GameController controller;

	/// <summary>
	/// The screen shown.
	/// </summary>
	private GuiState guiState;

	/// <summary>
	/// The crystals collected.
	/// </summary>
	private int crystals;

	/// <summary>
	/// The crystals in the level.
	/// </summary>
	private int totalCrystals;

	/// <summary>
	/// The best crystal count of the level.
	/// </summary>
	private int bestCrystals;

	/// <summary>
	/// The remaining fraction of the countdown.
	/// </summary>
	private float countdown;

	/// <summary>
	/// The player's progress.
	/// </summary>
	private float progress;

	/// <summary>
	/// The x of the level's goal.
	/// </summary>
	private float goal;

	/// <summary>
	/// Whether the best crystal count was improved.
	/// </summary>
	private bool crystalsImproved;

	/// <summary>
	/// Whether the next level was unlocked.
	/// </summary>
	private bool levelUnlocked;

	/// <summary>
	/// Whether the level was the final one.
	/// </summary>
	private bool wasFinalLevel;

	/// <summary>
	/// How the player died.
	/// </summary>
	private PlayerDeathType deathType;

	/// <summary>
	/// The row of the next control drawn.
	/// </summary>
	private int row;

	/// <summary>
	/// Initializes this instance.
	/// </summary>
	void Start()
	{
		controller = GetComponent<GameController>();
	}

	/// <summary>
	/// Shows the level selection.
	/// </summary>
	public void ShowLevelSelectionGui()
	{
		guiState = GuiState.LevelSelection;
	}

	/// <summary>
	/// Shows the tutorial.
	/// </summary>
	public void ShowTutorialGui()
	{
		guiState = GuiState.Tutorial;
	}

	/// <summary>
	/// Shows the countdown at the start of a level.
	/// </summary>
	public void ShowLevelStartGui(int bestCrystals, int totalCrystals)
	{
		guiState = GuiState.LevelStart;
		this.bestCrystals = bestCrystals;
		this.totalCrystals = totalCrystals;
	}

	/// <summary>
	/// Shows the in-level HUD.
	/// </summary>
	public void ShowLevelGui()
	{
		guiState = GuiState.Level;
	}

	/// <summary>
	/// Shows the goal screen.
	/// </summary>
	public void ShowLevelGoalGui(int crystals, int totalCrystals, bool crystalsImproved, bool levelUnlocked, bool wasFinalLevel)
	{
		guiState = GuiState.Goal;
		this.crystals = crystals;
		this.totalCrystals = totalCrystals;
		this.crystalsImproved = crystalsImproved;
		this.levelUnlocked = levelUnlocked;
		this.wasFinalLevel = wasFinalLevel;
	}

	/// <summary>
	/// Shows the death screen.
	/// </summary>
	public void ShowLevelDeathGui(float progress, float goal, PlayerDeathType type)
	{
		guiState = GuiState.Death;
		SetLevelProgress(progress, goal);
		deathType = type;
	}

	/// <summary>
	/// Shows the outro.
	/// </summary>
	public void ShowOutroGui()
	{
		guiState = GuiState.Outro;
	}

	/// <summary>
	/// Sets the remaining fraction of the countdown.
	/// </summary>
	public void SetLevelCountdown(float countdown)
	{
		this.countdown = countdown;
	}

	/// <summary>
	/// Sets the HUD's crystal count.
	/// </summary>
	public void SetLevelCrystalCount(int crystals, int totalCrystals)
	{
		this.crystals = crystals;
		this.totalCrystals = totalCrystals;
	}

	/// <summary>
	/// Sets the HUD's progress.
	/// </summary>
	public void SetLevelProgress(float progress, float goal)
	{
		this.progress = progress;
		this.goal = goal;
	}

	/// <summary>
	/// Draws the screen shown.
	/// </summary>
	void OnGUI()
	{
		row = 0;
		switch (guiState)
		{
		case GuiState.LevelSelection:
			for (int levelId = 1; levelId <= LevelLogic.LevelCount; ++levelId)
			{
				if (levelId > PlayerData.PlayerLevel)
				{
					label("Level " + levelId + " (locked)");
				}
				else if (button("Level " + levelId) && OnLevelSelected != null)
				{
					OnLevelSelected(levelId);
				}
				if (PlayerData.GetTotalCrystalsForLevel(levelId) > 0)
				{
					label("Crystals: " + PlayerData.GetCollectedCrystalsForLevel(levelId) + "/" + PlayerData.GetTotalCrystalsForLevel(levelId));
				}
			}
			break;

		case GuiState.Tutorial:
			label("Outrun the boulder to the goal!");
			label("Space jumps over gaps and rocks.");
			label("Hold Down to crouch under beams.");
			label("Collect the crystals on the way.");
			raiseOnClick("Start", OnTutorialFinished);
			break;

		case GuiState.LevelStart:
			label("Best: " + bestCrystals + "/" + totalCrystals + " crystals");
			label("Get ready: " + Math.Ceiling(countdown * GameController.CountdownDuration));
			break;

		case GuiState.Level:
			label("Progress: " + percent() + "%");
			label("Crystals: " + crystals + "/" + totalCrystals);
			break;

		case GuiState.Goal:
			label("Goal reached! Crystals: " + crystals + "/" + totalCrystals);
			if (crystalsImproved)
			{
				label("New best!");
			}
			if (levelUnlocked)
			{
				label("Next level unlocked!");
			}
			raiseOnClick("Retry", OnRetryButtonClicked);
			raiseOnClick(wasFinalLevel ? "Continue" : "Menu", wasFinalLevel ? OnWinButtonClicked : OnMenuButtonClicked);
			break;

		case GuiState.Death:
			label(deathType == PlayerDeathType.Fell ? "You fell into a gap!" : "You were crushed by the boulder!");
			label("Progress: " + percent() + "%");
			raiseOnClick("Retry", OnRetryButtonClicked);
			raiseOnClick("Menu", OnMenuButtonClicked);
			break;

		case GuiState.Outro:
			label("You have escaped the boulder for good. Thanks for playing!");
			raiseOnClick("OK", OnOutroClicked);
			break;
		}

		if (controller.DebugModeOn)
		{
			label("FPS: " + controller.Fps.ToString("0"));
		}
	}

	/// <summary>
	/// Gets the progress in whole percent.
	/// </summary>
	private int percent()
	{
		return (int) (100.0f * progress / goal);
	}

	/// <summary>
	/// Draws a text in the next row.
	/// </summary>
	private void label(string text)
	{
		GUI.Label(new Rect(20.0f, 30.0f * row++, 400.0f, 25.0f), text);
	}

	/// <summary>
	/// Draws a button in the next row.
	/// </summary>
	/// <returns>True if it was clicked.</returns>
	private bool button(string text)
	{
		return GUI.Button(new Rect(20.0f, 30.0f * row++, 200.0f, 25.0f), text);
	}

	/// <summary>
	/// Draws a button that raises an event when clicked.
	/// </summary>
	private void raiseOnClick(string text, EventHandler handler)
	{
		if (button(text) && handler != null)
		{
			handler(this, null);
		}
	}

	/// <summary>
	/// The screens.
	/// </summary>
	private enum GuiState
	{
		LevelSelection,
		Tutorial,
		LevelStart,
		Level,
		Goal,
		Death,
		Outro
	}
}
