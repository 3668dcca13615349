using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// Handles the end of a level, won or lost.
/// </summary>
public delegate void LevelEndEventHandler(int levelId, bool goalReached, bool wasFinalLevel);

/// <summary>
/// The central game controller.
/// </summary>
public class GameController : MonoBehaviour 
{
	/// <summary>
	/// The duration of the boulder's roll-in animation at the start of a level.
	/// </summary>
	public const float CountdownDuration = 2.0f;
	
	/// <summary>
	/// The music to play during level selection.
	/// </summary>
	public AudioClip levelSelectionMusic;

	/// <summary>
	/// The music to play during a regular level.
	/// </summary>
	public AudioClip inLevelMusic;

	/// <summary>
	/// The music to play after winning a level.
	/// </summary>
	public AudioClip winMusic;
	
	/// <summary>
	/// The music to play after dying.
	/// </summary>
	public AudioClip deathMusic;

	/// <summary>
	/// The music to play during the outro.
	/// </summary>
	public AudioClip outroMusic;

	/// <summary>
	/// A sound to play when a button is clicked.
	/// </summary>
	public AudioClip clickSound;

	/// <summary>
	/// Rumbling rock sound.
	/// </summary>
	public AudioClip rumbleRockSound;

	/// <summary>
	/// Sound to play when collecting crystal or money.
	/// </summary>
	public AudioClip collectItemSound;
	
	/// <summary>
	/// The level logic component.
	/// </summary>
	private LevelLogic levelLogic;

	/// <summary>
	/// The level renderer.
	/// </summary>
	private LevelRenderer levelRenderer;

	/// <summary>
	/// The player logic component.
	/// </summary>
	private PlayerLogic player;

	/// <summary>
	/// The boulder logic component.
	/// </summary>
	private BoulderLogic boulder;

	/// <summary>
	/// The in-game GUI controller.
	/// </summary>
	private GameGuiManager gui;

	/// <summary>
	/// Whether the debug mode is on.
	/// </summary>
	public bool DebugModeOn = true;

	/// <summary>
	/// The current state of the game.
	/// </summary>
	private State state;

	/// <summary>
	/// The current countdown.
	/// </summary>
	private float countdown;

	/// <summary>
	/// The current frame rate.
	/// </summary>
	private float currentFps;

	/// <summary>
	/// Point in time when the last frame rate sample was finished.
	/// </summary>
	private float lastFpsSampleTime;

	/// <summary>
	/// Total number of frame rate samples.
	/// </summary>
	private int fpsSampleCount;

	/// <summary>
	/// Sum of all accumulated frame rate samples.
	/// </summary>
	private float accumulatedFpsSamples;

	/// <summary>
	/// The speed by which audio fading effects work.
	/// </summary>
	public float audioFadeSpeed = 5.0f;

	/// <summary>
	/// The player's position where the level has ended.
	/// </summary>
	private float playerFinalProgress;

	/// <summary>
	/// The number of crystals collected in this run.
	/// </summary>
	private int numCrystalsCollected;

	/// <summary>
	/// List of audio channels that encapsulate audio sources.
	/// </summary>
	private AudioSource[] audioChannels;

	/// <summary>
	/// List of audio fading effects playing on audio channel.
	/// </summary>
	AudioEffect[] audioEffects;

	/// <summary>
	/// Raised when the player has won or died in a level.
	/// </summary>
	public event LevelEndEventHandler OnLevelEnd;
	
	/// <summary>
	/// Gets the current frame rate.
	/// </summary>
	/// <value>
	/// The frame rate.
	/// </value>
	public float Fps
	{
		get { return this.currentFps; }
	}
	
	/// <summary>
	/// Initializes this instance.
	/// </summary>
	void Start () 
	{
		// -1 leaves the frame rate to the platform default instead of a fixed cap.
		Application.targetFrameRate = -1;
		
		// Setup audio channels
		audioChannels = new AudioSource[(int) AudioChannel.Count];
		audioEffects = new AudioEffect[(int) AudioChannel.Count];

		// Channel 0 (Music) reuses the GameObject's own AudioSource, which must already exist; the
		// others are added here.
		audioChannels[(int) AudioChannel.Music] = gameObject.audio;
		for (int i = 1; i < (int) AudioChannel.Count; ++i)
		{
			audioChannels[i] = gameObject.AddComponent<AudioSource>();
		}
		
		// Configure audio channels
		for (int i = 0; i < (int) AudioChannel.Count; ++i)
		{
			audioChannels[i].playOnAwake = false;
			audioEffects[i] = AudioEffect.None;
		}
		
		// Other components
		levelLogic = GetComponent<LevelLogic>();
		
		player = GetComponent<PlayerLogic>();
		// The player plays its sounds on its own channel so they never cut off music or item
		// sounds.
		player.audioSource = audioChannels[(int) AudioChannel.PlayerEffects];
		player.OnLastValidProgress += new EventHandler(player_OnLastValidProgress);
		player.OnDeath += new PlayerDeathHandler(player_OnDeath);
		player.OnGoal += new EventHandler(player_OnGoal);
		player.OnItemCollected += new PlayerCollectedItemHandler(player_OnItemCollected);
		
		boulder = GetComponent<BoulderLogic>();
		boulder.OnRolledOut += new EventHandler(boulder_OnRolledOut);
	
		levelRenderer = GetComponent<LevelRenderer>();

		gui = GetComponent<GameGuiManager>();
		gui.OnLevelSelected += new SelectLevelEventHandler(gui_OnLevelSelected);
		gui.OnTutorialFinished += new EventHandler(gui_OnTutorialFinished);
		gui.OnRetryButtonClicked += new EventHandler(gui_OnRetryButtonClicked);
		gui.OnMenuButtonClicked += new EventHandler(gui_OnMenuButtonClicked);
		gui.OnOutroClicked += new EventHandler(gui_OnOutroClicked);
		gui.OnWinButtonClicked += new EventHandler(gui_OnWinButtonClicked);

		// Initialize frame rate counter
		fpsSampleCount = 0;
		accumulatedFpsSamples = 0.0f;
		lastFpsSampleTime = Time.time;
		
		// At first, the player is presented a level selection
		LevelSelection();
	}

	/// <summary>
	/// Updates the game state.
	/// </summary>
	void Update () 
	{
		// Update countdown
		countdown -= Time.deltaTime;

		// Update frame rate counter
		accumulatedFpsSamples += Time.timeScale / Time.deltaTime;
		fpsSampleCount++;
		if (Time.time - lastFpsSampleTime >= 0.1f)
		{
			// Process another sample after 100 milliseconds
			this.currentFps = accumulatedFpsSamples / fpsSampleCount;
			accumulatedFpsSamples = 0.0f;
			fpsSampleCount = 0;
			lastFpsSampleTime = Time.time;
		}

		// Update state
		switch (state)
		{
		// In level selection
		case State.LevelSelection:
			// No update necessary, the GUI responds to input
			break;

		// When starting a level
		case State.ReadyToPlay:
			// The GUI gets the remaining fraction, from 1 at start down to 0, clamped so it never
			// goes negative.
			gui.SetLevelCountdown(Mathf.Max(countdown / CountdownDuration, 0.0f));
			// countdown keeps falling in every state, but only ReadyToPlay reacts, calling Play
			// once when it reaches zero since Play changes the state.
			if (countdown <= 0.0f)
			{
				Play();
			}
			break;

		// While playing the player moves, the user can move and crouch the player
		case State.Playing:
			break;

		// The player has died
		case State.Dead:
			break;

		// When the player reaches the goal
		case State.Goal:
			break;
	
		// In the tutorial level
		case State.Tutorial:
			break;
		}

		// Update audio fade effects
		for (int i = 0; i < audioEffects.Length; ++i)
		{
			if (audioEffects[i] == AudioEffect.FadeIn)
			{
				// Fade in effect
				AudioSource channel = audioChannels[i];
				channel.volume += audioFadeSpeed * Time.deltaTime;
				if (channel.volume >= 1.0f)
				{
					channel.volume = 1.0f;
					audioEffects[i] = AudioEffect.None;
				}
			}
			else if (audioEffects[i] == AudioEffect.FadeOut)
			{
				// Fade out effect
				AudioSource channel = audioChannels[i];
				channel.volume -= audioFadeSpeed * Time.deltaTime;
				// A faded-out channel is stopped outright so it does not keep playing at zero
				// volume.
				if (channel.volume <= 0.0f)
				{
					stopChannel((AudioChannel) i, false);
					audioEffects[i] = AudioEffect.None;
				}
			}
		}
		
		// Update in-level GUI
		if (player.state != PlayerState.Falling && player.state != PlayerState.Dead)
		{
			gui.SetLevelProgress(
				Mathf.Min(player.position.x, levelLogic.Goal), 
				levelLogic.Goal
				);
		}
		else
		{
			gui.SetLevelProgress(playerFinalProgress, levelLogic.Goal);
		}
	}

	/// <summary>
	/// Raises the level selection selected event.
	/// </summary>
	/// <param name='levelId'>
	/// Level identifier.
	/// </param>
	private void gui_OnLevelSelected(int levelId)
	{
		playOnChannel(AudioChannel.UiOrItemEffects, clickSound, false, AudioEffect.None);

		// Load level selected in level selection GUI
		levelLogic.LoadLevel(levelId);
		
		// The tutorial requires a special initalization
		if (levelId == 1)
		{
			Tutorial();
		}
		else
		{
			ReadyToPlay();
		}
	}

	/// <summary>
	/// Raises the tutorial finished event.
	/// </summary>
	private void gui_OnTutorialFinished(object sender, EventArgs e)
	{
		ReadyToPlay();
	}
	
	/// <summary>
	/// Raises the retry button clicked event.
	/// </summary>
	private void gui_OnRetryButtonClicked(object sender, EventArgs e)
	{
		playOnChannel(AudioChannel.UiOrItemEffects, clickSound, false, AudioEffect.None);

		// Restart the level
		levelLogic.LoadLevel(levelLogic.LevelId);
		ReadyToPlay();
	}
	
	/// <summary>
	/// Raises the menu button clicked event.
	/// </summary>
	private void gui_OnMenuButtonClicked(object sender, EventArgs e)
	{
		playOnChannel(AudioChannel.UiOrItemEffects, clickSound, false, AudioEffect.None);

		// Display level selection
		LevelSelection();
	}

	/// <summary>
	/// Raises the win button clicked event.
	/// </summary>
	private void gui_OnWinButtonClicked(object sender, EventArgs e)
	{
		StartCoroutine(ShowOutroGui());

		playOnChannel(AudioChannel.Music, outroMusic, false, AudioEffect.None);
	}

	/// <summary>
	/// Raises the outro clicked event.
	/// </summary>
	private void gui_OnOutroClicked(object sender, EventArgs e)
	{
		playOnChannel(AudioChannel.UiOrItemEffects, clickSound, false, AudioEffect.None);

		LevelSelection();
	}
	
	/// <summary>
	/// Lets the player pick a level.
	/// </summary>
	private void LevelSelection()
	{
		// Level selection
		state = State.LevelSelection;

		// No level rendering during level selection
		levelRenderer.enabled = false;

		// Music
		playOnChannel(AudioChannel.Music, levelSelectionMusic, true, AudioEffect.None);
		// Music starts 3.7 seconds into the selection track, each time the selection screen opens.
		audioChannels[(int) AudioChannel.Music].time = 3.7f;

		gui.ShowLevelSelectionGui();
	}
	
	/// <summary>
	/// Runs the tutorial.
	/// </summary>
	public void Tutorial()
	{
		state = State.Tutorial;

		// Place player at start position without activiating him
		player.Reset(true);
		
		// Move boulder to star position
		boulder.Reset();

		// Display level
		levelRenderer.enabled = true;

		gui.ShowTutorialGui();
	}

	/// <summary>
	/// Prepares the selected level for game start.
	/// </summary>
	public void ReadyToPlay()
	{
		state = State.ReadyToPlay;
		
		// Place player at start position without activiating him
		player.Reset(true);
		// Player and boulder reset before the roll-in starts, since Reset puts the boulder back in
		// its waiting state.
		player.Startup();

		// Move boulder to star position
		boulder.Reset();
		boulder.RollIn(CountdownDuration);

		// Initialize HUD
		gui.SetLevelCountdown(1.0f);
		gui.SetLevelCrystalCount(0, levelLogic.TotalCrystals);
		gui.ShowLevelStartGui(
			PlayerData.GetCollectedCrystalsForLevel(levelLogic.LevelId),
			levelLogic.TotalCrystals
			);
		
		// Display level
		levelRenderer.enabled = true;

		// Play audio
		playOnChannel(AudioChannel.Music, inLevelMusic, true, AudioEffect.None);
		// The rumble fades in from silence while the music starts at full volume.
		playOnChannel(AudioChannel.RumbleRock, rumbleRockSound, true, AudioEffect.FadeIn);

		// Initialize countdown
		countdown = CountdownDuration;
		numCrystalsCollected = 0;
	}
	
	/// <summary>
	/// Starts the actual gameplay.
	/// </summary>
	public void Play()
	{
		state = State.Playing;
		
		// Enable player controls
		player.Run();
		boulder.Roll();

		gui.ShowLevelGui();
	}
	
	/// <summary>
	/// Raises the player goal event.
	/// </summary>
	private void player_OnGoal(object sender, EventArgs e)
	{
		// Lock player controls
		state = State.Goal;
		
		// Update teased level
		bool levelUnlocked = false;
		// The next level unlocks only when the just-won level is the newest one reached; replaying
		// older levels does not advance progress.
		if (PlayerData.PlayerLevel == levelLogic.LevelId)
		{
			// Level was still teased; mark next one as new
			PlayerData.SetPlayerLevel(levelLogic.LevelId + 1);
			// PlayerLevel is still raised past the last level, but no unlock is shown for it.
			if (levelLogic.LevelId < LevelLogic.LevelCount)
			{
				levelUnlocked = true;
			}
		}
		
		bool crystalsImproved = false;
		// Only a better crystal count is saved, so the best result per level is kept.
		if (PlayerData.GetCollectedCrystalsForLevel(levelLogic.LevelId) < numCrystalsCollected)
		{
			PlayerData.SaveCrystalsForLevel(levelLogic.LevelId, numCrystalsCollected, levelLogic.TotalCrystals);
			crystalsImproved = true;
		}
		
		boulder.Rollout();
		// The wait of 1.7 s is meant to cover the boulder's roll-out before the result screen
		// shows.
		StartCoroutine(ShowLevelGoalGuiIn(1.7f, crystalsImproved, levelUnlocked, levelLogic.LevelId == LevelLogic.LevelCount));

		// Music
		playOnChannel(AudioChannel.Music, winMusic, false, AudioEffect.None);
	}
	
	/// <summary>
	/// Raises the player death event.
	/// </summary>
	private void player_OnDeath(PlayerLogic sender, PlayerDeathType type)
	{
		// Lock player controls
		state = State.Dead;
		
		// Stop music
		playOnChannel(AudioChannel.Music, deathMusic, false, AudioEffect.None);
		// On death the rumble fades out; on a win it stops only once the boulder has rolled out.
		stopChannel(AudioChannel.RumbleRock, true);
		
		// Animate boulder out
		boulder.RollAway();
		StartCoroutine(ShowLevelDeathGuiIn(1.7f, type, levelLogic.LevelId == LevelLogic.LevelCount));
	}

	/// <summary>
	/// Raises the player's last valid progress event.
	/// </summary>
	private void player_OnLastValidProgress(object sender, EventArgs e)
	{
		playerFinalProgress = player.position.x;
	}

	/// <summary>
	/// Raises the player item collection event, caching the collected item type.
	/// </summary>
	/// <param name='player'>Player character which is collecting an item.</param>
	/// <param name='item'>The item collected by the player.</param>
	private void player_OnItemCollected(PlayerLogic player, LevelElementReference item)
	{
		if (item.Element.isCrystal)
		{
			numCrystalsCollected++;
			gui.SetLevelCrystalCount(numCrystalsCollected, levelLogic.TotalCrystals);
			
			// Play item collect sound
			playOnChannel(AudioChannel.UiOrItemEffects, collectItemSound, false, AudioEffect.None);
		}

		// Every collected item is removed by its start x, whether or not it is a crystal.
		levelLogic.RemoveItem(item.StartX);
	}

	/// <summary>
	/// Raises the boulder rolled out event.
	/// </summary>
	private void boulder_OnRolledOut(object sender, EventArgs e)
	{
		stopChannel(AudioChannel.RumbleRock, false);
	}

	/// <summary>
	/// Raises the level end event and displays the level goal GUI after the specified amount of time.
	/// </summary>
	/// <param name="seconds">The amount of time for which to wait.</param>
	private IEnumerator ShowLevelGoalGuiIn(float seconds, bool crystalsImproved, bool levelUnlocked, bool wasFinalLevel)
	{
		if (OnLevelEnd != null)
		{
			// OnLevelEnd fires before the wait, so Advertisement may show an ad while the boulder
			// is still rolling.
			OnLevelEnd(levelLogic.LevelId, true, wasFinalLevel);
		}

		// Wait some seconds until boulder has rolled out completely
		yield return new WaitForSeconds(seconds);
		
		// Display level goal GUI
		gui.ShowLevelGoalGui(
			numCrystalsCollected,
			levelLogic.TotalCrystals,
			crystalsImproved,
			levelUnlocked,
			wasFinalLevel
			);
	}

	/// <summary>
	/// Displays the level death GUI in the specified amount of time.
	/// </summary>
	/// <param name="seconds">Number of seconds to wait.</param>
	/// <param name="type">Type of the death.</param>
	private IEnumerator ShowLevelDeathGuiIn(float seconds, PlayerDeathType type, bool wasFinalLevel)
	{
		if (OnLevelEnd != null)
		{
			OnLevelEnd(levelLogic.LevelId, false, wasFinalLevel);
		}

		// Wait some seconds until boulder has rolled away
		yield return new WaitForSeconds(seconds);
		// Display level death GUI
		gui.ShowLevelDeathGui(playerFinalProgress, levelLogic.Goal, type);
	}
	
	/// <summary>
	/// Shows the outro on the next frame.
	/// </summary>
	/// <returns>The next frame.</returns>
	private IEnumerator ShowOutroGui()
	{
		// Disable level renderer before any other rendering occurs
		levelRenderer.enabled = false;
		
		// Wait until all rendering in current frame has occurred
		yield return new WaitForEndOfFrame();
		
		// Activate outro GUI
		gui.ShowOutroGui();
	}
	
	/// <summary>
	/// Plays a sound on any audio channel.
	/// </summary>
	/// <param name='audioChannel'>
	/// The audio channel to play the sound on.
	/// </param>
	/// <param name='clip'>
	/// The sound clip to play.
	/// </param>
	/// <param name='looping'>
	/// True if the sound clip should be looping; false otherwise.
	/// </param>
	/// <param name='effect'>
	/// The effect to process on the channel's audio source.
	/// </param>
	private void playOnChannel(AudioChannel audioChannel, AudioClip clip, bool looping, AudioEffect effect)
	{
		AudioSource audioSource = audioChannels[(int) audioChannel];
		// FadeIn starts at silence and Update raises the volume; any other effect starts at full
		// volume.
		audioSource.volume = (effect == AudioEffect.FadeIn)? 0.0f : 1.0f;
		audioSource.clip = clip;
		audioSource.loop = looping;
		audioSource.Play();
		
		audioEffects[(int) audioChannel] = effect;
	}

	/// <summary>
	/// Stops an audio channel.
	/// </summary>
	/// <param name='audioChannel'>
	/// The audio channel to stop.
	/// </param>
	/// <param name='fade'>
	/// Whether to ease the channel's volume out.
	/// </param>
	private void stopChannel(AudioChannel audioChannel, bool fade)
	{
		if (fade)
		{
			// Ease volume out
			audioEffects[(int) audioChannel] = AudioEffect.FadeOut;
		}
		else
		{
			// Stop directly
			audioChannels[(int) audioChannel].Stop();
		}
	}
	
	/// <summary>
	/// The game states of the game (could be replaced by a state machine).
	/// </summary>
	public enum State
	{
		LevelSelection,
		ReadyToPlay,
		Playing,
		Dead,
		Goal,
		Tutorial,
		Outro
	}

	/// <summary>
	/// The audio channels available.
	/// </summary>
	private enum AudioChannel
	{
		/// <summary>
		/// Used for background music.
		/// </summary>
		Music,
		/// <summary>
		/// Used for player environment interaction effects.
		/// </summary>
		PlayerEffects,
		/// <summary>
		/// Used for GUI and item effects.
		/// </summary>
		UiOrItemEffects,
		/// <summary>
		/// Used for rockslide sound.
		/// </summary>
		RumbleRock,
		/// <summary>
		/// Symbol marking the number of available audio channels.
		/// </summary>
		Count
	}

	/// <summary>
	/// The audio fading effects available.
	/// </summary>
	private enum AudioEffect 
	{ 
		None, 
		FadeIn, 
		FadeOut 
	};
}
