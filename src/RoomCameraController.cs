/*
 * Drives the main camera in room scenes. In normal mode it follows the player sideways each
 * LateUpdate with a dead zone and keeps the view inside the current room's clip rect; in fixed
 * mode it holds a close-up position. MoveToFixedView and MoveToNormalView tween the camera with
 * iTween, and when the tween ends MoveOnComplete flips the mode and runs the caller's callback.
 * Following pauses while a conversation runs, through the ConversationSequencer events subscribed
 * in Awake and removed in OnDestroy.
 */
namespace BRIMELIN
{
	using System.Collections;
	using System.Text;

	using UnityEngine;

	public class RoomCameraController : MonoBehaviour
	{
		enum ViewMode
		{
			Normal,
			Fixed,
		}

		[SerializeField]
		GameObject target;

		[SerializeField]
		bool isDebugDraw	= true;

		[SerializeField]
		RoomClipRect[] floorClipRects;

		[SerializeField, Range(0.0f,1.0f)]
		float cameraMoveRate	= 0.6f;

		ViewMode viewMode;
		Camera cameraObj;
	
		RoomClipRect currentRoomClipRect;
	
		/// <summary>
		/// カメラ位置におけるプレイヤーの移動範囲
		/// (カメラ奥行で座標をクランプしている)
		/// </summary>
		Rect targetClipRect						= Rect.zero;
		Rect targetMoveClipRect					= Rect.zero;
		float targetClipDistance;
		float cameraMoveThreshold;
		float cameraMoveDiff;

		Vector3 cameraOffset					= Vector3.zero;

		int floorIndex							= 0;

		bool updateCameraPosition				= true;

		Vector3 previousPosition				= Vector3.zero;

		System.Action moveOnCompleteCallback	= null;

		void Awake()
		{
			if (cameraObj == null)
			{
				cameraObj = Camera.main;
			}

			if (target == null)
			{
				target = GameObject.FindGameObjectWithTag("Player");
			}

			var player = target.GetComponent<PlayerController>();
			if (player)
			{
				// ｲﾍﾞﾝﾄｼｰﾝ速度を上げるために一時的に入力不可
				player.IsEnableJump	= false;
			}
	
			var position	= cameraObj.transform.position;
			// The offset keeps the camera's initial height and depth relative to the player. x is
			// zeroed because horizontal placement is computed separately in UpdateCameraPosition.
			cameraOffset	= position - target.transform.position;
			cameraOffset.x	= 0.0f;

			// Depth from the camera to the player's plane, used to project viewport corners into
			// the world rect in which the player can be seen.
			targetClipDistance	= Mathf.Abs(cameraOffset.z);

			// Snaps camera x to the player before the first clamped placement.
			SetFloorIndex(0);

			ConversationSequencer.OnStarted		+= ConversationOnStarted;
			ConversationSequencer.OnFinished	+= ConversationOnFinished;

			InitDebugWindow();
		}
	
		void OnDestroy()
		{
			ConversationSequencer.OnStarted	-= ConversationOnStarted;
			ConversationSequencer.OnFinished	-= ConversationOnFinished;
		}

		void ConversationOnStarted()
		{
			updateCameraPosition	= false;
		}

		void ConversationOnFinished()
		{
			updateCameraPosition	= true;
		}

		void LateUpdate()
		{
			if (!updateCameraPosition)
			{
				return;
			}

			// Runs in LateUpdate so the player has already moved this frame.
			switch (viewMode)
			{
			case ViewMode.Normal:
				UpdateCameraPosition();
				break;

			case ViewMode.Fixed:
				/// closeup view.
				break;
			}
		}

		void OnDrawGizmos()
		{
			var color	= Gizmos.color;
			var matrix	= Gizmos.matrix;

			if (cameraObj == null)
			{
				cameraObj	= Camera.main;
			}
			if (cameraObj == null)
			{
				return;
			}

			/// レンジチェック(Gizmosのデプスチェックがうまく動かないため)
			var clipDepth	= cameraObj.transform.position.z + targetClipDistance;

			if (Application.isPlaying)
			{
				// Pushes the camera's clip depth to the room rect so its cyan gizmo is drawn at
				// the same depth.
				GetCurrentRoomClipRect().PosZ	= clipDepth;
			}

			/// clip rect.
			Utility.GizmosDrawRect(targetClipRect, clipDepth, Color.green);
			Utility.GizmosDrawRect(targetMoveClipRect, clipDepth, Color.blue);

			/// camera frustum.
			Gizmos.matrix	= Matrix4x4.TRS(cameraObj.transform.position, cameraObj.transform.rotation, Vector3.one);
			Gizmos.color	= Color.green;
			Gizmos.DrawFrustum(Vector3.zero, cameraObj.fieldOfView, cameraObj.farClipPlane, cameraObj.nearClipPlane, cameraObj.aspect);

			Gizmos.color	= color;
			Gizmos.matrix	= matrix;
		}

		public void SetFloorIndex(int index)
		{
			floorIndex	= index;

			var position	= cameraObj.transform.position;
			position.x	= target.transform.position.x;
			cameraObj.transform.position	= position;

			UpdateCameraPosition();
		}

		public void SetCurrentRoomClipRect(RoomClipRect roomClipRect)
		{
			currentRoomClipRect	= roomClipRect;
		}
	
		public void MoveToFixedView(Vector3 fixedPosition, float time, System.Action callback)
		{
			/// 現在がノーマルカメラの場合のみ処理
			if (viewMode == ViewMode.Fixed)
			{
				return;
			}

			// Saved so that MoveToNormalView can return here.
			previousPosition	= cameraObj.transform.position;

			MoveTo(fixedPosition, time, callback);
		}
	
		public void MoveToNormalView(float time, System.Action callback)
		{
			/// 現在がフィクスカメラの場合のみ処理
			if (viewMode == ViewMode.Normal)
			{
				return;
			}

			/// 元の座標に移動
			MoveTo(previousPosition, time, callback);
		}

		void MoveTo(Vector3 position, float time, System.Action callback)
		{
			var hashtable	= new Hashtable();
			hashtable.Add("position",		position);
			hashtable.Add("time",			time);
			// iTween calls MoveOnComplete by name on this gameObject, so that method must keep its
			// name.
			hashtable.Add("oncomplete",		"MoveOnComplete");
			hashtable.Add("oncompletetarget", gameObject);
	
			iTween.MoveTo(cameraObj.gameObject, hashtable);

			// Only one callback is kept; a new move replaces a pending one.
			moveOnCompleteCallback	= callback;
		}

		void MoveOnComplete()
		{
			switch (viewMode)
			{
			case ViewMode.Normal:
				viewMode	= ViewMode.Fixed;
				break;

			case ViewMode.Fixed:
				viewMode	= ViewMode.Normal;
				// Repositions the camera at once on returning to normal mode instead of waiting
				// for the next LateUpdate.
				UpdateCameraPosition();
				break;
			}

			if (moveOnCompleteCallback != null)
			{
				moveOnCompleteCallback();
			}
		}

		RoomClipRect GetCurrentRoomClipRect()
		{
			/// ストアハウス内の場合
			if (currentRoomClipRect)
			{
				// An explicitly set rect overrides the floorClipRects entry chosen by floorIndex.
				return currentRoomClipRect;
			}

			/// カフェ内の場合
			return floorClipRects[floorIndex];
		}

		void UpdateCameraPosition()
		{
			CalcCameraClipRect(ref targetClipRect, targetClipDistance);

			var roomClip	= GetCurrentRoomClipRect().Value;

			var playerPosition	= target.transform.position;
			// Stops the computed camera from coming nearer than the room's NearZ allows; only the
			// z of this copy changes.
			if (playerPosition.z < GetCurrentRoomClipRect().NearZ) {
				playerPosition.z = GetCurrentRoomClipRect().NearZ;
			}

			var position	= playerPosition + cameraOffset;

			/// カメラが収めきれる幅よりプレイヤーの移動できる幅が大きい場合は、カメラを固定する。
			if (targetClipRect.width > roomClip.width)
			{
				// If the view is wider than the room, for example a view 10 wide and a room 8
				// wide, the camera is centered on the room.
				var center	= roomClip.center;
				position.x	= center.x;
			}
			else
			{
				// Dead zone: with a view width of 10 and a rate of 0.6, the threshold is 3 and the
				// move rect spans 6 units around the view center.
				cameraMoveThreshold	= targetClipRect.width / 2.0f * cameraMoveRate;
				targetMoveClipRect	= new Rect(targetClipRect.center.x - cameraMoveThreshold, targetClipRect.y, cameraMoveThreshold * 2.0f, targetClipRect.height);

				/// カメラ範囲内でプレイヤーの移動位置を計算
				cameraMoveDiff	= Mathf.Clamp(targetMoveClipRect.center.x - playerPosition.x, -cameraMoveThreshold, cameraMoveThreshold);
				// Example: with the view center at 0 and the player at 4, diff clamps from -4 to
				// -3, so camera x becomes 1 and the player sits on the zone edge; a player at 2
				// leaves the camera where it is.
				if (Mathf.Abs(cameraMoveDiff) >= cameraMoveThreshold)
				{
					position.x	= playerPosition.x + cameraMoveDiff;
				}
				else
				{
					position.x	= cameraObj.transform.position.x;
				}

				/// Room内に収まるように補正
				position.x	= Mathf.Clamp(position.x, roomClip.xMin + targetClipRect.width / 2, roomClip.xMax - targetClipRect.width / 2);
			}

			// By here x has been clamped so both view edges stay inside the room. With room xMin 0
			// and a view width of 10, x is at least 5.
			cameraObj.transform.position	= position;
		}

		void CalcCameraClipRect(ref Rect rect, float distance)
		{
			// Viewport corners (0,0) and (1,1) at the given depth give the world-space rect
			// visible at that depth.
			var min	= cameraObj.ViewportToWorldPoint(new Vector3(0.0f, 0.0f, distance));
			var max	= cameraObj.ViewportToWorldPoint(new Vector3(1.0f, 1.0f, distance));

			rect.xMin	= min.x;
			rect.yMin	= min.y;
			rect.xMax	= max.x;
			rect.yMax	= max.y;
		}

		void InitDebugWindow()
		{
			if (!isDebugDraw)
			{
				return;
			}

			var imgui	= IMGUIWindowOwner.Instance;
			if (imgui && isDebugDraw)
			{
				var guiScreenSize	= imgui.GuiScreenSize;
				var size	= new Vector2(300.0f, 200.0f);
				var rect	= new Rect(guiScreenSize.x - size.x, 0.0f, size.x, size.y);

				var entry	= new IMGUIWindowOwner.Entry(rect, "RoomController", WindowCallback);
				imgui.AddEntry(entry);
			}
		}

		void WindowCallback(int windowID)
		{
			var builder	= new StringBuilder();

			builder.AppendFormat("floorIndex = {0}\n", floorIndex);
			builder.AppendFormat("cameraOffset = {0}\n", cameraOffset);
			builder.AppendFormat("cameraMoveThreshold = {0:f2}\n", cameraMoveThreshold);
			builder.AppendFormat("cameraMoveDiff = {0:f2}\n", cameraMoveDiff);

			GUILayout.Label(builder.ToString());

			GUI.DragWindow();
		}
	}//class
}//namespace
