/*
 * Shows a server-provided text page, such as a notice or the terms of use, in a scrolling label.
 * Other scenes set the static title and previous-scene values before this scene starts. Start
 * shows the title, starts the loading indicator, picks the request parameters from the title and
 * calls API.GetValue with one handler per outcome. Success fills and resizes the scroll text and
 * stops the indicator; the other handlers show a message box. OnClickReturn clears the static
 * state and picks the scene to return to from the previous scene and the title.
 */
using MiniJSON;
using System.Collections;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// お知らせなどのテキスト情報画面
/// </summary>
public class TextInfo : MonoBehaviour {

    /// <summary>
    /// シーンタイトル設定用変数
    /// </summary>
    static string sceneTitle = string.Empty;

    /// <summary>
    /// 前のシーン設定用変数
    /// </summary>
    static string prevScene = string.Empty;

    /// <summary>
    /// シーンタイトル設定
    /// </summary>
    public static string SceneTitle {
        // The field is static, so the value stays across scene loads and must be set before this
        // scene's Start runs; it is write-only from outside.
        set { sceneTitle = value; }
    }

    /// <summary>
    /// 前のシーン設定
    /// </summary>
    public static string PrevScene {
        // Only "NameEntry" has its own branch in OnClickReturn; any other value falls through to
        // the title-based branches.
        set { prevScene = value; }
    }

    void Start() {
        // タイトル設定
        GameObject.Find("Title_Text").GetComponent<Text>().text = sceneTitle;
        // The scroll text shows the title until Success replaces it with the fetched body.
        GameObject.Find("Scroll_List").transform.FindChild("Text").GetComponent<Text>().text = sceneTitle;

        // 読み込み中ポップアップ起動
        Popup.StartIndicator();

        // 送信情報設定
        IDictionary postData = null;
        // Only the "name" field differs between cases; mem_no, device_id and tag are the same. An
        // unrecognised title, including the empty string left by OnClickReturn, shows a message
        // and sends no request.
        switch (sceneTitle) {
            case "お知らせ":
                postData = new Hashtable { { "mem_no", OwnerData.MemberID }, { "device_id", Util.GetDeviceID() }, { "tag", "support" }, { "name", "information" } };
                break;
            case "更新情報":
                postData = new Hashtable { { "mem_no", OwnerData.MemberID }, { "device_id", Util.GetDeviceID() }, { "tag", "support" }, { "name", "update" } };
                break;
            case "利用規約":
                postData = new Hashtable { { "mem_no", OwnerData.MemberID }, { "device_id", Util.GetDeviceID() }, { "tag", "support" }, { "name", "termsofservice" } };
                break;
            case "権利表記":
                postData = new Hashtable { { "mem_no", OwnerData.MemberID }, { "device_id", Util.GetDeviceID() }, { "tag", "support" }, { "name", "copyright" } };
                break;
            default:
                Popup.PopupMessageBox("タイトルが設定されていません。", null);
                return;
        }
        // This component and the five handlers are passed; only the handler for the outcome of the
        // request is expected to respond.
        API.GetValue(this, postData, Maintenance, NetworkDisable, Timeout, Success, Fail);
    }

    /// <summary>
    /// メンテ中処理
    /// </summary>
    void Maintenance() {
        Popup.PopupMessageBox("ただいまサーバーメンテナンス中です。" + Environment.NewLine + "ご不便をおかけいたしますが再開までもうしばらくお待ちください。", null);
    }

    /// <summary>
    /// インターネット接続不可エラー
    /// </summary>
    void NetworkDisable() {
        Popup.PopupMessageBox("通信エラーが発生しました。" + Environment.NewLine + "通信環境の良いところで再度アクセスしてください。", null);
    }

    /// <summary>
    /// タイムアウト処理
    /// </summary>
    void Timeout() {
        Popup.PopupMessageBox("タイムアウトエラーが発生しました。" + Environment.NewLine + "通信環境の良いところで再度アクセスしてください。", null);
    }

    /// <summary>
    /// 通信失敗時の処理。
    /// </summary>
    /// <param name="www">通信結果</param>
    void Fail(WWW www) {

        // レスポンスコード取得
        string responseCode = string.Empty;
        try {
            // The status text is read from the "STATUS" header, then from a "NULL" key. If the
            // headers or the key are missing, the indexer throws and the WWW error text is used
            // instead.
            if (www.responseHeaders.ContainsKey("STATUS")) {
                responseCode = www.responseHeaders["STATUS"];
            }
            else {
                responseCode = www.responseHeaders["NULL"];
            }
        }
        catch (Exception) {
            responseCode = www.error;
        }
        Debug.Log("InputRoundResponseCode:" + responseCode);

        // Codes are matched as substrings, in this order, so a status line such as "HTTP/1.1 404
        // Not Found" still matches. Any text containing none of them gets the generic
        // communication error.
        if (responseCode.Contains("400")) {
            // システムエラー
            Popup.PopupMessageBox("システムエラーです。", null);
        }
        else if (responseCode.Contains("401") ||
            responseCode.Contains("No authentication challenges found")) {
            // 認証エラー
            Popup.PopupMessageBox("認証エラーです。", null);
        }
        else if (responseCode.Contains("404")) {
            // 通信エラー
            Popup.PopupMessageBox("通信エラーが発生しました。" + Environment.NewLine + "通信環境の良いところで再度アクセスしてください。", null);
        }
        else if (responseCode.Contains("405")) {
            // NGワード
            Popup.PopupMessageBox("NGワードです。", null);
        }
        else if (responseCode.Contains("406")) {
            // 不正なデータ
            Popup.PopupMessageBox("データがありません。", null);
        }
        else {
            // 通信エラー
            Popup.PopupMessageBox("通信エラーが発生しました。" + Environment.NewLine + "通信環境の良いところで再度アクセスしてください。", null);
        }
    }

    /// <summary>
    /// 通信成功時の処理。
    /// </summary>
    /// <param name="www">通信結果</param>
    void Success(WWW www) {
        // The response must be a JSON object with a "value" entry. Its text goes into the scroll
        // label, and the label's preferredHeight becomes the list's height, keeping its width, so
        // the scroll range covers the whole text.
        Dictionary<string, object> jsonData = Json.Deserialize(www.text) as Dictionary<string, object>;

        // お知らせテキスト流し込み
        GameObject.Find("Scroll_List").transform.FindChild("Text").GetComponent<Text>().text = jsonData["value"].ToString();

        // 流し込んだテキストの高さ取得
        float height = GameObject.Find("Scroll_List").transform.FindChild("Text").GetComponent<Text>().preferredHeight;

        // スクロールのサイズをテキストの高さ分広げる
        GameObject.Find("Scroll_List").GetComponent<RectTransform>().sizeDelta = new Vector2(GameObject.Find("Scroll_List").GetComponent<RectTransform>().sizeDelta.x, height);

        // ウィンドウ閉じる
        Popup.StopIndicator();
    }

    /// <summary>
    /// 戻るボタンクリック時アクション
    /// </summary>
    public void OnClickReturn() {
        // This branch is checked first and is the only one that also clears prevScene, so a later
        // visit is not sent back to name entry.
        if (prevScene == "NameEntry") {    // チュートリアルでの確認の場合
            sceneTitle = string.Empty;
            prevScene = string.Empty;
            Shutter.BackPrevScene("NameEntry");
        }
        else if (sceneTitle == "お知らせ") {   // トップ画面からの場合
            // A notice opened from anywhere other than name entry returns to the top screen.
            sceneTitle = string.Empty;
            Shutter.BackPrevScene("Top");
        }
        else {  // サポート画面からの場合
            // Any other title returns to the support screen.
            sceneTitle = string.Empty;
            Shutter.BackPrevScene("Support");
        }
    }
}
