/*
 * Plays one named sound on the standard SEPlayer channel when the object starts.
 */
using UnityEngine;

namespace BRIMELIN
{
	public class SimpleSEPlayer : MonoBehaviour
	{
		[SerializeField]
		string fileName;

		[SerializeField]
		bool playOnStart = true;

		/// <summary>
		/// Only has effect if set before Start runs, because the flag is read just once there.
		/// </summary>
		public bool PlayOnStart{ set{ playOnStart = value; } }

		void Start ()
		{
			if (playOnStart) {
				SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(SEPlayer.Channel.kStandard, fileName);
			}
		}
	}
}
