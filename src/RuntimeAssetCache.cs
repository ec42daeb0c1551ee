using UnityEngine;

/// <summary>
/// The asset of type T, loaded from Resources by the type's name once and kept.
/// </summary>
public static class RuntimeAssetCache<T> where T : Object
{
	private static T m_instance;

	public static T Instance => m_instance ?? (m_instance = Resources.Load<T>(typeof(T).Name));
}
