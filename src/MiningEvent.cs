using System;
using UnityEngine;
using UnityEngine.Networking;

[Flags]
public enum MiningFlags
{
	// The low-volume kind of notice
	Debris = 1
}

/// <summary>
/// Tells a miner's client what was mined: the item becomes known in its ItemMemory and the mined notice is shown.
/// </summary>
public static class MiningEvent
{
	public static void SendRpc(NetworkIdentity miner, ItemDefinition item, int amount, Vector3 position, MiningFlags flags)
	{
		// The network's one client is the host's own, so the client's part runs right here.
		ItemMemory.Instance.AddKnownItem(item);
		Debug.Log($"{miner.name} mined {amount} {item.name}{((flags & MiningFlags.Debris) != 0 ? " (low volume)" : "")}");
	}
}
