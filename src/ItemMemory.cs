using System;
using System.Collections.Generic;
using UnityEngine.Networking;

/// <summary>
/// The items that the miners know.
/// </summary>
public class ItemMemory : NetworkBehaviour
{
	private HashSet<ItemDefinition> m_knownItems = new HashSet<ItemDefinition>();

	public static ItemMemory Instance => TrackingHandler<ItemMemory>.Instance;

	public event Action<ItemDefinition> ItemAdded;

	public HashSetReader<ItemDefinition> KnownItems => m_knownItems;

	public void AddKnownItem(ItemDefinition item)
	{
		if (m_knownItems.Add(item))
		{
			ItemAdded?.Invoke(item);
		}
	}

	private void OnEnable()
	{
		TrackingHandler<ItemMemory>.AddInstance(this);
	}

	private void OnDisable()
	{
		TrackingHandler<ItemMemory>.RemoveInstance(this);
	}
}
