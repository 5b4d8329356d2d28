/*
 * Animates one dish image with iTween, sliding it between its inspector MoveFrom and MoveTo local
 * positions and swinging it back and forth around z. Move stops any earlier move tween before
 * starting a new one. Rotate resets the angle before starting its ping-pong tween.
 * EffectDishController calls InitPosition at start and Move and Rotate on each stage change.
 */
using UnityEngine;
namespace BRIMELIN {
	[System.Serializable]
	public class EffectDishElement : MonoBehaviour
	{
		#region SerializeField
		
		[SerializeField]
		private Vector3 moveFrom = new Vector3( 0, 0, 0 );
		public Vector3 MoveFrom {
			get {
				return this.moveFrom;
			}
		}

		[SerializeField]
		private Vector3 moveTo = new Vector3( 0, 0, 0 );
		public Vector3 MoveTo {
			get {
				return this.moveTo;
			}
		}
		
		[SerializeField]
		private float moveSpeed = 1f;
		[SerializeField]
		private float rotSpeed = 1f;
		[SerializeField]
		private float rotRange = 10f;
		
		#endregion

		#region Public methods

		/// <summary>
		/// クッキングアクションの料理が移動する動きを見せる。
		/// </summary>
		/// <param name="isShow">表示位置へ移動する場合に true。元の位置へ戻る場合は false。</param>
		public void Move( bool isShow )
		{
			// Showing eases out past the target with easeOutBack, and hiding pulls back with
			// easeInBack.
			Vector3 moveTarget = isShow ? this.moveTo : this.moveFrom;
			iTween.EaseType easeType = isShow ? iTween.EaseType.easeOutBack : iTween.EaseType.easeInBack;
			
			// Stopping tweens named "move" keeps an older slide from fighting the new one when a
			// layer flips quickly.
			iTween.Stop( gameObject, "move" );
			iTween.MoveTo( gameObject, iTween.Hash(
				"position", moveTarget,
				"time", this.moveSpeed,
				"easetype", easeType,
				"islocal", true,
			    "ignoretimescale", ( bool )PauseManager.IsPaused ) );
		}
		
		/// <summary>
		/// クッキングアクションの料理が回転する動きを始める。
		/// </summary>
		public void Rotate()
		{
			// Starting at −rotRange makes the swing span both sides. With rotRange 10, the image
			// swings between −10 and 10 degrees, taking rotSpeed seconds for each leg.
			this.InitRotate( new Vector3( 0, 0, - this.rotRange ) );
			// ignoretimescale copies PauseManager.IsPaused at call time, and the loop is not
			// stopped here.
			iTween.RotateTo( gameObject, iTween.Hash(
				"z", this.rotRange,
				"time", this.rotSpeed,
				"looptype", iTween.LoopType.pingPong,
				"easetype", iTween.EaseType.linear,
				"islocal", true,
			    "ignoretimescale", ( bool )PauseManager.IsPaused ) );
		}
		
		/// <summary>
		/// クッキングアクションの料理画像の位置を初期化する。
		/// </summary>
		/// <param name="position">位置。</param>
		public void InitPosition( Vector3 position )
		{
			this.transform.localPosition = position;
		}

		/// <summary>
		/// クッキングアクションの料理画像の回転を初期化する。
		/// </summary>
		/// <param name="startRot">クッキングアクションの料理画像の回転開始位置。</param>
		public void InitRotate( Vector3 startRot )
		{
			this.transform.localRotation = Quaternion.Euler( startRot );
		}

		#endregion
	}
}
