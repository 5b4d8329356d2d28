/*
 * Lets Fungus flowcharts hold a SceneList, either inline or through a flowchart variable.
 */
using System;
using Fungus;
using UnityEngine;

namespace BRIMELIN.FungusIntegration
{
	/// <summary>
	/// SceneListを持つFungusの変数
	/// </summary>
	[VariableInfo("BRIMELIN", "SceneList")]
	public class SceneListVariable : VariableBase<SceneList>
	{
	}

	/// <summary>
	/// SceneListの値、またはSceneListVariableへの参照
	/// </summary>
	[Serializable]
	public struct SceneListData
	{
		[VariableProperty("<Value>", typeof(SceneListVariable))]
		public SceneListVariable sceneListRef;
		public SceneList sceneListVal;

		/// <summary>
		/// A set reference wins: the inline value is read and written only while sceneListRef is
		/// null.
		/// </summary>
		public SceneList Value
		{
			get { return (sceneListRef == null) ? sceneListVal : sceneListRef.Value; }
			set
			{
				if (sceneListRef == null)
				{
					sceneListVal = value;
				}
				else
				{
					sceneListRef.Value = value;
				}
			}
		}
	}
}
