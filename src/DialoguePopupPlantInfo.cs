/*
 * Shows a plant's growth gauge with harvest, dragon manure and cancel buttons, keeping the cursor
 * on interactable ones. Start reads the PlantCondition from a DialogueElementPlantInfo, fills
 * header and icon, sets up the gauge and picks the starting button. Choosing manure opens a
 * confirmation on top; a yes there consumes one manure, shortens the produce time and refreshes
 * gauge and buttons while this dialogue stays open. Any other choice hides the dialogue, after
 * which OnHideComplete removes it, reports the chosen index to the element and turns the menu blur
 * off.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace BRIMELIN
{
	/// <summary>
	/// 圃場/ケージのAboutダイアログ
	/// </summary>
	public class DialoguePopupPlantInfo : DialogueBase
	{
		/// <summary>
		/// Positions in the buttons array; the inspector order must match, and UpdateCursor touches
		/// all three, so buttons needs at least three entries.
		/// </summary>
		public static readonly int HarvestButtonIndex = 0;
	    public static readonly int UseDragonManureButtonIndex = 1;
	    public static readonly int CancelButtonIndex = 2;

	    private static readonly string FieldInfoID  = "MenuDialog_FieldInfo";
	    private static readonly string CagesInfoID  = "MenuDialog_CagesInfo";

        [SerializeField]
        private Color defaultColor = Color.white;

        [SerializeField]
        private Color harvestableColor = Color.white;

	    [SerializeField]
	    private LocalizedTextReference textReference;

	    [SerializeField]
	    private MenuControllerKey uiKeyInfo;

	    [SerializeField]
	    private HealthGauge gauge;

	    [SerializeField]
	    private RectTransform cursor;

	    [SerializeField]
	    private Text headerText;

	    [SerializeField]
	    private ColorButton[] buttons;

	    [SerializeField]
	    private Image iconImage;

	    [SerializeField]
	    private Sprite[] plantIcons;

        [SerializeField]
        private LocalizedTextReference confirmTextReference;

	    private DialogueManager dialogueManager;
		private GUIAnimationController guiAnimationController;

	    /// <summary>
	    /// Recomputed whenever the condition changes; they decide which buttons are interactable
	    /// and where InitCursor starts.
	    /// </summary>
	    private bool isHarvestable;
	    private bool isUseDragonManure;

	    private DialogueElementPlantInfo element;

	    /// <summary>
	    /// Index of the selected button, or -1 after a Cancel key press; OnHideComplete reports
	    /// this value.
	    /// </summary>
	    private int currentIndex;

        /// <summary>
        /// elapsedTime keeps the previous reading so SetConditionInfo can animate from it;
        /// isPlayGaugeAnimation holds back input and the color update until the gauge animation
        /// ends.
        /// </summary>
        private float elapsedTime;
        private float totalTime;
        private bool isPlayGaugeAnimation;

        private MouseOverlapMenuCursorSelector mouseOverlapMenuCursorSelector;

		/// <summary>
		/// ダイアログを閉じ終わった際のコールバッグメソッド
		/// </summary>
		public void OnHideComplete()
		{
            dialogueManager.NaviFlame.gameObject.SetActive( false );
			dialogueManager.RemoveDialogue( this );
			// Runs after RemoveDialogue, reporting 0 for harvest, 2 for the cancel button or -1
			// for the Cancel key.
			dialogueElement.OnEnterButton( currentIndex );

			SingletonMonoBehaviour<MenuBlurController>.Instance.BlurEffect(false);
		}

		public override void OnEnterButton( int index )
		{
			currentIndex = index;

			// Manure does not close this dialogue; it opens a confirmation on top, and
			// currentIndex stays on the manure button.
			if ( currentIndex == UseDragonManureButtonIndex )
			{
				Action<int> callback = new Action<int>(
					(int value) =>
					{
						// 0 is the left (yes) button; any other value changes nothing.
						if ( value == 0 )
						{
							ItemDataDragonManure manure = new ItemDataDragonManure(1);
							ItemInventory.Instance.RemoveDragonManure(manure);
							// The condition is changed in place and then re-read: SetConditionInfo
							// animates the gauge from the old elapsed time, and availability and
							// cursor are recomputed, e.g. if that was the last manure the button
							// turns non-interactable and the cursor falls back to harvest or
							// cancel.
							element.condition.ReduceProduceTime( 24 );
							SetConditionInfo( element.condition );
							isUseDragonManure = AvailableUseDragonManure();
							InitCursor();
							UpdateCursor();
						}
					}
				);
				CreateUseDragonManureDialog( callback );
			}
			else
			{
				// Without a GUIAnimationController the dialogue closes at once; otherwise only the
				// hide animation starts here.
				if ( guiAnimationController == null )
				{
					OnHideComplete();
				}
				else
				{
					guiAnimationController.Hide( true );
				}
			}
		}

        private void CreateUseDragonManureDialog( Action<int> callback )
		{
			// One LocalizedTextReference is reused by changing TextID before each Find, so each
			// lookup must directly follow its own assignment.
			confirmTextReference.TextID = "UseDragonManure_Text";
			string message = LocalizedTextRepository.Find( confirmTextReference );

			confirmTextReference.TextID = "Dialog_Yes";
			string buttonLeft = LocalizedTextRepository.Find( confirmTextReference );

			confirmTextReference.TextID = "Dialog_No";
			string buttonRight = LocalizedTextRepository.Find( confirmTextReference );

            // Default index 1 selects the no button; ForceNoWait shows the confirmation although
            // this Standard dialogue is still registered, and once the confirmation is registered
            // after it, Update here ignores input.
            DialogueManager.Instance.CreateUseDragonManureDialog( message, buttonLeft, buttonRight, 1, callback, new Vector3(), DialogueManager.Timing.ForceNoWait );
        }

		void Start()
		{
		    // Initialize must run first because it sets element and dialogueManager;
		    // isUseDragonManure must be known before InitCursor picks the starting button.
		    Initialize();
		    SetConditionInfo( element.condition );
			isUseDragonManure = AvailableUseDragonManure();
		    InitCursor();
		    UpdateCursor();

			guiAnimationController = GetComponent<GUIAnimationController>();

			OpenSE();

			// Turned off again in OnHideComplete.
			SingletonMonoBehaviour<MenuBlurController>.Instance.BlurEffect(true);
		}

		void Update()
		{
			// 一番奥に居るダイアログより下がったタイミングで, 処理を受け付けるように
			if ( dialogueManager.GetLastItemInList( DialogueManager.DialogType.Standard ) != this )
			{
				return;
			}

			// アニメーションウェイト
			if ( !guiAnimationController.IsAnimationFinished() )
			{
				return;
			}

            // Input waits for any gauge animation started by SetConditionInfo; the harvestable
            // color is applied only once it has finished.
            if ( isPlayGaugeAnimation )
            {
                if ( !gauge.IsAnimationFinished )
                {
                    return;
                }
                UpdateGaugeColor();
                isPlayGaugeAnimation = false;
            }

			if( InputHelper.GetButtonDown( InputAlias.Cancel ) )
            {
				// The Cancel key closes with -1, not with the cancel button's index 2.
				OnEnterButton( -1 );
                CloseSE();
            }
            else if ( InputHelper.GetButtonDown( InputAlias.Decide )
                   || mouseOverlapMenuCursorSelector.PointClick( currentIndex ) )
			{
				// Decide or a click on the selected button acts on currentIndex, so the manure
				// choice opens the confirmation instead of closing.
				OnEnterButton( currentIndex );
                SEPlayer.Instance.PlayOneShot( SEPlayer.Channel.kStandard, SEPlayer.Key.kDecideMenuContents );
			}
			else
			{
				InputHelper.Vertical.Update();

				if ( InputHelper.Vertical.PressedInterval() )
				{
					float vertical = InputHelper.Vertical.Current;
					// Up (a non-negative axis value) moves to a lower index, down to a higher one.
					int dir = vertical >= 0f ? -1 : 1;

					int index = currentIndex;
					// Steps one way until an interactable button is found. Example with three
					// buttons, current 2 and only harvest interactable, moving up: 1 is skipped
					// and 0 is taken. With looping, 0 moving up wraps to (-1 + 3) % 3 = 2.
					while ( true )
					{
						index += dir;
						if ( IsLoopEnable( buttons.Length ) )
						{
							index = ( index + buttons.Length ) % buttons.Length;
						}
						else
						{
                            // Without looping, stepping past either end abandons the move and
                            // keeps currentIndex, e.g. from 0 moving up.
                            int clamped = Mathf.Clamp( index, 0, buttons.Length - 1 );
                            if ( clamped != index )
                            {
                                index = currentIndex;
                                break;
                            }
                            index = clamped;
						}

						if ( buttons[index].IsInteractable == true )
						{
							break;
						}
					}
					
					if ( currentIndex != index )
					{
						currentIndex = index;
						UpdateCursor();
						SEPlayer.Instance.PlayOneShot( SEPlayer.Channel.kStandard, SEPlayer.Key.kMoveMenuCursor );
					}
				}
				else if ( UpdateMouseOverlapCursorIndex() )
				{
					SEPlayer.Instance.PlayOneShot( SEPlayer.Channel.kStandard, SEPlayer.Key.kMoveMenuCursor );
				}
			}
		}

		private void Initialize()
		{
			dialogueManager = DialogueManager.Instance;
            dialogueManager.NaviFlame.gameObject.SetActive( true );
            dialogueManager.NaviFlame.SetNavi( uiKeyInfo );

		    element = dialogueElement as DialogueElementPlantInfo;
		    // The element must be a DialogueElementPlantInfo; any other type gives null here.
		    SetPlantInfo( element.condition.Type );

			//====================
			// マウス処理
			//====================
			if (mouseOverlapMenuCursorSelector == null)
			{
				mouseOverlapMenuCursorSelector = new MouseOverlapMenuCursorSelector();
			}

			// One MouseOverlapMenu is added per button and registered under its array index, so
			// hover results map directly onto buttons.
			mouseOverlapMenuCursorSelector.Resize( buttons.Length );

			for (int i = 0; i < buttons.Length; i++)
			{
				MouseOverlapMenu cursor = buttons[i].gameObject.AddComponent<MouseOverlapMenu>();
				mouseOverlapMenuCursorSelector.Add( cursor, i );
			}
		}

		private void SetPlantInfo( PlantType type )
		{
		    string textID = string.Empty;
		    Sprite icon = null;

		    // Only Crops and Fishes are mapped, so plantIcons needs two entries; any other type
		    // leaves the text ID empty and the icon null.
		    switch ( type )
		    {
		        case PlantType.Crops:
		            textID = FieldInfoID;
                    icon = plantIcons [0];
		            break;

                case PlantType.Fishes:
		            textID = CagesInfoID;
                    icon = plantIcons [1];
		            break;
		    }

		    textReference.TextID = textID;

		    var title = LocalizedTextRepository.Find( textReference );
		    headerText.text = title;

		    iconImage.sprite = icon;
		}

		private void InitCursor()
		{
			// Defaults to the last button (cancel with three buttons), preferring harvest, then
			// manure. Example: not harvestable but manure available gives index 1.
			currentIndex = buttons.Length - 1;

			if ( isHarvestable )
		    {
		        currentIndex = HarvestButtonIndex;
			}
			else if ( isUseDragonManure )
			{
				currentIndex = UseDragonManureButtonIndex;
			}
		}

		private void UpdateCursor()
		{
			// Interactable state is refreshed on every call; Select is applied only to
			// interactable buttons, while cancel is always selected or deselected.
			buttons[HarvestButtonIndex].SetInteractable( isHarvestable );

			if ( isHarvestable )
		    {
				buttons[HarvestButtonIndex].Select( HarvestButtonIndex == currentIndex );
		    }

			buttons[UseDragonManureButtonIndex].SetInteractable( isUseDragonManure );

			if ( isUseDragonManure )
			{
				buttons[UseDragonManureButtonIndex].Select( UseDragonManureButtonIndex == currentIndex );
			}

			buttons[CancelButtonIndex].Select( CancelButtonIndex == currentIndex );

			var button = buttons[currentIndex];
            var selectedRectTransform = button.RectTransform;
            // The cursor graphic takes the selected button's local position.
            cursor.localPosition = selectedRectTransform.localPosition;
        }

		private void SetConditionInfo( PlantCondition condition )
		{
            float prevElapsedTime = elapsedTime;

			elapsedTime = condition.ProduceElapsedMinutes();
			totalTime = condition.ProduceTotalMinutes();

            // Elapsed at or above total counts as harvestable, e.g. 100 of 100 minutes.
            isHarvestable = ( elapsedTime >= totalTime );

		    // A previous reading of 0, as on the first call since the field starts at 0, sets the
		    // gauge and its color at once; otherwise the gauge animates from the old to the new
		    // value and the color waits for Update. A later reading of exactly 0 also takes the
		    // direct path.
		    if ( Mathf.Approximately( prevElapsedTime, 0f ) )
		    {
                gauge.UpdateGauge( elapsedTime, totalTime );
                UpdateGaugeColor();
		    }
		    else
		    {
                gauge.StartGaugeAnim( totalTime, prevElapsedTime, elapsedTime, 1.0f );
                isPlayGaugeAnimation = true;
            }
		}

        /// <summary>
        /// 収穫可能状態を示す色にcolorを変更する
        /// </summary>
        private void UpdateGaugeColor()
        {
            var color = isHarvestable ? harvestableColor : defaultColor;
            gauge.SetGaugeColor( color );
        }

		/// <summary>
		/// 肥料を使用できるかどうか
		/// </summary>
		private bool AvailableUseDragonManure()
		{
			// The condition must allow a shorter produce time and the inventory must hold at least
			// one manure.
			if ( !element.condition.AvailableReduceProduceTime() )
			{
				return false;
			}

            return ItemInventory.Instance.DragonManure.Count > 0;
        }

		/// <summary>
		/// マウスによるボタン選択
		/// カーソル位置を記録
		/// </summary>
		bool UpdateMouseOverlapCursorIndex()
		{
			int index = mouseOverlapMenuCursorSelector.MouseOverlapMenuCursorIndex();
			// Negative means no button is under the mouse.
			if ( index < 0 )
			{
				return false;
			}

			if ( !buttons[index].IsInteractable )
			{
				return false;
			}

			// True only when the hover moves the selection to a different interactable button,
			// which is when the caller plays the move sound.
			if ( currentIndex == index )
			{
				return false;
			}

			currentIndex = index;
			UpdateCursor();

			return true;
		}
	}
}
