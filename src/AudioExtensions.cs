using UnityEngine;

public static class AudioExtensions
{
	/// <summary>
	/// The position as a fraction of the clip.
	/// </summary>
	public static float GetNormalizedTime(this AudioSource source) => source.clip == null ? 0f : (float)source.timeSamples / source.clip.samples;

	public static int GetTimeSamples(this AudioClip clip, float normalizedTime) => (int)System.Math.Round(normalizedTime * clip.samples);
}
