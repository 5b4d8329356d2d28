/*
 * Keyboard settings holder whose Show opens nothing. It copies initialText into InputText, or a
 * fixed placeholder when initialText is null, and always reports success. The preset, length
 * limits, texts and input mode are stored but not read here.
 */
using UnityEngine;

public class SwitchSoftwareKeyboard
{
    public enum Preset
    {
        Default,
        Password,
        UserName,
        DownloadCode,
    }
    public enum InputFormMode
    {
        OneLine,
        MultiLine,
    }

    public Preset preset = Preset.UserName;
    public string initialText;
    public int textMinLength = 1;
    public int textMaxLength = 10;
    public string headerText;
    public string subText;
    public string guideText;
    public string okText;
    public InputFormMode inputFormMode;
    public bool isUseNewLine;

    string inputText;
    public string InputText
    {
        get
        {
            return inputText;
        }
    }

    public bool Show()
    {
        if (initialText != null)
        {
            inputText = initialText;
        }
        else
        {
            inputText = "テキスト";
        }
        return true;
    }
}
