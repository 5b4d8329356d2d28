/*
 * Player option settings: audio volumes, message speed, camera inversion and speed, HUD
 * visibility, language, gamepad type, mouse sensitivity, graphics quality and key bindings, with
 * field initializers supplying the defaults of a fresh record. Equals(OptionInfoSavedata) checks
 * base equality first and then each field in turn, returning false at the first difference. Mouse
 * sensitivity and LOD bias go through Mathf.Approximately, every other scalar is compared exactly,
 * and the key bindings are compared list entry by list entry.
 */
using UnityEngine;
using System;

namespace BRIMELIN
{
[Serializable]
public class OptionInfoSavedata : Savedata
{
    //=== Ver1.1.0 ===

    //    音量設定
    //        BGM     :   float           0.0 ～ 1.0  (100%)            
    //        SE      :   float           0.0 ～ 1.0  (100%)
    public float bgmVolume = 1f;        //  100%
    public float seVolume = 1f;         //  100%

    //    メッセージ表示速度  :   int     0:低速, 1:標準(デフォルト), 2:高速
    public int messageWaitIndex = 1;

    //    カメラ操作
    //        上下反転    :   bool            false
    //        左右反転    :   bool            false
    //        速度        :   int             0:低速, 1:標準(デフォルト), 2:高速

    //    言語
    //        表示する言語  :   string          ja      ※固有名詞(ＰＳ４システムメッセージ等)を変更する際に必要
    public bool isCameraUDReverse;
    public bool isCameraLRReverse;
    public int cameraSpeedIndex = 1;
    /// <summary>
    /// HUD is shown by default; language has no initializer and stays null until set.
    /// </summary>
    public bool isShowHUD = true;
    public string language;

    //    ゲームパッド
    //        有効装置        :   int         0:Dualshock4
    //                                        1:DualSense(ＰＳ５で可能)
    public int gamepad;

    //=== Ver1.3.0 ===

    //    感度（マウス）
    //        感度        :   float           0.1 ～ 1.0(0.5で当社基準)
    public float mouseSensitivity = 0.5f;

    //=== Ver1.4.5 ===

    //グラフィック　高品質
    //品質        :   int           0:Super High, 1:High, 2:Medium
    public int qualityLevel;

    //=== Ver1.4.10 ===

    //グラフィック　高設定
    public bool vSync;
    public int textureQuality;
    public int antiAliasing;
    public bool softParticles;
    /// <summary>
    /// Only shadowQuality among the graphics fields starts non-zero; the others start at 0, false
    /// or 0f.
    /// </summary>
    public int shadowQuality = 2;
    public bool customQuality;
    public float lodBias;

    //=== Ver1.4.15 ===

    //    キーコンフィグ(キーボード、ゲームパッド)
    //        * 「発駛」画面でキー設定を行った場合以下設定変更
    //        変更可能キー        :   int(※KeyCode型)    ".1～0" , "A ～ Z"
    //        変更可能コントローラ:   int(※GamePad.Button型)    "A,B,X,Y", "7,8", "上下左右", "LステックLR", "RステックLR"

    public KeyBindConditionRepositorySavedata keyBinds;

    /// <summary>
    /// An overload taking OptionInfoSavedata, not an override of object.Equals, so it runs only
    /// when the argument's static type is OptionInfoSavedata. base.Equals decides first, and any
    /// field that differs after that returns false at once.
    /// </summary>
    public bool Equals(OptionInfoSavedata other)
    {
        if (!base.Equals(other))
        {
            return false;
        }

        // Volumes are compared exactly, unlike the two float fields below: 0.5f and 0.50000006f
        // count as different here.
        if (other.bgmVolume != bgmVolume)
        {
            return false;
        }
        if (other.seVolume != seVolume)
        {
            return false;
        }
        if (other.messageWaitIndex != messageWaitIndex)
        {
            return false;
        }
        if (other.isCameraUDReverse != isCameraUDReverse)
        {
            return false;
        }
        if (other.isCameraLRReverse != isCameraLRReverse)
        {
            return false;
        }
        if (other.cameraSpeedIndex != cameraSpeedIndex)
        {
            return false;
        }
        if (other.isShowHUD != isShowHUD)
        {
            return false;
        }
        // String inequality is by value, so two null languages compare equal.
        if (other.language != language)
        {
            return false;
        }
        if (other.gamepad != gamepad)
        {
            return false;
        }
        // Tolerant comparison, so rounding noise alone does not make the settings differ.
        if (!Mathf.Approximately(other.mouseSensitivity, mouseSensitivity))
        {
            return false;
        }
        if (other.qualityLevel != qualityLevel)
        {
            return false;
        }
        if (other.vSync != vSync)
        {
            return false;
        }
        if (other.textureQuality != textureQuality)
        {
            return false;
        }
        if (other.antiAliasing != antiAliasing)
        {
            return false;
        }
        if (other.softParticles != softParticles)
        {
            return false;
        }
        if (other.shadowQuality != shadowQuality)
        {
            return false;
        }
        if (other.customQuality != customQuality)
        {
            return false;
        }
        if (!Mathf.Approximately(other.lodBias, lodBias))
        {
            return false;
        }
        // Needs keyBinds and both gamePads lists to be non-null on both objects, since a null here
        // throws instead of returning false. Lengths must match first.
        if (other.keyBinds.gamePads.Count != keyBinds.gamePads.Count)
        {
            return false;
        }
        // Entries are compared by position, so the same bindings in a different gamepad order
        // compare unequal.
        for (int i = 0; i < keyBinds.gamePads.Count; i++)
        {
            var item = other.keyBinds.gamePads[i];
            // Relies on whatever Equals KeybindDictionarySavedata provides, called on the other
            // object's entry.
            if (!item.Equals(keyBinds.gamePads[i]))
            {
                return false;
            }
        }
        // Equals is called on this object's keyboardAndMouse, so it must be non-null here.
        if (!keyBinds.keyboardAndMouse.Equals(other.keyBinds.keyboardAndMouse))
        {
            return false;
        }

        return true;
    }
}
}
