using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// The assets that are sent over the network by their place in a list.
/// </summary>
public class NetworkResources : ScriptableObject
{
	public NetworkResourceList<ItemDefinition> Items = new NetworkResourceList<ItemDefinition>();
}

public class NetworkResourceList<T> : List<T> where T : Object
{
	// The place counted from 1; null, which the list does not hold, writes 0 as the end mark.
	public void Serialize(NetworkWriter writer, T item) => writer.Write(IndexOf(item) + 1);

	public bool Deserialize(NetworkReader reader, out T item)
	{
		int index = reader.ReadInt32();
		item = index > 0 ? this[index - 1] : null;
		return index > 0;
	}
}
