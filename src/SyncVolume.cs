/*
 * Copies one global volume setting onto this object's AudioSource every frame. Start caches the
 * AudioSource, then Update reads whichever value syncType picks from the shared player singletons.
 */
using UnityEngine;

namespace BRIMELIN
{
	public class SyncVolume : MonoBehaviour
	{
		public enum SyncVolumeType
		{
			BGM,
			SE,
			EnvSE,
			EnvCrySE
		}

		/// <summary>
		/// Chosen in the inspector; a new component starts at BGM, the first enum value.
		/// </summary>
		[SerializeField]
		private SyncVolume.SyncVolumeType syncType;

		private AudioSource audioSource;

		private void Start()
		{
			// Cached once, so UpdateVolume depends on an AudioSource being on this object.
			this.audioSource = base.GetComponent<AudioSource>();
		}

		private void Update()
		{
			this.UpdateVolume();
		}

		private void UpdateVolume()
		{
			switch (this.syncType)
			{
			case SyncVolume.SyncVolumeType.BGM:
				this.audioSource.volume = SingletonMonoBehaviour<BGMPlayer>.Instance.MasterVolume;
				return;
			case SyncVolume.SyncVolumeType.SE:
				this.audioSource.volume = SingletonMonoBehaviour<SEPlayer>.Instance.SEMasterVolume;
				return;
			case SyncVolume.SyncVolumeType.EnvSE:
				this.audioSource.volume = SingletonMonoBehaviour<SEPlayer>.Instance.EnvMasterVolume;
				return;
			case SyncVolume.SyncVolumeType.EnvCrySE:
				// Cries scale the ambient master by their own rate, e.g. 0.8 × 0.5 gives 0.4.
				this.audioSource.volume = SingletonMonoBehaviour<SEPlayer>.Instance.EnvMasterVolume * SingletonMonoBehaviour<BGMManager>.Instance.EnvCryAudioVolumeRate;
				return;
			default:
				return;
			}
		}

		private void UpdatePitch()
		{
			this.audioSource.volume = ((Time.timeScale > 1f) ? Time.timeScale : 1f);
		}
	}
}
