/// <summary>
/// The saved state of a Phonograph.
/// </summary>
public class DataPhonograph
{
	public int CurrentSlot;
	public bool IsOn;
	public bool PlayRandom;
	public float NormalizedTime;
}
