/*
 * Connects one FieldAction to the scene's FieldActionManager. When a Player-tagged collider enters
 * the trigger, the action goes to AddConnectedFieldAction; on exit or when disabled, it goes to
 * RemoveConnectedFieldAction. The manager is looked up in Start and again after each load of the
 * active scene, through a static event subscribed in Awake and removed in OnDestroy.
 */
using UnityEngine;

namespace BRIMELIN
{
    public class FieldActionAdapter : MonoBehaviour
    {
        /// <summary>
        /// アクション.
        /// </summary>
        private FieldAction action;

        /// <summary>
        /// アクションマネージャー.
        /// </summary>
        private FieldActionManager fieldActionManager;

        /// <summary>
        /// 初期化済み.
        /// </summary>
        private bool initialled;

        private void Awake()
        {
            // Subscribing in Awake, before Start, means a scene load that finishes early still
            // refreshes the manager; the unsubscribe in OnDestroy keeps the static event from
            // calling a destroyed adapter.
            SceneSequencer.OnAfterLoadScene += this.OnAfterLoadScene;    
        }

        /// <summary>
        /// Start.
        /// </summary>
        private void Start()
        {
            this.action = this.GetComponent<FieldAction>();

            this.FindFieldActionManager();
            this.initialled = true;
        }

        private void OnDestroy()
        {
            SceneSequencer.OnAfterLoadScene -= this.OnAfterLoadScene;
        }

        private void OnDisable()
        {
            // No manager was found, so there is nothing to remove the action from.
            if (this.fieldActionManager == null)
            {
                return;
            }

            // 破棄した場合は削除リクエスト.
            this.fieldActionManager.RemoveConnectedFieldAction(this.action);
        }

        private void OnAfterLoadScene(UnityEngine.SceneManagement.Scene scene)
        {            
            // Loads of any scene other than the active one are ignored.
            if (scene != UnityEngine.SceneManagement.SceneManager.GetActiveScene())
            {
                return;
            }

            this.FindFieldActionManager();
        }

        private void FindFieldActionManager()
        {
            this.fieldActionManager = Utility.FindComponent<FieldActionManager>("FieldActionPoints");
        }

        /// <summary>
        /// トリガーエントリー.
        /// </summary>
        /// <param name="other">Other.</param>
        private void OnTriggerEnter(Collider other)
        {
            // 初期化完了してなければ即リターンしておく.
            if (!this.initialled)
            {
                return;
            }

            // A ridden dragon also carries this tag, set by DragonRideControlManager, so its
            // colliders connect actions as well.
            if (other.gameObject.tag != "Player")
            {
                return;
            }
                    
            if (this.fieldActionManager)
            {
                this.fieldActionManager.AddConnectedFieldAction(this.action);
            }
        }

        /// <summary>
        /// トリガー離脱.
        /// </summary>
        /// <param name="other">Other.</param>
        private void OnTriggerExit(Collider other)
        {
            if (other.gameObject.tag != "Player")
            {
                return;
            }

            if (this.fieldActionManager)
            {
                this.fieldActionManager.RemoveConnectedFieldAction(this.action);
            }
        }
    }
}
