/*
 * Draws a debug IMGUI panel with two button columns. One column plays sound effects by file name
 * through SEPlayer; the other plays BGMPlayer keys by list index. Layout coordinates are authored
 * for guiScreenSize and rescaled to the real screen on every OnGUI. Each column pages through its
 * list ten entries at a time. Looping effects rotate over five loop channels, so a sixth loop
 * stops and reuses the first channel.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BRIMELIN
{

public class IMGUISoundContorol : MonoBehaviour {
	[SerializeField]
	private Vector2 guiScreenSize = new Vector2(1600, 900);
	[SerializeField, ReadOnly]
	private Vector2 screenSize = Vector2.zero;
	[SerializeField, ReadOnly]
	private Vector2 screenScale = Vector2.one;
	[SerializeField]
	private string[] SEfilename;
	/// <summary>
	/// Indexed in parallel with SEfilename, so it needs at least as many entries.
	/// </summary>
	[SerializeField]
	private List<bool> isSELoop;
	[SerializeField]
	private string[] BGMfilename = new string[] {
		"none", "BgmCafe", "BgmFieldPrairie", "BgmFieldForest", "BgmMainTheme",
		"BgmEventHorror", "BgmEventNoisy", "BgmEventPeaceful", "BgmEventSorrow", "BgmEventTension",
		"BgmEventComical", "BgmEventComical_2", "BgmEventRainyBride", "BgmEventResolve", "BgmFieldPlateau",
		"BgmFieldRockzone", "BgmFieldHill", "BgmFieldRiverSide", "BgmFieldVolcano", "BgmEnding",
		"BgmCharaSelect", "BgmOpening", "BgmEnding_2", "BgmEpilogue_1", "BgmEpilogue_2",
		"BgmEpilogue_3"
	};

	public string[] searchInSEFolders = new string[] {
		"Assets/BRIMELIN/Audios/Cook",
		"Assets/BRIMELIN/Audios/SE",
		"Assets/BRIMELIN/Audios/NonPlayableSE"
	};

	/// <summary>
	/// Index of the first entry shown on the current page, always a multiple of 10.
	/// </summary>
	private int SEPage;
	private int BGMPage;
	private bool SELastPage;
	private bool BGMLastPage;

	private List<AudioClip> SEClip;

	private int loopSEChannelIndex;

	// OnGUI
	void OnGUI() {
		screenSize = new Vector2(Screen.width, Screen.height);
		// Example: a 1920x1080 screen with the 1600x900 reference gives a scale of (1.2, 1.2).
		screenScale = new Vector2(screenSize.x / guiScreenSize.x, screenSize.y / guiScreenSize.y);
		GUIUtility.ScaleAroundPivot(screenScale, Vector2.zero);
		IMGUIWindowOwner.EnableCustomGUISkin();
		SetSE();
		SetBGM();
		// ScaleAroundPivot changed GUI.matrix, so it is reset to keep the scaling from affecting
		// other GUI code.
		GUI.matrix = Matrix4x4.identity;
	}

	// 効果音の設定
	void SetSE() {
		GUI.Box(new Rect(260, 10, 260, 860), "Select SE");
		if(GUI.Button(new Rect(270, 740, 120, 60), "BackSE")) {
			if(SEPage >= 10) {
				SEPage -= 10;
				SELastPage = false;
			}
		}
		if(GUI.Button(new Rect(390, 740, 120, 60), "NextSE")) {
			if(!SELastPage) {
				// Example with 25 names: from page 0, 25 > 20 gives page 10. From 10, 15 is not >
				// 20, so the page becomes 20 and is flagged last, showing 5 entries.
				if(SEfilename.Length - SEPage > 20) {
					SEPage += 10;
				}
				else {
					SEPage += 10;
					SELastPage = true;
				}
			}
		}

		if (GUI.Button(new Rect(340, 810, 110, 60), "SE Stop")) {
			// Covers loop channels 0 to 4, the same range PlaySE rotates through.
			for (int chIndex = 0; chIndex < 5; chIndex++) {
				SEPlayer.LoopChannel loopChannel = (SEPlayer.LoopChannel)chIndex;
				if (SEPlayer.Instance.IsPlaying(loopChannel)) {
					SEPlayer.Instance.Stop(loopChannel);
				}
			}
		}

		if(SELastPage) {
			int lastPage = SEfilename.Length - SEPage;
			for(int i = 0; i < lastPage; i++) {
				if(GUI.Button(new Rect(270, 35 + i * 70, 240, 60), SEfilename[i + SEPage])) {
					PlaySE(SEfilename[i + SEPage], isSELoop[i + SEPage]);
				}
			}
		}
		else {
			// A non-last page always draws ten buttons, which needs at least SEPage + 10 names.
			for(int seIndex = 0;seIndex < 10; seIndex++) {
				if(GUI.Button(new Rect(270, 35 + seIndex * 70, 240, 60), SEfilename[seIndex + SEPage])) {
					PlaySE(SEfilename[seIndex + SEPage], isSELoop[seIndex + SEPage]);
				}
			}
		}
	}

	private void PlaySE(string FileName, bool isLoop) { 
		if(isLoop) {
			SEPlayer.LoopChannel loopChannel = (SEPlayer.LoopChannel)loopSEChannelIndex;
			if (SEPlayer.Instance.IsPlaying(loopChannel)) {
				SEPlayer.Instance.Stop(loopChannel);
			}
			SEPlayer.Instance.PlayLoop(loopChannel, FileName);
			// Advances the rotation and wraps back to channel 0 after channel 4.
			loopSEChannelIndex++;
			if(loopSEChannelIndex >= 5) {
				loopSEChannelIndex = 0;
			}
		}
		else {
			SEPlayer.Instance.PlayOneShot(SEPlayer.Channel.kStandard, FileName);
		}
	}

	// BGMの設定
	void SetBGM() {
		GUI.Box(new Rect(1000, 10, 260, 870), "Select BGM");
		if(GUI.Button(new Rect(1010, 740, 120, 60), "BackBGM")) {
			if(BGMPage >= 10) {
				BGMPage -= 10;
				BGMLastPage = false;
			}
		}
		if(GUI.Button(new Rect(1130, 740, 120, 60), "NextBGM")) {
			if(!BGMLastPage) {
				if(BGMfilename.Length - BGMPage > 20) {
					BGMPage += 10;
				}
				else {
					BGMPage += 10;
					BGMLastPage = true;
				}
			}
		}

		if (GUI.Button(new Rect(1080, 810, 110, 60), "BGM Stop")) {
			BGMPlayer.Instance.Stop();
		}

		if(BGMLastPage) {
			int lastPage = BGMfilename.Length - BGMPage;
			for(int i = 0;i < lastPage; i++) {
				if(GUI.Button(new Rect(1010, 35 + i * 70, 240, 60), BGMfilename[i + BGMPage])) {
					PlayBGM(i + BGMPage);
				}
			}
		}
		else {
			for(int i = 0; i < 10; i++) {
				if(GUI.Button(new Rect(1010, 35 + i * 70, 240, 60), BGMfilename[i + BGMPage])) {
					// Entry 0 is "none", so it stops nothing and plays nothing.
					if (i + BGMPage != 0) {
						PlayBGM(i + BGMPage);
					}
				}
			}
		}
	}

	private void PlayBGM(int Num) {
		// The list index is converted by numeric value, so BGMfilename order must match the
		// BGMPlayer.Key values.
		BGMPlayer.Instance.PlayLoop((BGMPlayer.Key)System.Enum.ToObject(typeof(BGMPlayer.Key), Num));
	}
}
}
