/*
 * Contract a parent implements to receive collision and trigger callbacks from its children. Each
 * call passes the child GameObject, so one parent can tell several children apart.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace BRIMELIN
{
	/// <summary>
	/// 子オブジェクトの衝突・トリガーの通知を親で受け取る(ExecuteEventsで送られる)
	/// </summary>
	public interface IRecieveCollisionEvent : IEventSystemHandler
	{
		void OnChildCollisionEnter(Collision collision, GameObject child);
		void OnChildCollisionExit(Collision collision, GameObject child);
		void OnChildTriggerEnter(Collider other, GameObject child);
		void OnChildTriggerExit(Collider other, GameObject child);
	}
}
