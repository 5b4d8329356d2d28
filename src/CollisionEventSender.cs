/*
 * Forwards each collision and trigger enter and exit on this object to the nearest
 * IRecieveCollisionEvent handler found from here upward, passing this object so the handler knows
 * which child fired.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace BRIMELIN
{
	/// <summary>
	/// 子オブジェクトのコライダーの衝突・トリガーを親のIRecieveCollisionEventへ送る
	/// </summary>
	public class CollisionEventSender : MonoBehaviour
	{
		private void OnCollisionEnter(Collision collision)
		{
			// ExecuteHierarchy starts on this object itself, so a handler on the same object would
			// receive the event instead of the parent.
			ExecuteEvents.ExecuteHierarchy<IRecieveCollisionEvent>(this.gameObject, null, (receiver, eventData) => receiver.OnChildCollisionEnter(collision, this.gameObject));
		}

		private void OnCollisionExit(Collision collision)
		{
			ExecuteEvents.ExecuteHierarchy<IRecieveCollisionEvent>(this.gameObject, null, (receiver, eventData) => receiver.OnChildCollisionExit(collision, this.gameObject));
		}

		private void OnTriggerEnter(Collider other)
		{
			ExecuteEvents.ExecuteHierarchy<IRecieveCollisionEvent>(this.gameObject, null, (receiver, eventData) => receiver.OnChildTriggerEnter(other, this.gameObject));
		}

		private void OnTriggerExit(Collider other)
		{
			ExecuteEvents.ExecuteHierarchy<IRecieveCollisionEvent>(this.gameObject, null, (receiver, eventData) => receiver.OnChildTriggerExit(other, this.gameObject));
		}
	}
}
