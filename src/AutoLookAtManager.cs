/*
 * Keeps the set of registered look-at targets and picks one for a character to face. Get filters
 * each target by active state, the omit list, IsEnable, facing direction, height difference, and a
 * distance window that is scaled differently in the field and elsewhere. From the survivors it
 * keeps the highest Priority and breaks ties by the nearest distance.
 */
namespace BRIMELIN
{
	using System.Collections.Generic;

	using UnityEngine;

	public class AutoLookAtManager : SingletonMonoBehaviour<AutoLookAtManager>
	{
		private HashSet<AutoLookAtTarget> lookAtTarget	= new HashSet<AutoLookAtTarget>();

		[SerializeField]
		private float lookAtRangeMaxScaleField = 1f;
		
		[SerializeField]
		private float lookAtRangeMinScaleField = 1f;
		
		[SerializeField]
		private float lookAtRangeMaxScaleCafe = 1f;
		
		[SerializeField]
		private float lookAtRangeMinScaleCafe = 1f;

		/// <summary>
		/// ルックアットターゲット.
		/// </summary>
		/// <param name="target">Target.</param>
		public void Add(AutoLookAtTarget target)
		{
			lookAtTarget.Add(target);
		}

		/// <summary>
		/// ルックアットターゲットから削除
		/// </summary>
		/// <param name="target">Target.</param>
		public void Remove(AutoLookAtTarget target)
		{
			lookAtTarget.Remove(target);
		}

		/// <summary>
		/// LookAtターゲット取得.
		/// </summary>
		/// <param name="canter">対象者.</param>
		/// <param name="omits">除外対象者.</param>
		public Transform Get(Transform canter, Transform[] omits = null)
		{
			/// ターゲットからの取得値を変更する
			var maxRangeScale = 1f;
			var minRangeScale = 1f;

			/// もっとも優先度が高く、近くにいるターゲット
			AutoLookAtTarget another = null;
			// Starts at zero but is only read once a candidate exists, because the first target
			// that passes every filter is taken unconditionally.
			var nearestDistance = 0.0f;

			foreach (var target in lookAtTarget)
			{
				if (target.gameObject.activeInHierarchy == false)
				{
					continue;
				}

				var isOmit = false;
				
				if (omits != null)
				{
					foreach(var omit in omits)
					{
						if(target.Target == omit)
						{
							isOmit = true;
							break;
						}
					} // foreach(var omit in omits)
				}

				if(isOmit == true)
				{
					continue;
				}

				if (target.Target == null || target.IsEnable() == false)
				{
					continue;
				}

				// delta points from the target to the character, so a dot with forward of -0.2 or
				// less means the target lies in front; anything beside or behind is skipped.
				var delta = canter.position - target.Target.transform.position;

				var dot = Vector3.Dot(delta.normalized, canter.forward);

				if (dot > -0.2f)
				{
					continue;
				}

				// y軸2m以上離れていれば対象外
				if(Mathf.Abs(delta.y) > 2f)
				{
					continue;
				}
				
				// ROOMにいるかCafeにいるかで変える
				if (SceneSequencer.IsInField() == false)
				{
					// Cafe scales apply whenever the character is not in the field. For example,
					// RangeMax 5 with a scale of 1.2 accepts targets up to 6 units away.
					maxRangeScale = lookAtRangeMaxScaleCafe;
					minRangeScale = lookAtRangeMinScaleCafe;
				}
				else
				{
					maxRangeScale = lookAtRangeMaxScaleField;
					minRangeScale = lookAtRangeMinScaleField;
				}
				
				var magnitude = delta.magnitude;

				if (magnitude < target.RangeMin * minRangeScale ||
				    magnitude > target.RangeMax * maxRangeScale)
				{
					continue;
				}

				if (another == null)
				{
					/// 候補が決まっていない場合、自身を候補にする
					another	= target;
				}
				else if (!another.gameObject.activeInHierarchy)
				{
					/// 候補が非アクティブなら、候補を上書き
					another = target;
				}
				else if (another.Priority < target.Priority)
				{
					/// 現在の候補より優先度が高いなら、候補を上書き
					another	= target;
				}
				else if (another.Priority == target.Priority && nearestDistance > magnitude)
				{
					/// 優先度が同じで、候補より近いなら、候補を上書き
					another	= target;
				}
				else
				{
					continue;
				}

				// Updated only when the candidate changes, so it always holds the current
				// candidate's distance for the next tie-break.
				nearestDistance	= magnitude;
			}

			// Returns null when no target passes every filter.
			return another == null ? null : another.Target.transform;
		}
	}
}
