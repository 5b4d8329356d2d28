/*
 * Room bounds used for camera clamping: a rect in the XY plane stored relative to this object's
 * position. NearZ limits how near the tracked player depth may get, and PosZ is the gizmo depth.
 */
namespace BRIMELIN
{
	using UnityEngine;

	public class RoomClipRect : MonoBehaviour
	{
		[SerializeField]
		Rect value				= Rect.zero;
		[SerializeField]
		float nearZ				= -3.0f;
		[SerializeField]
		float posZ				= 0.0f;

		[SerializeField]
		NpcNavigationArea npcNavigationArea;

		public Rect Value
		{
			get
			{
				// x and y are shifted by the transform position, so local x -4 on an object at x
				// 10 gives xMin 6; width and height are unchanged.
				var rect	= new Rect(value);

				var transform	= this.transform;
				rect.x	= transform.position.x + value.x;
				rect.y	= this.transform.position.y + value.y;

				return rect;
			}
		}
		public float NearZ	{ get { return nearZ; } } 
		public float PosZ
		{
			get { return posZ; }
			set { posZ	= value; }
		}

		void OnDrawGizmos()
		{
			Utility.GizmosDrawRect(Value, nearZ,	Color.blue);
			Utility.GizmosDrawRect(Value, posZ,		Color.cyan);
		}
	
		protected void Awake()
		{
			/// 紐付いたNavigationAreaにこのRoomClipRectを関連付ける
			if (npcNavigationArea != null)
			{
				npcNavigationArea.SetRoomClipRect(this);
			}
		}

		void OnDestroy()
		{
			Destroy();
		}

		protected void Destroy()
		{
			/// 紐付いたNavigationAreaにこのRoomClipRectを関連付けを破棄させる
			if (npcNavigationArea != null && npcNavigationArea.GetRoomClipRect() == this)
			{
				// Reached only if the area still points at this rect, so a newer rect's link
				// survives.
				npcNavigationArea.SetRoomClipRect(null);
			}
		}
	}
}
