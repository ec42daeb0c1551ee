using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// The physical version of a PhonographSong. It immediately gets picked up by the first person colliding.
/// This is a variation of the normal Pickup behaviour.
/// </summary>
public class PhonographCylinder : Pickup
{
	protected override void ServerPickup(GameObject picker)
	{
		// Add item as known item
		var memory = ItemMemory.Instance;
		// The RPC is sent only for a newly known item, so picking up a duplicate sends nothing.
		if (!memory.KnownItems.Contains(Item))
		{
			memory.AddKnownItem(Item);
			
			// Reuse low volume mining event to send song addition to client (ItemMemory is only automatically synchronized on initialization, adding later by RPC)
			MiningEvent.SendRpc(picker.GetComponent<NetworkIdentity>(), Item, ItemAmount, picker.transform.position, MiningFlags.Debris);
		}
		
		// Destroy object
		SetItem( Item, 0);
	}
}
