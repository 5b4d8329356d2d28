/*
 * Asset holding a runtime GameObject reference that is never serialized.
 */
using UnityEngine;

namespace BRIMELIN
{
		[CreateAssetMenu( menuName = "BRIMELIN/ObjectRelay" )]
		public class ObjectRelay : ScriptableObject
		{
		[System.NonSerialized]
		public GameObject		relayObject;
	}
}
