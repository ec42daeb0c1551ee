using System.Collections.Generic;

/// <summary>
/// A read-only view of a HashSet.
/// </summary>
public struct HashSetReader<T>
{
	public static readonly HashSetReader<T> Empty = new HashSet<T>();

	private HashSet<T> m_set;

	public int Count => m_set.Count;

	public bool Contains(T item) => m_set.Contains(item);

	public HashSet<T>.Enumerator GetEnumerator() => m_set.GetEnumerator();

	public static implicit operator HashSetReader<T>(HashSet<T> set) => new HashSetReader<T> { m_set = set };
}
