using UnityEngine;

/// <summary>
/// The game's achievements and stats. The platform's stats service behind them is not rebuilt: values live in
/// memory for the run.
/// </summary>
public static class Achievements
{
	public static readonly Achievement CollectRecords = new Achievement("Collect Records");
	public static readonly Stat RecordsCollected = new Stat();
}

public class Achievement
{
	private readonly string m_name;

	public Achievement(string name)
	{
		m_name = name;
	}

	public bool IsCompleted { get; private set; }

	/// <summary>
	/// Shows progress each time the value passes a multiple of step, and completes the achievement at max.
	/// </summary>
	public void AutoProgress(int oldValue, int newValue, int max, int step)
	{
		if (newValue >= max)
		{
			IsCompleted = true;
			Debug.Log($"Achievement completed: {m_name}");
		}
		else if (newValue / step > oldValue / step)
		{
			Debug.Log($"Achievement progress: {m_name} {newValue}/{max}");
		}
	}
}

public class Stat
{
	public int Value { get; set; }

	public bool TryGetValue(out int value)
	{
		value = Value;
		return true;
	}
}
