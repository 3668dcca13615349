// The start: it plays the Unity player's part and no more. It builds the scene's one GameObject, runs frames of
// 1/30 s, turns typed commands into input and prints what the GUI draws.
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Starts the game and passes typed commands on to it.
/// </summary>
public static class Program
{
	/// <summary>
	/// The length of one frame in seconds.
	/// </summary>
	public const float FrameTime = 1.0f / 30.0f;

	/// <summary>
	/// The commands understood.
	/// </summary>
	private const string Usage = "commands: wait SECONDS | click TEXT | press Space | hold DownArrow | release DownArrow";

	/// <summary>
	/// Runs the game on the commands read from standard input.
	/// </summary>
	public static void Main()
	{
		Console.WriteLine(Usage);
		GameObject game = Build();
		string command;
		while ((command = Console.ReadLine()) != null)
		{
			Console.Write(Execute(game, command));
		}
	}

	/// <summary>
	/// Builds the scene's one GameObject with its components, as the scene holds it.
	/// </summary>
	public static GameObject Build()
	{
		GameObject game = new GameObject("Game");
		game.AddComponent<AudioSource>();
		game.AddComponent<LevelLogic>();
		setPlaceholderClips(game.AddComponent<PlayerLogic>());
		game.AddComponent<LevelRenderer>();
		game.AddComponent<GameGuiManager>();
		game.AddComponent<BoulderLogic>();
		setPlaceholderClips(game.AddComponent<GameController>());
		game.AddComponent<Advertisement>();
		return game;
	}

	/// <summary>
	/// Runs one command and gives back what it printed, what the GUI drew and where the player and boulder are.
	/// </summary>
	public static string Execute(GameObject game, string command)
	{
		string[] words = command.Trim().Split(new char[] { ' ' }, 2);
		string argument = words.Length > 1 ? words[1] : "";
		int frames = 1;
		try
		{
			switch (words[0])
			{
			case "wait":
				frames = (int) Math.Round(float.Parse(argument, CultureInfo.InvariantCulture) / FrameTime);
				break;
			case "click":
				GUI.clicked = argument;
				break;
			case "press":
			case "hold":
				KeyCode key = Enum.Parse<KeyCode>(argument);
				Input.keysDown.Add(key);
				Input.keysHeld.Add(key);
				break;
			case "release":
				Input.keysHeld.Remove(Enum.Parse<KeyCode>(argument));
				break;
			default:
				return Usage + "\n";
			}
		}
		catch (Exception e) when (e is FormatException || e is ArgumentException)
		{
			return Usage + "\n";
		}

		StringWriter output = new StringWriter();
		TextWriter console = Console.Out;
		Console.SetOut(output);
		try
		{
			for (int i = 0; i < frames; ++i)
			{
				game.RunFrame(FrameTime);
				Input.keysDown.Clear();
			}
		}
		finally
		{
			Console.SetOut(console);
		}
		if (words[0] == "press")
		{
			Input.keysHeld.Remove(Enum.Parse<KeyCode>(argument));
		}

		PlayerLogic player = game.GetComponent<PlayerLogic>();
		LevelRenderer renderer = game.GetComponent<LevelRenderer>();
		output.WriteLine("GUI: " + string.Join(" | ", GUI.drawn));
		output.WriteLine(string.Format(CultureInfo.InvariantCulture, "player {0} x={1:0.0} | boulder x={2:0.0} | scrollX={3:0.0}",
			player.state, player.position.x, renderer.boulderPosition.x, renderer.scrollX));
		return output.ToString();
	}

	/// <summary>
	/// Gives every AudioClip field a blank placeholder clip named after the field.
	/// </summary>
	private static void setPlaceholderClips(Component component)
	{
		foreach (FieldInfo field in component.GetType().GetFields())
		{
			if (field.FieldType == typeof(AudioClip))
			{
				field.SetValue(component, AudioClip.Create(field.Name, 1, 1, 44100, false));
			}
		}
	}
}
