// Stand-in for the level renderer: Unity draws the level, the player and the boulder, which is not rebuilt here.
// It holds only what the drawing works from.
using UnityEngine;

/// <summary>
/// Draws the level, the player and the boulder.
/// </summary>
public class LevelRenderer : MonoBehaviour
{
	/// <summary>
	/// The boulder's position.
	/// </summary>
	public Vector3 boulderPosition;

	/// <summary>
	/// The camera's horizontal scroll position.
	/// </summary>
	public float scrollX;
}
