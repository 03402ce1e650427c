using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// フォントチェック
/// - 指定したグラフィックデバイスの場合、UnityEngine.UI.Textのフォントを置き換えます
///   フォント名に"Maru"を含む場合はmarugothicMiniに、そうでなければhummingMiniにします
/// </summary>
public class FontChecker : MonoBehaviour
{
    //置き換え後のフォント
    public Font marugothicMini;
    public Font hummingMini;

    //フォントを置き換えたいグラフィックデバイスの名前
    public string [] targetGraphicsDeviceNames;

    private static FontChecker instance = null;

    // Use this for initialization
    void Start ()
    {
        instance = this;
        ChangeTextFont();   
    }

    public void ChangeTextFont()
    {
        bool check = false;
        foreach (string name in targetGraphicsDeviceNames)
        {
            if(SystemInfo.graphicsDeviceName.Contains(name))
            {
                check = true;
                break;
            }
        }

        if ( check )
        {
            Text [] texts = FindObjectsOfType(typeof(Text)) as Text [];
            foreach (Text text in texts)
            {
                if(text.font.fontNames[0].Contains("Maru"))
                {
                    text.font = marugothicMini;
                }
                else
                {
                    text.font = hummingMini;
                }
            }
        }
    }

    public Font MatchFont(Text textComponent)
    {
        bool check = false;
        foreach (string name in targetGraphicsDeviceNames)
        {
            if (SystemInfo.graphicsDeviceName.Contains(name))
            {
                check = true;
                break;
            }
        }

        if(check)
        {
            if(textComponent.font.fontNames[0].Contains("Maru"))
            {
                return marugothicMini;
            }
            else
            {
                return hummingMini;
            }
        }
        else
        {
            return textComponent.font;
        }
    }

    public static Font ReturnMatchFont(Text textComponent)
    {
        return instance.MatchFont(textComponent);
    }

    public static void TextFontChange()
    {
        instance.ChangeTextFont();
    }
}
