/*
 * On start, opens a choice dialogue with three possible buttons. One returns to the cafe scene,
 * one goes to the menu scene and is added only when ItemInventory allows adding a dish, and the
 * last closes. Scene paths are queued in scenePathList in the same order as their buttons, so a
 * chosen button index maps straight to its path.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace BRIMELIN
{
	public class CookEndMenuManager : MonoBehaviour
	{
		[SerializeField]
		[Scene]
		private string menuScenePath = string.Empty;

		[SerializeField]
		[Scene]
		private string cafeScenePath = string.Empty;

		[SerializeField]
		private LocalizedTextReference textReference;

		private List<string> scenePathList = new List<string>();

		private void Start()
		{
			CreateDialog();
		}

		private void CreateDialog()
		{
			DialogueElement dialogueElement = new DialogueElement();
			// One reference is reused, with TextID changed before each lookup.
			textReference.TextID = "MenuCookEnd_Button01";
			string dialog = LocalizedTextRepository.Find(textReference);
			textReference.TextID = "MenuCookEnd_Button02";
			string dialog2 = LocalizedTextRepository.Find(textReference);
			textReference.TextID = "MenuCookEnd_Button03";
			string dialog3 = LocalizedTextRepository.Find(textReference);
			dialogueElement.AddDialogueButton(dialog2);
			AddPath(cafeScenePath);
			if (ItemInventory.Instance.IsAddDishEnable())
			{
				dialogueElement.AddDialogueButton(dialog);
				AddPath(menuScenePath);
			}
			dialogueElement.AddDialogueButton(dialog3);
			dialogueElement.SetOnEnterCallback(OnEnterCallBack);
			DialogueManager.Instance.SetDialogue(dialogueElement, DialogueManager.Timing.NoWait, DialogueManager.DialogType.Standard);
		}

		private void AddPath(string path)
		{
			scenePathList.Add(path);
		}

		private void OnEnterCallBack(int value)
		{
			// Example: with the menu button present, count is 2, so 0 loads the cafe, 1 loads the
			// menu, and 2 (the close button) or -1 removes this overlay scene. Without the menu
			// button, count is 1 and index 1 closes.
			int count = scenePathList.Count;
			if (value == -1 || value == count)
			{
				SceneSequencer.Instance.IsOverlayUIScene = false;
				Scene scene = base.gameObject.scene;
				SceneSequencer.RemoveScene(scene.path);
			}
			else
			{
				string path = scenePathList[value];
				SceneSequencer.RemoveScene(base.gameObject.scene.path);
				SceneSequencer.AddScene(path);
			}
		}
	}
}
