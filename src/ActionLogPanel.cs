/*
 * One notice panel in an action log. It shows a text and an icon, sizes its background to the
 * text, fades in and out, and slides to positions given by its ActionLogWindow. All animation runs
 * through iTween on unscaled time. iTween calls SetGroupAlpha and CheckDestroy by name, so those
 * names must not change. A finished fade-out destroys the panel only when the window is not
 * updating its panels.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace BRIMELIN
{
public class ActionLogPanel : MonoBehaviour
{
	#region SerializeField
	[SerializeField]
	private Text logText;

	[SerializeField]
	private Image panelImage;

	[SerializeField]
	private Image itemIcon;

	private CanvasGroup canvasGroup;

	private ActionLogWindow parentWindow;

	[SerializeField] 
	private float minPanelWidth = 512;

	[SerializeField] 
	private float maxPanelWidth = 640;

	[SerializeField] 
	private float minTextWidth = 380;

	[SerializeField] 
	private float maxTextWidth = 600;

	[SerializeField] 
	private float logAnimationTime = 1;
	#endregion


	#region プロパティ
	//アイコン取得
	public Image ItemIcon
	{
		get { return itemIcon; }
	}

	public ActionLogWindow ParentWindow
	{
		set { parentWindow = value; }
	}

	//ログパネルのCanvasGroup取得
	public CanvasGroup PanelCanvasGroup
	{
		get
		{
			if (canvasGroup == null)
			{
				canvasGroup = GetComponent<CanvasGroup>();
			}

			return canvasGroup;
		}
	}
	#endregion


	#region 関数
	//テキストを設定する
	public void SetText(string log)
	{
		logText.text = log;
		
		float width = logText.preferredWidth;
		// InverseLerp clamps to 0 to 1. A text 490 wide gives (490 - 380) / 220 = 0.5 and a panel
		// 512 + 128 * 0.5 = 576 wide; anything below 380 gives 512, and anything above 600 gives
		// 640.
		float per = Mathf.InverseLerp(minTextWidth, maxTextWidth, width);
		float panelWidth = minPanelWidth + (maxPanelWidth - minPanelWidth) * per;
		

		Vector2 vec = panelImage.rectTransform.sizeDelta;
		vec.x = panelWidth;
		panelImage.rectTransform.sizeDelta = vec;
	}

	//出現アニメーション
	public void StartShowAnimation()
	{
		// Starting from the current alpha means a fade interrupted partway continues from there
		// instead of jumping.
		float from = PanelCanvasGroup.alpha;
		StartFadeAnimation(0.5f, from, 1f);
	}

	//ログ消去アニメーション
	public void StartRemoveAnimation()
	{
		float from = PanelCanvasGroup.alpha;
		StartFadeAnimation(0.5f, from, 0f, "CheckDestroy");
	}
	#endregion

	//、位置を変更
	public void MoveTo(Vector3 pos)
	{
		// Stopping the running move first lets a new target replace it instead of running two
		// moves at once.
		iTween.Stop(gameObject, "move");
		iTween.MoveTo(gameObject,
			iTween.Hash(
				"position", pos,
				"time", logAnimationTime,
				"easetype", "easeOutCubic",
				"isLocal", true,
				"ignoretimescale", true)
		);
	}

	//このパネルを消去
	//アニメーションは強制中断!!
	public void DestroyPanel()
	{
		if (parentWindow)
		{
			// Removed from the window first, so the window holds no reference to a destroyed
			// panel.
			parentWindow.RemovePanel(this);
		}

		iTween.Stop(gameObject);
		Destroy(gameObject);
	}

	//フェードアニメーション
	private void StartFadeAnimation(float time, float from, float to, string callback ="")
	{
		//アニメーション中なら中断
		iTween.Stop(gameObject, "value");

		Hashtable table = new Hashtable();
		table.Add("time", time);
		table.Add("from", from);
		table.Add("to", to);
		table.Add("ignoretimescale", true);
		// iTween passes each tweened value to SetGroupAlpha by this name.
		table.Add("onupdate", "SetGroupAlpha");
		if (!string.IsNullOrEmpty(callback))
		{
			table.Add("oncomplete", callback);
		}

		iTween.ValueTo(gameObject, table);
	}

	//アニメーション後の更新チェック
	void CheckDestroy()
	{
		// Without a window the panel is left in place at zero alpha.
		if (parentWindow && !parentWindow.IsUpdatePanel)
		{
			DestroyPanel();
		}
	}

	void SetGroupAlpha(float a)
	{
		PanelCanvasGroup.alpha = a;
	}
}
}
