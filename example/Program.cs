using System;
using System.Globalization;

public static class Program
{
	public static void Main()
	{
		CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
		var scene = new Scene();
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			string[] words = line.Trim().Split(' ', 2);
			string argument = words.Length > 1 ? words[1] : "";
			switch (words[0])
			{
				case "pickup":
					if (!scene.Pickup(int.Parse(argument)))
						Console.WriteLine($"cylinder {argument} is gone");
					break;
				case "use":
					if (!scene.Use(argument))
						Console.WriteLine($"{argument} refused");
					break;
				case "move":
					scene.Move(float.Parse(argument));
					break;
				case "wait":
					scene.Wait(float.Parse(argument));
					break;
				case "save":
					scene.Save();
					break;
				case "load":
					scene.Load();
					break;
				case "join":
					var (phonograph, memory) = scene.Join();
					Console.WriteLine("client: " + Scene.State(phonograph, memory));
					// The client leaves again, so that only the host's phonograph goes on.
					UnityEngine.Object.Destroy(phonograph.gameObject);
					UnityEngine.Object.Destroy(memory.gameObject);
					continue;
				default:
					Console.WriteLine("commands: pickup N, use ACTION, move D, wait S, save, load, join");
					continue;
			}
			Console.WriteLine(Scene.State(scene.Phonograph, scene.Memory));
		}
	}
}
