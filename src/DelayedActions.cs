using System;
using System.Collections.Generic;
using UnityEngine;

public static class ComponentExtensions
{
	/// <summary>
	/// Runs action on the component once delay seconds of game time have passed.
	/// </summary>
	public static void OnUpdate<T>(this T component, float delay, Action<T> action) where T : Component
	{
		var actions = component.GetComponent<DelayedActions>() ?? component.gameObject.AddComponent<DelayedActions>();
		actions.Add(Time.time + delay, () => action(component));
	}
}

/// <summary>
/// Runs the actions of OnUpdate, in a behaviour of its own so that they run while the component is disabled.
/// </summary>
public class DelayedActions : MonoBehaviour
{
	private readonly List<(float Time, Action Action)> m_actions = new List<(float, Action)>();

	public void Add(float time, Action action) => m_actions.Add((time, action));

	private void Update()
	{
		foreach (var entry in m_actions.FindAll(entry => entry.Time <= Time.time))
		{
			m_actions.Remove(entry);
			entry.Action();
		}
	}
}
