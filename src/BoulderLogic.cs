using UnityEngine;
using System;

/// <summary>
/// The boulder component contains the animated rolling boulder and logic to move it.
/// </summary>
public class BoulderLogic : MonoBehaviour 
{
	/// <summary>
	/// A value indicating whether the camera scrolling should ease out at the end.
	/// </summary>
	public bool letScrollEaseOut;

	/// <summary>
	/// Boulder brake acceleration.
	/// </summary>
	public float boulderBrakeAccel = 8.0f;

	/// <summary>
	/// Scroll ease out acceleration.
	/// </summary>
	public float scrollEaseOutAccel = 12.0f;

	/// <summary>
	/// Raised when the boulder has come to a halt.
	/// </summary>
	public event EventHandler OnRolledOut;
	
	/// <summary>
	/// The current boulder state.
	/// </summary>
	private BoulderState state;

	/// <summary>
	/// The level renderer controlling the boulder.
	/// </summary>
	private LevelRenderer levelRenderer;

	/// <summary>
	/// The player logic component.
	/// </summary>
	private PlayerLogic player;

	/// <summary>
	/// The boulder velocity.
	/// </summary>
	private float xVel = 0.0f;

	/// <summary>
	/// The camera velocity.
	/// </summary>
	private float xVelCamera = 0.0f;

	/// <summary>
	/// The horizontal scroll velocity.
	/// </summary>
	private float scrollXVel = 0.0f;

	/// <summary>
	/// The point in time when the roll-in started.
	/// </summary>
	private float startTime = -1.0f;

	/// <summary>
	/// The expected duration of the roll-in.
	/// </summary>
	private float rollinDuration = 0.0f;


	/// <summary>
	/// Initializes this instance.
	/// </summary>
	void Start () 
	{
		levelRenderer = GetComponent<LevelRenderer>();		
		player = GetComponent<PlayerLogic>();

		Reset();
	}
	
	/// <summary>
	/// Updates the boulder.
	/// </summary>
	void Update () 
	{
		// Adjust position according to current state and speed
		switch (state)
		{
		// Boulder is at rest
		case BoulderState.Wait:
			break;

		// Boulder is rolling in slowly
		case BoulderState.RollIn:
			float dt = Time.time - startTime;
			float blend = dt / rollinDuration;
			// Linear blend from 5 units behind the player to the player's x over rollinDuration;
			// e.g. halfway in, with the player at 20, the boulder sits at 17.5. After the duration
			// it overshoots unless the state changes.
			levelRenderer.boulderPosition.x = blend * player.position.x + (1f - blend) * (player.position.x - 5f);
			break;
		
		// Boulder is rolling alongside the player
		case BoulderState.Roll:
			// While rolling, the boulder copies the player's speed each frame, so the gap left by
			// roll-in stays constant.
			xVel = player.speed;
			levelRenderer.boulderPosition.x += Time.deltaTime * xVel;
			float diff = levelRenderer.scrollX - levelRenderer.boulderPosition.x;
			// The camera is only pulled forward, never back: scrollX follows the boulder once the
			// boulder passes it.
			if (diff <= 0.0f)
			{
				// Camera is attached to boulder horizontally
				levelRenderer.scrollX = levelRenderer.boulderPosition.x;
			}
			break;

		// Player has stopped moving
		case BoulderState.Rollout:
			levelRenderer.boulderPosition.x += Time.deltaTime * xVel;

			if (letScrollEaseOut)
			{
				levelRenderer.scrollX += Time.deltaTime * scrollXVel;
			}
			else
			{
				levelRenderer.scrollX = levelRenderer.boulderPosition.x;
			}

			// Both velocities decay linearly; e.g. starting at speed 8 with brake 8, the boulder
			// stops after one second.
			xVel -= boulderBrakeAccel * Time.deltaTime;
			scrollXVel -= scrollEaseOutAccel * Time.deltaTime;
			if (xVel < 0.0f)
			{
				// Boulder has rolled out
				xVel = 0.0f;
				// OnRolledOut fires on every frame after the boulder stops, since the state stays
				// Rollout and xVel is clamped back to zero each frame.
				if (OnRolledOut != null)
				{
					OnRolledOut(this, null);
				}
			}

			if (scrollXVel < 0.0f)
			{
				scrollXVel = 0.0f;
			}
			break;
		
		// Player has died
		case BoulderState.RollAway:
			// xVel is not braked here, so after a death the boulder keeps its last speed while
			// only the camera eases to a stop.
			levelRenderer.boulderPosition.x += Time.deltaTime * xVel;

			// Keep moving
			levelRenderer.scrollX += Time.deltaTime * scrollXVel;

			scrollXVel -= scrollEaseOutAccel * Time.deltaTime;
			if (scrollXVel < 0.0f)
			{
				scrollXVel = 0.0f;
			}
			break;
		}
	}
	
	/// <summary>
	/// Resets the boulder to its initial state.
	/// </summary>
	public void Reset()
	{
		// Reset reads levelRenderer and player, so it must run after Start has fetched them;
		// GameController calls it later than this Start.
		state = BoulderState.Wait;

		// Place boulder at intro position
		levelRenderer.boulderPosition = new Vector3(player.introPositionX, 0.0f, 0.0f);

		// Camera is initially attached to player horizontally
		levelRenderer.scrollX = player.startPositionX;
		// Both velocities start at the player's current speed, which Rollout and RollAway then
		// brake from.
		xVel = player.speed;
		scrollXVel = player.speed;
	}
	
	/// <summary>
	/// Places the boulder at an appropriate position to start the game and begins roll-in.
	/// </summary>
	/// <param name='duration'>
	/// Expected duration of the roll-in.
	/// </param>
	public void RollIn(float duration)
	{
		// A repeated call while rolling in is ignored so the start time and the interpolation are
		// not restarted.
		if (state == BoulderState.RollIn)
		{
			return;
		}

		state = BoulderState.RollIn;
		startTime = Time.time;
		rollinDuration = duration;
	}
	
	/// <summary>
	/// Connects the boulder to the player in its current position to roll towards it.
	/// </summary>
	public void Roll()
	{
		state = BoulderState.Roll;
	}
	
	/// <summary>
	/// Starts rolling out when the player has stopped moving.
	/// </summary>
	public void Rollout()
	{
		state = BoulderState.Rollout;
	}
	
	/// <summary>
	/// Make the boulder roll away in order to start a new game.
	/// </summary>
	public void RollAway()
	{
		state = BoulderState.RollAway;
	}

	/// <summary>
	/// The states of the boulder.
	/// </summary>
	private enum BoulderState
	{
		Wait,
		RollIn,
		Roll,
		Rollout,
		RollAway
	}
}
