using System;
using UnityEngine;

namespace Example
{
	// The program's start: does the host's part (the first scene's objects, the frame loop, typed keys).
	public static class Program
	{
		public static int Main(string[] args)
		{
			EngineHost.LoadScene("Boot");
			Console.WriteLine("Scene loaded: Boot");
			string line;
			while (!EngineHost.IsQuitRequested && (line = Console.ReadLine()) != null)
			{
				EngineHost.Step();
			}
			return 0;
		}
	}
}
