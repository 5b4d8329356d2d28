/*
 * Plays a sound effect through SEPlayer when an animation event calls MotionEffectEvents with a
 * type string. It uses the AudioSource found on this object in Start.
 */
using System;
using UnityEngine;

namespace BRIMELIN{
	/// <summary>
	/// モーションエフェクトから音を鳴らすクラス
	/// </summary>
	public class MotionEffectPlaySound : MonoBehaviour {

		/// <summary>種類とファイル名の設定クラス</summary>
		[Serializable]
		public class SoundInfo{
			/// <summary>再生させたいアニメーションのタイプ名</summary>
			public string type = string.Empty;
			/// <summary>再生させたい音のファイル名</summary>
			public string fileName = string.Empty;
		}

		/// <summary>種類とファイル名の設定配列</summary>
		[SerializeField]
		SoundInfo[] soundsInfo;

		/// <summary>AudioSourceへの参照</summary>
		AudioSource source;

		void Start () {
			source = GetComponent<AudioSource> ();
			if (!source) {
				return;
			}
		}

		/// <summary>
		/// モーションエフェクトイベントで呼ばれるメソッド
		/// </summary>
		/// <param name="type">再生させたい音の識別子（ファイル名）</param>
		public void MotionEffectEvents (string type) {
			// Without an AudioSource on this object, every event is ignored.
			if(!source){
				return;
			}
			// Entries are checked in array order. Only the first whose type equals the argument
			// plays, and an unmatched type plays nothing.
			foreach(SoundInfo soundInfo in soundsInfo){
				if(soundInfo.type == type){
					SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot (source, soundInfo.fileName);
					return;
				}
			}
		}
	}
}
