/*
 * Plays one looping track at a time, each with its own AudioSource and bundle handle. Switching
 * moves the current track into fadingOutTracks. Update lowers those to zero and releases them,
 * then starts a waiting track or raises the current one. A source's volume is its 0–1 fade factor
 * times masterVolume, written by ApplyVolumes after every change.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BRIMELIN
{
	/// <summary>
	/// BGMの再生
	/// 曲ごとのアセットバンドル「audios/bgm/曲名」(無ければ「audios/nonplayablebgm/曲名」)から読み込んでループ再生する。
	/// 曲の切り替えは今の曲をフェードアウトしてから(crossFadeなら同時に)次の曲をフェードインする。
	/// フェードは実時間で進む(ポーズ中も止まらない)。
	/// </summary>
	public class BGMPlayer : SingletonMonoBehaviour<BGMPlayer>
	{
		// BGM(名前の先頭の「k」を除いたものがファイル名)
		public enum Key
		{
			kNone,
			kBgmCafe,
			kBgmFieldPrairie,
			kBgmFieldForest,
			kBgmMainTheme,
			kBgmEventHorror,
			kBgmEventNoisy,
			kBgmEventPeaceful,
			kBgmEventSorrow,
			kBgmEventTension,
			kBgmEventComical,
			kBgmEventComical_2,
			kBgmEventRainyBride,
			kBgmEventResolve,
			kBgmFieldPlateau,
			kBgmFieldRockzone,
			kBgmFieldHill,
			kBgmFieldRiverSide,
			kBgmFieldVolcano,
			kBgmEnding,
			kBgmCharaSelect,
			kBgmOpening,
			kBgmEnding_2,
			kBgmEpilogue_1,
			kBgmEpilogue_2,
			kBgmEpilogue_3,
		}

		private const string AssetBundleName = "audios/bgm/";
		private const string NonplayableAssetBundleName = "audios/nonplayablebgm/";

		private class Track
		{
			public Key key;
			public AudioSource source;
			public AssetBundleReference assetBundle;
			public float volume;		// フェードの割合(0～1)
			public float fadeSeconds;	// 今のフェードにかける時間
			public bool fadingOut;
			public bool waiting;		// 前の曲のフェードアウト待ち
		}

		private float masterVolume = 1f;
		private Track current;
		private List<Track> fadingOutTracks = new List<Track>();

		public float MasterVolume
		{
			get { return this.masterVolume; }
			set
			{
				this.masterVolume = Mathf.Clamp01(value);
				ApplyVolumes();
			}
		}

		public void PlayLoop(Key key, bool crossFade = false, float openingFadeInTime = 0f, float closingFadeOutTime = 0f)
		{
			if (key == Key.kNone)
			{
				Stop(closingFadeOutTime);
				return;
			}
			// Asking for the current track does nothing, even with other fade times; a track
			// already fading out is not reused, so asking for it again loads a new source.
			if (this.current != null && this.current.key == key)
			{
				return;
			}

			AssetBundleReference assetBundle;
			// The clip is loaded before the current track is stopped, so a missing clip leaves the
			// present music playing.
			AudioClip clip = LoadClip(key, out assetBundle);
			if (clip == null)
			{
				Debug.LogWarning("BGMPlayer: clip not found. " + key);
				if (assetBundle != null)
				{
					assetBundle.Dispose();
				}
				return;
			}

			Stop(closingFadeOutTime);

			Track track = new Track();
			track.key = key;
			track.assetBundle = assetBundle;
			track.source = gameObject.AddComponent<AudioSource>();
			track.source.playOnAwake = false;
			track.source.loop = true;
			track.source.clip = clip;
			track.volume = 0f;
			track.fadeSeconds = openingFadeInTime;
			// Without crossFade, the new track holds off playing while any earlier track is still
			// fading out, including the one just stopped.
			track.waiting = !crossFade && this.fadingOutTracks.Count > 0;
			this.current = track;
			if (!track.waiting)
			{
				track.source.Play();
			}
			ApplyVolumes();
		}

		/// <summary>
		/// 今の曲をフェードアウトして止める(止め始めた時点で再生中ではなくなる)
		/// </summary>
		public void Stop(float fadeSeconds = 0f)
		{
			if (this.current == null)
			{
				return;
			}
			this.current.fadingOut = true;
			this.current.fadeSeconds = fadeSeconds;
			this.fadingOutTracks.Add(this.current);
			this.current = null;
		}

		public bool IsPlaying()
		{
			return this.current != null;
		}

		/// <summary>
		/// 会話用(非再生)BGMのアセットバンドルを先に読み込んでおく
		/// </summary>
		public AssetBundleReference LoadAsyncNonplayableBGM(BGMKeyName key)
		{
			if (key == BGMKeyName.__NONE__)
			{
				return null;
			}
			return SingletonMonoBehaviour<AssetBundleRepository>.Instance.LoadAsync(NonplayableAssetBundleName + key.ToString().ToLower(), true);
		}

		void Update()
		{
			float deltaTime = Time.unscaledDeltaTime;

			// Iterates a copy so that finished tracks can be removed from the list inside the
			// loop.
			foreach (Track track in this.fadingOutTracks.ToArray())
			{
				track.volume = Fade(track.volume, -deltaTime, track.fadeSeconds);
				if (track.volume <= 0f)
				{
					Release(track);
					this.fadingOutTracks.Remove(track);
				}
			}

			if (this.current != null)
			{
				if (this.current.waiting)
				{
					if (this.fadingOutTracks.Count == 0)
					{
						this.current.waiting = false;
						// The waiting track starts at volume zero and begins rising on the next
						// frame, through the else branch.
						this.current.source.Play();
					}
				}
				else
				{
					this.current.volume = Fade(this.current.volume, deltaTime, this.current.fadeSeconds);
				}
			}
			ApplyVolumes();
		}

		void OnDestroy()
		{
			// Stop moves the current track into fadingOutTracks, so the loop below releases it
			// with the rest.
			Stop();
			foreach (Track track in this.fadingOutTracks)
			{
				Release(track);
			}
			this.fadingOutTracks.Clear();
		}

		private AudioClip LoadClip(Key key, out AssetBundleReference assetBundle)
		{
			// Strips the leading k and lowers the rest, so kBgmCafe gives bgmcafe.
			string name = key.ToString().Substring(1).ToLower();
			AssetBundleRepository repository = SingletonMonoBehaviour<AssetBundleRepository>.Instance;

			// 会話用に先読みされていればそちらを使う
			string bundleName = NonplayableAssetBundleName + name;
			// Find adds a count to the preloaded bundle, so the track's own Dispose later gives
			// back only that count and the preload's handle stays valid.
			assetBundle = repository.Find(bundleName);
			if (assetBundle == null)
			{
				bundleName = AssetBundleName + name;
				assetBundle = repository.Load(bundleName, true);
			}
			AudioClip clip = LoadClip(assetBundle, bundleName);
			// Retries from the nonplayable folder only when the first attempt used the playable
			// one. The playable handle is disposed first so its count is not held. The handle
			// returned may still hold no clip, and PlayLoop then disposes it.
			if (clip == null && bundleName != NonplayableAssetBundleName + name)
			{
				assetBundle.Dispose();
				bundleName = NonplayableAssetBundleName + name;
				assetBundle = repository.Load(bundleName, true);
				clip = LoadClip(assetBundle, bundleName);
			}
			return clip;
		}

		private static AudioClip LoadClip(AssetBundleReference assetBundle, string bundleName)
		{
			AssetBundle bundle = assetBundle.AssetBundle;
			if (bundle == null)
			{
				return null;
			}
			return bundle.LoadAsset<AudioClip>(Utility.GetAssetBundleAssetPath(bundleName, "wav"));
		}

		private static float Fade(float volume, float deltaTime, float fadeSeconds)
		{
			if (fadeSeconds <= 0f)
			{
				// With no fade time the volume jumps straight to 0 or 1; otherwise it moves by
				// deltaTime / fadeSeconds, so 0.016 s of a 2 s fade adds 0.008.
				return (deltaTime < 0f) ? 0f : 1f;
			}
			return Mathf.Clamp01(volume + deltaTime / fadeSeconds);
		}

		private void Release(Track track)
		{
			if (track.source != null)
			{
				track.source.Stop();
				// Destroy removes only the AudioSource component added in PlayLoop, not the player
				// object.
				Destroy(track.source);
			}
			if (track.assetBundle != null)
			{
				track.assetBundle.Dispose();
			}
		}

		private void ApplyVolumes()
		{
			if (this.current != null)
			{
				this.current.source.volume = this.current.volume * this.masterVolume;
			}
			foreach (Track track in this.fadingOutTracks)
			{
				track.source.volume = track.volume * this.masterVolume;
			}
		}
	}
}
