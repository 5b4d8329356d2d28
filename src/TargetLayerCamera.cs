/*
 * Renders one named layer through an extra child camera drawn over the main camera. Awake clones
 * the main camera, limits the clone to that layer and removes the layer from the main camera.
 * LateUpdate keeps the clone on the main camera's pose, and OnDestroy adds the layer back.
 */
using UnityEngine;

namespace BRIMELIN
{
    public class TargetLayerCamera : MonoBehaviour
    {
        [SerializeField]
		string layerName = string.Empty;

        [SerializeField]
        int depth;

		Camera followCamera;
		int targetLayer;
		
		Transform cameraTransform;

		void Awake()
		{
			followCamera = Camera.main;
			if (followCamera == null)
            {
				return;
			}

			// Layer 8 gives the mask 256. An unknown name yields -1, and C# masks the shift count,
			// which sets layer 31's bit.
			targetLayer = 1 << LayerMask.NameToLayer(layerName);

			var children = new GameObject("LayerCamera", typeof(Camera));
			cameraTransform = children.transform;
			cameraTransform.parent = transform;
			
			cameraTransform.position = followCamera.transform.position;
			cameraTransform.rotation = followCamera.transform.rotation;

			var childCamera = children.GetComponent<Camera>();
			childCamera.CopyFrom(Camera.main);
			// Clearing only depth keeps the image the main camera has already drawn, so this layer
			// appears on top when its depth renders it later.
			childCamera.clearFlags = CameraClearFlags.Depth;
			childCamera.cullingMask = targetLayer;
			childCamera.depth = depth;

			followCamera.cullingMask &= ~targetLayer;
		}

		void OnDestroy()
        {
			if (followCamera == null)
			{
				return;
			}
			followCamera.cullingMask |= targetLayer;
		}

		void LateUpdate()
		{
			if (followCamera == null)
			{
				return;
			}
			cameraTransform.position = followCamera.transform.position;
			cameraTransform.rotation = followCamera.transform.rotation;
		}
	}
}
