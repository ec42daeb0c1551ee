using System.Collections.Generic;

/// <summary>
/// Tracks the enabled instances of T; Instance is the one enabled last.
/// </summary>
public static class TrackingHandler<T> where T : class
{
	private static readonly List<T> m_instances = new List<T>();

	public static T Instance => m_instances.Count > 0 ? m_instances[m_instances.Count - 1] : null;

	public static void AddInstance(T instance) => m_instances.Add(instance);

	public static void RemoveInstance(T instance) => m_instances.Remove(instance);
}
