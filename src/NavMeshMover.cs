/*
 * Sends this object's NavMeshAgent to the target's current position each time the call key is
 * pressed, from an endless coroutine started in Start.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace BRIMELIN {
/// <summary>
/// NavMeshのテスト
/// </summary>
[RequireComponent(typeof(UnityEngine.AI.NavMeshAgent))]
public class NavMeshMover : MonoBehaviour
{
	[SerializeField]
	GameObject target;

	// 呼び出しキー.
	[SerializeField]
	KeyCode callKeyCode = KeyCode.C;

	// Use this for initialization
	IEnumerator Start()
	{
		UnityEngine.AI.NavMeshAgent navMeshAgent = GetComponent<UnityEngine.AI.NavMeshAgent>();

		while (true)
		{
			// ターゲットの移動を確認
			yield return new WaitWhile(() =>
			{
				return !Input.GetKeyDown(callKeyCode);
			});

			// ターゲットの位置をセットし、移動開始.
			navMeshAgent.SetDestination(target.transform.position);
			// Yielding one frame before waiting again moves past the frame in which the key went
			// down.
			yield return null;
		}
	}
}
}
