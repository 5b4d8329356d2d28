/*
 * Shows the male or female character in the staff roll scene according to CharacterRollDefiner's
 * IsPlayerBoy. When no definer instance exists, both are left as placed in the scene.
 */
using UnityEngine;

namespace BRIMELIN {

public class StaffrollScene : MonoBehaviour {
	[SerializeField]
	private GameObject charaMan;

	[SerializeField]
	private GameObject charaWoman;

	[SerializeField]
	private UnityEngine.UI.CanvasScaler canvasScaler;

	[SerializeField]
	private RectTransform staffRollViewUS;

	[SerializeField]
	private RectTransform staffRollViewJapan;

	[SerializeField]
	private RectTransform staffRollViewAsia;

	[SerializeField]
	private RectTransform staffRollViewEU;

	private UnityEngine.UI.Text scrollText;

	[SerializeField]
	private float staffRollEndOffsetY = 64.0f;

	private float fadeTime = 1.0f;

	public void OnStaffrollEnd() {
	}

	void Awake() {
	}

	void Start() {
		if ( !SingletonMonoBehaviour<CharacterRollDefiner>.IsNullInstance ) {
			var isBoy = SingletonMonoBehaviour<CharacterRollDefiner>.Instance.IsPlayerBoy;
			// Both objects are set on each call, so exactly one of the two is active afterwards.
			this.charaMan.SetActive( isBoy );
			this.charaWoman.SetActive( !isBoy );
		}
	}

	void SetAlpha(float a) {
	}
}

} // namespace BRIMELIN
