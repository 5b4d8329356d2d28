/*
 * Publishes its GameObject into a shared ObjectRelay asset on Awake, keeping the first registrant
 * and logging a clash; Destory clears the slot only while still owned.
 */
using UnityEngine;

namespace BRIMELIN
{
	public class ObjectRelayer : MonoBehaviour
	{
		public ObjectRelay relay;

		public void Awake()
		{
			if( relay == null ){
				return;
			}
			if( relay.relayObject != null ){
				Debug.LogError( string.Format( "ObjectRelayer 既に中継オブジェクトがセットされています。this={0} relay={1} relayObject={2}", gameObject.name, relay.name, relay.relayObject.name ) );
				return;
			}
			relay.relayObject	= gameObject;
		}

		public void Destory()
		{
			if( relay.relayObject == gameObject ){
				relay.relayObject	= null;
			}
		}
	}
}
