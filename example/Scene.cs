using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// The engine's part for the phonograph scripts: the assets, the scene and prefabs as the editor would hold them,
/// the frames, and what a miner does.
/// </summary>
public class Scene : IDisposable
{
	public static readonly PhonographSong[] Songs = new PhonographSong[PhonographAchievement.MaximumAmountOfRecords];

	private readonly List<GameObject> m_objects = new List<GameObject>();

	public readonly ItemMemory ItemMemory;
	public readonly PhonographMemory Memory;
	public readonly Phonograph Phonograph;
	public readonly GameObject Miner;
	public readonly PhonographCylinder[] Cylinders;
	public DataPhonograph Saved = new DataPhonograph();

	static Scene()
	{
		NetworkServer.active = true;
		var resources = ScriptableObject.CreateInstance<NetworkResources>();
		for (int i = 0; i < Songs.Length; i++)
		{
			Songs[i] = ScriptableObject.CreateInstance<PhonographSong>();
			Songs[i].name = "Song " + (i + 1);
			// Blank placeholder clips, 4 to 12 seconds long at 1000 samples a second
			Songs[i].AudioClip = AudioClip.Create(Songs[i].name, (4 + i) * 1000, 1, 1000, false);
			resources.Items.Add(Songs[i]);
		}
		Resources.Add(nameof(NetworkResources), resources);
		Engine.Start();
	}

	public Scene()
	{
		ItemMemory = Create("ItemMemory", true).AddComponent<ItemMemory>();
		(Phonograph, Memory) = Spawn(null, null);
		Miner = Create("Miner", true);
		Miner.AddComponent<NetworkIdentity>();
		Miner.AddComponent<Collider>();
		Cylinders = Songs.Select(AddCylinder).ToArray();
	}

	public PhonographCylinder AddCylinder(PhonographSong song)
	{
		var cylinder = Create("Cylinder " + song.name, true).AddComponent<PhonographCylinder>();
		cylinder.SetItem(song, 1);
		return cylinder;
	}

	// False when the cylinder is gone
	public bool Pickup(int number)
	{
		var cylinder = Cylinders[number - 1];
		if (!cylinder)
			return false;
		cylinder.gameObject.SendMessage("OnTriggerEnter", Miner.GetComponent<Collider>());
		return true;
	}

	public bool Use(string action) => Phonograph.Actions.Use(action, Miner);

	public void Move(float distance) => Miner.transform.position = new Vector3 { x = distance };

	public void Wait(float seconds) => Engine.Advance(seconds);

	public void Save() => ((IPersistentBehaviourBase<DataPhonograph>)Phonograph).Save(Saved);

	public void Load()
	{
		((IPersistentBehaviour<DataPhonograph>)Phonograph).Load(Saved);
		((IPersistentBehaviourPostLoad)Memory).PostLoad();
	}

	public (Phonograph, PhonographMemory) Join()
	{
		byte[] memoryState = Serialize(Memory);
		byte[] phonographState = Serialize(Phonograph);
		NetworkServer.active = false;
		var copies = Spawn(memoryState, phonographState);
		NetworkServer.active = true;
		return copies;
	}

	public static Phonograph.Slot[] Slots(Phonograph phonograph) => (Phonograph.Slot[])Field("m_slots").GetValue(phonograph);

	public static string State(Phonograph phonograph, PhonographMemory memory)
	{
		var source = phonograph.GetComponent<AudioSource>();
		var slots = Slots(phonograph);
		return $"on={phonograph.IsOn} switching={phonograph.IsSwitching} random={phonograph.PlayRandom} slot={phonograph.CurrentSlot + 1} clip={(source.clip != null ? source.clip.name : "none")} "
			+ $"playing={phonograph.IsPlaying} time={source.GetNormalizedTime():0.000} visuals=[{string.Join(",", Enumerable.Range(1, slots.Length).Where(i => slots[i - 1].Visual.activeSelf))}] "
			+ $"known=[{string.Join(",", Songs.Where(song => memory.KnownSongs.Contains(song)).Select(song => song.name))}] records={Achievements.RecordsCollected.Value}";
	}

	public void Dispose()
	{
		foreach (var gameObject in m_objects)
			if (gameObject)
				UnityEngine.Object.Destroy(gameObject);
	}

	// The memory and the phonograph as their prefabs hold them; a client's copies read the server's state once awake.
	private (Phonograph, PhonographMemory) Spawn(byte[] memoryState, byte[] phonographState)
	{
		var memory = Create("PhonographMemory", false).AddComponent<PhonographMemory>();
		Field("m_itemMemory", typeof(PhonographMemory)).SetValue(memory, ItemMemory);

		var phonograph = Create("Phonograph", false).AddComponent<Phonograph>();
		Field("m_slots").SetValue(phonograph, Songs.Select(song => new Phonograph.Slot { Song = song, Visual = Create("Visual " + song.name, false) }).ToArray());
		Field("m_audioSource").SetValue(phonograph, phonograph.gameObject.AddComponent<AudioSource>());
		Field("m_isOnVisual").SetValue(phonograph, Create("On", false));
		Field("m_playRandomVisual").SetValue(phonograph, Create("Random", false));
		foreach (string name in new[] { "m_switchAnimation", "m_playAnimation" })
		{
			var animation = phonograph.gameObject.AddComponent<SimpleAnimation>();
			animation.enabled = false;
			Field(name).SetValue(phonograph, animation);
		}

		memory.gameObject.SetActive(true);
		if (memoryState != null)
			memory.OnDeserialize(new NetworkReader(memoryState), true);
		phonograph.gameObject.SetActive(true);
		if (phonographState != null)
			phonograph.OnDeserialize(new NetworkReader(phonographState), true);
		return (phonograph, memory);
	}

	private GameObject Create(string name, bool active)
	{
		var gameObject = new GameObject(name);
		gameObject.SetActive(active);
		m_objects.Add(gameObject);
		return gameObject;
	}

	public static FieldInfo Field(string name, Type type = null) => (type ?? typeof(Phonograph)).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic);

	private static byte[] Serialize(NetworkBehaviour behaviour)
	{
		var writer = new NetworkWriter();
		behaviour.OnSerialize(writer, true);
		return writer.ToArray();
	}
}
