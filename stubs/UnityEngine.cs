// Stand-in for the Unity engine, which does not run here. It holds only the members that the game, host/ and the
// tests call, and runs frames as the Unity player does, with no rendering and no sound device.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// A scene object holding components.
	/// </summary>
	public class GameObject
	{
		/// <summary>
		/// Every object made so far, the newest last.
		/// </summary>
		private static readonly List<GameObject> objects = new List<GameObject>();

		/// <summary>
		/// The object's name.
		/// </summary>
		public string name;

		/// <summary>
		/// The object's components in the order they were added.
		/// </summary>
		private readonly List<Component> components = new List<Component>();

		/// <summary>
		/// The behaviours whose Start has run.
		/// </summary>
		private readonly HashSet<Component> started = new HashSet<Component>();

		/// <summary>
		/// The running coroutines, each waiting for its Current.
		/// </summary>
		private readonly List<IEnumerator> coroutines = new List<IEnumerator>();

		/// <summary>
		/// Creates an object with the given name.
		/// </summary>
		public GameObject(string name)
		{
			this.name = name;
			objects.Add(this);
		}

		/// <summary>
		/// Gets the object's audio source.
		/// </summary>
		public AudioSource audio
		{
			get { return GetComponent<AudioSource>(); }
		}

		/// <summary>
		/// Adds a new component of the given type.
		/// </summary>
		public T AddComponent<T>() where T : Component, new()
		{
			T component = new T();
			component.gameObject = this;
			components.Add(component);
			return component;
		}

		/// <summary>
		/// Gets the first component of the given type, or null.
		/// </summary>
		public T GetComponent<T>() where T : Component
		{
			return (T) GetComponent(typeof(T));
		}

		/// <summary>
		/// Gets the first component of the given type, or null.
		/// </summary>
		public Component GetComponent(Type type)
		{
			return components.Find(type.IsInstanceOfType);
		}

		/// <summary>
		/// Finds the newest object with the given name.
		/// </summary>
		public static GameObject Find(string name)
		{
			return objects.FindLast(gameObject => gameObject.name == name);
		}

		/// <summary>
		/// Calls the named method, public or private, on every component that has it.
		/// </summary>
		public void SendMessage(string methodName, object value)
		{
			foreach (Component component in components.ToArray())
			{
				call(component, methodName, value);
			}
		}

		/// <summary>
		/// Stand-in only: runs one frame of the given length as the Unity player does.
		/// </summary>
		public void RunFrame(float deltaTime)
		{
			Time.deltaTime = deltaTime;
			Time.time += deltaTime;
			foreach (MonoBehaviour behaviour in components.OfType<MonoBehaviour>().ToArray())
			{
				if (started.Add(behaviour))
				{
					call(behaviour, "Start");
				}
			}
			sendToEnabled("Update");
			resumeCoroutines(false);
			GUI.drawn.Clear();
			sendToEnabled("OnGUI");
			GUI.clicked = null;
			resumeCoroutines(true);
		}

		/// <summary>
		/// Runs a coroutine up to its first yield and keeps it if it goes on.
		/// </summary>
		internal void startCoroutine(IEnumerator routine)
		{
			if (routine.MoveNext())
			{
				coroutines.Add(routine);
			}
		}

		/// <summary>
		/// Resumes each coroutine whose wait is over, once.
		/// </summary>
		private void resumeCoroutines(bool endOfFrame)
		{
			foreach (IEnumerator routine in coroutines.ToArray())
			{
				WaitForSeconds wait = routine.Current as WaitForSeconds;
				bool due = endOfFrame ? routine.Current is WaitForEndOfFrame : wait != null && Time.time >= wait.end;
				if (due && !routine.MoveNext())
				{
					coroutines.Remove(routine);
				}
			}
		}

		/// <summary>
		/// Calls a message on every enabled behaviour.
		/// </summary>
		private void sendToEnabled(string methodName)
		{
			foreach (MonoBehaviour behaviour in components.OfType<MonoBehaviour>().ToArray())
			{
				if (behaviour.enabled)
				{
					call(behaviour, methodName);
				}
			}
		}

		/// <summary>
		/// Calls a method by name through reflection, if the component has it.
		/// </summary>
		private static void call(Component component, string methodName, params object[] arguments)
		{
			MethodInfo method = component.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (method != null)
			{
				method.Invoke(component, method.GetParameters().Length == 0 ? null : arguments);
			}
		}
	}

	/// <summary>
	/// A part of a GameObject.
	/// </summary>
	public class Component
	{
		/// <summary>
		/// Gets the object this component belongs to.
		/// </summary>
		public GameObject gameObject { get; internal set; }

		/// <summary>
		/// Gets a component of the given type on the same object.
		/// </summary>
		public T GetComponent<T>() where T : Component
		{
			return gameObject.GetComponent<T>();
		}

		/// <summary>
		/// Gets a component of the given type on the same object.
		/// </summary>
		public Component GetComponent(Type type)
		{
			return gameObject.GetComponent(type);
		}
	}

	/// <summary>
	/// A component that can be turned off.
	/// </summary>
	public class Behaviour : Component
	{
		/// <summary>
		/// Whether the behaviour is updated and drawn.
		/// </summary>
		public bool enabled = true;
	}

	/// <summary>
	/// The base of every script.
	/// </summary>
	public class MonoBehaviour : Behaviour
	{
		/// <summary>
		/// Starts a coroutine.
		/// </summary>
		public void StartCoroutine(IEnumerator routine)
		{
			gameObject.startCoroutine(routine);
		}
	}

	/// <summary>
	/// The base of data assets.
	/// </summary>
	public class ScriptableObject
	{
	}

	/// <summary>
	/// A sound; the placeholders here hold no samples.
	/// </summary>
	public class AudioClip
	{
		/// <summary>
		/// Gets the clip's name.
		/// </summary>
		public string name { get; private set; }

		/// <summary>
		/// Creates a clip.
		/// </summary>
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { name = name };
		}
	}

	/// <summary>
	/// Plays a clip; with no sound device, it prints what it plays.
	/// </summary>
	public class AudioSource : Component
	{
		/// <summary>
		/// Whether the source plays when the scene starts.
		/// </summary>
		public bool playOnAwake = true;

		/// <summary>
		/// The volume from 0 to 1.
		/// </summary>
		public float volume = 1.0f;

		/// <summary>
		/// The clip to play.
		/// </summary>
		public AudioClip clip;

		/// <summary>
		/// Whether the clip loops.
		/// </summary>
		public bool loop;

		/// <summary>
		/// The playback position in seconds.
		/// </summary>
		private float playbackTime;

		/// <summary>
		/// Gets whether the source is playing.
		/// </summary>
		public bool isPlaying { get; private set; }

		/// <summary>
		/// Gets or sets the playback position in seconds.
		/// </summary>
		public float time
		{
			get { return playbackTime; }
			set
			{
				playbackTime = value;
				Console.WriteLine("  sound: " + clip.name + " from " + value + " s");
			}
		}

		/// <summary>
		/// Plays the clip from its start.
		/// </summary>
		public void Play()
		{
			isPlaying = true;
			playbackTime = 0.0f;
			Console.WriteLine("  sound: play " + clip.name + (loop ? ", looping" : ""));
		}

		/// <summary>
		/// Stops the clip.
		/// </summary>
		public void Stop()
		{
			if (isPlaying)
			{
				Console.WriteLine("  sound: stop " + clip.name);
			}
			isPlaying = false;
		}
	}

	/// <summary>
	/// Saved settings, kept in a small file beside the program.
	/// </summary>
	public static class PlayerPrefs
	{
		/// <summary>
		/// The file holding the settings, a "key=value" line each.
		/// </summary>
		private static readonly string file = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt");

		/// <summary>
		/// Whether the key is saved.
		/// </summary>
		public static bool HasKey(string key)
		{
			return read().ContainsKey(key);
		}

		/// <summary>
		/// Gets a saved number, 0 when the key is not saved.
		/// </summary>
		public static int GetInt(string key)
		{
			int value;
			read().TryGetValue(key, out value);
			return value;
		}

		/// <summary>
		/// Saves a number.
		/// </summary>
		public static void SetInt(string key, int value)
		{
			Dictionary<string, int> prefs = read();
			prefs[key] = value;
			File.WriteAllLines(file, prefs.Select(pref => pref.Key + "=" + pref.Value));
		}

		/// <summary>
		/// Removes every saved setting.
		/// </summary>
		public static void DeleteAll()
		{
			File.Delete(file);
		}

		/// <summary>
		/// Reads the saved settings.
		/// </summary>
		private static Dictionary<string, int> read()
		{
			if (!File.Exists(file))
			{
				return new Dictionary<string, int>();
			}
			return File.ReadAllLines(file).Select(line => line.Split('=')).ToDictionary(pair => pair[0], pair => int.Parse(pair[1]));
		}
	}

	/// <summary>
	/// The immediate mode GUI; it collects what one OnGUI pass draws.
	/// </summary>
	public static class GUI
	{
		/// <summary>
		/// Stand-in only: the texts drawn in the last frame, buttons in brackets.
		/// </summary>
		public static readonly List<string> drawn = new List<string>();

		/// <summary>
		/// Stand-in only: the text of the button clicked in the next frame.
		/// </summary>
		public static string clicked;

		/// <summary>
		/// Draws a text.
		/// </summary>
		public static void Label(Rect position, string text)
		{
			drawn.Add(text);
		}

		/// <summary>
		/// Draws a button; true when it was clicked.
		/// </summary>
		public static bool Button(Rect position, string text)
		{
			drawn.Add("[" + text + "]");
			if (text != clicked)
			{
				return false;
			}
			clicked = null;
			return true;
		}
	}

	/// <summary>
	/// The keys the game reads.
	/// </summary>
	public enum KeyCode
	{
		Space,
		DownArrow
	}

	/// <summary>
	/// The keyboard, set by the host.
	/// </summary>
	public static class Input
	{
		/// <summary>
		/// Stand-in only: the keys pressed in this frame.
		/// </summary>
		public static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

		/// <summary>
		/// Stand-in only: the keys held down.
		/// </summary>
		public static readonly HashSet<KeyCode> keysHeld = new HashSet<KeyCode>();

		/// <summary>
		/// Whether the key was pressed in this frame.
		/// </summary>
		public static bool GetKeyDown(KeyCode key)
		{
			return keysDown.Contains(key);
		}

		/// <summary>
		/// Whether the key is held down.
		/// </summary>
		public static bool GetKey(KeyCode key)
		{
			return keysHeld.Contains(key);
		}
	}

	/// <summary>
	/// A text file asset.
	/// </summary>
	public class TextAsset
	{
		/// <summary>
		/// Creates an asset with the given text.
		/// </summary>
		public TextAsset(string text)
		{
			this.text = text;
		}

		/// <summary>
		/// Gets the text.
		/// </summary>
		public string text { get; private set; }
	}

	/// <summary>
	/// Loads assets from the Resources folder beside the program.
	/// </summary>
	public static class Resources
	{
		/// <summary>
		/// Loads the text file at the path, without its ending; null when there is none.
		/// </summary>
		public static T Load<T>(string path) where T : TextAsset
		{
			string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".txt");
			return File.Exists(file) ? (T) new TextAsset(File.ReadAllText(file)) : null;
		}
	}

	/// <summary>
	/// The frame clock.
	/// </summary>
	public static class Time
	{
		/// <summary>
		/// Gets the time at the start of this frame in seconds.
		/// </summary>
		public static float time { get; internal set; }

		/// <summary>
		/// Gets the length of the last frame in seconds.
		/// </summary>
		public static float deltaTime { get; internal set; }

		/// <summary>
		/// Gets the speed of time; it stays 1.
		/// </summary>
		public static float timeScale
		{
			get { return 1.0f; }
		}
	}

	/// <summary>
	/// Math helpers.
	/// </summary>
	public static class Mathf
	{
		/// <summary>
		/// The smaller of two values.
		/// </summary>
		public static float Min(float a, float b)
		{
			return Math.Min(a, b);
		}

		/// <summary>
		/// The larger of two values.
		/// </summary>
		public static float Max(float a, float b)
		{
			return Math.Max(a, b);
		}
	}

	/// <summary>
	/// A point in space.
	/// </summary>
	public struct Vector3
	{
		/// <summary>
		/// The coordinates.
		/// </summary>
		public float x, y, z;

		/// <summary>
		/// Creates a point.
		/// </summary>
		public Vector3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}
	}

	/// <summary>
	/// A rectangle.
	/// </summary>
	public struct Rect
	{
		/// <summary>
		/// The position and size.
		/// </summary>
		public float x, y, width, height;

		/// <summary>
		/// Creates a rectangle.
		/// </summary>
		public Rect(float x, float y, float width, float height)
		{
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}

		/// <summary>
		/// Gets the top edge.
		/// </summary>
		public float yMin
		{
			get { return y; }
		}
	}

	/// <summary>
	/// Settings of the running player.
	/// </summary>
	public static class Application
	{
		/// <summary>
		/// The frame rate asked for; -1 for the platform's default.
		/// </summary>
		public static int targetFrameRate;
	}

	/// <summary>
	/// The log.
	/// </summary>
	public static class Debug
	{
		/// <summary>
		/// Logs an error.
		/// </summary>
		public static void LogError(object message)
		{
			Console.Error.WriteLine(message);
		}
	}

	/// <summary>
	/// Lets a coroutine wait for some seconds.
	/// </summary>
	public class WaitForSeconds
	{
		/// <summary>
		/// The time at which the wait is over.
		/// </summary>
		internal readonly float end;

		/// <summary>
		/// Starts a wait of the given seconds.
		/// </summary>
		public WaitForSeconds(float seconds)
		{
			end = Time.time + seconds;
		}
	}

	/// <summary>
	/// Lets a coroutine wait until the frame has been drawn.
	/// </summary>
	public class WaitForEndOfFrame
	{
	}

	/// <summary>
	/// An error of the engine.
	/// </summary>
	public class UnityException : Exception
	{
		/// <summary>
		/// Creates the error.
		/// </summary>
		public UnityException(string message) : base(message)
		{
		}
	}
}
