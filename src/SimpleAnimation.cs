using UnityEngine;

/// <summary>
/// Plays an animation while enabled. Its art is not here, so only its time is kept.
/// </summary>
public class SimpleAnimation : MonoBehaviour
{
	private float m_time;

	/// <summary>
	/// Plays the animation from the start.
	/// </summary>
	public void Restart() => m_time = 0f;

	private void Update() => m_time += Time.deltaTime;
}
