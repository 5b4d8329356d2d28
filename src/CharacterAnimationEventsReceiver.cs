/*
 * Forwards animation-event calls to two helpers: mesh visibility goes to a MeshActiveChanger built
 * in Start, and face, eye and emotion clip changes go to an EventSceneAnimationChanger found among
 * the children. Entering the grounded base animator state resets mesh visibility.
 */
using UnityEngine;

namespace BRIMELIN
{
	public class CharacterAnimationEventsReceiver : MonoBehaviour, ICharacterAnimationEventsReceiver, IAnimatorStateReceiver
	{
		/// <summary>
		/// Created only in Start, so the mesh methods throw NullReferenceException if called before
		/// Start runs.
		/// </summary>
		private MeshActiveChanger meshActiveChanger;
		private EventSceneAnimationChanger eventSceneAnimationChanger;

		/// <summary>
		/// A full-path hash, so only Grounded under Base Layer.Playable matches, not another state
		/// with the same short name.
		/// </summary>
		private static readonly int DefaultState = Animator.StringToHash("Base Layer.Playable.Grounded");

		private void Start()
		{
			meshActiveChanger = new MeshActiveChanger();
			meshActiveChanger.SetupMeshActives(this.gameObject);

			// GetComponentInChildren also searches this object itself, and the result may be null,
			// which the face methods check for.
			eventSceneAnimationChanger = GetComponentInChildren<EventSceneAnimationChanger>();
		}

		/// <summary>
		/// デフォルトの表示、非表示を設定します
		/// </summary>
		public void ResetMeshActives()
		{
			// Runs the same setup as Start, whereas OnAnimatorStateEnter calls the changer's own
			// ResetMeshActives instead.
			meshActiveChanger.SetupMeshActives(this.gameObject);
		}

		/// <summary>
		/// 表情を切り替える
		/// </summary>
		/// <param name="clipName">クリップ名</param>
		public void ChangeFace(string clipName)
		{
			// Unity's bool conversion is false for null or destroyed components, so the call is
			// skipped when no changer exists.
			if (eventSceneAnimationChanger)
			{
				eventSceneAnimationChanger.ChangeFace(clipName);
			}
		}

		/// <summary>
		/// 目の表情を切り替える
		/// </summary>
		/// <param name="clipName">クリップ名</param>
		public void ChangeEye(string clipName)
		{
			if (eventSceneAnimationChanger)
			{
				eventSceneAnimationChanger.ChangeEye(clipName);
			}
		}

		/// <summary>
		/// 感情を切り替える
		/// </summary>
		/// <param name="clipName">クリップ名</param>
		public void ChangeEmotion(string clipName)
		{
			if (eventSceneAnimationChanger)
			{
				eventSceneAnimationChanger.ChangeEmotion(clipName);
			}
		}

		/// <summary>
		/// メッシュを変更する
		/// </summary>
		/// <param name="meshName">メッシュ名</param>
		public void ChangeMesh(string meshName)
		{
			meshActiveChanger.ChangeMesh(meshName);
		}

		/// <summary>
		/// メッシュを表示
		/// </summary>
		public void VisibleMesh(string meshName)
		{
			meshActiveChanger.SetVisibleMesh(meshName, true);
		}

		/// <summary>
		/// メッシュを非表示
		/// </summary>
		public void InvisibleMesh(string meshName)
		{
			meshActiveChanger.SetVisibleMesh(meshName, false);
		}

		/// <summary>
		/// アタッチメントなどのゲームオブジェクトを表示
		/// </summary>
		public void VisibleAttachment(string meshName)
		{
		}

		/// <summary>
		/// アタッチメントなどのゲームオブジェクトを非表示
		/// </summary>
		public void InvisibleAttachment(string meshName)
		{
		}

		public void OnAnimatorStateEnter(AnimatorStateInfo stateInfo)
		{
			if (stateInfo.fullPathHash == DefaultState)
			{
				meshActiveChanger.ResetMeshActives();
			}
		}

		public void OnAnimatorStateExit(AnimatorStateInfo stateInfo)
		{
		}

		public void OnAnimatorStateUpdate(AnimatorStateInfo stateInfo)
		{
		}
	}
}
