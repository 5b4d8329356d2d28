/*
 * Plays named Animator states through a string-to-hash table built from animatorHashName in Start,
 * or on the first PlayEffect call if that comes earlier. PlayEffect raises isReserved, so
 * IsPlaying reports true for the rest of that frame even before the animator shows the new state.
 * LateUpdate lowers the flag again. While PauseManager reports a pause, Update advances the
 * animator by hand with PauseManager.DeltaTime.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BRIMELIN
{
	/// <summary>
	/// 各種エフェクトを再生制御するコンポーネント。
	/// </summary>
	public class AnimatorEffectController : MonoBehaviour
	{
		[SerializeField]
		private Animator animator;			//!< 演出のアニメーター

		[SerializeField]
		private string[] animatorHashName;			//!< アニメーターのキー名。

		private Dictionary<string, int> animatorHash;	//!< アニメーターのキー。

		private bool isReserved = false;	//!< エフェクト数を持つ演出のディレイに対応するフラグ。

		/// <summary>
		/// アイドル時名。
		/// </summary>
		private readonly string IdleAnim = "EffectCookTapIdle";

		/// <summary>
		/// 指定したレイヤーのステートを判定する。
		/// </summary>
		/// <returns><c>true</c> 何らかの演出を流している最中。<c>false</c> アイドリング中。</returns>
		/// <param name="layer">Layer.</param>
		public bool IsPlaying(int layer)
		{
			if(isReserved) {
				return true;
			}

			var stateInfo = animator.GetCurrentAnimatorStateInfo(layer);
			int hash = stateInfo.shortNameHash;
			// Only the short name hash is compared, so any state on that layer whose name differs
			// from IdleAnim counts as playing.
			return hash != Animator.StringToHash(IdleAnim);
		}

		void Start()
		{
			CreateHashTable();
		}

		void Update()
		{
			if(PauseManager.IsPaused) {
				this.animator.Update(PauseManager.DeltaTime);
			}
		}

		private void LateUpdate()
		{
			isReserved = false;
		}

		/// <summary>
		/// アニメーターのステートを高速化呼び出すための辞書を作成します。
		/// </summary>
		private void CreateHashTable()
		{
			if(this.animatorHash != null) {
				this.animatorHash.Clear();
			}
			this.animatorHash = new Dictionary<string, int>();
			foreach(var stringKey in this.animatorHashName) {
				var intKey = Animator.StringToHash(stringKey);
				var stringKeyTemp = stringKey;	// クロージャ対策でstringKeyのコピーを生成する
				// A name listed twice in animatorHashName makes Add throw ArgumentException.
				this.animatorHash.Add(stringKeyTemp, intKey);
			}
		}

		/// <summary>
		/// 任意のエフェクトを再生します。
		/// </summary>
		/// <param name="key">再生するエフェクト名。animatorHashNameで指定されたキー名を指定してください。</param>
		public void PlayEffect(string key)
		{
			isReserved = true;

			if(PauseManager.IsPaused) {
				this.animator.updateMode = AnimatorUpdateMode.UnscaledTime;
			}

			// PlayEffect can run before Start, so the table is built here when it is still
			// missing.
			if(this.animatorHash == null) {
				CreateHashTable();
			}

			// A key not listed in animatorHashName makes the indexer throw KeyNotFoundException.
			var keyValue = this.animatorHash[key];
			// Layer 0 from normalized time 0, so the effect restarts even when that state is
			// already playing.
			this.animator.Play(keyValue, 0, 0f);
		}
	}
}
