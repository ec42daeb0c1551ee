using UnityEngine;

/// <summary>
/// Tracks the highest amount of songs that was ever known. This way progress is never lost, even if some songs are lost.
/// </summary>
public static class PhonographAchievement
{
	public const int MaximumAmountOfRecords = 9;
	
	[RuntimeInitializeOnLoadMethod]
	private static void Init()
	{
		// Once completed the handler is never subscribed, so progress is no longer tracked in this
		// session.
		if (!Achievements.CollectRecords.IsCompleted)
		{
			PhonographMemory.SongAdded += SongAdded;
		}
	}

	private static void SongAdded(PhonographMemory memory, PhonographSong song)
	{
		if (Achievements.RecordsCollected.TryGetValue(out int oldRecordAmount))
		{
			// Progress only grows, so losing songs later never lowers the recorded amount.
			if (oldRecordAmount < memory.KnownSongs.Count)
			{
				Achievements.RecordsCollected.Value = memory.KnownSongs.Count;
				Achievements.CollectRecords.AutoProgress(oldRecordAmount, memory.KnownSongs.Count, MaximumAmountOfRecords, 1);
			}
		}
	}
}
