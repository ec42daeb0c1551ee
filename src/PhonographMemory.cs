using UnityEngine;
using UnityEngine.Networking;
using System;
using System.Collections.Generic;

/// <summary>
/// The PhonographMemory tracks the known songs for all phonographs. The known songs are based on all known items,
/// it filters only for PhonographSong and keeps distinct ones only.
/// </summary>
public class PhonographMemory : NetworkBehaviour, IPersistentBehaviourPostLoad
{
	/// <summary>
	/// RPC to add song to client after it was added on server.
	/// </summary>
	private static readonly RpcCall<PhonographMemory, PhonographSong> m_addSongRpc = new RpcCall<PhonographMemory, PhonographSong>((comp, data) => comp.OnRpcAddSong(data), true, 0, 0);

	[NotNull]
	[SerializeField]
	private ItemMemory m_itemMemory;
	/// <summary>
	/// Initial capacity is 256.
	/// </summary>
	private HashSet<PhonographSong> m_knownSongs = new HashSet<PhonographSong>(256);
	
	private void OnRpcAddSong(PhonographSong item)
	{
		m_knownSongs.Add(item);
		// Also used by OnDeserialize, so a full sync fires SongAdded on clients for every song
		// again.
		SongAdded?.Invoke(this, item);
	}
	
	public static PhonographMemory Instance
	{
		get
		{
			return TrackingHandler<PhonographMemory>.Instance;
		}
	}
	
	public static event Action<PhonographMemory, PhonographSong> SongAdded;
	
	public HashSetReader<PhonographSong> KnownSongs
	{
		get
		{
			return m_knownSongs;
		}
	}

	private void OnEnable()
	{
		TrackingHandler<PhonographMemory>.AddInstance(this);
		m_itemMemory.ItemAdded += OnItemAdded;
		
		// Rebuild initially on server and sync to client
		if (NetworkServer.active)
		{
			// Only the server rebuilds from item memory; clients receive the set through
			// serialization and the add-song RPC.
			RebuildKnownSongs();
			SetDirtyBit(0xFFFFFFFF);
		}
	}
	
	private void OnDisable()
	{
		m_itemMemory.ItemAdded -= OnItemAdded;
		TrackingHandler<PhonographMemory>.RemoveInstance(this);
	}

	public override bool OnSerialize(NetworkWriter writer, bool initialState)
	{
		foreach (var song in m_knownSongs)
		{
			RuntimeAssetCache<NetworkResources>.Instance.Items.Serialize(writer, song);
		}
		// A null entry terminates the list; OnDeserialize reads until Deserialize returns false.
		RuntimeAssetCache<NetworkResources>.Instance.Items.Serialize(writer, null);
		return true;
	}

	public override void OnDeserialize(NetworkReader reader, bool initialState)
	{
		m_knownSongs.Clear();
		
		while (RuntimeAssetCache<NetworkResources>.Instance.Items.Deserialize(reader, out ItemDefinition item))
		{
			OnRpcAddSong((PhonographSong)item);
		}
	}
	
	private void RebuildKnownSongs()
	{
		m_knownSongs.Clear();

		foreach (ItemDefinition item in m_itemMemory.KnownItems)
		{
			if (item is PhonographSong song && m_knownSongs.Add(song))
			{
				SongAdded?.Invoke(this, song);
			}
		}
	}
	
	private void OnItemAdded(ItemDefinition item)
	{
		if (NetworkServer.active)
		{
			if (item is PhonographSong song && m_knownSongs.Add(song))
			{
				// The event fires locally on the server and the RPC repeats it on clients, since
				// item memory is not synced after initialization.
				SongAdded?.Invoke(this, song);
				m_addSongRpc.CallRpc(this, song);
			}
		}
	}

	void IPersistentBehaviourPostLoad.PostLoad()
	{
		// After loading, item memory may hold songs added without ItemAdded events, so the set is
		// rebuilt from scratch.
		RebuildKnownSongs();
	}
}
