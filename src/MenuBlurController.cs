/*
 * Switches the Blur image effect on the main camera, looking it up again on each call and doing
 * nothing if the camera has none.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;

namespace BRIMELIN
{
	public class MenuBlurController : SingletonMonoBehaviour<MenuBlurController>
	{
		private Blur blurEffect;

		public void BlurEffect(bool isEnable)
		{
			blurEffect = null;

			Camera camera = Camera.main;
			blurEffect = camera.GetComponent<Blur>();

			if (blurEffect == null)
			{
				return;
			}

			blurEffect.enabled = isEnable;
		}
	}
}
