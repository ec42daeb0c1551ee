using UnityEngine;

/// <summary>
/// The PhonographSong data stores the music. It extends the normal ItemDefinition by an AudioClip.
/// </summary>
[CreateAssetMenu(menuName = "Items/Phonograph Song")]
public class PhonographSong : ItemDefinition
{
	[NotNull]
	public AudioClip AudioClip;
}
