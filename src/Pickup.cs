using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// An amount of an item lying in the world, picked up by what enters its trigger.
/// </summary>
public abstract class Pickup : NetworkBehaviour
{
	[SerializeField]
	private ItemDefinition m_item;

	[SerializeField]
	private int m_itemAmount;

	public ItemDefinition Item => m_item;

	public int ItemAmount => m_itemAmount;

	/// <summary>
	/// Sets what lies here; an amount of 0 destroys the pickup.
	/// </summary>
	public void SetItem(ItemDefinition item, int amount)
	{
		m_item = item;
		m_itemAmount = amount;
		if (amount == 0)
		{
			Destroy(gameObject);
		}
	}

	protected abstract void ServerPickup(GameObject picker);

	private void OnTriggerEnter(Collider other)
	{
		if (NetworkServer.active)
		{
			ServerPickup(other.gameObject);
		}
	}
}
