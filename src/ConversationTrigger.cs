/*
 * Gives a GameObject a Conversation. On Awake it instantiates conversationPrefab as a child and
 * points the flowchart's "self" GameObject variable at the host. Without a prefab, it falls back
 * to a Conversation on the same object. Each new call destroys the previous instance first, and
 * the call is skipped when DebugBuildChecker has marked the object for destruction.
 */
using UnityEngine;

namespace BRIMELIN
{
	/// <summary>
	/// GameObjectにアタッチ、Conversationを生成し、アタッチしているGameObjectをself変数に設定する。
	/// </summary>
	public class ConversationTrigger : MonoBehaviour
	{
		public GameObject		conversationPrefab;	//!< InstantiateしたいConversation
		public Conversation conversation
		{
			get; private set;
		}   //!< 生成したConversationへのアクセス

		#region Private
		private GameObject conversationObject;	//!< 生成したConversation
		#endregion

		/// <summary>
		/// Conversationを生成、self変数を設定する。
		/// 破棄されてからここまで来ることがあるのでパブリックメソッドとして定義しておく。
		/// </summary>
		public void InstantiateConversationObject()
		{
			DestroyConversationObject();

			if(conversationPrefab == null) {
				// No child is created in this branch, so DestroyConversationObject later leaves
				// this reference in place.
				this.conversation = GetComponent<Conversation>();
				return;
			}

			// conversationのinstantiateを行っている
			this.conversationObject = Instantiate(conversationPrefab, this.transform);
			this.conversationObject.name = "Conversation" + this.conversationPrefab.name;
			this.conversation = this.conversationObject.GetComponent<Conversation>();
			// A flowchart without a "self" variable returns null, and the binding is skipped.
			var self = this.conversation.conversationFlow.GetVariable<Fungus.GameObjectVariable>("self");
			if( self != null) {
				self.value = this.gameObject;
			}
		}

		public void DestroyConversationObject()
		{
			if(conversationObject != null) {
				conversation = null;
				// Destroy is deferred to the end of the frame, so the old child stays alive
				// briefly next to a replacement.
				Destroy(conversationObject);
			}
		}

		#region Private
		protected void Awake()
		{
			var debugBuildChecker = GetComponent<DebugBuildChecker>();
			// Unity's bool check covers a missing component as well as the flag.
			if(debugBuildChecker && debugBuildChecker.IsDestroyed) {
				// 破棄予定なのでスキップ
				return;
			}

			this.InstantiateConversationObject();
		}
		#endregion
	}
}
