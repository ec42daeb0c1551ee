using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

// The engine stand-in is static, so the tests stay in one class, which runs them one at a time.
public class PhonographTests : IDisposable
{
	private readonly Scene m_scene = new Scene();
	private readonly StringWriter m_output = new StringWriter();

	public PhonographTests() => Console.SetOut(m_output);

	private Phonograph Phonograph => m_scene.Phonograph;
	private AudioSource Source => Phonograph.GetComponent<AudioSource>();
	private string State => Scene.State(Phonograph, m_scene.Memory);

	public void Dispose() => m_scene.Dispose();

	[Fact]
	public void PickingUpANewSongMakesItKnown()
	{
		PickUp(2);
		Assert.Contains("Miner mined 1 Song 2", m_output.ToString());
		Assert.True(m_scene.ItemMemory.KnownItems.Contains(Scene.Songs[1]));
		Assert.True(m_scene.Memory.KnownSongs.Contains(Scene.Songs[1]));
		Assert.True(Scene.Slots(Phonograph)[1].Visual.activeSelf);
		Assert.False(m_scene.Cylinders[1]);

		m_scene.Cylinders[1] = m_scene.AddCylinder(Scene.Songs[1]);
		PickUp(2);
		Assert.Single(m_output.ToString().Split('\n'), line => line.Contains("mined"));
		Assert.False(m_scene.Cylinders[1]);
	}

	[Fact]
	public void TogglePlayStartsPausesAndResumes()
	{
		PickUp(2, 5);
		Use("TogglePlay");
		Assert.False(Phonograph.IsPlaying);
		m_scene.Wait(1.5f);
		Assert.Equal((1, true), (Phonograph.CurrentSlot, Phonograph.IsPlaying));

		int paused = Source.timeSamples;
		Use("TogglePlay");
		m_scene.Wait(1f);
		Assert.Equal((false, false), (Phonograph.IsOn, Phonograph.IsPlaying));

		Use("TogglePlay");
		m_scene.Wait(1.1f);
		Assert.Equal((1, true), (Phonograph.CurrentSlot, Phonograph.IsPlaying));
		Assert.InRange(Source.timeSamples, paused + 1, paused + 200);
	}

	[Fact]
	public void NextAndPreviousSongSkipUnknownSlotsAndWrap()
	{
		PickUp(2, 5, 8);
		Use("TogglePlay");
		m_scene.Wait(1.5f);
		Use("NextSong");
		Assert.Equal((4, true, false), (Phonograph.CurrentSlot, Phonograph.IsSwitching, Phonograph.IsPlaying));
		Use("NextSong", "NextSong");
		Assert.Equal(1, Phonograph.CurrentSlot);
		Use("PreviousSong");
		Assert.Equal(7, Phonograph.CurrentSlot);

		m_scene.Wait(1.9f);
		Assert.False(Phonograph.IsPlaying);
		m_scene.Wait(0.2f);
		Assert.True(Phonograph.IsPlaying);
		Assert.Same(Scene.Songs[7].AudioClip, Source.clip);
	}

	[Fact]
	public void RandomModePicksAnotherKnownSlot()
	{
		var visual = (GameObject)Scene.Field("m_playRandomVisual").GetValue(Phonograph);
		PickUp(2, 5, 8);
		Use("ChangePlayMode");
		Assert.True(Phonograph.PlayRandom && visual.activeSelf);

		UnityEngine.Random.InitState(7);
		Use("TogglePlay");
		bool skipped = false;
		for (int i = 0; i < 8; i++)
		{
			int before = Phonograph.CurrentSlot;
			Use("NextSong");
			Assert.NotEqual(before, Phonograph.CurrentSlot);
			Assert.True(Scene.Slots(Phonograph)[Phonograph.CurrentSlot].IsKnown);
			skipped |= Phonograph.CurrentSlot != (before + 3) % 9;
		}
		Assert.True(skipped);

		Use("ChangePlayMode");
		Assert.False(Phonograph.PlayRandom || visual.activeSelf);
	}

	[Fact]
	public void PlaySlotPlaysOnlyAKnownSlot()
	{
		PickUp(3, 6);
		Use("TogglePlay");
		m_scene.Wait(1.5f);
		Use("PlaySlot 6");
		Assert.True(Phonograph.IsSwitching);
		m_scene.Wait(2.1f);
		Assert.Equal((5, true), (Phonograph.CurrentSlot, Phonograph.IsPlaying));

		string before = State;
		Use("PlaySlot 4");
		Assert.Equal(before, State);
	}

	[Fact]
	public void ASongThatEndsIsFollowedByTheNextKnownAndWithNoneThePhonographTurnsOff()
	{
		m_scene.Saved.IsOn = true;
		m_scene.Load();
		Assert.True(Phonograph.IsOn);
		m_scene.Wait(0.1f);
		Assert.False(Phonograph.IsOn);

		PickUp(1, 3);
		Use("TogglePlay");
		m_scene.Wait(5.5f);
		Assert.Equal((2, true), (Phonograph.CurrentSlot, Phonograph.IsSwitching));
	}

	[Fact]
	public void AMinerFartherThanNineUnitsIsRefused()
	{
		PickUp(2, 5);
		m_scene.Move(9f);
		Use("ChangePlayMode");
		m_scene.Move(9.5f);
		string before = State;
		foreach (string action in "TogglePlay NextSong PreviousSong ChangePlayMode".Split(' ').Concat(Enumerable.Range(1, 9).Select(i => "PlaySlot " + i)))
			Assert.False(m_scene.Use(action));
		Assert.Equal(before, State);
	}

	[Fact]
	public void AJoiningClientCopiesThePhonographAndTheSongs()
	{
		PickUp(2, 5);
		Use("ChangePlayMode", "TogglePlay");
		m_scene.Wait(2f);
		Use("NextSong");
		m_scene.Wait(3f);

		var (phonograph, memory) = m_scene.Join();
		Assert.StartsWith("on=True switching=False random=True slot=5 clip=Song 5 playing=True", State);
		Assert.Equal(State, Scene.State(phonograph, memory));
		Assert.InRange(phonograph.GetComponent<AudioSource>().timeSamples, Source.timeSamples - 1, Source.timeSamples + 1);

		// Joining during a switch, where each flag differs from the next
		Use("ChangePlayMode", "NextSong");
		(phonograph, memory) = m_scene.Join();
		Assert.StartsWith("on=True switching=True random=False", State);
		Assert.Equal(State.Split(" visuals")[0], Scene.State(phonograph, memory).Split(" visuals")[0]);
	}

	[Fact]
	public void LoadRestoresWhatSaveWroteAndPostLoadRebuildsTheSongs()
	{
		PickUp(2, 5);
		Use("ChangePlayMode", "TogglePlay");
		m_scene.Wait(2f);
		m_scene.Save();
		string saved = State;
		Use("NextSong", "ChangePlayMode", "TogglePlay");

		// A song that the item memory holds without having sent ItemAdded, as when it is loaded itself
		m_scene.Memory.enabled = false;
		m_scene.ItemMemory.AddKnownItem(Scene.Songs[7]);
		m_scene.Load();
		Assert.Equal(saved.Replace("visuals=[5] known=[Song 2,Song 5]", "visuals=[5,8] known=[Song 2,Song 5,Song 8]"), State);
	}

	[Fact]
	public void TheRecordsStatFollowsTheHighestCountOfKnownSongs()
	{
		Achievements.RecordsCollected.Value = 3;
		PickUp(1, 2, 3);
		Assert.DoesNotContain("Collect Records", m_output.ToString());
		PickUp(4);
		Assert.Contains("Collect Records 4/9", m_output.ToString());
		Assert.Equal(4, Achievements.RecordsCollected.Value);
		Assert.False(Achievements.CollectRecords.IsCompleted);
		PickUp(5, 6, 7, 8, 9);
		Assert.Contains("completed: Collect Records", m_output.ToString());
		Assert.Equal(9, Achievements.RecordsCollected.Value);
		Assert.True(Achievements.CollectRecords.IsCompleted);
	}

	[Fact]
	public void BitFieldKeepsEachFieldAtItsWidthAndInOrder()
	{
		foreach (float time in new[] { 0f, 1f })
		{
			var buffer = new SmallBitFieldBuffer();
			buffer.Write(21, 5);
			buffer.Write(true);
			buffer.Write(false);
			buffer.Write(true);
			buffer.WriteUNorm(time, 16);
			var writer = new NetworkWriter();
			writer.WriteBitField(buffer, 3);
			Assert.Equal(3, writer.ToArray().Length);

			var read = new NetworkReader(writer.ToArray()).ReadBitField(3);
			Assert.Equal((21, true, false, true, time), (read.Read(5), read.Read(), read.Read(), read.Read(), read.ReadUNorm(16)));
		}
	}

	[Fact]
	public void AnItemThatIsNotASongNeverBecomesAKnownSong()
	{
		m_scene.ItemMemory.AddKnownItem(ScriptableObject.CreateInstance<ItemDefinition>());
		Assert.Equal(0, m_scene.Memory.KnownSongs.Count);
		m_scene.Load();
		Assert.Equal(0, m_scene.Memory.KnownSongs.Count);
	}

	private void PickUp(params int[] numbers) => Array.ForEach(numbers, number => Assert.True(m_scene.Pickup(number)));

	private void Use(params string[] actions) => Array.ForEach(actions, action => Assert.True(m_scene.Use(action)));
}
