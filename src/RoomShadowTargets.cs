/*
 * Registers this object's renderers with the room's RoomShadowController so it can switch their
 * shadow casting. The controller is found by the object name RoomController, and only outside the
 * field. Regist runs on Start and again whenever SceneSequencer starts scenes, recording each
 * renderer GameObject's shadow mode the first time it is seen so the original mode survives later
 * changes. OnDestroy unregisters and drops the controller reference.
 */
namespace BRIMELIN
{
	using System.Collections.Generic;

	using UnityEngine;

	public class RoomShadowTargets : MonoBehaviour
	{
		RoomShadowController roomShadowController	= null;

		Renderer[] renderers;
		Dictionary<GameObject, UnityEngine.Rendering.ShadowCastingMode> defaultCastingModes;

		void Start()
		{
			Regist();

			if (SingletonMonoBehaviour<SceneSequencer>.CheckInstance)
			{
				SingletonMonoBehaviour<SceneSequencer>.Instance.OnStartedScenes	+= OnStartedScenes;
			}
		}

		void OnDestroy()
		{
			Unregist();

			if (SingletonMonoBehaviour<SceneSequencer>.CheckInstance)
			{
				SingletonMonoBehaviour<SceneSequencer>.Instance.OnStartedScenes	-= OnStartedScenes;
			}
		}

		public void UpdateShadowSetting(bool isForce)
		{
			if (renderers.IsNullOrEmpty() == false)
			{
				// 影生成BOXの上下
				var boxTop		= roomShadowController.AreYTop;
				var boxBottom	= roomShadowController.AreaYBottom;

				foreach(var renderer in renderers)
				{
					if(renderer == null)
					{
						continue;
					}
					
					// Renderers not seen by any camera keep whatever mode they currently have.
					if (renderer.isVisible == false)
					{
						continue;
					}

					// Keyed by GameObject; entries exist for every renderer collected by the last
					// Regist.
					var originMode = defaultCastingModes[renderer.gameObject];

					// もともと影を落とさない設定なら変更しない
					if(originMode == UnityEngine.Rendering.ShadowCastingMode.Off)
					{
						continue;
					}

					var positionY	= renderer.transform.position.y;
					var isVisible = boxBottom <= positionY && positionY <= boxTop;
					// Inside the band, or when forced, the recorded mode returns; outside the
					// band, casting is turned off.
					renderer.shadowCastingMode	= (isForce || isVisible) ? originMode : UnityEngine.Rendering.ShadowCastingMode.Off;
				}// foreach(var renderer in renderers)
			}
		}

		void OnStartedScenes()
		{
			Regist();
		}

		void Regist()
		{
			if (roomShadowController == null)
			{
				if (SingletonMonoBehaviour<SceneSequencer>.CheckInstance && SceneSequencer.IsInField() == false)
				{
					roomShadowController	= Utility.FindComponent<RoomShadowController>("RoomController");
				}
			}

			if (roomShadowController)
			{
				roomShadowController.Regist(this);

				renderers	= GetComponentsInChildren<Renderer>();
				if (renderers.IsNullOrEmpty() == false)
				{
					if (defaultCastingModes == null)
					{
						defaultCastingModes = new Dictionary<GameObject, UnityEngine.Rendering.ShadowCastingMode>(renderers.Length);
					}
					foreach(var renderer in renderers)
					{
						// The first recorded value wins, so re-registering after shadows were
						// turned off does not store Off as the original mode.
						if (defaultCastingModes.ContainsKey(renderer.gameObject) == false)
						{
							defaultCastingModes.Add(renderer.gameObject, renderer.shadowCastingMode);
						}
					}
				}
			}
		}

		void Unregist()
		{
			if (roomShadowController)
			{
				roomShadowController.Unregist(this);
			}

			roomShadowController	= null;
		}
	}
}
