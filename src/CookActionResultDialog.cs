/*
 * Shows the cooking result dialog from CookActionParam.CookResult, which any value above zero
 * marks as success. The result picks success or failure visuals and feeds the point display. Point
 * icons are then revealed one by one in real time. The paired DialoguePopup is held not ready from
 * Awake until the reveal finishes and the CookEnd help tips have been triggered.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

namespace BRIMELIN
{
public class CookActionResultDialog : MonoBehaviour
{
    [SerializeField] private MenuPointSetter pointSetter;
    [SerializeField] private GameObject starsEffect;
    [SerializeField] private GameObject sweatEffect;
    [SerializeField] private Image[] lightEffects;
    [SerializeField] private Image ribbon;
    [SerializeField] private Sprite ribbonRed;
    [SerializeField] private Sprite ribbonBlue;
    [SerializeField] private Image window;
    [SerializeField] private Sprite windowSuccess;
    [SerializeField] private Sprite windowMiss;

    private DialoguePopup popUpDialog;
    /// <summary>
    /// A DialoguePopup is required on the same object, and it is marked not ready before Start so
    /// the dialog cannot proceed during the animation.
    /// </summary>
    private void Awake()
    {// 同じオブジェクトにあるDialoguePopupを取得。
        this.popUpDialog = this.GetComponent<DialoguePopup>();
        this.popUpDialog.IsReady = false;
    }

    /// <summary>
    /// Start.
    /// </summary>
    private void Start()
    {
        int result = SingletonMonoBehaviour<CookActionParam>.Instance.CookResult;
        // CookResult is set by CookActionManager.StopGame before this dialog opens.
        bool isSuccess = result > 0 ? true : false;
        SetEffects( isSuccess );
        this.pointSetter.SetPoint( result );

        // The reveal runs after the points are set, so the PointUIs it activates already show
        // their values.
        StartCoroutine(WorkmanshipAnim());
    }

    private void SetEffects( bool isSuccess )
    {
        starsEffect.SetActive(isSuccess);
        sweatEffect.SetActive(!isSuccess);

        // On failure, the light effects are dimmed to alpha 0.4, and on success they are fully
        // opaque.
        float a = isSuccess ? 1f : 0.4f;
        int i = 0;
        Color lightEffectColor;
        for( i = 0; i < lightEffects.Length; i++ )
        {
            lightEffectColor = lightEffects[i].color;
            lightEffectColor.a = a;
            lightEffects[i].color = lightEffectColor;
        }

        // 失敗時は非表示にする
        if( ! isSuccess )
        {
            // Failure hides the first two lights, so lightEffects needs at least two entries.
            lightEffects[0].gameObject.SetActive( false );
            lightEffects[1].gameObject.SetActive( false );
        }
        
        Sprite ribbonSprite = isSuccess ? ribbonRed : ribbonBlue;
        ribbon.sprite = ribbonSprite;

        Sprite windowSprite = isSuccess ? windowSuccess : windowMiss;
        window.sprite = windowSprite;
    }

    /// <summary>
    /// WaitForSecondsRealtime ignores Time.timeScale, so the reveal also runs while the game is
    /// paused. Three point icons take 0.5 + 3 × 0.5 = 2 seconds before the popup is ready.
    /// </summary>
    IEnumerator WorkmanshipAnim()
    {
        int count = this.pointSetter.PointUIs.Length;
        int cnt = 0;
        if (count < cnt) { yield break; }
        yield return new WaitForSecondsRealtime(0.5f);
        while (count > cnt)
        {
            this.pointSetter.PointUIs[cnt].gameObject.SetActive(true);
            yield return new WaitForSecondsRealtime(0.5f);
            cnt++;
        }

        this.OnAnimationFinished();
        // Readiness is set only after the help tips trigger.
        this.popUpDialog.IsReady = true;
        yield break;
    }

    private void OnAnimationFinished()
    {
        SingletonMonoBehaviour<HelpTipsManager>.Instance.OnTrigger( HelpTips.TriggerType.CookEnd, DialogueManager.Timing.ForceNoWait );
    }

}
}
