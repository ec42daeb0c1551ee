using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The actions of one target, used by a GameObject.
/// </summary>
public class UseActionList
{
	private readonly Func<string, GameObject, bool> m_use;

	public UseActionList(Func<string, GameObject, bool> use)
	{
		m_use = use;
	}

	/// <summary>
	/// Runs the named action when each of its conditions holds for the user, and says whether it ran.
	/// </summary>
	public bool Use(string name, GameObject user) => m_use(name, user);
}

/// <summary>
/// The actions of a kind of target by name, each with the conditions under which it may be used.
/// </summary>
public class UseActionList<T> : IEnumerable
{
	private readonly Dictionary<string, (UseConditionList<T> Conditions, Action<T> Action)> m_actions = new Dictionary<string, (UseConditionList<T>, Action<T>)>();

	public void Add(string name, UseConditionList<T> conditions, Action<T> action) => m_actions.Add(name, (conditions, action));

	public UseActionList With(T target)
	{
		return new UseActionList((name, user) =>
		{
			if (!m_actions.TryGetValue(name, out var entry) || !entry.Conditions.TrueForAll(condition => condition(target, user)))
				return false;
			entry.Action(target);
			return true;
		});
	}

	IEnumerator IEnumerable.GetEnumerator() => m_actions.Keys.GetEnumerator();
}

public class UseConditionList<T> : List<Func<T, GameObject, bool>>
{
}

public static class UseConditions
{
	// The user stands within distance of the target.
	public static Func<T, GameObject, bool> IsNear<T>(float distance, Func<T, Transform> transform)
	{
		return (target, user) => Vector3.Distance(transform(target).position, user.transform.position) <= distance;
	}
}
