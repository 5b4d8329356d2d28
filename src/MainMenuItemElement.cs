/*
 * Holds one entry of the main menu: its icon, its localized button label, an optional notification
 * icon, and the screen object that MainMenuListManager activates when the entry is chosen.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace BRIMELIN
{
	/// <summary>
	/// メインメニューの一つの要素。
	/// </summary>
	public class MainMenuItemElement : MonoBehaviour {

		// メニュー正面に表示するキャラ
		[SerializeField] private Image iconImage;
		[SerializeField] private Sprite iconSprite;

		// メインメニューから各セクションに飛ぶボタン
		[SerializeField] private ColorButton button;
		[SerializeField] private Text buttonText;
		public ColorButton Button { get { return button; } }

		// お知らせ通知用のアイコン。
		[SerializeField] private Image notificationIcon;

		// メインメニュー起動時にアクティブになるオブジェクト
		[SerializeField] private GameObject correspondObj;
		public GameObject CorrespondObj { get { return correspondObj; } }
		
		// テキスト
		[SerializeField] private LocalizedTextReference textReference;

		private void Start () {
			// Icon and label are set once, at Start.
			this.iconImage.sprite = this.iconSprite;
			this.buttonText.text = LocalizedTextRepository.Find(textReference);
		}
		
		/// <summary>
		/// 対応するオブジェクトのSetActive()を呼び出す。
		/// </summary>
		public void	SetEnalbeCorrespondObj(bool isEnable)
		{
			// Entries without a corresponding object are skipped instead of throwing.
			if (this.correspondObj)
			{
				this.correspondObj.SetActive(isEnable);
			}
		}

		/// <summary>
		/// お知らせ通知アイコンの表示状態を変更する。
		/// </summary>
		public void SetNotificationIcon(bool isShow)
		{
			// Entries without a notification icon ignore the request.
			if(this.notificationIcon == null)
			{
				return;
			}
			this.notificationIcon.enabled = isShow;
		}
	}
}
