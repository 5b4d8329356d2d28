/*
 * Wraps a cross-platform input library so game code can query named actions and menu-style axes
 * behind shared guards. Every button query returns false until the key-binding repository is
 * initialized or while a scroll bar is dragged with the mouse, and first asks a
 * ButtonClickToInputReplacer instance, when one exists. AxisData merges an analog axis with two
 * pairs of direction buttons into one value with edge detection and hold-to-repeat timing; its
 * Update must run each frame before its queries are read. The sprite lookups pick, from two bound
 * key names, the one matching the kind of input used last.
 */
using UnityEngine;

using System;

using cInput = UnityStandardAssets.CrossPlatformInput.CnControlInput.CrossPlatformInput;

namespace BRIMELIN
{
    internal class InputAlias
    {
        public static string Decide { get { return "Decide"; } } // 決定
        public static string Cancel { get { return "Cancel"; } } // キャンセル
        public static string Action { get { return "Action"; } } // アクション
        public static string Jump { get { return "Jump"; } } // ジャンプ
        public static string MoveLeft { get { return "MoveLeft"; } } // 移動左
        public static string MoveRight { get { return "MoveRight"; } } // 移動右
        public static string MoveForward { get { return "MoveForward"; } } // 移動前
        public static string MoveBack { get { return "MoveBack"; } } // 移動後
        public static string CameraLeft { get { return "CameraLeft"; } } // カメラ左
        public static string CameraRight { get { return "CameraRight"; } } // カメラ右
        public static string CameraForward { get { return "CameraForward"; } } // カメラ前
        public static string CameraBack { get { return "CameraBack"; } } // カメラ後
        public static string CameraLeftRotate { get { return "CameraLeftRotate"; } } // カメラ回転左
        public static string CameraRightRotate { get { return "CameraRightRotate"; } } // カメラ回転右
        public static string Whistle { get { return "Whistle"; } } // 笛を吹く
        public static string MainMenu { get { return "MainMenu"; } } // メインメニュー
        public static string Pause { get { return "Pause"; } } // ポーズ
        public static string DishMenu { get { return "DishMenu"; } } // 料理メニュー
        public static string ReturnToCafe { get { return "ReturnToCafe"; } } // リターントゥカフェ
        public static string FlapWings { get { return "FlapWings"; } } // 羽ばたき
        public static string Descend { get { return "Descend"; } } // 急降下
        public static string DebugSwitchDragon { get { return "DebugSwitchDragon"; } } // ドラゴンの入れ替え
        public static string DebugLShift { get { return "DebugLShift"; } } // 左シフトキー
        public static string CameraReset { get { return "CameraReset"; } } // カメラ位置リセット
        public static string Walk { get { return "Walk"; } } // 歩き
        public static string UIVerticalPositive { get { return "UIVerticalPositive"; } } // UIの縦入力プラス
        public static string UIVerticalNegative { get { return "UIVerticalNegative"; } } // UIの縦入力マイナス
        public static string UIHorizontalPositive { get { return "UIHorizontalPositive"; } } // UIの横入力プラス
        public static string UIHorizontalNegative { get { return "UIHorizontalNegative"; } } // UIの横入力マイナス
        public static string PageLeft { get { return "PageLeft"; } } // ページ左
        public static string PageRight { get { return "PageRight"; } } // ページ右
        public static string Escape { get { return "Escape"; } } // エスケープ

        public static readonly string None = "None";
        /// <summary>
        /// Analog axis names, read by AxisData through GetAxisRaw rather than as buttons.
        /// </summary>
        public static readonly string Horizontal = "MoveHorizontal";
        public static readonly string Vertical = "MoveVertical";

        //左アナログの任意の方向入力
        public static readonly string LBLeft = "MoveCursorLeft";
        public static readonly string LBRight = "MoveCursorRight";
        public static readonly string LBUp = "MoveCursorUp";
        public static readonly string LBDown = "MoveCursorDown";

        public static readonly string InfoAndRemove = "InfoAndRemove";
        public static readonly string Sort = "Sort";
        public static readonly string CABLeft = "CookActionLeft"; //クックアクション左
        public static readonly string CABRight = "CookActionRight"; //クックアクション右
        public static readonly string CABUp = "CookActionUp"; //クックアクション上
        public static readonly string CABDown = "CookActionDown"; //クックアクション下
        public static readonly string CABLeft2 = "CookActionLeft2"; //クックアクション左2
        public static readonly string CABRight2 = "CookActionRight2"; //クックアクション右2
        public static readonly string CABUp2 = "CookActionUp2"; //クックアクション上2
        public static readonly string CABDown2 = "CookActionDown2"; //クックアクション下2
        /// <summary>
        /// Reuses the Sort action name, so ResetDefault and Sort read the same binding.
        /// </summary>
        public static readonly string ResetDefault = "Sort";
    }

    public class InputHelper
    {

        static int cameraHorizontal;

        public static int CameraHorizontal { get { return cameraHorizontal; } }

        /// <summary>
        /// Shared statics, so every caller sees one state; AxisData's frame check stops several
        /// callers from advancing it twice in a frame. Cursor-move actions are the primary buttons,
        /// UI actions the secondaries.
        /// </summary>
        static AxisData horizontal = new AxisData(InputAlias.Horizontal, InputAlias.LBRight, InputAlias.LBLeft, InputAlias.UIHorizontalPositive, InputAlias.UIHorizontalNegative);
        static AxisData vertical = new AxisData(InputAlias.Vertical, InputAlias.LBUp, InputAlias.LBDown, InputAlias.UIVerticalPositive, InputAlias.UIVerticalNegative);

        public static AxisData Horizontal
        {
            get
            {
                return horizontal;
            }
        }

        public static AxisData Vertical
        {
            get
            {
                return vertical;
            }
        }

        /// <summary>
        /// The first source to report true wins: replacer, then the library, then the Escape
        /// fallback.
        /// </summary>
        public static bool GetButtonDown(string name)
        {
            if (!KeyBindConditionRepository.Initialized)
            {
                return false;
            }

            if (MenuScrollBar.MousePushed)
            {
                return false;
            }

            if (!SingletonMonoBehaviour<ButtonClickToInputReplacer>.IsNullInstance)
            {
                if (SingletonMonoBehaviour<ButtonClickToInputReplacer>.Instance.GetButtonDown(name))
                {
                    return true;
                }
            }

            bool inputDown = cInput.GetButtonDown(name);
            if (inputDown)
            {
                return inputDown;
            }

            // Only Cancel gets this fallback, and only for the press edge; GetButton and
            // GetButtonUp never see Escape. It reads the key directly, bypassing bindings, but
            // still sits behind the guards above.
            if (name == InputAlias.Cancel)
            {
                return Input.GetKeyDown(KeyCode.Escape);
            }

            return inputDown;
        }

        public static bool GetButton(string name)
        {
            if (!KeyBindConditionRepository.Initialized)
            {
                return false;
            }

            if (MenuScrollBar.MousePushed)
            {
                return false;
            }

            if (!SingletonMonoBehaviour<ButtonClickToInputReplacer>.IsNullInstance)
            {
                if (SingletonMonoBehaviour<ButtonClickToInputReplacer>.Instance.GetButtonPressed(name))
                {
                    return true;
                }
            }

            return cInput.GetButton(name);
        }

        public static bool GetButtonUp(string name)
        {
            if (!KeyBindConditionRepository.Initialized)
            {
                return false;
            }

            if (MenuScrollBar.MousePushed)
            {
                return false;
            }

            if (!SingletonMonoBehaviour<ButtonClickToInputReplacer>.IsNullInstance)
            {
                if (SingletonMonoBehaviour<ButtonClickToInputReplacer>.Instance.GetButtonUp(name))
                {
                    return true;
                }
            }

            return cInput.GetButtonUp(name);
        }

        // UIボタンのアイコン取得用
        public static Sprite FindButtonSprite(ControllerUIData.Key uikey)
        {
            //UIボタンのコードをキー名に変換
            string keyName = ControllerUIData.KeyToActionName(uikey);
            // Null when the repositories are not ready or no key is bound, via FindInputKey.
            return FindButtonSprite(keyName);
        }
        public static Sprite FindButtonSprite(string name)
        {
            var key = FindInputKey(name);
            if (key == null)
            {
                return null;
            }

            return key.sprite;
        }

        /// <summary>
        /// A "Joy" prefix marks a gamepad key name. After keyboard input the first name without it
        /// is returned, otherwise the first with it, falling back to the first lookup. Example:
        /// "JoystickButton1" and "Z" give "Z" after keyboard input, "JoystickButton1" otherwise.
        /// Both FindKey results must be non-null, as StartsWith is called on each.
        /// </summary>
        public static string LastInputMatchKeyName(string actionName)
        {
            string joyKeyName = SingletonMonoBehaviour<KeyBindConditionRepository>.Instance.FindKey(actionName, 1);
            string kbKeyName = SingletonMonoBehaviour<KeyBindConditionRepository>.Instance.FindKey(actionName, 2);

            bool joystickInput = joyKeyName.StartsWith("Joy");
            bool keyboardInput = kbKeyName.StartsWith("Joy");

            if (SingletonMonoBehaviour<KeyBindConditionRepository>.Instance.LastInputKeybord)
            {
                if (!joystickInput)
                {
                    return joyKeyName;
                }

                if (!keyboardInput)
                {
                    return kbKeyName;
                }
                return joyKeyName;
            }
            else
            {
                if (joystickInput)
                {
                    return joyKeyName;
                }

                if (keyboardInput)
                {
                    return kbKeyName;
                }

                return joyKeyName;
            }
        }

        /// <summary>
        /// Both readiness checks come first because LastInputMatchKeyName uses the binding
        /// repository instance without checking it.
        /// </summary>
        public static InputKey FindInputKey(string actionName)
        {
            if (!KeyBindConditionRepository.Initialized)
            {
                return null;
            }

            if (!InputKeyRepository.Initialized)
            {
                return null;
            }

            //アクション名から操作キー名を取得
            string keyName = LastInputMatchKeyName(actionName);
            if (string.IsNullOrEmpty(keyName))
            {
                return null;
            }
            var key = SingletonMonoBehaviour<InputKeyRepository>.Instance.Find(keyName);
            return key;
        }

        public static bool PageLeftDown()
        {
            if (GetButtonDown(InputAlias.PageLeft))
            {
                return true;
            }

            return false;
        }

        public static bool PageRightDown()
        {
            if (GetButtonDown(InputAlias.PageRight))
            {
                return true;
            }

            return false;
        }

        public class AxisData
        {
            /// <summary>
            /// Magnitude a raw axis value must reach to count as pressed; buttons always give
            /// exactly ±1.
            /// </summary>
            private readonly static float Threshold = 0.5f; //閾値

            private string name = string.Empty;
            private string positiveButtonName = string.Empty;
            private string negativeButtonName = string.Empty;

            private string positiveButtonSecondaryName = string.Empty;
            private string negativeButtonSecondaryName = string.Empty;

            private bool isValidButton;
            /// <summary>
            /// Seconds between repeats while held: the slow value for the first repeats, then the
            /// fast one.
            /// </summary>
            private float pressedInterval = 0.25f;
            private float pressedIntervalFast = 0.09f;

            /// <summary>
            /// previous and current hold raw axis values from the last two Updates; buttonCurrent
            /// is the held button's direction, rewritten as a side effect by every button query.
            /// </summary>
            private float previous;
            private float current;
            private float buttonCurrent;

            private float pressedTimer;
            private int pressedCount;

            /// <summary>
            /// Frame of the last Update, so further calls within that frame do nothing.
            /// </summary>
            private int updateFrameCount;

            public AxisData(string name, string positiveButtonName = "", string negativeButtonName = "",
                string positiveButtonSecondaryName = "", string negativeButtonSecondaryName = "")
            {
                this.name = name;
                this.positiveButtonName = positiveButtonName;
                this.negativeButtonName = negativeButtonName;

                this.positiveButtonSecondaryName = positiveButtonSecondaryName;
                this.negativeButtonSecondaryName = negativeButtonSecondaryName;

                // Secondaries are optional, but button handling is enabled only when both primary
                // names are non-empty; otherwise only the axis is used.
                isValidButton = !string.IsNullOrEmpty(positiveButtonName) && !string.IsNullOrEmpty(negativeButtonName);
            }

            /// <summary>
            /// A button overrides the stick: buttonCurrent wins whenever it is non-zero.
            /// </summary>
            public float Current
            {
                get
                {
                    if (!Mathf.Approximately(buttonCurrent, 0f))
                    {
                        return buttonCurrent;
                    }

                    return current;
                }
            }

            /// <summary>
            /// Example: the press frame resets the count to 0; repeats come at 0.25, 0.5 and 0.75
            /// s, raising the count to 3, after which 0.09 s applies (0.84, 0.93 s, and so on).
            /// Time past each interval is dropped when the timer resets.
            /// </summary>
            public float Interval
            {
                get
                {
                    //High Speed
                    if (pressedCount <= 2)
                    {
                        return pressedInterval;
                    }

                    return pressedIntervalFast;
                }
            }

            /// <summary>
            /// Before initialization it returns without recording the frame, so a later call in the
            /// same frame still runs.
            /// </summary>
            public void Update()
            {
                if (!KeyBindConditionRepository.Initialized)
                {
                    return;
                }

                if (updateFrameCount == Time.frameCount)
                {
                    return;
                }

                updateFrameCount = Time.frameCount;

                // While a button drives the axis, or a scroll bar is dragged, raw values are
                // zeroed so stick edges cannot fire too. The left operand runs first, so
                // ButtonPressed also sets buttonCurrent here.
                if ((isValidButton && ButtonPressed()) || MenuScrollBar.MousePushed)
                {
                    previous = current = 0;
                }
                else
                {
                    previous = current;
                    // Reached only with no button held, so buttonCurrent is zero and current is
                    // the raw axis value.
                    current = buttonCurrent + cInput.GetAxisRaw(name);
                }

                // Resetting on Down makes PressedInterval true on the press frame itself. Down and
                // Pressed re-query buttons, so buttonCurrent ends as Pressed left it.
                if (Down())
                {
                    pressedTimer = 0;
                    pressedCount = 0;
                }
                else if (Pressed())
                {
                    pressedTimer += PauseManager.DeltaTime;

                    if(pressedTimer >= Interval)
                    {
                        pressedTimer = 0;
                        pressedCount++;
                    }
                }
            }

            /// <summary>
            /// Example: 0.3 then 0.7 is a Down; 0.6 then 0.9 is not, since the previous value
            /// already passed the threshold. On a hold frame with no new press, ButtonDown zeroes
            /// buttonCurrent until Pressed sets it again.
            /// </summary>
            public bool Down()
            {
                if (isValidButton && ButtonDown())
                {
                    return true;
                }

                return Mathf.Abs(previous) < Threshold && Mathf.Abs(current) >= Threshold;
            }

            public bool Pressed()
            {
                if (isValidButton && ButtonPressed())
                {
                    return true;
                }

                return Mathf.Abs(current) >= Threshold;
            }

            /// <summary>
            /// The timer is zero on the press frame and on each repeat frame, so this gives the
            /// hold-to-repeat pulses; Update must have run this frame.
            /// </summary>
            public bool PressedInterval()
            {
                return Mathf.Approximately(pressedTimer, 0f) && Pressed();
            }

            /// <summary>
            /// Axis release is detected at zero, not at Threshold, so 0.3 going to 0 reports Up
            /// though 0.3 never counted as pressed.
            /// </summary>
            public bool Up()
            {
                if (isValidButton && ButtonUp())
                {
                    return true;
                }

                return !Mathf.Approximately(previous, 0f) && Mathf.Approximately(current, 0f);
            }

            /// <summary>
            /// Positive is checked first, so both directions going down in one frame give +1.
            /// </summary>
            bool ButtonDown()
            {
                if (!KeyBindConditionRepository.Initialized) return false;

                if (PositiveButtonDown())
                {
                    buttonCurrent = 1f;
                }
                else if (NegativeButtonDown())
                {
                    buttonCurrent = -1f;
                }
                else
                {
                    buttonCurrent = 0f;
                }

                return !Mathf.Approximately(buttonCurrent, 0f);
            }

            bool ButtonPressed()
            {
                if (!KeyBindConditionRepository.Initialized) return false;

                if (PositiveButtonPressed())
                {
                    buttonCurrent = 1f;
                }
                else if (NegativeButtonPressed())
                {
                    buttonCurrent = -1f;
                }
                else
                {
                    buttonCurrent = 0f;
                }

                return !Mathf.Approximately(buttonCurrent, 0f);
            }

            /// <summary>
            /// Only the primary names are checked for release; buttonCurrent is cleared when either
            /// goes up.
            /// </summary>
            bool ButtonUp()
            {
                if (!KeyBindConditionRepository.Initialized) return false;

                bool positiveUp = InputHelper.GetButtonUp(positiveButtonName);
                bool negativeUp = InputHelper.GetButtonUp(negativeButtonName);

                if (positiveUp || negativeUp)
                {
                    buttonCurrent = 0;
                }

                return positiveUp || negativeUp;
            }

            /// <summary>
            /// The secondary name is consulted only when set and the primary is not held.
            /// </summary>
            bool PositiveButtonPressed()
            {
                if (InputHelper.GetButton(positiveButtonName))
                {
                    return true;
                }

                if (!string.IsNullOrEmpty(positiveButtonSecondaryName) && InputHelper.GetButton(positiveButtonSecondaryName))
                {
                    return true;
                }

                return false;
            }

            bool NegativeButtonPressed()
            {
                if (InputHelper.GetButton(negativeButtonName))
                {
                    return true;
                }

                if (!string.IsNullOrEmpty(negativeButtonSecondaryName) && InputHelper.GetButton(negativeButtonSecondaryName))
                {
                    return true;
                }

                return false;
            }

            bool PositiveButtonDown()
            {
                if (InputHelper.GetButtonDown(positiveButtonName))
                {
                    return true;
                }

                if (!string.IsNullOrEmpty(positiveButtonSecondaryName) && InputHelper.GetButtonDown(positiveButtonSecondaryName))
                {
                    return true;
                }

                return false;
            }

            bool NegativeButtonDown()
            {
                if (InputHelper.GetButtonDown(negativeButtonName))
                {
                    return true;
                }

                if (!string.IsNullOrEmpty(negativeButtonSecondaryName) && InputHelper.GetButtonDown(negativeButtonSecondaryName))
                {
                    return true;
                }

                return false;
            }

            /// <summary>
            /// The Conditional attribute drops calls from builds without UNITY_EDITOR. Calling Down
            /// and Up here also rewrites buttonCurrent.
            /// </summary>
            [System.Diagnostics.Conditional("UNITY_EDITOR")]
            public void Test()
            {
                if (Down())
                {
                    Debug.LogFormat("{0}.Down: {1:f2}, {2:f2}", name, current, buttonCurrent);
                }

                if (PressedInterval())
                {
                    Debug.LogFormat("{0}.PressedInterval: {1:f2}, {2:f2}", name, current, buttonCurrent);
                }

                if (Up())
                {
                    Debug.LogFormat("{0}.Up: {1:f2}, {2:f2}", name, current, buttonCurrent);
                }
            }
        }
    }
}
