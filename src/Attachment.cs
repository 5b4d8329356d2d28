/*
 * Asset holding the settings for one prop attached to a character: its prefab, the bone name it is
 * parented under, the local offset and Euler rotation applied to it, the clip names that show it,
 * and whether clip changes toggle it.
 */
namespace BRIMELIN
{
	using UnityEngine;

	/// <summary>
	///  Attachmentデータ 
	/// </summary>
	[CreateAssetMenu(fileName = "Attachment", menuName = "BRIMELIN/Attachment")]
	public class Attachment : ScriptableObject {
		[SerializeField]
		GameObject prefab;

		[SerializeField]
		string[] animationNames;

		[SerializeField]
		string boneName	= string.Empty;

		[SerializeField]
		Vector3 position	= Vector3.zero;

		[SerializeField]
		Vector3 rotation	= Vector3.zero;

		[SerializeField]
		bool isAutoVisible	= true;

		public GameObject Prefab { get { return prefab; } }
		public string BoneName { get { return boneName; } }
		public Vector3 Position { get { return position; } }
		public Vector3 Rotation { get { return rotation; } }
		public string[] AnimationNames { get { return animationNames; } }

		public bool IsAutoVisible { get { return isAutoVisible; } }
	}
}
