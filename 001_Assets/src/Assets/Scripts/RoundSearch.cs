/*
 * Drives an event search screen that finds a round by event code and password, either with the
 * code prefilled from an open-competition entry or typed in freely, and handles the return button,
 * which may first link an event through the server. Static fields keep the previous scene name,
 * the event record and the entered code and password across scene loads, so callers set PrevScene
 * and EventData before this scene starts. A search goes through API.SearchEvent with five
 * callbacks; the success handler checks the JSON reply step by step and hands it to RoundShare
 * before moving to that scene. On-screen keyboards are filtered in OnGUI and their text is
 * mirrored into the input fields in Update.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;

public class RoundSearch : MonoBehaviour
{
    /// <summary>
    /// Scene name set by the caller through PrevScene; the value "OpenEventList" switches the
    /// screen into open-competition mode, and the return paths clear it so a later visit starts in
    /// the default mode.
    /// </summary>
    private static string prevScene = string.Empty;
    /// <summary>
    /// Last entered event code and password, static so they outlive the scene; they are attached to
    /// the search response before it goes to RoundShare, and Init clears them.
    /// </summary>
    private static string code = string.Empty;
    private static string pass = string.Empty;
    public static string PrevScene { set { prevScene = value; } }

    /// <summary>
    /// Event record supplied when coming from the open-competition list; Start reads event_code,
    /// golf_course_id, event_name, event_start and event_end from it, so it must hold those keys
    /// whenever PrevScene is "OpenEventList".
    /// </summary>
    private static Dictionary<string, object> eventData;
    public static Dictionary<string, object> EventData { set { eventData = value; } }

    /// <summary>
    /// Frames for the code input field: index 0 when the code is locked, index 1 when it is
    /// editable, so at least two sprites must be assigned.
    /// </summary>
    public Sprite[] textFrame;

    // Use this for initialization
    void Start()
    {
        // Open-competition mode: the code comes from the chosen event and cannot be edited, so
        // only the password is asked for.
        if (prevScene == "OpenEventList")
        {
            GameObject.Find("Title_Text").GetComponent<Text>().text = "オープンコンペ参加";
            GameObject.Find("Title_Text").GetComponent<Text>().fontSize = 36;
            GameObject.Find("OpenCompeTextImage").SetActive(true);
            GameObject.Find("CodeInputField").GetComponent<InputField>().text = eventData["event_code"].ToString();
            GameObject.Find("PassInputField").GetComponent<InputField>().text = string.Empty;
            // The course name is looked up locally by id and shortened by Util.FitString to fit
            // the text's transform.
            GameObject.Find("GolfCourseText").GetComponent<Text>().text = Util.FitString(DBUtil.GetGolfCourseName(eventData["golf_course_id"].ToString()), GameObject.Find("GolfCourseText").transform);
            GameObject.Find("EventText").GetComponent<Text>().text = Util.FitString(eventData["event_name"].ToString(), GameObject.Find("EventText").transform);
            // The event period is shown as the start on one line and the end on the next.
            GameObject.Find("PlayDateText").GetComponent<Text>().text = eventData["event_start"].ToString() + Environment.NewLine + "　～" + eventData["event_end"].ToString();
            GameObject.Find("Button_S").transform.FindChild("Text").GetComponent<Text>().text = "決定";
            GameObject.Find("Button_S").transform.FindChild("Image").GetComponent<Image>().enabled = false;
            GameObject.Find("InfoText").GetComponent<Text>().text = "参加されるオープンコンペの「イベントパスワード」を入力してください。" + Environment.NewLine + "「イベントパスワード」が不明な場合はゴルフ場の受付にてご確認ください。";
            GameObject.Find("CodeText").GetComponent<Text>().color = Color.white;
            GameObject.Find("CodeInputField").GetComponent<Image>().sprite = textFrame[0];
            // Disabling the field and hiding its button together keep the prefilled code from
            // being changed.
            GameObject.Find("CodeInputField").GetComponent<InputField>().enabled = false;
            GameObject.Find("CodeInputButton").SetActive(false);
        }
        else
        {
            // Default mode: both fields start empty and the code field is editable again.
            GameObject.Find("Title_Text").GetComponent<Text>().text = "イベント共有";
            GameObject.Find("Title_Text").GetComponent<Text>().fontSize = 48;
            GameObject.Find("OpenCompeTextImage").SetActive(false);
            GameObject.Find("CodeInputField").GetComponent<InputField>().text = string.Empty;
            GameObject.Find("PassInputField").GetComponent<InputField>().text = string.Empty;
            GameObject.Find("Button_S").transform.FindChild("Text").GetComponent<Text>().text = "検索";
            GameObject.Find("Button_S").transform.FindChild("Image").GetComponent<Image>().enabled = true;
            GameObject.Find("InfoText").GetComponent<Text>().text = "イベントコードとパスワードで検索してラウンド共有を行うと、検索したラウンドとリーダーボードが共有されます。" + Environment.NewLine + "共有設定はラウンドを開始してからでも変更可能です。";
            GameObject.Find("CodeText").GetComponent<Text>().color = new Color32(50, 50, 50, 255);
            GameObject.Find("CodeInputField").GetComponent<Image>().sprite = textFrame[1];
            GameObject.Find("CodeInputField").GetComponent<InputField>().enabled = true;
            GameObject.Find("CodeInputButton").SetActive(true);
        }
    }

    /// <summary>
    /// Reads the current field text instead of relying on the change handlers; only an empty code
    /// is rejected locally, while an empty password is sent as it is.
    /// </summary>
    public void OnClickSearch()
    {
        code = GameObject.Find("CodeInputField").GetComponent<InputField>().text;
        pass = GameObject.Find("PassInputField").GetComponent<InputField>().text;

        if (string.IsNullOrEmpty(code))
        {
            Popup.PopupMessageBox("イベントコードが入力されていません。" + Environment.NewLine + "イベントコードを入力して再度検索してください。");
            return;
        }

        // The indicator is started before the request; each of the five callbacks passed below
        // reports one outcome of the call.
        Popup.StartIndicator();
        IDictionary param = new Hashtable()
        {
            { "mem_no", OwnerData.MemberID },
            { "device_id", Util.GetDeviceID() },
            { "event_code", code },
            { "event_pass", pass }
        };

        API.SearchEvent(this, param,
            this.SearchEventMaintenance,
            this.SearchEventNetworkDisable,
            this.SearchEventTimeout,
            this.SearchEventSuccess,
            this.SearchEventFail);
    }

    private void SearchEventMaintenance() { Popup.PopupMessageBox("ただいまサーバーメンテナンス中です。" + Environment.NewLine + "ご不便をおかけいたしますが再開までもうしばらくお待ちください。"); }
    private void SearchEventNetworkDisable() { Popup.PopupMessageBox("通信エラーが発生しました。" + Environment.NewLine + "通信環境の良いところで再度アクセスしてください。"); }
    private void SearchEventTimeout() { Popup.PopupMessageBox("タイムアウトエラーが発生しました。" + Environment.NewLine + "通信環境の良いところで再度アクセスしてください。"); }
    /// <summary>
    /// Checks the reply in order (result present, numeric, zero, count not zero, then the course
    /// and membership rules) and stops with a popup at the first failure; only a reply that passes
    /// every check reaches the scene change.
    /// </summary>
    private void SearchEventSuccess(WWW www)
    {
        var dict = MiniJSON.Json.Deserialize(www.text) as Dictionary<string, object>;
        foreach (string key in dict.Keys)
        {
            Debug.Log("[] " + key + " -> " + dict[key]);
        }

        if (!dict.ContainsKey("result"))
        {
            Debug.LogError("SearchEventでresultが返ってないよ！");
            Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。" + Environment.NewLine + "何度も続くようであれば開発元に連絡してください。");
            return;
        }

        int retCode = -1;
        // A result such as "0" parses; a non-numeric value is treated the same as a missing
        // result.
        if (!int.TryParse(dict["result"].ToString(), out retCode))
        {
            Debug.LogError("SearchEventでresultの変換に失敗したよ！[" + dict["result"] + "]");
            Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。" + Environment.NewLine + "何度も続くようであれば開発元に連絡してください。");
            return;
        }

        switch (retCode)
        {
            case 0: // 成功
                break;
            default: // そのた
                Debug.LogError("SearchEventでresultが0じゃなかったよ！[" + dict["result"] + "]");
                // Any non-zero result shows the server's own message text.
                Popup.PopupMessageBox(dict["message"].ToString());
                return;
        }
        
        // count is compared as text, so a value of "0" means nothing matched the code and
        // password.
        if (dict["count"].ToString() == "0")
        {
            Popup.PopupMessageBox("該当するラウンドがないもしくはイベント有効期間外か、イベントパスワードが間違っています。");
            return;
        }

        // Outside open-competition mode the event's course must equal the currently selected
        // GolfCourseData.GolfCourseID.
        if (dict["golf_course_id"].ToString() != GolfCourseData.GolfCourseID && prevScene != "OpenEventList")
        {
            Popup.PopupMessageBox("同じゴルフ場が選択されていないため、ラウンドを共有できません。");
            return;
        }

        // A non-zero member_flg means the user is already in the round; the message tells apart
        // the round now being played, one the user created, and one they were invited to, checked
        // in that order.
        if (dict["member_flg"].ToString() != "0" && prevScene != "OpenEventList")
        {
            if (dict["event_seq"].ToString() == RoundData.CompeSeq)
            {
                Popup.PopupMessageBox("検索したラウンドは現在プレイ中のラウンドです。" + Environment.NewLine + "別のラウンドを検索してください。");
            }
            else if (dict["mk_mem_no"].ToString() == OwnerData.MemberID)
            {
                Popup.PopupMessageBox("検索したラウンドは自分で作成したラウンドです。" + Environment.NewLine + "別のラウンドを検索してください。");
            }
            else
            {
                Popup.PopupMessageBox("検索したラウンドには既に招待されています。" +
                                      Environment.NewLine + "新しい組を作成したい場合は先にラウンド一覧から削除して、招待を断って下さい。");
            }

            return;
        }

        // The entered code and password travel with the response to RoundShare; Add throws if the
        // reply already carries either key.
        dict.Add("event_code", code);
        dict.Add("event_pass", pass);
        RoundShare.ResponceData = dict;

        if (prevScene == "OpenEventList")
        {
            MemberSetting.CompeName = dict["event_name"].ToString();
            MemberSetting.GolfCourseID = GolfCourseData.GolfCourseID;
            // Builds a course-by-hole drnear table: one row per course from the local list and
            // nine columns read from keys "1" to "9". Example: with two local courses where only
            // the first id appears in drnear_list, row 0 is filled from that course's hole_list
            // and row 1 stays null.
            Dictionary<string, string>[] data = DBUtil.GetCourseList(GolfCourseData.GolfCourseID);
            Dictionary<string, object> drnear = dict["drnear_list"] as Dictionary<string, object>;
            int courseCount = data.Length;
            RoundData.DrNearList = new string[courseCount, 9];
            for (int i = 0; i < RoundData.DrNearList.GetLength(0); i++)
            {
                string course_id = data[i]["course_id"];
                if (drnear.ContainsKey(course_id))
                {
                    Dictionary<string, object> hole_list = drnear[course_id] as Dictionary<string, object>;
                    for (int j = 0; j < RoundData.DrNearList.GetLength(1); j++)
                    {
                        RoundData.DrNearList[i, j] = hole_list[(j + 1).ToString()].ToString();
                    }
                }
            }
            // CourseSetting receives the same array instance held by RoundData.
            CourseSetting.Drnear = RoundData.DrNearList;
            RoundShare.OpenEventFlg = true;
        }
        else
        {
            // OpenEventFlg tells RoundShare which of the two modes produced the response.
            RoundShare.OpenEventFlg = false;
        }

        Shutter.GoNextScene("RoundShare");
    }
    private void SearchEventFail(WWW www)
    {
        var responseHeader = string.Empty;
        try
        {
            if (www.responseHeaders.ContainsKey("STATUS"))
            {
                responseHeader = www.responseHeaders["STATUS"];
            }
            else
            {
                responseHeader = www.responseHeaders["NULL"];
            }
        }
        catch (Exception)
        {
            responseHeader = www.error;
        }
        Debug.Log("SearchEventResponseCode:" + responseHeader);

        if (responseHeader.Contains("400"))
        {
            Popup.PopupMessageBox("システムエラーです。");
        }
        else if (responseHeader.Contains("401") ||
                 responseHeader.Contains("No authentication challenges found"))
        {
            // A 401, or the platform error text for a missing authentication challenge, sends the
            // user to the first scene once the popup is closed.
            Popup.PopupMessageBox("データは引継がれました。", Util.GoFirstScene);
        }
        else if (responseHeader.Contains("404"))
        {
            Popup.PopupMessageBox("通信エラーが発生しました。" + Environment.NewLine + "通信環境の良いところで再度アクセスしてください。");
        }
        else if (responseHeader.Contains("405"))
        {
            Popup.PopupMessageBox("NGワードです。");
        }
        else if (responseHeader.Contains("406"))
        {
            // A 406 shows the same message as a successful reply with a zero count.
            Popup.PopupMessageBox("該当するラウンドがないもしくはイベント有効期間外かイベントパスワードが間違っています。");
        }
        else
        {
            Popup.PopupMessageBox("通信エラーが発生しました。" + Environment.NewLine + "通信環境の良いところで再度アクセスしてください。");
        }
    }

    /// <summary>
    /// From RoundSetting with a MemberSetting.EventSeq set, it sends LinkEvent and leaves
    /// navigation to the callbacks; otherwise it clears prevScene and goes back to the stored
    /// scene, or to a fallback scene when none is stored.
    /// </summary>
    public void OnClickReturn()
    {
        if (prevScene == "RoundSetting")
        {
            if (!string.IsNullOrEmpty(MemberSetting.EventSeq))
            {
                Popup.StartIndicator();
                // link_mode "2" is sent with the round's own EventSeq when one exists, otherwise
                // link_mode "1" with MemberSetting.EventSeq.
                if (!string.IsNullOrEmpty(RoundData.EventSeq))
                {
                    IDictionary param = new Hashtable()
                    {
                        { "mem_no", OwnerData.MemberID },
                        { "device_id", Util.GetDeviceID() },
                        { "compe_seq", RoundData.CompeSeq },
                        { "event_seq", RoundData.EventSeq },
                        { "link_mode", "2" }
                    };
                    API.LinkEvent(this, param, this.Maintenance, this.NetworkDisable, this.Timeout, this.LinkEventSuccess, this.Fail);
                }
                else
                {
                    IDictionary param = new Hashtable()
                    {
                        { "mem_no", OwnerData.MemberID },
                        { "device_id", Util.GetDeviceID() },
                        { "compe_seq", RoundData.CompeSeq },
                        { "event_seq", MemberSetting.EventSeq },
                        { "link_mode", "1" }
                    };
                    API.LinkEvent(this, param, this.Maintenance, this.NetworkDisable, this.Timeout, this.LinkEventSuccess, this.Fail);
                }
            }
            else if (string.IsNullOrEmpty(prevScene))
            {
                prevScene = string.Empty;
                Shutter.BackPrevScene("RoundSetting");
            }
            else
            {
                // The target is copied before the static is cleared so the navigation still knows
                // where to go.
                var s = prevScene;
                prevScene = string.Empty;
                Shutter.BackPrevScene(s);
            }
        }
        else
        {
            // Any other previous scene is returned to directly; with none stored the screen falls
            // back to CourseSetting.
            if (string.IsNullOrEmpty(prevScene))
            {
                prevScene = string.Empty;
                Shutter.BackPrevScene("CourseSetting");
            }
            else
            {
                var s = prevScene;
                prevScene = string.Empty;
                Shutter.BackPrevScene(s);
            }
        }
    }
    private void Maintenance() { Popup.PopupMessageBox("ただいまサーバーメンテナンス中です。" + Environment.NewLine + "ご不便をおかけいたしますが再開までもうしばらくお待ちください。"); }
    private void NetworkDisable() { Popup.PopupMessageBox("通信エラーが発生しました。" + Environment.NewLine + "通信環境の良いところで再度アクセスしてください。"); }
    private void Timeout() { Popup.PopupMessageBox("タイムアウトエラーが発生しました。" + Environment.NewLine + "通信環境の良いところで再度アクセスしてください。"); }
    /// <summary>
    /// Only a missing or non-numeric result stops here; every parsed result, including -2, -3 and
    /// others after their popups, ends by clearing prevScene and going back to RoundSetting.
    /// </summary>
    private void LinkEventSuccess(WWW www)
    {
        var dict = MiniJSON.Json.Deserialize(www.text) as Dictionary<string, object>;
        foreach (string key in dict.Keys)
        {
            Debug.Log("[LinkEvent] " + key + " -> " + dict[key]);
        }

        if (!dict.ContainsKey("result"))
        {
            Debug.LogError("LinkEventでresultが返ってないよ！");
            Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。" + Environment.NewLine + "何度も続くようであれば開発元に連絡してください。");
            return;
        }

        int retCode = -1;
        if (!int.TryParse(dict["result"].ToString(), out retCode))
        {
            Debug.LogError("LinkEventでresultの変換に失敗したよ！[" + dict["result"] + "]");
            Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。" + Environment.NewLine + "何度も続くようであれば開発元に連絡してください。");
            return;
        }

        switch (retCode)
        {
            case 0: // 成功
                break;
            case -2:
                Popup.PopupMessageBox("同じゴルフ場が選択されていないため、ラウンドを共有できません。");
                break;
            case -3:
                Popup.PopupMessageBox("共有しようとするドラコン・ニアピン設定が見つかりません。" + Environment.NewLine + "何度も続くようであれば開発元に連絡してください。");
                break;
            default: // そのた
                Debug.LogError("LinkEventでresultの値がおかしい！[" + dict["result"] + "]");
                Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。" + Environment.NewLine + "何度も続くようであれば開発元に連絡してください。");
                break;
        }

        prevScene = string.Empty;
        Shutter.BackPrevScene("RoundSetting");
    }
    /// <summary>
    /// Uses the same status lookup and substring matching as SearchEventFail; only the log label
    /// and the 406 message differ.
    /// </summary>
    private void Fail(WWW www)
    {
        var responseHeader = string.Empty;
        try
        {
            if (www.responseHeaders.ContainsKey("STATUS"))
            {
                responseHeader = www.responseHeaders["STATUS"];
            }
            else
            {
                responseHeader = www.responseHeaders["NULL"];
            }
        }
        catch (Exception)
        {
            responseHeader = www.error;
        }
        Debug.Log("InputRoundResponseCode:" + responseHeader);

        if (responseHeader.Contains("400"))
        {
            Popup.PopupMessageBox("システムエラーです。");
        }
        else if (responseHeader.Contains("401") ||
                 responseHeader.Contains("No authentication challenges found"))
        {
            Popup.PopupMessageBox("データは引継がれました。", Util.GoFirstScene);
        }
        else if (responseHeader.Contains("404"))
        {
            Popup.PopupMessageBox("通信エラーが発生しました。" + Environment.NewLine + "通信環境の良いところで再度アクセスしてください。");
        }
        else if (responseHeader.Contains("405"))
        {
            Popup.PopupMessageBox("NGワードです。");
        }
        else if (responseHeader.Contains("406"))
        {
            Popup.PopupMessageBox("データがありません。");
        }
        else
        {
            Popup.PopupMessageBox("通信エラーが発生しました。" + Environment.NewLine + "通信環境の良いところで再度アクセスしてください。");
        }
    }

    /// <summary>
    /// Clears the static code and password only; prevScene and eventData are left unchanged.
    /// </summary>
    public static void Init()
    {
        code = string.Empty;
        pass = string.Empty;
    }

    public void OnChangeCode()
    {
        code = GameObject.Find("CodeInputField").GetComponent<InputField>().text;
    }

    public void OnChangePass()
    {
        pass = GameObject.Find("PassInputField").GetComponent<InputField>().text;
    }

    /// <summary>
    /// Keyboards opened by the tap handlers; opening one drops the reference to the other, so at
    /// most one is filtered at a time.
    /// </summary>
    TouchScreenKeyboard codeKeyboard = null;
    TouchScreenKeyboard passKeyboard = null;

    public void OnClickCode()
    {
        passKeyboard = null;
        codeKeyboard = TouchScreenKeyboard.Open(GameObject.Find("CodeInputField").GetComponent<InputField>().text, TouchScreenKeyboardType.NumberPad);
    }
    public void OnClickPass()
    {
        codeKeyboard = null;
        TouchScreenKeyboardType type = TouchScreenKeyboardType.ASCIICapable;
        type = TouchScreenKeyboardType.URL;
        // The URL keyboard type is the one actually passed to Open.
        passKeyboard = TouchScreenKeyboard.Open(GameObject.Find("PassInputField").GetComponent<InputField>().text, type);
    }

    /// <summary>
    /// Filtered keyboard text, written in OnGUI and copied into the input fields by Update.
    /// </summary>
    private string codeStr = string.Empty;
    private string passStr = string.Empty;

    /// <summary>
    /// While a keyboard is open and its text differs from the field, strips disallowed characters
    /// and caps the length, writing back to the keyboard only when something changed. Example: a
    /// code typed as "12a345678901" becomes "12345678901" and then "1234567890"; the password keeps
    /// only ASCII letters and digits, up to 12.
    /// </summary>
    void OnGUI()
    {
        if (codeKeyboard != null)
        {
            codeStr = codeKeyboard.text;
            if (codeKeyboard.done == false && GameObject.Find("CodeInputField").GetComponent<InputField>().text != codeStr)
            {
                codeStr = Regex.Replace(codeStr, "[^0-9]", string.Empty);
                if (codeStr.Length > 10)
                {
                    codeStr = codeStr.Substring(0, 10);
                }
                if (codeStr != codeKeyboard.text)
                {
                    codeKeyboard.text = codeStr;
                }
            }
            // Once the keyboard reports done, the reference is dropped and filtering stops; the
            // last filtered text stays in codeStr.
            if (codeKeyboard.done)
            {
                codeKeyboard = null;
            }
        }
        if (passKeyboard != null)
        {
            passStr = passKeyboard.text;
            if (passKeyboard.done == false && GameObject.Find("PassInputField").GetComponent<InputField>().text != passStr)
            {
                passStr = Regex.Replace(passStr, "[^a-zA-Z0-9]", string.Empty);
                if (passStr.Length > 12)
                {
                    passStr = passStr.Substring(0, 12);
                }
                if (passStr != passKeyboard.text)
                {
                    passKeyboard.text = passStr;
                }
            }
            if (passKeyboard.done)
            {
                passKeyboard = null;
            }
        }
    }

    /// <summary>
    /// Each frame while the keyboard is visible, the filtered text overwrites the field and the
    /// caret is moved to its end.
    /// </summary>
    void Update()
    {
        if (codeKeyboard != null)
        {
            if (TouchScreenKeyboard.visible)
            {
                GameObject.Find("CodeInputField").GetComponent<InputField>().text = codeStr;
                GameObject.Find("CodeInputField").GetComponent<InputField>().MoveTextEnd(true);
            }
        }
        if (passKeyboard != null)
        {
            if (TouchScreenKeyboard.visible)
            {
                GameObject.Find("PassInputField").GetComponent<InputField>().text = passStr;
                GameObject.Find("PassInputField").GetComponent<InputField>().MoveTextEnd(true);
            }
        }
    }
}
