/*
 * Shows a localized message popup when the player bumps into an area-limit wall, and pauses the
 * game until the popup closes. At start a coroutine waits for game loading to finish. It then
 * takes the text ID from the first entry whose main-story progress range contains the current
 * progress. A flag blocks a second popup while one is open, and the popup's end callback resumes
 * the game and clears that flag.
 */
using System.Collections;
using HellTap;
using UnityEngine;

namespace BRIMELIN
{
	// エリア制限の壁の表現
	public class AreaLimitObstacle : MonoBehaviour
	{
		// メインストーリー進行度ごとの処理
		[System.Serializable]
		public class ProgressTextID
		{
			// メインストーリー進行度
			public ProgressRange holder;
			// テキストID
			public string textID = string.Empty;
		}

		[SerializeField]
		private GameObject dialogPrefab;

		// 会話テキスト
		[SerializeField]
		private LocalizedTextReference textReference;

		// メインストーリー進行度ごとのテキストID
		[SerializeField]
		private ProgressTextID[] progressTextIDs;

		// イベントアニメーションのステート報告
		private EventAnimationHelper eventAnimationHelper;

		// すでにダイアログが作られているか
		private bool isDialogCreated = false;

		// Use this for initialization
		void Start()
		{
			// 準備ができるまでテキストIDの設定は待つ
			base.StartCoroutine(this.SetTextID());
		}

		// テキストIDの設定
		private IEnumerator SetTextID()
		{
			// 初期化が終わるまで待機
			while (GameStartPrefabInstantiator.Instance.IsLoading == true)
			{
				yield return null;
			}

			// Without the quest repository, the text ID set in the inspector stays in use.
			QuestConditionRepository repository = QuestConditionRepository.CheckInstance;
			if (repository == null)
			{
				yield break;
			}


			// なにはともあれメインストーリー進行度を参照する
			var mainProgress = QuestConditionRepository.Instance.QuestMainProgress;
			for (int i = 0; i < this.progressTextIDs.Length; i++)
			{
				var progressTextID = this.progressTextIDs[i];

				// Entries are tested in array order, so with overlapping ranges the earlier entry
				// wins; if none matches, the text ID is left unchanged.
				if (progressTextID.holder.CheckWithin(mainProgress))
				{
					// 範囲内に含まれたら
					this.textReference.TextID = progressTextID.textID;

					yield break;
				}
			}
		}

		private void OnCollisionEnter(Collision other)
		{
			if (this.isDialogCreated == true)
			{
				return;
			}

			if (other.gameObject.tag != "Player")
			{
				return;
			}

			this.CreateDialog();
		}

        private void CreateDialog()
        {
            this.isDialogCreated = true;
            string text = LocalizedTextRepository.Find(this.textReference);
            // ダイアログ終了コールバック
            System.Action<int> endCallback = (int index) =>
            {
                PauseManager.Instance.Resume();

                this.isDialogCreated = false;
            };
			// ダイアログ表示中はポーズする
			PauseManager.Instance.Pause();

            DialogueManager.Instance.CreateMsgPopup(this.dialogPrefab, text, Vector3.zero, endCallback, DialogueManager.Timing.NoWait);
        }
    }
}
