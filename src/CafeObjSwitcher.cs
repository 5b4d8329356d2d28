/*
 * Toggles three groups of scene objects every frame. Event deactives hide during event scenes, and
 * dragon actives hide outside event scenes while a young or adult dragon is awake. Sun shafts show
 * only in normal scenes between the start and end hours in sunny weather. Each check returns early
 * for an empty list or a missing singleton, and SetActive is called only when the state differs.
 */
using System;
using UnityEngine;

namespace BRIMELIN{
	public class CafeObjSwitcher : MonoBehaviour
	{
		[SerializeField] private GameObject[] eventDeactives = null;
		[SerializeField] private GameObject[] dragonActives = null;
		[SerializeField] private GameObject[] sunShaftsActives = null;
		[SerializeField][Range(0, 23)] private int sunShaftsStartHour = 6;
		[SerializeField][Range(0, 23)] private int sunShaftsEndHour = 17;

		private void Update(){
			CheckEvent();
			CheckDragon();
			CheckSunShafts();
		}

		private void CheckEvent(){
			if(eventDeactives.IsNullOrEmpty()){return;}
			if(SingletonMonoBehaviour<SceneSequencer>.IsNullInstance){return;}

			var active = !SingletonMonoBehaviour<SceneSequencer>.Instance.IsEventScene;
			foreach (var item in eventDeactives) {
				if(item && item.activeSelf != active){
					item.SetActive(active);
				}
			}
		}

		private void CheckDragon(){
			if(dragonActives.IsNullOrEmpty()){return;}
			if(SingletonMonoBehaviour<SceneSequencer>.IsNullInstance){return;}
			if(SingletonMonoBehaviour<DragonStatus>.IsNullInstance){return;}

			var phase = SingletonMonoBehaviour<DragonStatus>.Instance.CurrentDragonPhase;
			var existDragon = (phase == DragonStatus.DragonPhase.Young) || (phase == DragonStatus.DragonPhase.Adult);
			// This variable is true when the scene is not an event scene.
			var isEventScene = !SingletonMonoBehaviour<SceneSequencer>.Instance.IsEventScene;

			// Objects stay active unless all three hold: not an event scene, dragon young or
			// adult, and dragon awake.
			var active = true;
			if(isEventScene){
				if(existDragon){
					if(SingletonMonoBehaviour<DragonStatus>.Instance.IsSleep == false){
						active = false;
					}
				}
			}

			foreach (var item in dragonActives) {
				if(item && item.activeSelf != active){
					item.SetActive(active);
				}
			}
		}

		private void CheckSunShafts(){
			if(sunShaftsActives.IsNullOrEmpty()){return;}
			if(SingletonMonoBehaviour<SceneSequencer>.IsNullInstance){return;}

			// イベントではなく通常シーンか
			var active = !SingletonMonoBehaviour<SceneSequencer>.Instance.IsEventScene;

			//時間チェック
			var hour = SingletonMonoBehaviour<GameTimer>.Instance.GameTime.Hours;
			// The start hour is inclusive and the end hour exclusive, so with 6 and 17, hours 6
			// through 16 pass.
			var isAllowableTime = (sunShaftsStartHour <= hour) && (hour < sunShaftsEndHour);

			//天気チェック
			var isAllowableWeather = SingletonMonoBehaviour<Weather>.Instance.HasWeatherFlag(WeatherFlags.Sunny);

			//条件がそろっていたらチェック
			active = (active && isAllowableTime) && isAllowableWeather;

			foreach (var item in sunShaftsActives) {
				if(item && item.activeSelf != active){
					item.SetActive(active);
				}
			}
		}
	}
}
