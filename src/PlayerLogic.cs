using UnityEngine;
using System;

/// <summary>
/// Handles the player's death.
/// </summary>
public delegate void PlayerDeathHandler(PlayerLogic sender, PlayerDeathType type);

/// <summary>
/// Handles an item collected by the player.
/// </summary>
public delegate void PlayerCollectedItemHandler(PlayerLogic player, LevelElementReference item);

/// <summary>
/// The states of the player.
/// </summary>
public enum PlayerState
{
	Idle,
	Startup,
	Running,
	Jumping,
	Crouching,
	Falling,
	Dead,
	Goal
}

/// <summary>
/// The ways the player dies.
/// </summary>
public enum PlayerDeathType
{
	Fell,
	Crushed
}

/// <summary>
/// The player runs through the level, jumps and crouches on input and meets the level's elements.
/// </summary>
public class PlayerLogic : MonoBehaviour
{
	/// <summary>
	/// Where the boulder waits, behind the start.
	/// </summary>
	public float introPositionX = -4.0f;

	/// <summary>
	/// Where the player starts.
	/// </summary>
	public float startPositionX = 2.0f;

	/// <summary>
	/// The running speed in units per second.
	/// </summary>
	public float runSpeed = 6.0f;

	/// <summary>
	/// The upward speed at the start of a jump.
	/// </summary>
	public float jumpSpeed = 10.0f;

	/// <summary>
	/// The gravity acceleration.
	/// </summary>
	public float gravity = 30.0f;

	/// <summary>
	/// The sound played when jumping.
	/// </summary>
	public AudioClip jumpSound;

	/// <summary>
	/// The audio channel the player plays his sounds on.
	/// </summary>
	public AudioSource audioSource;

	/// <summary>
	/// The player's state.
	/// </summary>
	public PlayerState state;

	/// <summary>
	/// The player's position; y 0 is the ground.
	/// </summary>
	public Vector3 position;

	/// <summary>
	/// The running speed now.
	/// </summary>
	public float speed;

	/// <summary>
	/// Raised when the player runs into a gap or an obstacle, at the last position he reached.
	/// </summary>
	public event EventHandler OnLastValidProgress;

	/// <summary>
	/// Raised when the player has died.
	/// </summary>
	public event PlayerDeathHandler OnDeath;

	/// <summary>
	/// Raised when the player has reached the goal.
	/// </summary>
	public event EventHandler OnGoal;

	/// <summary>
	/// Raised when the player runs over an item.
	/// </summary>
	public event PlayerCollectedItemHandler OnItemCollected;

	/// <summary>
	/// The level logic component.
	/// </summary>
	private LevelLogic levelLogic;

	/// <summary>
	/// The vertical speed.
	/// </summary>
	private float ySpeed;

	/// <summary>
	/// Initializes this instance.
	/// </summary>
	void Start()
	{
		levelLogic = GetComponent<LevelLogic>();
	}

	/// <summary>
	/// Places the player standing on the ground at the start position.
	/// </summary>
	/// <param name="idle">True to keep him standing; false to let him run at once.</param>
	public void Reset(bool idle)
	{
		position = new Vector3(startPositionX, 0.0f, 0.0f);
		state = PlayerState.Idle;
		speed = 0.0f;
		if (!idle)
		{
			Run();
		}
	}

	/// <summary>
	/// Gets the player ready while the boulder rolls in.
	/// </summary>
	public void Startup()
	{
		state = PlayerState.Startup;
	}

	/// <summary>
	/// Lets the player run.
	/// </summary>
	public void Run()
	{
		state = PlayerState.Running;
		speed = runSpeed;
	}

	/// <summary>
	/// Moves the player and lets him meet the element under him.
	/// </summary>
	void Update()
	{
		if (state != PlayerState.Running && state != PlayerState.Jumping && state != PlayerState.Crouching && state != PlayerState.Falling)
		{
			return;
		}

		// Input
		if (state == PlayerState.Running && Input.GetKeyDown(KeyCode.Space))
		{
			state = PlayerState.Jumping;
			ySpeed = jumpSpeed;
			audioSource.clip = jumpSound;
			audioSource.Play();
		}
		else if (state == PlayerState.Running && Input.GetKey(KeyCode.DownArrow))
		{
			state = PlayerState.Crouching;
		}
		else if (state == PlayerState.Crouching && !Input.GetKey(KeyCode.DownArrow))
		{
			state = PlayerState.Running;
		}

		// Movement
		position.x += speed * Time.deltaTime;
		if (state == PlayerState.Jumping || state == PlayerState.Falling)
		{
			ySpeed -= gravity * Time.deltaTime;
			position.y += ySpeed * Time.deltaTime;
		}
		if (state == PlayerState.Falling)
		{
			// Dies once a little below the ground
			if (position.y < -1.0f)
			{
				die(PlayerDeathType.Fell);
			}
			return;
		}
		if (state == PlayerState.Jumping && position.y <= 0.0f)
		{
			position.y = 0.0f;
			state = PlayerState.Running;
		}

		if (position.x >= levelLogic.Goal)
		{
			state = PlayerState.Goal;
			if (OnGoal != null)
			{
				OnGoal(this, null);
			}
			return;
		}

		// Level element under the player
		LevelElementReference reference = levelLogic.GetElementAt(position.x);
		if (reference == null)
		{
			return;
		}
		LevelElement element = reference.Element;
		if (element.isItem)
		{
			if (OnItemCollected != null)
			{
				OnItemCollected(this, reference);
			}
		}
		else if (element.isGap && state != PlayerState.Jumping)
		{
			raiseLastValidProgress();
			state = PlayerState.Falling;
			ySpeed = 0.0f;
		}
		else if ((element.isRock && state != PlayerState.Jumping) || (element.isBeam && state != PlayerState.Crouching))
		{
			raiseLastValidProgress();
			die(PlayerDeathType.Crushed);
		}
	}

	/// <summary>
	/// Raises the last valid progress event.
	/// </summary>
	private void raiseLastValidProgress()
	{
		if (OnLastValidProgress != null)
		{
			OnLastValidProgress(this, null);
		}
	}

	/// <summary>
	/// Stops the player dead and raises the death event.
	/// </summary>
	/// <param name="type">Type of the death.</param>
	private void die(PlayerDeathType type)
	{
		speed = 0.0f;
		state = PlayerState.Dead;
		if (OnDeath != null)
		{
			OnDeath(this, type);
		}
	}
}
