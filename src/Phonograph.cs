using UnityEngine;
using UnityEngine.Networking;
using System;

/// <summary>
/// The Phonograph is the main music player. When activated it can play any PhonographSong that was
/// stored in the PhonographMemory.
/// </summary>
public class Phonograph : NetworkActionBehaviour, IPersistentBehaviour<DataPhonograph>
{
	/// <summary>
	/// A Slot contains a Song and it own visual. When the song is part of the memory the visual will become visible.
	/// With this method songs can be preplaced for given positions and effectively act as a sort of playlist.
	/// </summary>
	[Serializable]
	public struct Slot
	{
		[NotNull]
		public PhonographSong Song;
		
		[NotNull]
		[Tooltip("Visual object enabled when Song is known")]
		public GameObject Visual;

		// The following members don't need to be serialized
		[NonSerialized]
		public bool IsKnown;
	}
	
	/// <summary>
	/// The array length caps playback at nine slots, matching the nine PlaySlot actions and the
	/// 5-bit slot index sent over the network.
	/// </summary>
	[SerializeField]
	private Slot[] m_slots = new Slot[PhonographAchievement.MaximumAmountOfRecords];
	private static UseConditionList<Phonograph> m_conditions;
	private static UseActionList<Phonograph> m_actions;
	
	[NotNull]
	[SerializeField]
	private AudioSource m_audioSource;
	
	[NotNull]
	[SerializeField]
	[Tooltip("GameObject enabled when phonograph is turned on")]
	private GameObject m_isOnVisual;
	
	[NotNull]
	[SerializeField]
	[Tooltip("GameObject enabled when random mode is active")]
	private GameObject m_playRandomVisual;
	
	[NotNull]
	[SerializeField]
	[Tooltip("The switch song animation")]
	private SimpleAnimation m_switchAnimation;

	[NotNull]
	[SerializeField]
	[Tooltip("The play song animation")]
	private SimpleAnimation m_playAnimation;
	
	[SerializeField]
	[Tooltip("The length of the switch animation")]
	private float m_switchLength = 2.0f;
	
	[SerializeField]
	[Tooltip("The length of the start playing animation")]
	private float m_startPlayLength = 1.0f;
	
	private bool m_isOn;
	private bool m_isSwitching;
	private bool m_playRandom;
	
	private int m_currentSlot;
	private int m_knownSongCount;

	[Display]
	public bool IsOn
	{
		get
		{
			return m_isOn;
		}
		private set
		{
			if (m_isOn != value)
			{
				m_isOn = value;
				// The component is only enabled while on, so Update's auto-advance and
				// empty-memory check only run while the phonograph is on.
				enabled = value;
				SetDirtyBit(0xFFFFFFFF);
			}
		}
	}

	[Display]
	public bool PlayRandom
	{
		get
		{
			return m_playRandom;
		}
		private set
		{
			if (m_playRandom != value)
			{
				m_playRandom = value;
				m_playRandomVisual.SetActive(m_playRandom);
				SetDirtyBit(0xFFFFFFFF);
			}
		}
	}

	[Display]
	public int CurrentSlot
	{
		get
		{
			return m_currentSlot;
		}
		private set
		{
			if (m_currentSlot != value)
			{
				m_currentSlot = value;
				SetDirtyBit(0xFFFFFFFF);
			}
		}
	}

	[Display]
	public bool IsSwitching
	{
		get
		{
			return m_isSwitching;
		}
		private set
		{
			if (m_isSwitching != value)
			{
				m_isSwitching = value;
				SetDirtyBit(0xFFFFFFFF);
			}
		}
	}

	[Display]
	public bool IsPlaying
	{
		get
		{
			return m_audioSource.isPlaying;
		}
	}
	
	/// <summary>
	/// Available actions for the Phonograph while being used.
	/// </summary>
	public override UseActionList Actions
	{
		get
		{
			return m_actions.With(this);
		}
	}
	
	static Phonograph()
	{
		m_conditions = new UseConditionList<Phonograph>
		{
			// Require being near the phonograph
			UseConditions.IsNear<Phonograph>(9f, x => x.transform)
		};
		
		// The various actions a miner would want to use
		m_actions = new UseActionList<Phonograph>
		{
			{ "TogglePlay", m_conditions, s => s.TogglePlay()},
			{ "NextSong", m_conditions, s => s.PlayNext(true)},
			{ "PreviousSong", m_conditions, s => s.PlayNext(false)},
			{ "ChangePlayMode", m_conditions, s => s.SwitchPlayMode()},
			{ "PlaySlot 1", m_conditions, s => s.PlaySlot(0)},
			{ "PlaySlot 2", m_conditions, s => s.PlaySlot(1)},
			{ "PlaySlot 3", m_conditions, s => s.PlaySlot(2)},
			{ "PlaySlot 4", m_conditions, s => s.PlaySlot(3)},
			{ "PlaySlot 5", m_conditions, s => s.PlaySlot(4)},
			{ "PlaySlot 6", m_conditions, s => s.PlaySlot(5)},
			{ "PlaySlot 7", m_conditions, s => s.PlaySlot(6)},
			{ "PlaySlot 8", m_conditions, s => s.PlaySlot(7)},
			{ "PlaySlot 9", m_conditions, s => s.PlaySlot(8)}
		};
	}
	
	private void Awake()
	{
		// Init known songs
		RebuildKnownSongs();
		
		// Subscribe to changes in the memory
		PhonographMemory.SongAdded += OnSongAdded;
	}
	
	private void OnDestroy()
	{
		PhonographMemory.SongAdded -= OnSongAdded;
	}

	private void Update()
	{
		if (NetworkServer.active)
		{
			// After we stopped playing we check again if songs are known and should continue to play.
			if (m_knownSongCount == 0)
			{
				IsOn = false;
				return;
			}
			// Waiting for the switch to finish keeps a clip that has not started yet from counting
			// as ended and skipping straight on.
			if (!m_isSwitching && m_isOn && !m_audioSource.isPlaying)
			{
				PlayNext(true);
			}
		}
	}
	
	public override bool OnSerialize(NetworkWriter writer, bool initialState)
	{
		
		// Layout is 5 bits slot, 3 flag bits, 16 bits of normalized time, and OnDeserialize must
		// read them in the same order.
		var data = new SmallBitFieldBuffer();
		
		data.Write(CurrentSlot, 5);
		data.Write(IsSwitching);
		data.Write(PlayRandom);
		data.Write(IsOn);
		
		// Time is sent as a fraction of the clip, so 16 bits give steps of about 1/65535 of the
		// song whatever its length.
		data.WriteUNorm(m_audioSource.GetNormalizedTime(), 16);
		
		// This method is now responsible for writing out the values
		writer.WriteBitField(data, 3); //data should be 24 bits in total.
		return true;
	}

	public override void OnDeserialize(NetworkReader reader, bool initialState)
	{
		var data = reader.ReadBitField(3);
		
		// The previous flags are captured before being overwritten so UpdatePlayback can tell a
		// fresh start, a stop and the end of a switch apart.
		bool wasOn = IsOn;
		bool wasSwitching = IsSwitching;

		// CurrentSlot is set before UpdatePlayback, which reads the clip of the new slot.
		CurrentSlot = data.Read(5);
		IsSwitching = data.Read();
		PlayRandom = data.Read();
		IsOn = data.Read();
		
		var normalizedTime = data.ReadUNorm(16);

		UpdatePlayback(normalizedTime, wasOn, wasSwitching);
	}
	
	private void RebuildKnownSongs()
	{
		m_knownSongCount = 0;
		
		// Get known songs from memory if it exists
		HashSetReader<PhonographSong> knownSongs = PhonographMemory.Instance != null ? PhonographMemory.Instance.KnownSongs : HashSetReader<PhonographSong>.Empty;
		
		// Iterate over slots
		for (int i = 0; i < m_slots.Length; ++i)
		{
			// Get slot by ref to avoid copying the struct
			ref Slot slot = ref m_slots[i];
			
			// Check if we know the song
			slot.IsKnown = knownSongs.Contains(slot.Song);
			
			// Set visibility of visual child accordingly
			slot.Visual.SetActive(slot.IsKnown);
			
			// Remember how many songs are known
			m_knownSongCount += slot.IsKnown ? 1 : 0;
		}
	}

	private void OnSongAdded(PhonographMemory memory, PhonographSong song)
	{
		for (int i = 0; i < m_slots.Length; i++)
		{
			// Get slot by ref to avoid copying the struct
			ref Slot slot = ref m_slots[i];
			
			// Only the first slot holding the song is marked; if the same song sits in two slots,
			// the second stays unknown until RebuildKnownSongs runs.
			if (slot.Song == song && !slot.IsKnown)
			{
				slot.IsKnown = true;
				
				// Set visibility of visual child accordingly
				slot.Visual.SetActive(true);

				m_knownSongCount += 1;
				
				break;
			}
		}
		
		UpdateVisuals();
	}

	private void SwitchPlayMode()
	{
		PlayRandom = !PlayRandom;
		m_playRandomVisual.SetActive(PlayRandom);
	}

	private void SetNextSlot(bool forward)
	{
		// If no song is known we can't really do anything here
		if (m_knownSongCount > 0)
		{
			int direction = forward ? 1 : -1;
			
			// Set random count if in random mode, note that currently playing song may be chosen
			int randomCount = PlayRandom && m_knownSongCount > 1 ? UnityEngine.Random.Range(1, m_knownSongCount) : 1;

			// Keep going until we hit a known song and the random count reaches zero
			for (int i = 1; i < m_slots.Length; i++)
			{
				// Adding the length before the modulo keeps the index non-negative when walking
				// backwards from slot 0, e.g. (0 - 1 + 9) % 9 = 8.
				int newCurrentSlot = ((CurrentSlot + (i * direction)) + m_slots.Length) % m_slots.Length;

				if (m_slots[newCurrentSlot].IsKnown && --randomCount <= 0)
				{
					CurrentSlot = newCurrentSlot;
					break;
				}
			}
		}
	}

	private void PlayNext(bool forward)
	{
		// If no song is known we can't really do anything here
		if (m_knownSongCount > 0)
		{
			SetNextSlot(forward);
			PlaySlot(CurrentSlot);
		}
	}
	
	private void PlaySlot(int slot)
	{
		// This might be invoked by clients which don't know whether the song is known or not
		if (m_slots[slot].IsKnown)
		{
			CurrentSlot = slot;
			// Passing IsOn chooses the long switch animation only when a song was already on, and
			// the short start animation when starting from off.
			Play(IsOn);
		}
	}

	private void Play(bool longSwitch = false)
	{
		IsOn = true;

		// The clip is set even during a running switch, so a second request changes the song
		// without restarting the timer.
		m_audioSource.clip = m_slots[CurrentSlot].Song.AudioClip;
		
		if (!IsSwitching)
		{
			IsSwitching = true;

			float time;
			
			if (longSwitch)
			{
				m_audioSource.Stop();
				time = m_switchLength;
				m_switchAnimation.enabled = true;
				// Visuals update halfway through the switch animation, when the cylinder swap is
				// shown.
				this.OnUpdate(m_switchLength / 2.0f, s => s.UpdateVisuals());
			}
			else
			{
				time = m_startPlayLength;
				m_isOnVisual.SetActive(IsOn);
				UpdateVisuals();
			}
			
			// The delayed start checks m_isOn, so a pause during this delay keeps the clip from
			// starting.
			this.OnUpdate(time, s => s.StartPlayingAudioClip());
		}
	}
	
	private void Pause()
	{
		IsOn = false;
		
		if (IsSwitching)
		{
			m_switchAnimation.enabled = false;
			IsSwitching = false;
		}
		
		m_isOnVisual.SetActive(IsOn);
		
		m_audioSource.Pause();
		m_playAnimation.enabled = false;
		this.OnUpdate(m_startPlayLength, s => s.UpdateVisuals());
	}
	
	private void TogglePlay()
	{
		if (IsOn)
		{
			Pause();
		}
		else
		{
			// If the current song is playable leave it as it is, otherwise search for any playable song
			if (m_slots[CurrentSlot].IsKnown)
				Play();
			else
				PlayNext(true);
		}
	}

	private void UpdatePlayback(float normalizedTime, bool wasOn, bool wasSwitching)
	{
		AudioClip audioClip = m_slots[CurrentSlot].Song.AudioClip;

		// This comes before any check on IsOn, so a clip is needed even while the phonograph is
		// off.
		int timeSample = audioClip.GetTimeSamples(normalizedTime);
		
		// If we changed songs set the new song
		if (m_audioSource.clip != audioClip)
		{
			m_audioSource.clip = audioClip;
		}
		
		// Update time sample if we're a bit out of sync -- chosen this value because of phone delay
		if (Math.Abs(timeSample - m_audioSource.timeSamples) > audioClip.frequency * 0.3f)
		{
			m_audioSource.timeSamples = timeSample;
		}
		
		// If we're turned off or switching stop playing
		if (!IsOn || IsSwitching)
		{
			// Stop audio clip
			m_audioSource.Stop();
			m_playAnimation.enabled = false;
			
			if (wasOn && IsSwitching)
			{
				m_switchAnimation.enabled = true;
				this.OnUpdate(m_switchLength / 2.0f, s => s.UpdateVisuals());
			}
			else if (wasOn && !IsOn)
			{
				m_switchAnimation.enabled = false;
				m_isOnVisual.SetActive(IsOn);
				this.OnUpdate(m_startPlayLength, s => s.UpdateVisuals());
			}
			else
			{
				m_isOnVisual.SetActive(IsOn);
				UpdateVisuals();
			}
		}

		// If we're turned on but we were switching before, or we were off before
		if (IsOn && !IsSwitching && ((!wasOn) || wasSwitching))
		{
			if (!wasOn && !wasSwitching)
			{
				m_isOnVisual.SetActive(IsOn);
			}
			StartPlayingAudioClip();
		}
	}
	
	private void UpdateVisuals()
	{
		// Iterate over slots
		for (int i = 0; i < m_slots.Length; ++i)
		{
			// Get slot by ref to avoid copying the struct
			ref Slot slot = ref m_slots[i];

			// Show a visual if it's known and either while off or not while playing the current
			slot.Visual.SetActive(slot.IsKnown && (!IsOn || (i != CurrentSlot)));
		}
	}

	private void StartPlayingAudioClip()
	{
		if (m_isOn)
		{
			// Set audio source
			m_audioSource.Play();

			// Enable visuals
			m_switchAnimation.enabled = false;
			m_playAnimation.enabled = true;
			IsSwitching = false;
			m_playAnimation.Restart();
			UpdateVisuals();
		}
	}
	
	void IPersistentBehaviourBase<DataPhonograph>.Save(DataPhonograph data)
	{
		data.CurrentSlot = m_currentSlot;
		data.IsOn = m_isOn;
		data.PlayRandom = m_playRandom;
		data.NormalizedTime = m_audioSource.GetNormalizedTime();
	}
	
	void IPersistentBehaviour<DataPhonograph>.Load(DataPhonograph data)
	{
		CurrentSlot = data.CurrentSlot;
		PlayRandom = data.PlayRandom;
		IsOn = data.IsOn;
		// Both previous flags are passed as false, so a loaded phonograph that is on starts
		// playing right away without the switch animation.
		UpdatePlayback(data.NormalizedTime, wasOn: false, wasSwitching: false);
	}
}
