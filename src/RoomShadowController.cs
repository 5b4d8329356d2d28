/*
 * Defines a vertical band around the main camera's height. Every frame it tells each registered
 * RoomShadowTargets to cast shadows only for renderers inside that band, and on destroy it
 * restores their recorded shadow modes.
 */
namespace BRIMELIN
{
	using System.Collections.Generic;

	using UnityEngine;

	public class RoomShadowController : MonoBehaviour
	{
		[SerializeField]
		float offsetYTop	= 1.0f;
		[SerializeField]
		float offsetYBottom	= -1.0f;

		List<RoomShadowTargets> roomShadowTargets	= new List<RoomShadowTargets>(50);

		public float AreYTop
		{
			get
			{
				// Falls back to 0 without a main camera. For example, a camera at y 3 with the
				// default offsets gives a band from 2 to 4.
				var y	= Camera.main ? Camera.main.transform.position.y : 0.0f;
				return y + offsetYTop;
			}
		}

		public float AreaYBottom
		{
			get
			{
				var y	= Camera.main ? Camera.main.transform.position.y : 0.0f;
				return y + offsetYBottom;
			}
		}

		void Start()
		{
		}

		void Update()
		{
			UpdateShadowSetting(false);
		}

		void OnDestroy()
		{
			// isForce true makes every target restore its recorded modes before the controller
			// goes away.
			UpdateShadowSetting(true);
		}

		void OnDrawGizmos()
		{
			var color	= Gizmos.color;

			var currentPosition	= Camera.main ? Camera.main.transform.position : Vector3.zero;
			var top	= new Vector3(0.0f, currentPosition.y + offsetYTop, 0.0f);
			var bottom	= new Vector3(0.0f, currentPosition.y + offsetYBottom, 0.0f);

			var size	= new Vector3(10.0f, offsetYTop - offsetYBottom, 10.0f);
			var center	= (top + bottom) / 2.0f;

			Gizmos.color	= Color.gray;
			Gizmos.DrawWireCube(center, size);

			Gizmos.color	= color;
		}

		public void Regist(RoomShadowTargets targets)
		{
			// Duplicate registration is ignored, since RoomShadowTargets may register again on
			// each scene start.
			if (roomShadowTargets.Contains(targets))
			{
				return;
			}

			roomShadowTargets.Add(targets);
		}

		public void Unregist(RoomShadowTargets targets)
		{
			if (!roomShadowTargets.Contains(targets))
			{
				return;
			}

			roomShadowTargets.Remove(targets);
		}

		void UpdateShadowSetting(bool isForce)
		{
			for (var i = 0; i < roomShadowTargets.Count; ++i)
			{
				roomShadowTargets[i].UpdateShadowSetting(isForce);
			}
		}
	}
}
