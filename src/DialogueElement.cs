/*
 * Holds the settings for one dialogue: the message, button texts, background sprite or sprite
 * name, position, default cursor index, cancel options, sounds, optional prefab and wait time. It
 * also holds the callback that receives the chosen index. Callers fill it in and pass it to
 * DialogueCreator; the dialogue boxes read it and call OnEnterButton when a choice is made.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BRIMELIN
{

	/// <summary>ダイアログ要素</summary>
	public class DialogueElement
	{
		// ダイアログのテキスト
		private string messageText = string.Empty;

		// ボタンのテキスト
		private List<string> buttonsText = new List<string>();
		
		// バックグラウンドのスプライト
		private Sprite sprite;

		// バックグラウンドのスプライト
		private string spriteName = string.Empty;

		// 座標
		private Vector3 dialoguePosition = new Vector3(0, 0, 0);

		// 決定後コールバック
		private System.Action<int> onEnter;

		// デフォルトのカーソル位置
		private int defaultIndex = 0;

		// キャンセルを有効化
		private bool enableCancel = true;

		// ダイアログ任意の Prefab（指定しない場合は自身の Prefab を使用）
		private GameObject prefab;

		/// <summary>
		/// Passed by the boxes to their DialogWait coroutine; the default is -1.
		/// </summary>
		private float waitTime = -1.0f;

		private string openSE = string.Empty;
		private string closeSE = string.Empty;
		/// <summary>
		/// Input name that the vertical box checks as an extra cancel when it is not empty.
		/// </summary>
		private string additionalCancelKey = string.Empty;
		private bool isPlayDecideSE = true;
		private bool isPlayerActiveControll = false; 
		
		/// <summary>
		/// Dialogで使うボタンの文言を返す
		/// </summary>
		public List<string> ButtonsText
		{
			// Returns the live list, so changes made through it change the buttons.
			get{ return buttonsText; }
		}

		/// <summary>ダイアログテキスト</summary>
		public string MessageText
		{
			get{ return messageText; }
			set{ messageText = value; }
		}
		
		/// <summary>ダイアログボックス</summary>
		public Sprite Sprite
		{
			get{ return sprite; } 
			set{ sprite = value; } 
		}
		
		/// <summary>ダイアログボックス</summary>
		public string SpriteName
		{
			get{ return spriteName; }
			set{ spriteName = value; } 
		}

		/// <summary>座標</summary>
		public Vector3 DialoguePosition
		{
			get{ return dialoguePosition; }
			set{ dialoguePosition = value; } 
		}

		/// <summary>デフォルトのカーソル位置</summary>
		public int DefaultIndex
		{
			// Must be a valid button index, because the boxes read the button at this index in
			// their first cursor update.
			get{ return defaultIndex; }
			set{ defaultIndex = value; } 
		}

		/// <summary>任意の Prefab を使用する</summary>
		public GameObject Prefab
		{
			get{ return prefab; }
			set{ prefab = value; } 
		}

		/// <summary>キャンセルを有効化</summary>
		public bool EnableCancel
		{
			get{ return enableCancel; }
			set{ enableCancel = value; } 
		}

		public float WatiTime
		{
			get{ return waitTime; }
			set{ waitTime = value; } 
		}

		/// <summary>
		/// 決定音を鳴らすかどうか
		/// </summary>
		public bool IsPlayDecideSE
		{
			get{ return isPlayDecideSE; }
			set{ isPlayDecideSE = value; } 
		}

		/// <summary>
		/// オープン時のSE
		/// </summary>
		public string OpenSE
		{
			get{ return openSE; }
			set{ openSE = value; } 
		}

		/// <summary>
		/// クローズ時のSE
		/// </summary>
		public string CloseSE
		{
			get{ return closeSE; }
			set{ closeSE = value; } 
		}

		public string AdditionalCancelKey
		{
			get{ return additionalCancelKey; }
			set{ additionalCancelKey = value; } 
		}

		/// <summary>
		/// Start時（表示中）プレイヤーの操作を切るかどうか。デフォルトはfalse
		/// </summary>
		public bool IsPlayerActiveControll
		{
			get{ return isPlayerActiveControll; }
			set{ isPlayerActiveControll = value; } 
		}
		
		bool isForceLoop;
		public bool IsForceLoop
		{
			get { return isForceLoop; }
			set { isForceLoop = value; }
		}
		
		/// <summary>
		/// ダイアログボタンの追加
		/// </summary>
		public void AddDialogueButton(string text)
		{
			buttonsText.Add(text);
		}

		/// <summary>
		/// ダイアログボタンの消去（AddDialogueButton をすべて削除する）
		/// </summary>
		public void ClearDialogueButtons()
		{
			buttonsText.Clear();
		}
		
		/// <summary>
		/// ダイアログ決定時のコールバックの設定
		/// Dialog を開いた側の Component を指定する方が、コールバックの開放がしやすいため、
		/// クラスの公開関数を使用してコールバックを登録する事を推奨
		/// </summary>
		public void SetOnEnterCallback(System.Action<int> callback)
		{
			// Null is ignored. Each non-null call adds another handler, and all of them run on the
			// next OnEnterButton.
			if (callback == null)
			{
				return;
			}
			onEnter += callback;
		}
		
		/// <summary>
		/// 決定時に実行
		/// </summary>
		public void OnEnterButton(int index)
		{
			if (onEnter == null)
			{
				return;
			}
			
			// The delegate is cleared after one invocation, so a second call does nothing until a
			// new callback is set; the boxes pass -1 on cancel.
			onEnter(index);
			onEnter = null;	// callback を破棄する
		}
	}
}
