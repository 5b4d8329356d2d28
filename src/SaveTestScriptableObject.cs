using UnityEngine;

namespace BRIMELIN
{
	/// <summary>
	/// セーブテスト用の参照保存可能なアセット
	/// </summary>
	[CreateAssetMenu(menuName = "BRIMELIN/Test/SaveTestScriptableObject")]
	public class SaveTestScriptableObject : SaveableReferenceScriptableObject
	{
	}
}
