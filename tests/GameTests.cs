using System;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>
/// Drives the game as host/ builds it, one test a feature, then tests the rules the features rest on. The tests
/// share the engine's static state, so they stay in this one class, which xunit runs one test at a time.
/// </summary>
public class GameTests
{
	/// <summary>
	/// Starts each test on a fresh install.
	/// </summary>
	public GameTests()
	{
		PlayerPrefs.DeleteAll();
	}

	/// <summary>
	/// The start opens on level selection.
	/// </summary>
	[Fact]
	public void StartShowsLevelSelectionWithMusic()
	{
		GameObject game = Program.Build();
		string output = run(game, "wait 0.5");
		Assert.Contains("play levelSelectionMusic, looping", output);
		Assert.Contains("levelSelectionMusic from 3.7 s", output);
		Assert.Contains("GUI: [Level 1] | Level 2 (locked) | Level 3 (locked) | FPS: 30", output);
		game.GetComponent<GameController>().DebugModeOn = false;
		Assert.DoesNotContain("FPS", run(game, "wait 0.1"));
	}

	/// <summary>
	/// A level counts down, then the player runs, jumps and crouches.
	/// </summary>
	[Fact]
	public void PlayingALevelRollsInTheBoulderThenRunsWithIt()
	{
		PlayerData.SetPlayerLevel(2);
		GameObject game = start();
		LevelRenderer renderer = game.GetComponent<LevelRenderer>();
		AudioSource rumble = channels(game)[3];
		Assert.Contains("Best: 0/4 crystals | Get ready: 2", run(game, "click Level 2", "wait 0.1"));
		Assert.Equal(0.5f, rumble.volume, 3);
		run(game, "wait 0.9");
		Assert.Equal(1.0f, rumble.volume);
		Assert.Equal(-0.5f, renderer.boulderPosition.x, 1);
		Assert.Contains("Progress: 3% | Crystals: 0/4", run(game, "wait 1.1"));
		Assert.Equal(renderer.boulderPosition.x, renderer.scrollX);
		Assert.Contains("player Crouching", run(game, "hold DownArrow"));
		Assert.Contains("player Running", run(game, "release DownArrow"));
		Assert.Contains("play jumpSound", run(game, "press Space"));
		Assert.Equal(PlayerState.Jumping, game.GetComponent<PlayerLogic>().state);
	}

	/// <summary>
	/// The tutorial.
	/// </summary>
	[Fact]
	public void LevelOneShowsTheTutorialBeforeItsCountdown()
	{
		GameObject game = start();
		Assert.Contains("Space jumps over gaps and rocks. | Hold Down to crouch under beams.", run(game, "click Level 1", "wait 0.1"));
		Assert.Contains("Best: 0/2 crystals | Get ready: 2", run(game, "click Start", "wait 0.1"));
	}

	/// <summary>
	/// Collecting items.
	/// </summary>
	[Fact]
	public void RunningOverItemsCollectsThemAndCountsOnlyCrystals()
	{
		GameObject game = start();
		LevelLogic level = game.GetComponent<LevelLogic>();
		string output = run(game, "click Level 1", "click Start") + play(game);
		Assert.Contains("Crystals: 2/2", output);
		Assert.Equal(2, Regex.Matches(output, "play collectItemSound").Count);
		Assert.Null(level.GetElementAt(8.5f));
		Assert.Null(level.GetElementAt(36.5f));
	}

	/// <summary>
	/// Reaching the goal.
	/// </summary>
	[Fact]
	public void ReachingTheGoalSavesTheBestAndUnlocksTheNextLevel()
	{
		GameObject game = start();
		string output = run(game, "click Level 1", "click Start") + play(game) + run(game, "wait 1.5");
		Assert.Contains("play winMusic", output);
		Assert.Contains("stop rumbleRockSound", output);
		Assert.DoesNotContain("Goal reached", output);
		Assert.Contains("Goal reached! Crystals: 2/2 | New best! | Next level unlocked! | [Retry] | [Menu]", run(game, "wait 0.3"));
		Assert.Equal(2, PlayerData.PlayerLevel);
		Assert.Equal(2, PlayerData.GetCollectedCrystalsForLevel(1));
	}

	/// <summary>
	/// Dying.
	/// </summary>
	[Fact]
	public void RunningIntoAGapMakesThePlayerFall()
	{
		GameObject game = start();
		string output = run(game, "click Level 1", "click Start", "wait 4.6");
		Assert.Contains("play deathMusic", output);
		Assert.DoesNotContain("stop rumbleRockSound", output);
		output = run(game, "wait 2");
		Assert.Contains("stop rumbleRockSound", output);
		Assert.Contains("You fell into a gap! | Progress: 29% | [Retry] | [Menu]", output);
		Assert.True(game.GetComponent<LevelRenderer>().boulderPosition.x > game.GetComponent<PlayerLogic>().position.x);
	}

	/// <summary>
	/// Retry and Menu.
	/// </summary>
	[Fact]
	public void RetryReloadsTheLevelAndMenuGoesBackToSelection()
	{
		GameObject game = start();
		LevelLogic level = game.GetComponent<LevelLogic>();
		run(game, "click Level 1", "click Start", "wait 7");
		Assert.Null(level.GetElementAt(8.5f));
		Assert.Contains("Best: 0/2 crystals | Get ready: 2", run(game, "click Retry", "wait 0.1"));
		Assert.NotNull(level.GetElementAt(8.5f));
		Assert.Contains("[Level 1] | Level 2 (locked)", run(game, "wait 7", "click Menu", "wait 0.1"));
	}

	/// <summary>
	/// Finishing the game.
	/// </summary>
	[Fact]
	public void WinningTheFinalLevelLeadsThroughTheOutroBackToSelection()
	{
		PlayerData.SetPlayerLevel(3);
		GameObject game = start();
		run(game, "click Level 3");
		play(game);
		Assert.Contains("Goal reached! Crystals: 5/5 | New best! | [Retry] | [Continue]", run(game, "wait 2"));
		string output = run(game, "click Continue", "wait 0.1");
		Assert.Contains("play outroMusic", output);
		Assert.Contains("Thanks for playing! | [OK]", output);
		Assert.Contains("[Level 1] | [Level 2] | [Level 3] | Crystals: 5/5", run(game, "click OK", "wait 0.1"));
	}

	/// <summary>
	/// Saved progress.
	/// </summary>
	[Fact]
	public void ProgressSurvivesARestart()
	{
		GameObject game = start();
		run(game, "click Level 1", "click Start");
		play(game);
		Assert.Contains("[Level 1] | Crystals: 2/2 | [Level 2] | Level 3 (locked)", run(Program.Build(), "wait 0.5"));
	}

	/// <summary>
	/// Ads are initialised and counted; a result message without "=" is ignored.
	/// </summary>
	[Fact]
	public void AdFrameworksInitialiseOnceAndStartsAndLevelsAreCounted()
	{
		Assert.Equal(5, Regex.Matches(run(Program.Build(), "wait 0.5"), "ad: init").Count);
		GameObject game = Program.Build();
		Assert.DoesNotContain("ad: init", run(game, "wait 0.5"));
		Assert.Equal(2, PlayerPrefs.GetInt("app_start_count"));
		run(game, "click Level 1", "click Start", "wait 7");
		Assert.Equal(1, PlayerPrefs.GetInt("levels_played_count"));
		PlayerPrefs.DeleteAll();
		game.SendMessage("AdFrameworkInitializedCallback", "4");
		Assert.False(PlayerPrefs.HasKey("AdFramework_RevMob_dontInitAgain"));
	}

	/// <summary>
	/// Texture font data.
	/// </summary>
	[Fact]
	public void FontDataMapsGlyphsAndTakesItsHeightFromTheTallest()
	{
		FontData font = new FontData { glyphs = new FontData.Glyph[] { glyph('A', -12.0f), glyph('g', -9.0f) } };
		Assert.Equal(12.0f, font.Height);
		Assert.Same(font.glyphs[1], font.GlyphMap['g']);
		Assert.Throws<UnityException>(() => new FontData().Height);
	}

	/// <summary>
	/// A rock crushes a runner, a beam a jumper.
	/// </summary>
	[Fact]
	public void ARockOrABeamCrushesThePlayerUnlessHeJumpsOrCrouches()
	{
		PlayerData.SetPlayerLevel(3);
		GameObject game = start();
		Assert.Contains("You were crushed by the boulder!", run(game, "click Level 3", "wait 5.5"));
		run(game, "click Menu", "click Level 1", "click Start");
		play(game, 27.0f);
		Assert.Contains("You were crushed by the boulder!", run(game, "press Space", "wait 2.5"));
	}

	/// <summary>
	/// Only a better count is a new best, and only the newest level unlocks another.
	/// </summary>
	[Fact]
	public void ReplayingAnOlderLevelKeepsTheBestAndUnlocksNothing()
	{
		PlayerData.SetPlayerLevel(3);
		PlayerData.SaveCrystalsForLevel(1, 2, 2);
		GameObject game = start();
		run(game, "click Level 1", "click Start");
		play(game);
		Assert.Contains("Goal reached! Crystals: 2/2 | [Retry] | [Menu]", run(game, "wait 2"));
		Assert.Equal(3, PlayerData.PlayerLevel);
	}

	/// <summary>
	/// When ads show, and that a won final level neither shows one nor counts.
	/// </summary>
	[Fact]
	public void AdsShowOnEveryTwentiethLevelAndTheFirstLevelEndOfEveryFourthStart()
	{
		PlayerPrefs.SetInt("app_start_count", 2);
		PlayerPrefs.SetInt("levels_played_count", 18);
		Advertisement ads = start().GetComponent<Advertisement>();
		Assert.Equal("", captured(() => ads.OnLevelEnd(1, false, false)));
		Assert.Contains("ad: show Chartboost", captured(() => ads.OnLevelEnd(1, true, false)));
		Assert.Equal("", captured(() => ads.OnLevelEnd(3, true, true)));
		Assert.Equal(20, PlayerPrefs.GetInt("levels_played_count"));
		ads = start().GetComponent<Advertisement>();
		Assert.Equal("  ad: show Chartboost\n  ad: show RevMob\n", captured(() => ads.OnLevelEnd(1, false, false)));
		Assert.Equal("", captured(() => ads.OnLevelEnd(1, false, false)));
	}

	/// <summary>
	/// Starts the game as the program does and runs it for half a second.
	/// </summary>
	private static GameObject start()
	{
		GameObject game = Program.Build();
		run(game, "wait 0.5");
		return game;
	}

	/// <summary>
	/// Runs host commands and gives back all they printed.
	/// </summary>
	private static string run(GameObject game, params string[] commands)
	{
		string output = "";
		foreach (string command in commands)
		{
			output += Program.Execute(game, command);
		}
		return output;
	}

	/// <summary>
	/// Plays frame by frame, jumping gaps and rocks and crouching under beams, until the player is dead, at the
	/// goal or past untilX.
	/// </summary>
	private static string play(GameObject game, float untilX = float.MaxValue)
	{
		PlayerLogic player = game.GetComponent<PlayerLogic>();
		LevelLogic level = game.GetComponent<LevelLogic>();
		string output = "";
		while (player.state != PlayerState.Goal && player.state != PlayerState.Dead && player.position.x < untilX)
		{
			float x = player.position.x;
			bool obstacleAhead = isAt(level, x + 1.5f, element => element.isGap || element.isRock);
			bool beam = isAt(level, x, element => element.isBeam) || isAt(level, x + 0.5f, element => element.isBeam);
			output += run(game, obstacleAhead ? "press Space" : beam ? "hold DownArrow" : "release DownArrow");
		}
		return output;
	}

	/// <summary>
	/// Whether an element of the given kind lies at x.
	/// </summary>
	private static bool isAt(LevelLogic level, float x, Func<LevelElement, bool> kind)
	{
		LevelElementReference reference = level.GetElementAt(x);
		return reference != null && kind(reference.Element);
	}

	/// <summary>
	/// The game's audio channels: music, player, interface and items, rumble.
	/// </summary>
	private static AudioSource[] channels(GameObject game)
	{
		return (AudioSource[]) typeof(GameController).GetField("audioChannels", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(game.GetComponent<GameController>());
	}

	/// <summary>
	/// Gives back what an action printed.
	/// </summary>
	private static string captured(Action action)
	{
		StringWriter output = new StringWriter();
		TextWriter console = Console.Out;
		Console.SetOut(output);
		action();
		Console.SetOut(console);
		return output.ToString();
	}

	/// <summary>
	/// A glyph with its top at the given y.
	/// </summary>
	private static FontData.Glyph glyph(char charCode, float top)
	{
		return new FontData.Glyph { charCode = charCode, vert = new Rect(0.0f, top, 8.0f, -top) };
	}
}
