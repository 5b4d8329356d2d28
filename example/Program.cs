using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using BRIMELIN;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Example
{
	// The program's start: does the host's part (the first scene's objects, the frame loop, typed keys).
	// Type one word a line: left, right, up, down, decide, cancel; any other line is typed into a focused text field.
	// Argument "asia": a build for the Asia region (first launch asks for the language).
	public static class Program
	{
		public static int Main(string[] args)
		{
			bool asia = args.Length > 0 && args[0] == "asia";
			TitleScenes.Register(asia ? BuildInformation.PublishRegion.Asia : BuildInformation.PublishRegion.US);
			SceneManager.sceneLoaded += (scene, mode) => Console.WriteLine("scene loaded: " + scene.name);
			SceneManager.sceneUnloaded += scene => Console.WriteLine("scene unloaded: " + scene.name);

			var lines = new BlockingCollection<string>();
			new Thread(() =>
			{
				string typed;
				while ((typed = Console.ReadLine()) != null)
				{
					if (typed.Trim().Length > 0)
					{
						lines.Add(typed.Trim());
					}
				}
				lines.CompleteAdding();
			}) { IsBackground = true }.Start();

			EngineHost.LoadScene(TitleScenes.Boot);
			KeyCode held = KeyCode.None;
			string line = null;
			int wait = 0, idle = 0;
			while (!EngineHost.IsQuitRequested && idle < 300)
			{
				KeyCode key;
				if (held != KeyCode.None)
				{
					EngineInput.Release(held);
					held = KeyCode.None;
				}
				// A typed line is taken once the screen is up (no scene change or fade running), a short while after the last one.
				else if (++wait > 60 && !SceneSequencer.Instance.IsLoading && SceneSequencer.Instance.CurrenSceneList != null
					&& TransitionFadeScreen.Instance.finished && (line != null || lines.TryTake(out line, 0)))
				{
					if (TitleScenes.Keys.TryGetValue(line.ToLower(), out key))
					{
						EngineInput.Press(held = key);
						line = null;
					}
					else if (TitleScenes.TypeText(line) || wait > 600)
					{
						Console.WriteLine((wait > 600 ? "no text field took: " : "typed: ") + line);
						line = null;
					}
					wait = line == null ? 0 : wait;
				}
				idle = lines.IsCompleted && line == null ? idle + 1 : 0;
				EngineHost.Step();
				Show();
				Thread.Sleep(16);
			}
			Console.WriteLine(EngineHost.IsQuitRequested ? "quit" : "end of input");
			EngineHost.Shutdown();
			return 0;
		}

		static readonly HashSet<string> shown = new HashSet<string>();

		// Prints what the screen shows when it changes: selected buttons and slots, dialogs, music.
		static void Show()
		{
			var now = new HashSet<string>();
			foreach (ColorButton button in UnityEngine.Object.FindObjectsOfType<ColorButton>())
			{
				Image image = button.GetComponent<Image>();
				if (image != null && image.color == Color.white)
				{
					now.Add("button selected: " + button.transform.parent.name + "/" + button.name);
				}
			}
			foreach (MenuSaveDataInfoView slots in UnityEngine.Object.FindObjectsOfType<MenuSaveDataInfoView>())
			{
				if (slots.MenuItems != null && slots.MenuItems.Length > 0)
				{
					now.Add("save slot selected: " + slots.MenuItems[slots.CurrentListIndex].FileNo + " of " + slots.MenuItems.Length);
				}
			}
			foreach (MenuOptionTop options in UnityEngine.Object.FindObjectsOfType<MenuOptionTop>())
			{
				if (options.MenuItems != null && options.MenuItems.Length > 0)
				{
					OptionListItem item = options.MenuItems[options.CurrentListIndex];
					now.Add("option selected: " + ((Text)TitleScenes.Get(item, "nameText")).text + ((Text)TitleScenes.Get(item, "valueText")).text);
				}
			}
			foreach (AsiaLanguageSelector languages in UnityEngine.Object.FindObjectsOfType<AsiaLanguageSelector>())
			{
				now.Add("language selected: " + new[] { "zh-tw", "ko", "ja" }[(int)TitleScenes.Get(languages, "selectNo")]);
			}
			foreach (DialogueBase dialog in UnityEngine.Object.FindObjectsOfType<DialogueBase>())
			{
				now.Add("dialog shown: " + dialog.DialogueElement.MessageText);
			}
			object music = BGMPlayer.Instance != null ? TitleScenes.Get(BGMPlayer.Instance, "current") : null;
			if (music != null)
			{
				now.Add("music started: " + TitleScenes.Get(music, "key"));
			}
			foreach (string line in now)
			{
				if (!shown.Contains(line))
				{
					Console.WriteLine(line);
				}
			}
			shown.Clear();
			shown.UnionWith(now);
		}
	}
}
