/*
 * The getter hands out the list itself, so a caller that edits it changes the asset's list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BRIMELIN
{
	/// <summary>
	/// 一緒に読み込むシーンのリスト(SceneSequencerが先頭から順に追加ロードし、先頭をアクティブにする)
	/// </summary>
	[CreateAssetMenu(menuName = "BRIMELIN/SceneList")]
	public class SceneList : ScriptableObject
	{
		[SerializeField, Scene]
		private List<string> scenePaths = new List<string>();

		public List<string> ScenePaths
		{
			get { return this.scenePaths; }
		}
	}
}
