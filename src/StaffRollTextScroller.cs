/*
 * Builds the staff roll text for the build's publish region and scrolls it up through the canvas
 * with a GUIAnimationMove. TextPaths and regionPaddings are both indexed by the region's integer
 * value, so their order must match it. Once the roll ends, OnStaffrollEnd fades the last line out
 * through iTween, which calls SetAlpha.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

namespace BRIMELIN {
public class StaffRollTextScroller : MonoBehaviour {
	public static readonly string[] TextPaths = new string[] {
		"BRIMELIN/StaffRollSteam",
		"BRIMELIN/StaffRollUS",
		"BRIMELIN/StaffRollEurope",
		"BRIMELIN/StaffRollJapan",
		"BRIMELIN/StaffRollAsia"
	};

	[SerializeField]
	private UnityEngine.UI.CanvasScaler canvasScaler;

	[SerializeField]
	private TextScrollView textScrollView;
	
	[SerializeField]
	private RectOffset[] regionPaddings = null;

	private Text endText = null;

	[SerializeField]
	private float staffRollEndOffsetY = 64.0f;

	private float fadeTime = 1.0f;

	public void OnStaffrollEnd() {
		// Does nothing if called before the coroutine has found the closing line.
		if ( this.endText == null ) {
			return;
		}

		iTween.ValueTo(
			gameObject,
			iTween.Hash (
				"time",  fadeTime,
				"from", 1f,
				"to", 0f,
				"ignoretimescale", true, "onupdate", "SetAlpha"
			)
		);
	}

	void Awake() {
	}

	void Start() {
		this.StartCoroutine(this.CreateTextScroll());
	}

	void Update() {
		this.textScrollView.ShowOnlyInCanvas(this.canvasScaler.referenceResolution);
	}

	IEnumerator CreateTextScroll() {
		var publishRegion = (int)BuildInformation.Instance.publishRegion;
		string textPath = StaffRollTextScroller.TextPaths[publishRegion];

		this.textScrollView.CreateContent(textPath);
		RectTransform content = this.textScrollView.Content;

		VerticalLayoutGroup layoutGroup = content.GetComponent<VerticalLayoutGroup>();
		layoutGroup.padding = this.regionPaddings[publishRegion];
		// The forced canvas update and the frame wait let the layout group work out its preferred
		// size before it is read below.
		Canvas.ForceUpdateCanvases();

		yield return null;

		// The content's last child is taken as the closing line that fades out.
		endText = content.GetChild(content.childCount - 1).GetComponent<Text>();
		content.sizeDelta = new Vector2(layoutGroup.preferredWidth, layoutGroup.preferredHeight);
		
		// ゲーム画面の大きさに合わせてスクロール処理の位置を調整する
		var resolution = this.canvasScaler.referenceResolution;
		var canvasHeight = resolution.y;
		var scale = content.localScale;
		var heightHalf = ( content.sizeDelta.y * scale.y ) / 2.0f;
		// Start position: the content centre sits half the canvas plus half the content below
		// centre, so its top edge is just under the bottom. For example, with canvas 1080 and
		// content 3000 at scale 1, heightHalf is 1500 and pointY is 2040.
		var pointY = ( canvasHeight / 2.0f ) + heightHalf;
		var guiMove = content.gameObject.GetComponent<GUIAnimationMove>();
		var animData = guiMove.AnimationData;
		animData[0].moveFrom.y = -pointY;
		// End position: the content centre at heightHalf plus the offset, which leaves its bottom
		// edge staffRollEndOffsetY above the canvas centre.
		animData[0].moveTo.y = heightHalf + this.staffRollEndOffsetY;

		var textPos = content.localPosition;
		textPos.y = -pointY;
		content.localPosition = textPos;
		guiMove.Run(GUIAnimation.AnimationType.AnimationTypeShow);
	}

	void SetAlpha(float a) {
		var color = this.endText.color;
		color.a = a;
		this.endText.color = color;
	}
}

} // namespace BRIMELIN
