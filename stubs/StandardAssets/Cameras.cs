// Stand-in for the Unity Standard Assets camera rigs (UnityStandardAssets.Cameras), with the members the
// project added: the rig follows its target in LateUpdate; FreeLookCam turns with the mouse axes of
// UnityEngine.Input while control is enabled. Wall-clip protection keeps its values only.
using UnityEngine;

namespace UnityStandardAssets.Cameras
{
	public abstract class AbstractTargetFollowCamera : MonoBehaviour
	{
		[SerializeField]
		protected Transform m_Target;

		public Transform Target
		{
			get { return m_Target; }
		}

		public virtual void SetTarget(Transform newTransform)
		{
			m_Target = newTransform;
		}

		protected abstract void FollowTarget(float deltaTime);

		void LateUpdate()
		{
			if (m_Target != null)
			{
				FollowTarget(Time.deltaTime);
			}
		}
	}

	public abstract class PivotBasedCameraRig : AbstractTargetFollowCamera
	{
		protected Transform m_Pivot;

		protected virtual void Awake()
		{
			// The rig holds a pivot that holds the camera.
			m_Pivot = transform.childCount > 0 ? transform.GetChild(0) : transform;
		}
	}

	public class FreeLookCam : PivotBasedCameraRig
	{
		[SerializeField]
		float m_MoveSpeed = 1f;
		[SerializeField]
		float m_TiltMax = 75f;
		[SerializeField]
		float m_TiltMin = 45f;

		public float TurnSpeed = 1.5f;
		public bool IsEnableControll = true;
		public bool IsLeftRightReverse;
		public bool IsUpDownReverse;

		float lookAngle;
		float tiltAngle;

		// Puts the camera back behind the target, level.
		public void StartResetAngle()
		{
			lookAngle = m_Target != null ? m_Target.eulerAngles.y : transform.eulerAngles.y;
			tiltAngle = 0f;
			ApplyAngles();
		}

		protected override void FollowTarget(float deltaTime)
		{
			float k = Mathf.Clamp01(deltaTime * m_MoveSpeed);
			Vector3 from = transform.position;
			Vector3 to = m_Target.position;
			transform.position = new Vector3(from.x + (to.x - from.x) * k, from.y + (to.y - from.y) * k, from.z + (to.z - from.z) * k);
		}

		void Update()
		{
			if (!IsEnableControll || Time.timeScale < float.Epsilon)
			{
				return;
			}
			float x = Input.GetAxis("Mouse X") * (IsLeftRightReverse ? -1f : 1f);
			float y = Input.GetAxis("Mouse Y") * (IsUpDownReverse ? -1f : 1f);
			lookAngle += x * TurnSpeed;
			tiltAngle = Mathf.Clamp(tiltAngle - y * TurnSpeed, -m_TiltMin, m_TiltMax);
			ApplyAngles();
		}

		void ApplyAngles()
		{
			transform.rotation = Quaternion.Euler(0f, lookAngle, 0f);
			if (m_Pivot != null && m_Pivot != transform)
			{
				m_Pivot.localRotation = Quaternion.Euler(tiltAngle, 0f, 0f);
			}
		}
	}

	public class ProtectCameraFromWallClip : MonoBehaviour
	{
		public float clipMoveTime = 0.05f;
		public float returnTime = 0.4f;
		public float sphereCastRadius = 0.1f;
		public float closestDistance = 0.5f;
		public string dontClipTag = "Player";
		public float DistanceOffset;
	}
}
