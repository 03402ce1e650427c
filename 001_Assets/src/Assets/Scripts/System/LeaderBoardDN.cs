/*
 * Drives a Unity screen that lists drive-contest and near-pin records hole by hole for the current
 * round. It works either per competition or, in monthly mode, across the whole golf course. Start
 * works out which holes qualify, paints the player and hole buttons, then requests the list. The
 * list callback and the error callbacks lead to SetListData, which rebuilds the scroll rows from
 * static caches. The hole handlers slide a four-button window over the qualifying holes and
 * redraw. Entries and deletions go to the server, or in simulation status edit the caches
 * directly. Navigation handlers upload any pending score edits before changing scene.
 */
using UnityEngine;
using UnityEngine.UI;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;

/// <summary>
/// Shared state sits in static fields so that the mode flags, the selected hole and the fetched
/// lists survive a reload of the scene. Init clears only the four cached lists; isMonthly,
/// isNearpin and hole keep their values.
/// </summary>
public class LeaderBoardDN : MonoBehaviour
{
    /// <summary>
    /// Used both as the vertical step between rows and as the per-row share of the scroll content
    /// height. Row i sits at y = -56 * i, so row 3 is at -168, and five rows give a content height
    /// of 280.
    /// </summary>
    private const int CONTENT_HEIGHT = 56;          // リストの高さ
    /// <summary>
    /// Loops run over hole indices 0..17. Throughout this class, indices 0-8 belong to the out
    /// course and 9-17 to the in course.
    /// </summary>
    private const int HOLE_MAX = 18;                // 18H分
    /// <summary>
    /// Player slots 0..3 map to the buttons DNButton0..DNButton3 under DN_BGImage, and to the same
    /// indices in the RoundData member arrays.
    /// </summary>
    private const int PLAYER_MAX = 4;               // プレイヤー数

    /// <summary>
    /// Per-competition drive-contest records, nested as course ID -&gt; hole key "1".."9" -&gt;
    /// list of record dictionaries. Filled by ListSuccess, or by AddDrnearData in simulation
    /// status, and read by SetList, OnClickDeleteDN and OnClickDNPanel.
    /// </summary>
    private static Dictionary<string, object> draconList;
    /// <summary>
    /// Per-competition near-pin records with the same course -&gt; hole key -&gt; list nesting as
    /// draconList. While it is null or empty, OnClickNearpin requests it again.
    /// </summary>
    private static Dictionary<string, object> nearpinList;
    /// <summary>
    /// Course-wide (monthly) drive-contest records with the same nesting. Only ListSuccess fills
    /// it, and only while isMonthly is set; SetMonthlyList is its only reader.
    /// </summary>
    private static Dictionary<string, object> draconAllList;
    /// <summary>
    /// Course-wide near-pin records, filled and read in the same way as draconAllList.
    /// </summary>
    private static Dictionary<string, object> nearpinAllList;

    /// <summary>
    /// Switches every lookup, request and redraw to the course-wide lists. Other screens set it
    /// through IsMonthly before this scene loads, and OnClickEvent clears it.
    /// </summary>
    private static bool isMonthly;
    /// <summary>
    /// Chooses near-pin over drive-contest data in every hole list, cache lookup, API call and
    /// local save made by this class.
    /// </summary>
    private static bool isNearpin;

    /// <summary>
    /// Write-only: other screens can set the mode, while this class reads only the private field.
    /// </summary>
    public static bool IsMonthly
    {
        set
        {
            isMonthly = value;
        }
    }

    public static bool IsNearpin
    {
        set
        {
            isNearpin = value;
        }
    }

    /// <summary>
    /// Holds the currently shown hole as a 0-based index over 18 holes, or -1 when no hole
    /// qualifies. For example, hole 12 maps to the in course with hole key (12 % 9 + 1) = "4".
    /// </summary>
    private static int hole = -1;

    /// <summary>
    /// Lets another screen preselect a hole. Outside monthly mode, Start keeps it only if it is
    /// still in the qualifying list for the current mode.
    /// </summary>
    public static int Hole
    {
        set
        {
            hole = value;
        }
    }

    /// <summary>
    /// キャッシュクリアメソッド
    /// </summary>
    public static void Init()
    {
        // With the caches null, the next OnClickNearpin or OnClickDracon makes a fresh request
        // instead of reusing old data.
        draconList = null;
        nearpinList = null;
        draconAllList = null;
        nearpinAllList = null;
    }

    // プレハブ(ListPrefub)
    public GameObject listPrefub;
    /// <summary>
    /// Indexed by a tee colour computed as icon_class / 10 - 1, so the order of the sprites must
    /// follow those icon classes.
    /// </summary>
    public Sprite[] TEE_IMAGE;
    /// <summary>
    /// Two row backgrounds, chosen by row parity (i % 2) so that neighbouring rows differ.
    /// </summary>
    public Sprite[] LIST_IMAGE;

    // 月例ニアピン・ドラコン対象ホール用
    private int[] monthlyNearPinHole;
    /// <summary>
    /// The monthly hole lists come from par alone. Par 3 or less goes to near-pin and every other
    /// hole to drive contest, so together they cover all 18 holes.
    /// </summary>
    private int[] monthlyDraconHole;
    // ニアピン対象ホール用
    private int[] nearpinHole;
    // ドラコン対象ホール用
    private int[] draconHole;
    // ドラコン・ニヤピンホールボタン
    private GameObject[] holeButton;
    // ドラコン・ニヤピンホール左右ボタン
    private GameObject[] holeArrowButton;
    // 何個目のホールから表示するか
    private int holeIndex;

    /// <summary>
    /// Holds the most recent entry request, so that the Input* failure handlers can store exactly
    /// that request on the device.
    /// </summary>
    private IDictionary bufData;

    // 選択しているプレイヤー
    private int selectIndex = -1;

    /// <summary>
    /// Runs once on load. It clears leftover rows, fixes the tab order and the sort-button colours,
    /// derives the qualifying holes, and paints players and hole buttons. It then loads the list
    /// from the API, or straight from the caches in simulation status outside monthly mode.
    /// </summary>
    void Start()
    {
        // Records a page view for this screen before any UI work.
        GoogleAnalytics.PageTracking(this, "ドラコン・ニアピン");

        // シーン引継ぎのリスト要素削除
        foreach (Transform child in GameObject.Find("Scroll_List").transform)
        {
            // Rows can be left over from an earlier load of the scene, so they are destroyed
            // before anything new is created.
            Destroy(child.gameObject);
        }

        // The loading indicator starts only when a request will follow; SetListData stops it on
        // the paths that reach it.
        if (RoundData.Status != RoundData.ROUND_STATUS.SIMULATION || isMonthly)
        {
            Popup.StartIndicator();
        }

		// Monthly mode wants MonthlyButton after EventButton in sibling order, which also makes it
		// render on top. For example, Monthly at 1 and Event at 2 become Event at 1 and Monthly at
		// 2.
		if (isMonthly)
        {
            // 引継ぎソートボタンが誤っている場合に修正
            int monthlyIndex = GameObject.Find("MonthlyButton").transform.GetSiblingIndex();
            
            if (monthlyIndex < GameObject.Find("EventButton").transform.GetSiblingIndex())
            {
                GameObject.Find("MonthlyButton").transform.SetSiblingIndex(GameObject.Find("EventButton").transform.GetSiblingIndex());
                GameObject.Find("EventButton").transform.SetSiblingIndex(monthlyIndex);
            }
        }
        else
        {
            // Event mode wants the reverse order, with EventButton after MonthlyButton; the swap
            // runs only when the order is wrong.
            int monthlyIndex = GameObject.Find("MonthlyButton").transform.GetSiblingIndex();

            if (monthlyIndex > GameObject.Find("EventButton").transform.GetSiblingIndex())
            {
                GameObject.Find("MonthlyButton").transform.SetSiblingIndex(GameObject.Find("EventButton").transform.GetSiblingIndex());
                GameObject.Find("EventButton").transform.SetSiblingIndex(monthlyIndex);
            }
        }

        if (isNearpin)
        {
            // The active sort button is painted yellow (ff, e0, 00) and the other white. SortRight
            // stands for near-pin and SortCenter for drive contest, matching OnClickNearpin and
            // OnClickDracon.
            GameObject.Find("SortRight_Button").GetComponent<Image>().color = new Color32(0xff, 0xe0, 0x00, 0xff);
            GameObject.Find("SortCenter_Button").GetComponent<Image>().color = new Color32(0xff, 0xff, 0xff, 0xff);
        }
        else
        {
            GameObject.Find("SortCenter_Button").GetComponent<Image>().color = new Color32(0xff, 0xe0, 0x00, 0xff);
            GameObject.Find("SortRight_Button").GetComponent<Image>().color = new Color32(0xff, 0xff, 0xff, 0xff);
        }

        List<int> monthlyNearList = new List<int>();
        List<int> monthlyDraconList = new List<int>();
        List<int> nearList = new List<int>();
        // Inside Start this name refers to the local list of hole indices, not to the static
        // record cache of the same name.
        List<int> draconList = new List<int>();

        int outIndex = 0;
        int inIndex = 0;

        // Rows of the local course table for this golf course; their positions become the first
        // index into RoundData.DrNearList.
        Dictionary<string, string>[] golfCourseData = DBUtil.GetCourseList(GolfCourseData.GolfCourseID);

        // 対象のインデックス取得
        for (int i = 0; i < golfCourseData.Length; i++)
        {
            // outIndex and inIndex stay 0 when no row matches the round's course IDs, so row 0 is
            // read in that case.
            if (golfCourseData[i]["course_id"].ToString() == RoundData.OutCourseID)
            {
                outIndex = i;
            }
            if(golfCourseData[i]["course_id"].ToString() == RoundData.InCourseID)
            {
                inIndex = i;
            }
        }

        // DrNearList is passed through RoundData.DrNearFixUpdate before any of its codes are read
        // below.
        RoundData.DrNearList = RoundData.DrNearFixUpdate(RoundData.DrNearList);

        // ドラコン、ニヤピンのホールを取得する
        for (int holeNo = 0; holeNo < HOLE_MAX; holeNo++)
        {
            // Monthly lists depend only on par. For example, a par-3 hole 4 (index 3) goes to
            // monthlyNearList, and a par-5 hole to monthlyDraconList.
            if (RoundData.Par[holeNo] <= 3)
            {
                monthlyNearList.Add(holeNo);
            }
            else
            {
                monthlyDraconList.Add(holeNo);
            }

            // Holes 0-8 read the out course row and holes 9-17 the in course row, at column hole %
            // 9; hole 11, for example, reads [inIndex, 2]. Code "02" marks a drive-contest hole,
            // "03" a near-pin hole, and any other value is skipped.
            switch (RoundData.DrNearList[holeNo < 9 ? outIndex : inIndex, holeNo % 9])
            {
                case "02":
                    draconList.Add(holeNo);
                    break;
                case "03":
                    nearList.Add(holeNo);
                    break;
                default:
                    continue;
            }
        }

        monthlyNearPinHole = monthlyNearList.ToArray();
        monthlyDraconHole = monthlyDraconList.ToArray();
        nearpinHole = nearList.ToArray();
        draconHole = draconList.ToArray();
        // インスペクタ上でアクティブにしてるが、毎回書くのはあれなので
        GameObject.Find("SortCenter_Button").GetComponent<Button>().interactable = draconHole.Length > 0;
        GameObject.Find("SortRight_Button").GetComponent<Button>().interactable = nearpinHole.Length > 0;

        

        // 月例の場合
        if (isMonthly)
        {
            // 表示ホールの初期化
            if (isNearpin)
            {
                // Monthly mode always starts on the first qualifying hole and ignores any hole
                // preselected through Hole.
                hole = monthlyNearPinHole[0];
            }
            else
            {
                hole = monthlyDraconHole[0];
            }
        }
        else
        {
            // 表示ホールの初期化
            if (isNearpin)
            {
                // Outside monthly mode, a preselected hole is kept if it qualifies. Otherwise the
                // first qualifying hole is used, or -1 when the mode has no holes.
                if (nearpinHole.Length == 0)
                {
                    hole = -1;
                }
                else if (Array.IndexOf(nearpinHole, hole) < 0)
                {
                    hole = nearpinHole[0];
                }
            }
            else
            {
                if(draconHole.Length == 0)
                {
                    hole = -1;
                }
                else if (Array.IndexOf(draconHole, hole) < 0)
                {
                    hole = draconHole[0];
                }
            }
        }

        // With no hole to record against, the entry button is disabled; OnClickNearpin and
        // OnClickDracon set it again later.
        if(hole == -1)
        {
            GameObject.Find("InputButton").GetComponent<Button>().interactable = false;
        }

        // リストメンバーの描画
        Dictionary<string, string>[] teeList = DBUtil.GetTeeList(GolfCourseData.GolfCourseID);
        // Slots without a member ID hide their button. Filled slots show the fitted name and the
        // icon for their tee.
        for (int i = 0; i < PLAYER_MAX; i++)
        {
            if (string.IsNullOrEmpty(RoundData.MemberID[i]))
            {
                GameObject.Find("DN_BGImage").transform.FindChild("DNButton" + i).gameObject.SetActive(false);
            }
            else
            {
                Transform dnButton = GameObject.Find("DN_BGImage").transform.FindChild("DNButton" + i);
                dnButton.gameObject.SetActive(true);
                dnButton.FindChild("Text").GetComponent<Text>().text = Util.FitString(RoundData.MemberName[i], dnButton.FindChild("Text"));
				// FontChecker inspects the Text component that already holds the name, so this
				// line must follow the name assignment.
				dnButton.FindChild("Text").GetComponent<Text>().font = FontChecker.ReturnMatchFont(dnButton.FindChild("Text").GetComponent<Text>());

                // tee_idが一致するカラーを取得
                int teeColor = 0;
                foreach (Dictionary<string, string> tee in teeList)
                {
                    if (tee["tee_id"] == RoundData.TeeID[i].ToString())
                    {
                        // For example, icon_class "30" gives 30 / 10 - 1 = 2, which selects
                        // TEE_IMAGE[2]. When no tee matches, the icon stays at index 0.
                        teeColor = int.Parse(tee["icon_class"]) / 10 - 1;
                        break;
                    }
                }
                dnButton.FindChild("Image").GetComponent<Image>().sprite = TEE_IMAGE[teeColor];
            }
        }

        if (isNearpin)
        {
            // Scrolls the four-button window so the selected hole is visible. With nearpinHole =
            // {2,6,11,15,16} and hole 16 at position 4, holeIndex = max(4 - 3, 0) = 1, so indices
            // 6, 11, 15 and 16 are shown. A hole of -1 gives IndexOf -1, and holeIndex becomes 0.
            holeIndex = Mathf.Max(Array.IndexOf(nearpinHole, hole) - 3, 0);
        }
        else
        {
            holeIndex = Mathf.Max(Array.IndexOf(draconHole, hole) - 3, 0);
        }

        // SetHole relies on hole and holeIndex being set above. Its first call also finds and
        // keeps the button objects.
        SetHole();

        

        IDictionary data;
        Hashtable requestData = new Hashtable();
        // Every list request carries the owner's member number and the device ID; keys for the
        // mode are added below.
        requestData.Add("mem_no", OwnerData.MemberID);
        requestData.Add("device_id", Util.GetDeviceID());
        data = requestData;

        if (isMonthly)
        {
            // The course-wide lists are requested by golf course instead of by competition.
            data.Add("golf_course_id", GolfCourseData.GolfCourseID);

            if (isNearpin)
            {
                API.ListAllNearPinContest(this,
                    data,
                    Maintenance,
                    NetworkDisable,
                    Timeout,
                    ListSuccess,
                    Fail);
            }
            else
            {
                API.ListAllDriveContest(this,
                    data,
                    Maintenance,
                    NetworkDisable,
                    Timeout,
                    ListSuccess,
                    Fail);
            }
        }
        else if (RoundData.Status != RoundData.ROUND_STATUS.SIMULATION)
        {
            // The per-competition lists need the competition and event sequence numbers of the
            // round.
            data.Add("compe_seq", RoundData.CompeSeq);
            data.Add("event_seq", RoundData.EventSeq);

            if (isNearpin)
            {
                API.ListNearPinContest(this,
                    data,
                    Maintenance,
                    NetworkDisable,
                    Timeout,
                    ListSuccess,
                    Fail);
            }
            else
            {
                API.ListDriveContest(this,
                    data,
                    Maintenance,
                    NetworkDisable,
                    Timeout,
                    ListSuccess,
                    Fail);
            }
        }
        else
        {
            // Simulation status draws from the static caches and from locally saved records,
            // without a request.
            SetListData();
        }
    }

    /// <summary>
    /// ドラコン・ニヤピンリストAPI成功時、成功メソッド
    /// </summary>
    /// <param name="www">コールバックパラメータ</param>
    private void ListSuccess(WWW www)
    {
        // Logs each key and checks that result exists and parses as an integer. It then stores
        // near_list or drcon_list in the cache that matches isMonthly and isNearpin, and redraws.
        // The parsed result value is not branched on.
        Dictionary<string, object> rs = MiniJSON.Json.Deserialize(www.text) as Dictionary<string, object>;

        foreach (string key in rs.Keys)
        {
            try
            {
                // A JSON null value makes ToString throw NullReferenceException, which is caught
                // so that the key is logged as null.
                Debug.Log("[ListAllLeaderBoard] " + key + " -> " + rs[key].ToString());
            }
            catch (NullReferenceException)
            {
                Debug.Log("[ListAllLeaderBoard] " + key + " -> null");
            }
        }

        // 値のバリデート
        if (!rs.ContainsKey("result"))
        {
            // On a missing result the method returns before touching any cache, and SetListData is
            // not called.
            Debug.LogError("ListAllLeaderBoardでresultが返ってないよ！");
            Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。" + Environment.NewLine + "何度も続くようであれば開発元に連絡してください。", null);
            return;
        }

        int result = -1;
        if (!int.TryParse(rs["result"].ToString(), out result))
        {
            // A result that is not an integer is handled like a missing one: an error is logged, a
            // message is shown and the method returns.
            Debug.LogError("ListAllLeaderBoardでresultの変換に失敗したよ！[" + rs["result"] + "]");
            Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。" + Environment.NewLine + "何度も続くようであれば開発元に連絡してください。", null);
            return;
        }

        if (isMonthly)
        {
            if (isNearpin)
            {
                // The as-cast stores null if near_list is not a JSON object; later lookups on a
                // null cache end in their catch paths.
                nearpinAllList = rs["near_list"] as Dictionary<string, object>;
            }
            else
            {
                // Drive-contest responses carry their list under drcon_list, not near_list.
                draconAllList = rs["drcon_list"] as Dictionary<string, object>;
            }
        }
        else
        {
            if (isNearpin)
            {
                nearpinList = rs["near_list"] as Dictionary<string, object>;
            }
            else
            {
                draconList = rs["drcon_list"] as Dictionary<string, object>;
            }
        }

        // The redraw reads the cache that was just written, because the same flags choose both the
        // cache and the renderer.
        SetListData();
    }

    /// <summary>
    /// [共通]メンテナンス用メソッド
    /// </summary>
    private void Maintenance()
    {
        // The list is first drawn from whatever is cached, so the screen is not left empty behind
        // the maintenance message.
        SetListData();
        Popup.PopupMessageBox("ただいまサーバーメンテナンス中です。" + Environment.NewLine + "ご不便をおかけいたしますが再開までもうしばらくお待ちください。", null);
    }

    /// <summary>
    /// [共通]ネットワークエラー用メソッド
    /// </summary>
    private void NetworkDisable()
    {
        // Same order as Maintenance: redraw from the caches, then show the network message.
        SetListData();
        Popup.PopupMessageBox("通信エラーが発生しました。" + Environment.NewLine + "通信環境の良いところで再度アクセスしてください。", null);
    }

    /// <summary>
    /// [共通]タイムアウト用メソッド
    /// </summary>
    private void Timeout()
    {
        // Same order again, with the timeout message.
        SetListData();
        Popup.PopupMessageBox("タイムアウトエラーが発生しました。" + Environment.NewLine + "通信環境の良いところで再度アクセスしてください。", null);
    }

    /// <summary>
    /// 失敗メソッド
    /// </summary>
    private void Fail(WWW www)
    {
        // Redraws first, then reads the status line from the STATUS response header and matches it
        // by substring. For example, "HTTP/1.1 406 Not Acceptable" contains "406" and shows the
        // no-data message.
        SetListData();
        string responseCode = string.Empty;
        try
        {
            if (www.responseHeaders.ContainsKey("STATUS"))
            {
                responseCode = www.responseHeaders["STATUS"];
            }
            else
            {
                responseCode = www.responseHeaders["NULL"];
            }
        }
        catch (Exception)
        {
            responseCode = www.error;
        }
        Debug.Log("FriendEntryResponseCode:" + responseCode);

        // The checks run in order and stop at the first hit, so a line containing both "400" and
        // "404" shows the 400 message.
        if (responseCode.Contains("400"))
        {
            Popup.PopupMessageBox("システムエラーです。", null);
        }
        else if (responseCode.Contains("401") || responseCode.Contains("No authentication challenges found"))
        {
            // A 401, or the platform's authentication error text, shows its message and then
            // returns to the first scene through Util.GoFirstScene.
            Popup.PopupMessageBox("データは引継がれました。", Util.GoFirstScene);
        }
        else if (responseCode.Contains("404"))
        {
            Popup.PopupMessageBox("通信エラーが発生しました。" + Environment.NewLine + "通信環境の良いところで再度アクセスしてください。", null);
        }
        else if (responseCode.Contains("405"))
        {
            Popup.PopupMessageBox("NGワードです。", null);
        }
        else if (responseCode.Contains("406"))
        {
            Popup.PopupMessageBox("データがありません。", null);
        }
        else
        {
            // Any status not listed above shows the generic network message.
            Popup.PopupMessageBox("通信エラーが発生しました。" + Environment.NewLine + "通信環境の良いところで再度アクセスしてください。", null);
        }
    }

    /// <summary>
    /// 入力失敗メソッド
    /// </summary>
    private void InputFail(WWW www)
    {
        // Stores the unsent entry from bufData on the device before redrawing. The status mapping
        // that follows is the same as in Fail.
        Util.SaveInputData(isNearpin, bufData);
        SetListData();
        string responseCode = string.Empty;
        try
        {
            if (www.responseHeaders.ContainsKey("STATUS"))
            {
                responseCode = www.responseHeaders["STATUS"];
            }
            else
            {
                responseCode = www.responseHeaders["NULL"];
            }
        }
        catch (Exception)
        {
            responseCode = www.error;
        }
        Debug.Log("FriendEntryResponseCode:" + responseCode);

        if (responseCode.Contains("400"))
        {
            Popup.PopupMessageBox("システムエラーです。", null);
        }
        else if (responseCode.Contains("401") || responseCode.Contains("No authentication challenges found"))
        {
            Popup.PopupMessageBox("データは引継がれました。", Util.GoFirstScene);
        }
        else if (responseCode.Contains("404"))
        {
            Popup.PopupMessageBox("通信エラーが発生しました。" + Environment.NewLine + "通信環境の良いところで再度アクセスしてください。", null);
        }
        else if (responseCode.Contains("405"))
        {
            Popup.PopupMessageBox("NGワードです。", null);
        }
        else if (responseCode.Contains("406"))
        {
            Popup.PopupMessageBox("データがありません。", null);
        }
        else
        {
            Popup.PopupMessageBox("通信エラーが発生しました。" + Environment.NewLine + "通信環境の良いところで再度アクセスしてください。", null);
        }
    }

    /// <summary>
    /// ドラコン・ニアピンリストを取得する
    /// </summary>
    private void SetListData()
    {
        // Picks the renderer by mode, then stops the indicator that the caller started.
        // SetMonthlyList also stops it itself, so in monthly mode it is stopped twice.
        if (isMonthly)
        {
            SetMonthlyList();
        }
        else
        {
            SetList();
        }
        Popup.StopIndicator();
    }

    /// <summary>
    /// 月例ドラコン・ニアピンリスト取得メソッド
    /// </summary>
    private void SetMonthlyList()
    {
        // Any failed lookup ends in the catch and yields an empty list, so the screen shows zero
        // rows. This covers a cache not yet loaded and a missing course or hole key.
        List<object> dateList = null;
        try
        {
            if (isNearpin)
            {
                // Holes 0-8 use the out course ID and holes 9-17 the in course ID. The hole key
                // counts from 1 within each nine, so hole 9 maps to in course key "1".
                if (hole >= 9)
                {
                    Dictionary<string, object> dic = nearpinAllList[RoundData.InCourseID] as Dictionary<string, object>;
                    dateList = dic[(hole % 9 + 1).ToString()] as List<object>;
                }
                else
                {
                    Dictionary<string, object> dic = nearpinAllList[RoundData.OutCourseID] as Dictionary<string, object>;
                    dateList = dic[(hole % 9 + 1).ToString()] as List<object>;
                }
            }
            else
            {
                if (hole >= 9)
                {
                    Dictionary<string, object> dic = draconAllList[RoundData.InCourseID] as Dictionary<string, object>;
                    dateList = dic[(hole % 9 + 1).ToString()] as List<object>;
                }
                else
                {
                    Dictionary<string, object> dic = draconAllList[RoundData.OutCourseID] as Dictionary<string, object>;
                    dateList = dic[(hole % 9 + 1).ToString()] as List<object>;
                }
            }
        }
        catch (Exception)
        {
            dateList = new List<object>();
        }

        // リストビューにデータをセット
        List<object> dataList = dateList;

        // リスト要素削除
        foreach (Transform child in GameObject.Find("Scroll_List").transform)
        {
            // Old rows are destroyed before new ones are created. Destroy is deferred until after
            // the current update, so both sets exist under Scroll_List for the rest of this frame.
            Destroy(child.gameObject);
        }

        Transform contentTransform = GameObject.Find("Scroll_List").transform;

        // The tee table is read once and reused for every row.
        Dictionary<string, string>[] teeList = DBUtil.GetTeeList(GolfCourseData.GolfCourseID);
        for (int i = 0; i < dataList.Count; i++)
        {
            Dictionary<string, object> data = dataList[i] as Dictionary<string, object>;

            // Prefubからインスタンス作る
            GameObject list = Instantiate(listPrefub) as GameObject;
            // Content下へ格納
            list.transform.SetParent(contentTransform, false);
            // Only the first row gets rank "1" and every other row shows "---", so the order of
            // the list decides who appears as the leader.
            if (i == 0)
            {
                list.transform.FindChild("Rank_Text").GetComponent<Text>().text = "1";
            }
            else
            {
                list.transform.FindChild("Rank_Text").GetComponent<Text>().text = "---";
            }

			// Fonts are chosen from each Text's contents as they stand at this point. For
			// Rank_Text that is the rank just set; Name_Text and Yds_Text are assigned a few lines
			// later.
			list.transform.FindChild("Rank_Text").GetComponent<Text>().font = FontChecker.ReturnMatchFont(list.transform.FindChild("Rank_Text").GetComponent<Text>());
            list.transform.FindChild("Name_Text").GetComponent<Text>().font = FontChecker.ReturnMatchFont(list.transform.FindChild("Name_Text").GetComponent<Text>());
			list.transform.FindChild("Yds_Text").GetComponent<Text>().font = FontChecker.ReturnMatchFont(list.transform.FindChild("Yds_Text").GetComponent<Text>());

            // Util.FitString is given the Name_Text transform, so the name is fitted to that
            // field.
            list.transform.FindChild("Name_Text").GetComponent<Text>().text = Util.FitString(data["mem_name"].ToString(), list.transform.FindChild("Name_Text"));
            list.transform.FindChild("Yds_Text").GetComponent<Text>().text = data["yds"].ToString();

            // tee_idが一致するカラーを取得
            int teeColor = 0;
            foreach (Dictionary<string, string> tee in teeList)
            {
                if (tee["tee_id"] == data["tee_id"].ToString())
                {
                    teeColor = int.Parse(tee["icon_class"]) / 10 - 1;
                    break;
                }
            }
            // The tee icon uses the same icon_class / 10 - 1 rule as the player buttons, with the
            // record's own tee_id.
            list.transform.FindChild("Tee_Image").GetComponent<Image>().sprite = TEE_IMAGE[teeColor];
            list.GetComponent<Image>().sprite = LIST_IMAGE[i % 2];
            // Rows are placed by hand, CONTENT_HEIGHT apart from the top; row 2, for example, sits
            // at y = -112.
            list.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, CONTENT_HEIGHT * -i);
        }

        // Scrolls back to the top and sets the content height to rows * 56, so the scroll range
        // matches the list; zero rows give a height of 0.
        GameObject.Find("Scroll_List").GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
        GameObject.Find("Scroll_List").GetComponent<RectTransform>().sizeDelta = new Vector2(GameObject.Find("Scroll_List").GetComponent<RectTransform>().sizeDelta.x, CONTENT_HEIGHT * dataList.Count);
        Popup.StopIndicator();
    }
    
    /// <summary>
    /// ドラコン・ニヤピンリストデータ取得
    /// </summary>
    private void SetList()
    {
        // シーン引継ぎのリスト要素削除
        foreach (Transform child in GameObject.Find("Scroll_List").transform)
        {
            // Clears rows carried over from an earlier draw before the server and local lists are
            // merged.
            Destroy(child.gameObject);
        }

        // The server cache is tried first. dataList stays null whenever the cache, course or hole
        // lookup fails.
        List<object> dataList = null;
        bool serverFlg = false;
        try
        {
            if (isNearpin)
            {
                if (hole >= 9)
                {
                    Dictionary<string, object> dic = nearpinList[RoundData.InCourseID] as Dictionary<string, object>;
                    dataList = dic[(hole % 9 + 1).ToString()] as List<object>;
                }
                else
                {
                    Dictionary<string, object> dic = nearpinList[RoundData.OutCourseID] as Dictionary<string, object>;
                    dataList = dic[(hole % 9 + 1).ToString()] as List<object>;
                }
            }
            else
            {
                if (hole >= 9)
                {
                    Dictionary<string, object> dic = draconList[RoundData.InCourseID] as Dictionary<string, object>;
                    dataList = dic[(hole % 9 + 1).ToString()] as List<object>;
                }
                else
                {
                    Dictionary<string, object> dic = draconList[RoundData.OutCourseID] as Dictionary<string, object>;
                    dataList = dic[(hole % 9 + 1).ToString()] as List<object>;
                }
            }
            serverFlg = true;
        }
        catch (Exception)
        {
        }

        // With no server data for this hole, only the records saved on the device are shown.
        if(dataList == null)
        {
            dataList = Util.LoadDrNearData(isNearpin, hole);
        }
        else
        {
            // リストビューにデータをセット
            List<object> saveData = Util.LoadDrNearData(isNearpin, hole);

            // サーバから取れたデータどお
            foreach(object save in saveData)
            {
                Dictionary<string, object> saveList = save as Dictionary<string, object>;
                bool find = false;
                for(int i = 0;i < dataList.Count; i++)
                {
                    // 大会とコースとホールが一致するかどうか
                    Dictionary<string, object> data = dataList[i] as Dictionary<string, object>;
                    // Records match when competition, course and hole agree. The values are
                    // compared as strings, so an int 4 and a string "4" count as equal.
                    if(saveList["compe_seq"].ToString() == data["compe_seq"].ToString() 
                        && saveList["course_id"].ToString() == data["course_id"].ToString()
                        && saveList["course_hole_no"].ToString() == data["course_hole_no"].ToString())
                    {
                        find = true;
                        // 日付判定
                        if (saveList["datetime"].ToString().CompareTo(data["datetime"].ToString()) > 0)
                        {
                            // 利用端末の方が最新データなので、削除して保存
                            dataList.RemoveAt(i);
                            dataList.Add(save);
                        }
                    }
                }

                // A local record with no server match is appended, so it shows up after the server
                // rows.
                if (!find)
                {
                    dataList.Add(save);
                }
            }
        }
        
        // An empty merged list only scrolls the content back to the top and collapses it to height
        // 0.
        if (dataList.Count == 0)
        {
            GameObject.Find("Scroll_List").GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
            GameObject.Find("Scroll_List").GetComponent<RectTransform>().sizeDelta = new Vector2(GameObject.Find("Scroll_List").GetComponent<RectTransform>().sizeDelta.x, 0);
        }
        else
        {
            Transform contentTransform = GameObject.Find("Scroll_List").transform;
            Dictionary<string, string>[] teeList = DBUtil.GetTeeList(GolfCourseData.GolfCourseID);
            for (int i = 0; i < dataList.Count; i++)
            {
                Dictionary<string, object> data = dataList[i] as Dictionary<string, object>;

                // Each row repaints the player buttons. A slot whose member and non-member numbers
                // both match the row turns yellow, becomes the selection and fills the input field
                // with that row's yds. Because every row repaints all buttons, the colours that
                // remain are those set by the last row.
                for (int index = 0; index < PLAYER_MAX; index++)
                {
                    if (!string.IsNullOrEmpty(RoundData.MemberID[index]))
                    {
                        // 空では無い場合
                        Transform dnButton = GameObject.Find("DN_BGImage").transform.FindChild("DNButton" + index);
                        // Both numbers must match, because a player can be identified by either
                        // field.
                        if (data["mem_no"].ToString() == RoundData.MemberID[index] && data["not_mem_no"].ToString() == RoundData.NotMemberID[index])
                        {
                            dnButton.gameObject.GetComponent<Image>().color = new Color32(0xff, 0xe0, 0x00, 0xff);
                            selectIndex = index;
                            // Prefills the input with the matched record's yds, so editing starts
                            // from the stored value.
                            GameObject.Find("DN_InputField").GetComponent<InputField>().text = data["yds"].ToString();
                        }
                        else
                        {
                            dnButton.gameObject.GetComponent<Image>().color = new Color32(0xff, 0xff, 0xff, 0xff);
                        }
                    }
                    else
                    {
                        // 以降は空なので処理抜け
                        break;
                    }
                }

                // Prefubからインスタンス作る
                GameObject list = Instantiate(listPrefub) as GameObject;
                // Content下へ格納
                list.transform.SetParent(contentTransform, false);
                // Rank is given by list position, as in SetMonthlyList: "1" for the first row and
                // "---" for the rest.
                if (i == 0)
                {
                    list.transform.FindChild("Rank_Text").GetComponent<Text>().text = "1";
                }
                else
                {
                    list.transform.FindChild("Rank_Text").GetComponent<Text>().text = "---";
                }

				list.transform.FindChild("Rank_Text").GetComponent<Text>().font = FontChecker.ReturnMatchFont(list.transform.FindChild("Rank_Text").GetComponent<Text>());
				list.transform.FindChild("Name_Text").GetComponent<Text>().font = FontChecker.ReturnMatchFont(list.transform.FindChild("Name_Text").GetComponent<Text>());
				list.transform.FindChild("Yds_Text").GetComponent<Text>().font = FontChecker.ReturnMatchFont(list.transform.FindChild("Yds_Text").GetComponent<Text>());

                // Name fitting and the tee icon follow the same rules as in the monthly list.
                list.transform.FindChild("Name_Text").GetComponent<Text>().text = Util.FitString(data["mem_name"].ToString(), list.transform.FindChild("Name_Text"));
                list.transform.FindChild("Yds_Text").GetComponent<Text>().text = data["yds"].ToString();
                
                // tee_idが一致するカラーを取得
                int teeColor = 0;
                foreach (Dictionary<string, string> tee in teeList)
                {
                    if(tee["tee_id"] == data["tee_id"].ToString())
                    {
                        // Example: a tee whose icon_class is "20" selects TEE_IMAGE[1].
                        teeColor = int.Parse(tee["icon_class"]) / 10 - 1;
                        break;
                    }
                }
                list.transform.FindChild("Tee_Image").GetComponent<Image>().sprite = TEE_IMAGE[teeColor];
                // Row backgrounds alternate by parity: rows 0, 2 and 4 get LIST_IMAGE[0].
                list.GetComponent<Image>().sprite = LIST_IMAGE[i % 2];
                list.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, CONTENT_HEIGHT * -i);
            }

            GameObject.Find("Scroll_List").GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
            // The content height is 56 times the merged row count, local additions included.
            GameObject.Find("Scroll_List").GetComponent<RectTransform>().sizeDelta = new Vector2(GameObject.Find("Scroll_List").GetComponent<RectTransform>().sizeDelta.x, CONTENT_HEIGHT * dataList.Count);
        }
    }

    /// <summary>
    /// プレイヤー選択
    /// </summary>
    /// <param name="index"></param>
    public void OnClickMember(int index)
    {
        // Stores the chosen slot for OnClickInputDN, then repaints all four buttons: empty slots
        // are hidden and only the chosen slot is yellow.
        selectIndex = index;
        for (int i = 0; i < PLAYER_MAX; i++)
        {
            if (string.IsNullOrEmpty(RoundData.MemberID[i]))
            {
                GameObject.Find("DN_BGImage").transform.FindChild("DNButton" + i).gameObject.SetActive(false);
            }
            else
            {
                GameObject member = GameObject.Find("DN_BGImage").transform.FindChild("DNButton" + i).gameObject;
                member.SetActive(true);
                if (i == index)
                {
                    member.GetComponent<Image>().color = new Color32(0xff, 0xe0, 0x00, 0xff);
                }
                else
                {
                    member.GetComponent<Image>().color = new Color32(0xff, 0xff, 0xff, 0xff);
                }
            }
        }
    }

    /// <summary>
    /// [DN]入力
    /// </summary>
    public void OnClickInputDN()
    {
        // Ignored while a popup is open, so a message on screen blocks new entries.
        if(Popup.IsView)
        {
            return;
        }

        // selectIndex is -1 until a player is chosen, either by a button or by matching a record
        // in SetList or OnClickDNPanel.
        if(selectIndex < 0)
        {
            Popup.PopupMessageBox("プレイヤーが選択されていません。", null);
            return;
        }

        IDictionary data;
        Hashtable requestData = new Hashtable();
        requestData.Add("mem_no", OwnerData.MemberID);
        requestData.Add("device_id", Util.GetDeviceID());
        // The request describes one record: the competition, the selected player's two numbers,
        // the typed yds, their tee, a local timestamp, and the course and hole key of the current
        // hole.
        requestData.Add("compe_seq", RoundData.CompeSeq);
        requestData.Add("yds_mem_no", RoundData.MemberID[selectIndex]);
        requestData.Add("yds_not_mem_no", RoundData.NotMemberID[selectIndex]);        
		// The yds text is sent as typed; OnGUI has already reduced keyboard input to at most three
		// digits.
		requestData.Add("yds", GameObject.Find("DN_InputField").GetComponent<InputField>().text);
        requestData.Add("tee_id", RoundData.TeeID[selectIndex]);
        // The timestamp comes from the device clock in yyyy-MM-dd HH:mm:ss form.
        requestData.Add("entry_date", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
        // Example: hole 14 sends the in course ID and course_hole_no "6".
        requestData.Add("course_id", hole >= 9 ? RoundData.InCourseID : RoundData.OutCourseID);
        requestData.Add("course_hole_no", (hole % 9 + 1).ToString());
        requestData.Add("group_id", RoundData.GroupID);
        data = requestData;
        // Kept so that the Input* failure handlers can save this exact request on the device.
        bufData = data;

        if (RoundData.Status != RoundData.ROUND_STATUS.SIMULATION)
        {
            // 送信中キャプション表示
            Popup.StartIndicator();
            if (isNearpin)
            {
                // Success goes to InputNearPinSuccess. Maintenance, network and timeout failures
                // go to the Input* wrappers, which save the request first.
                API.InputNearPin(this,
                    data,
                    InputMaintenance,
                    InputNetworkDisable,
                    InputTimeout,
                    InputNearPinSuccess,
                    InputFail);
            }
            else
            {
                API.InputDrcon(this,
                data,
                InputMaintenance,
                InputNetworkDisable,
                InputTimeout,
                InputDrconSuccess,
                InputFail);
            }
        }
        else
        {
            // In simulation status the entry goes into the static caches instead of to the server.
            AddDrnearData();
        }
    }

    private void InputMaintenance()
    {
        // Saves the pending entry and redraws, then delegates to Maintenance, which redraws again
        // and shows the message.
        Util.SaveInputData(isNearpin, bufData);
        SetListData();
        Maintenance();
    }

    private void InputNetworkDisable()
    {
        // Saves the pending entry before the network error path, the same way InputMaintenance
        // does.
        Util.SaveInputData(isNearpin, bufData);
        SetListData();
        NetworkDisable();
    }

    private void InputTimeout()
    {
        // Saves the pending entry before the timeout path.
        Util.SaveInputData(isNearpin, bufData);
        SetListData();
        Timeout();
    }

    private void InputNearPinSuccess(WWW www)
    {
        // After the same result checks as ListSuccess, clears the input, drops the selection and
        // reloads the near-pin list so that the new record appears.
        Dictionary<string, object> rs = MiniJSON.Json.Deserialize(www.text) as Dictionary<string, object>;

        foreach (string key in rs.Keys)
        {
            try
            {
                Debug.Log("[InputNearPin] " + key + " -> " + rs[key].ToString());
            }
            catch (NullReferenceException)
            {
                Debug.Log("[InputNearPin] " + key + " -> null");
            }
        }

        // 値のバリデート
        if (!rs.ContainsKey("result"))
        {
            Debug.LogError("InputNearPinでresultが返ってないよ！");
            Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。" + Environment.NewLine + "何度も続くようであれば開発元に連絡してください。", null);
            return;
        }

        int result = -1;
        if (!int.TryParse(rs["result"].ToString(), out result))
        {
            Debug.LogError("InputNearPinでresultの変換に失敗したよ！[" + rs["result"] + "]");
            Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。" + Environment.NewLine + "何度も続くようであれば開発元に連絡してください。", null);
            return;
        }

        // 入力欄クリア
        GameObject.Find("DN_InputField").GetComponent<InputField>().text = string.Empty;
        // With selectIndex at -1, the loop below paints every filled player button white.
        selectIndex = -1;
        for (int i = 0; i < PLAYER_MAX; i++)
        {
            // 空では無い場合
            if (!string.IsNullOrEmpty(RoundData.MemberID[i]))
            {
                Transform dnButton = GameObject.Find("DN_BGImage").transform.FindChild("DNButton" + i);
                if (selectIndex == i)
                {
                    dnButton.gameObject.GetComponent<Image>().color = new Color32(0xff, 0xe0, 0x00, 0xff);
                }
                else
                {
                    dnButton.gameObject.GetComponent<Image>().color = new Color32(0xff, 0xff, 0xff, 0xff);
                }
            }
        }

        IDictionary data;
        Hashtable requestData = new Hashtable();
        requestData.Add("mem_no", OwnerData.MemberID);
        requestData.Add("device_id", Util.GetDeviceID());
        requestData.Add("compe_seq", RoundData.CompeSeq);
        requestData.Add("event_seq", RoundData.EventSeq);
        data = requestData;

        // The reload goes through ListSuccess, which writes nearpinList, or nearpinAllList if
        // isMonthly is set.
        API.ListNearPinContest(this,
            data,
            Maintenance,
            NetworkDisable,
            Timeout,
            ListSuccess,
            Fail);
    }

    private void InputDrconSuccess(WWW www)
    {
        // Mirror of InputNearPinSuccess for drive contest, reloading through ListDriveContest.
        Dictionary<string, object> rs = MiniJSON.Json.Deserialize(www.text) as Dictionary<string, object>;

        foreach (string key in rs.Keys)
        {
            try
            {
                Debug.Log("[InputDrcon] " + key + " -> " + rs[key].ToString());
            }
            catch (NullReferenceException)
            {
                Debug.Log("[InputDrcon] " + key + " -> null");
            }
        }

        // 値のバリデート
        if (!rs.ContainsKey("result"))
        {
            Debug.LogError("InputDrconでresultが返ってないよ！");
            Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。" + Environment.NewLine + "何度も続くようであれば開発元に連絡してください。", null);
            return;
        }

        int result = -1;
        if (!int.TryParse(rs["result"].ToString(), out result))
        {
            Debug.LogError("InputDrconでresultの変換に失敗したよ！[" + rs["result"] + "]");
            Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。" + Environment.NewLine + "何度も続くようであれば開発元に連絡してください。", null);
            return;
        }

        // 入力欄クリア
        GameObject.Find("DN_InputField").GetComponent<InputField>().text = string.Empty;
        // Clearing the selection means the next entry needs a new player choice.
        selectIndex = -1;
        for (int i = 0; i < PLAYER_MAX; i++)
        {
            // 空では無い場合
            if (!string.IsNullOrEmpty(RoundData.MemberID[i]))
            {
                Transform dnButton = GameObject.Find("DN_BGImage").transform.FindChild("DNButton" + i);
                if (selectIndex == i)
                {
                    dnButton.gameObject.GetComponent<Image>().color = new Color32(0xff, 0xe0, 0x00, 0xff);
                }
                else
                {
                    dnButton.gameObject.GetComponent<Image>().color = new Color32(0xff, 0xff, 0xff, 0xff);
                }
            }
        }

        IDictionary data;
        Hashtable requestData = new Hashtable();
        requestData.Add("mem_no", OwnerData.MemberID);
        requestData.Add("device_id", Util.GetDeviceID());
        requestData.Add("compe_seq", RoundData.CompeSeq);
        requestData.Add("event_seq", RoundData.EventSeq);
        data = requestData;

        // ListSuccess stores the reply in draconList when isMonthly is false, then redraws.
        API.ListDriveContest(this,
            data,
            Maintenance,
            NetworkDisable,
            Timeout,
            ListSuccess,
            Fail);
    }

    /// <summary>
    /// ドラコン・ニヤピンの失敗ファイル保存メソッド
    /// </summary>
    private void SaveInputData()
    {
        // Failed entries are kept in PlayerPrefs under one key per mode, as a JSON list. This
        // method removes the first stored entry with the current competition number and appends
        // bufData.
        string keyName = string.Empty;
        if (isNearpin)
        {
            keyName = "failNearpinJson";
        }
        else
        {
            keyName = "failDraconJson";
        }

        string saveString = PlayerPrefs.GetString(keyName, string.Empty);
        List<object> saveList = null;
        // With no saved string yet, a new empty list is started.
        if (string.IsNullOrEmpty(saveString))
        {
            saveList = new List<object>();
        }
        else
        {
            // Deserialize turns the stored JSON array into a list of dictionaries.
            saveList = MiniJSON.Json.Deserialize(saveString) as List<object>;

            // 済みチェック
            for (int i = 0; i < saveList.Count; i++)
            {
                Dictionary<string, object> data = saveList[i] as Dictionary<string, object>;
                // Only the first match is removed, so a list already holding two entries for one
                // competition keeps the second.
                if (data["compe_seq"].ToString() == RoundData.CompeSeq)
                {
                    // 対象を一度消す
                    saveList.RemoveAt(i);
                    break;
                }
            }
        }

        // The new request is appended at the end, after any removal.
        saveList.Add(bufData);

        saveString = MiniJSON.Json.Serialize(saveList);
        PlayerPrefs.SetString(keyName, saveString);
        // PlayerPrefs.Save writes the preferences to storage at once instead of waiting for the
        // application to quit.
        PlayerPrefs.Save();
    }

    /// <summary>
    /// [DN]削除
    /// </summary>
    public void OnClickDeleteDN()
    {
        // A visible popup blocks deletion, as it does entry.
        if(Popup.IsView)
        {
            return;
        }

        List<object> dataList = null;

        // Looks up the cached records for the current hole; any failed lookup leaves dataList
        // null.
        if (isNearpin)
        {
            if (hole >= 9)
            {
                try
                {
                    Dictionary<string, object> dic = nearpinList[RoundData.InCourseID] as Dictionary<string, object>;
                    dataList = dic[(hole % 9 + 1).ToString()] as List<object>;
                }
                catch (Exception)
                {
                    dataList = null;
                }
            }
            else
            {
                try
                {
                    Dictionary<string, object> dic = nearpinList[RoundData.OutCourseID] as Dictionary<string, object>;
                    dataList = dic[(hole % 9 + 1).ToString()] as List<object>;
                }
                catch (Exception)
                {
                    dataList = null;
                }
            }
        }
        else
        {
            if (hole >= 9)
            {
                try
                {
                    Dictionary<string, object> dic = draconList[RoundData.InCourseID] as Dictionary<string, object>;
                    dataList = dic[(hole % 9 + 1).ToString()] as List<object>;
                }
                catch (Exception)
                {
                    dataList = null;
                }
            }
            else
            {
                try
                {
                    Dictionary<string, object> dic = draconList[RoundData.OutCourseID] as Dictionary<string, object>;
                    dataList = dic[(hole % 9 + 1).ToString()] as List<object>;
                }
                catch (Exception)
                {
                    dataList = null;
                }
            }
        }

        // An empty or missing list for this hole means there is nothing to delete.
        if(dataList == null || dataList.Count == 0)
        {
            Popup.PopupMessageBox("削除できる記録が存在しません。", null);
            return;
        }

        string memberID = string.Empty;
        string notMemberID = string.Empty;
        // Takes the first record belonging to the current competition; its player numbers identify
        // what the server deletes.
        for (int i = 0; i < dataList.Count; i++)
        {
            Dictionary<string, object> data = dataList[i] as Dictionary<string, object>;
            if (data["compe_seq"].ToString() == RoundData.CompeSeq)
            {
                memberID = data["mem_no"].ToString();
                notMemberID = data["not_mem_no"].ToString();
                break;
            }
        }

        // Both numbers must be non-empty, so a record without a non-member number cannot be
        // deleted here.
        if(string.IsNullOrEmpty(memberID) || string.IsNullOrEmpty(notMemberID))
        {
            Popup.PopupMessageBox("削除できる記録が存在しません。", null);
            return;
        }

        if (RoundData.Status != RoundData.ROUND_STATUS.SIMULATION)
        {
            IDictionary data;
            Hashtable requestData = new Hashtable();
            requestData.Add("mem_no", OwnerData.MemberID);
            requestData.Add("device_id", Util.GetDeviceID());
            requestData.Add("compe_seq", RoundData.CompeSeq);
            requestData.Add("yds_mem_no", memberID);
            requestData.Add("yds_not_mem_no", notMemberID);
            // Course and hole are chosen with the same rule as entry: holes 9 and above use the in
            // course.
            requestData.Add("course_id", hole >= 9 ? RoundData.InCourseID : RoundData.OutCourseID);
            requestData.Add("course_hole_no", (hole % 9 + 1).ToString());
            requestData.Add("group_id", RoundData.GroupID);
            data = requestData;

            // 送信中キャプション表示
            Popup.StartIndicator();
            if (isNearpin)
            {
                API.deleteNearPin(this,
                    data,
                    Maintenance,
                    NetworkDisable,
                    Timeout,
                    DeleteNearPinSuccess,
                    Fail);
            }
            else
            {
                API.deleteDrCon(this,
                 data,
                 Maintenance,
                 NetworkDisable,
                 Timeout,
                 DeleteDrconSuccess,
                 Fail);
            }
        }
        else
        {
            // In simulation status the record is deleted from the caches by DeleteDrnearData.
            DeleteDrnearData();
        }
    }

    /// <summary>
    /// ニヤピン削除成功メソッド
    /// </summary>
    /// <param name="www">WWWオブジェクト</param>
    private void DeleteNearPinSuccess(WWW www)
    {
        // Validates result as the other handlers do, then reloads the near-pin list so that the
        // removed record disappears.
        Dictionary<string, object> rs = MiniJSON.Json.Deserialize(www.text) as Dictionary<string, object>;

        foreach (string key in rs.Keys)
        {
            try
            {
                Debug.Log("[DeleteNearPin] " + key + " -> " + rs[key].ToString());
            }
            catch (NullReferenceException)
            {
                Debug.Log("[DeleteNearPin] " + key + " -> null");
            }
        }

        // 値のバリデート
        if (!rs.ContainsKey("result"))
        {
            Debug.LogError("DeleteNearPinでresultが返ってないよ！");
            Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。" + Environment.NewLine + "何度も続くようであれば開発元に連絡してください。", null);
            return;
        }

        int result = -1;
        if (!int.TryParse(rs["result"].ToString(), out result))
        {
            Debug.LogError("DeleteNearPinでresultの変換に失敗したよ！[" + rs["result"] + "]");
            Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。" + Environment.NewLine + "何度も続くようであれば開発元に連絡してください。", null);
            return;
        }

        IDictionary data;
        Hashtable requestData = new Hashtable();
        requestData.Add("mem_no", OwnerData.MemberID);
        requestData.Add("device_id", Util.GetDeviceID());
        requestData.Add("compe_seq", RoundData.CompeSeq);
        requestData.Add("event_seq", RoundData.EventSeq);
        data = requestData;

        // The reload rewrites nearpinList through ListSuccess, which redraws.
        API.ListNearPinContest(this,
            data,
            Maintenance,
            NetworkDisable,
            Timeout,
            ListSuccess,
            Fail);
    }

    /// <summary>
    /// ドラコン削除成功メソッド
    /// </summary>
    /// <param name="www">WWWオブジェクト</param>
    private void DeleteDrconSuccess(WWW www)
    {
        // Drive-contest counterpart of DeleteNearPinSuccess, reloading through ListDriveContest.
        Dictionary<string, object> rs = MiniJSON.Json.Deserialize(www.text) as Dictionary<string, object>;

        foreach (string key in rs.Keys)
        {
            try
            {
                Debug.Log("[DeleteDrcon] " + key + " -> " + rs[key].ToString());
            }
            catch (NullReferenceException)
            {
                Debug.Log("[DeleteDrcon] " + key + " -> null");
            }
        }

        // 値のバリデート
        if (!rs.ContainsKey("result"))
        {
            Debug.LogError("DeleteDrconでresultが返ってないよ！");
            Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。" + Environment.NewLine + "何度も続くようであれば開発元に連絡してください。", null);
            return;
        }

        int result = -1;
        if (!int.TryParse(rs["result"].ToString(), out result))
        {
            Debug.LogError("DeleteDrconでresultの変換に失敗したよ！[" + rs["result"] + "]");
            Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。" + Environment.NewLine + "何度も続くようであれば開発元に連絡してください。", null);
            return;
        }

        IDictionary data;
        Hashtable requestData = new Hashtable();
        requestData.Add("mem_no", OwnerData.MemberID);
        requestData.Add("device_id", Util.GetDeviceID());
        requestData.Add("compe_seq", RoundData.CompeSeq);
        requestData.Add("event_seq", RoundData.EventSeq);
        data = requestData;

        API.ListDriveContest(this,
            data,
            Maintenance,
            NetworkDisable,
            Timeout,
            ListSuccess,
            Fail);
    }

    /// <summary>
    /// ホール設定
    /// </summary>
    private void SetHole()
    {
        // The four hole buttons are found once and kept. GameObject.Find returns only active
        // objects, so they must be active on the first call.
        if(holeButton == null)
        {
            holeButton = new GameObject[4];
            for(int i = 0; i < holeButton.Length; i++)
            {
                holeButton[i] = GameObject.Find("HoleButton" + i);
            }
        }

        // The arrows are found once as well; index 0 is left and index 1 is right.
        if (holeArrowButton == null)
        {
            holeArrowButton = new GameObject[2];
            holeArrowButton[0] = GameObject.Find("HoleLeftButton");
            holeArrowButton[1] = GameObject.Find("HoleRightButton");
        }
        

        // All four branches follow one rule. With more holes than buttons, the left arrow hides at
        // holeIndex 0 and the right arrow hides at holeIndex = count - 4, and both show in
        // between. With six holes, holeIndex 0 shows only the right arrow, 2 only the left, and 1
        // both.
        if (isMonthly)
        {
            if (isNearpin)
            {
                // 矢印ボタンの描画
                if (monthlyNearPinHole.Length <= holeButton.Length)
                {
                    // 2*9を4で割りきれるので、holeButton.Lengthが等しい時があるのでもう一度
                    if (monthlyNearPinHole.Length <= holeButton.Length)
                    {
                        // Four or fewer holes fit on the buttons, so both arrows are hidden.
                        holeArrowButton[0].SetActive(false);
                        holeArrowButton[1].SetActive(false);
                    }
                }
                else
                {
                    if (holeIndex == 0)
                    {
                        holeArrowButton[0].SetActive(false);
                        holeArrowButton[1].SetActive(true);
                    }
                    else if (holeIndex == monthlyNearPinHole.Length - holeButton.Length)
                    {
                        holeArrowButton[0].SetActive(true);
                        holeArrowButton[1].SetActive(false);
                    }
                    else
                    {
                        holeArrowButton[0].SetActive(true);
                        holeArrowButton[1].SetActive(true);
                    }
                }

                // ボタンの描画
                for (int i = 0; i < holeButton.Length; i++)
                {
                    // Buttons beyond the hole count are hidden. Visible ones show the 1-based hole
                    // number for slot holeIndex + i, and the current hole is yellow. For example,
                    // holeIndex 1 over {2,6,11,15,16} labels the buttons 7, 12, 16 and 17.
                    if (i >= monthlyNearPinHole.Length)
                    {
                        holeButton[i].SetActive(false);
                    }
                    else
                    {
                        holeButton[i].SetActive(true);
                        // The label adds 1 because hole indices start at 0.
                        holeButton[i].transform.FindChild("Text").GetComponent<Text>().text = (monthlyNearPinHole[holeIndex + i] + 1).ToString();
                        if (monthlyNearPinHole[holeIndex + i] == hole)
                        {
                            holeButton[i].GetComponent<Image>().color = new Color32(0xff, 0xe0, 0x00, 0xff);
                        }
                        else
                        {
                            holeButton[i].GetComponent<Image>().color = new Color32(0xff, 0xff, 0xff, 0xff);
                        }
                    }
                }
            }
            else
            {
                // 矢印ボタンの描画
                if (monthlyDraconHole.Length <= holeButton.Length)
                {
                    // 2*9を4で割りきれるので、holeButton.Lengthが等しい時があるのでもう一度
                    if (monthlyDraconHole.Length <= holeButton.Length)
                    {
                        // Drive-contest arrows in monthly mode follow the same rule as near-pin.
                        holeArrowButton[0].SetActive(false);
                        holeArrowButton[1].SetActive(false);
                    }
                }
                else
                {
                    if (holeIndex == 0)
                    {
                        holeArrowButton[0].SetActive(false);
                        holeArrowButton[1].SetActive(true);
                    }
                    else if (holeIndex == monthlyDraconHole.Length - holeButton.Length)
                    {
                        holeArrowButton[0].SetActive(true);
                        holeArrowButton[1].SetActive(false);
                    }
                    else
                    {
                        holeArrowButton[0].SetActive(true);
                        holeArrowButton[1].SetActive(true);
                    }
                }

                // ボタンの描画
                for (int i = 0; i < holeButton.Length; i++)
                {
                    // Monthly drive-contest holes usually exceed four (every hole above par 3), so
                    // arrows are common here.
                    if (i >= monthlyDraconHole.Length)
                    {
                        holeButton[i].SetActive(false);
                    }
                    else
                    {
                        holeButton[i].SetActive(true);
                        holeButton[i].transform.FindChild("Text").GetComponent<Text>().text = (monthlyDraconHole[holeIndex + i] + 1).ToString();
                        if (monthlyDraconHole[holeIndex + i] == hole)
                        {
                            holeButton[i].GetComponent<Image>().color = new Color32(0xff, 0xe0, 0x00, 0xff);
                        }
                        else
                        {
                            holeButton[i].GetComponent<Image>().color = new Color32(0xff, 0xff, 0xff, 0xff);
                        }
                    }
                }
            }
        }
        else
        {
            if (isNearpin)
            {
                // 矢印ボタンの描画
                if (nearpinHole.Length <= holeButton.Length)
                {
                    // 2*9を4で割りきれるので、holeButton.Lengthが等しい時があるのでもう一度
                    if (nearpinHole.Length <= holeButton.Length)
                    {
                        // Competition near-pin arrows use nearpinHole, which lists only holes
                        // marked "03".
                        holeArrowButton[0].SetActive(false);
                        holeArrowButton[1].SetActive(false);
                    }
                }
                else
                {
                    if (holeIndex == 0)
                    {
                        holeArrowButton[0].SetActive(false);
                        holeArrowButton[1].SetActive(true);
                    }
                    else if (holeIndex == nearpinHole.Length - holeButton.Length)
                    {
                        holeArrowButton[0].SetActive(true);
                        holeArrowButton[1].SetActive(false);
                    }
                    else
                    {
                        holeArrowButton[0].SetActive(true);
                        holeArrowButton[1].SetActive(true);
                    }
                }

                // ボタンの描画
                for (int i = 0; i < holeButton.Length; i++)
                {
                    // With fewer than four competition holes, the remaining buttons are hidden.
                    if (i >= nearpinHole.Length)
                    {
                        holeButton[i].SetActive(false);
                    }
                    else
                    {
                        holeButton[i].SetActive(true);
                        holeButton[i].transform.FindChild("Text").GetComponent<Text>().text = (nearpinHole[holeIndex + i] + 1).ToString();
                        if (nearpinHole[holeIndex + i] == hole)
                        {
                            holeButton[i].GetComponent<Image>().color = new Color32(0xff, 0xe0, 0x00, 0xff);
                        }
                        else
                        {
                            holeButton[i].GetComponent<Image>().color = new Color32(0xff, 0xff, 0xff, 0xff);
                        }
                    }
                }
            }
            else
            {
                // 矢印ボタンの描画
                if (draconHole.Length <= holeButton.Length)
                {
                    // 2*9を4で割りきれるので、holeButton.Lengthが等しい時があるのでもう一度
                    if (draconHole.Length <= holeButton.Length)
                    {
                        // Competition drive-contest arrows use draconHole, which lists only holes
                        // marked "02".
                        holeArrowButton[0].SetActive(false);
                        holeArrowButton[1].SetActive(false);
                    }
                }
                else
                {
                    if (holeIndex == 0)
                    {
                        holeArrowButton[0].SetActive(false);
                        holeArrowButton[1].SetActive(true);
                    }
                    else if (holeIndex == draconHole.Length - holeButton.Length)
                    {
                        holeArrowButton[0].SetActive(true);
                        holeArrowButton[1].SetActive(false);
                    }
                    else
                    {
                        holeArrowButton[0].SetActive(true);
                        holeArrowButton[1].SetActive(true);
                    }
                }

                // ボタンの描画
                for (int i = 0; i < holeButton.Length; i++)
                {
                    // With no qualifying hole at all, every button is hidden.
                    if (i >= draconHole.Length)
                    {
                        holeButton[i].SetActive(false);
                    }
                    else
                    {
                        holeButton[i].SetActive(true);
                        holeButton[i].transform.FindChild("Text").GetComponent<Text>().text = (draconHole[holeIndex + i] + 1).ToString();
                        if (draconHole[holeIndex + i] == hole)
                        {
                            holeButton[i].GetComponent<Image>().color = new Color32(0xff, 0xe0, 0x00, 0xff);
                        }
                        else
                        {
                            holeButton[i].GetComponent<Image>().color = new Color32(0xff, 0xff, 0xff, 0xff);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// ホール選択 - ← - 
    /// </summary>
    public void OnClickLeft()
    {
        // Shifts the window one hole left and selects the hole that becomes leftmost. From
        // holeIndex 2 over {0,3,4,8,9,13}, it moves to 1 and selects index 3 (label 4).
        holeIndex--;
        if (isMonthly)
        {
            if (isNearpin)
            {
                hole = monthlyNearPinHole[holeIndex];
            }
            else
            {
                hole = monthlyDraconHole[holeIndex];
            }
        }
        else
        {
            if (isNearpin)
            {
                hole = nearpinHole[holeIndex];
            }
            else
            {
                hole = draconHole[holeIndex];
            }
        }
        
        // SetHole repaints the window before SetListData loads the rows for the new hole.
        SetHole();
        SetListData();
    }

    /// <summary>
    /// ホール選択 - → - 
    /// </summary>
    public void OnClickRight()
    {
        // Shifts the window one hole right and selects arr[holeIndex + min(3, count)], the fourth
        // visible slot when there are at least four holes. Over six holes, moving from holeIndex 1
        // to 2 selects arr[5].
        holeIndex++;
        if (isMonthly)
        {
            if (isNearpin)
            {
                hole = monthlyNearPinHole[holeIndex + Mathf.Min(3, monthlyNearPinHole.Length)];
            }
            else
            {
                hole = monthlyDraconHole[holeIndex + Mathf.Min(3, monthlyDraconHole.Length)];
            }
        }
        else
        {
            if (isNearpin)
            {
                hole = nearpinHole[holeIndex + Mathf.Min(3, nearpinHole.Length)];
            }
            else
            {
                hole = draconHole[holeIndex + Mathf.Min(3, draconHole.Length)];
            }
        }
        // The order matches OnClickLeft: buttons first, then rows.
        SetHole();
        SetListData();
    }

    /// <summary>
    /// 各ホール選択 - [1][2][3][4] -
    /// </summary>
    /// <param name="index"></param>
    public void OnClickHole(int index)
    {
        // index is the button slot 0..3, offset by the start of the window. With holeIndex 2 and
        // index 1, arr[3] is selected.
        if (isMonthly)
        {
            if (isNearpin)
            {
                hole = monthlyNearPinHole[holeIndex + index];
            }
            else
            {
                hole = monthlyDraconHole[holeIndex + index];
            }
        }
        else
        {
            if (isNearpin)
            {
                hole = nearpinHole[holeIndex + index];
            }
            else
            {
                hole = draconHole[holeIndex + index];
            }
        }
        
        // The list is redrawn from cache only; no request is made when the hole changes.
        SetHole();
        SetListData();
    }

    /// <summary>
    /// グロススコア画面へ
    /// </summary>
    public void OnClickGross()
    {
        // Simulation status leaves at once. Otherwise RoundData.ServerSync runs first, with
        // GoGross as its completion callback.
        if (RoundData.Status == RoundData.ROUND_STATUS.SIMULATION)
        {
            Shutter.ChangeScene("LeaderBoard");
        }
        else
        {
            Popup.StartIndicator();
            RoundData.ServerSync(this, GoGross);
        }
    }

    private void GoGross()
    {
        // Reached only through the ServerSync callback, after the sync completes.
        Shutter.ChangeScene("LeaderBoard");
    }

    /// <summary>
    /// イベント情報の取得成功メソッド
    /// </summary>
    /// <param name="www">WWWオブジェクト</param>
    private void GetEventGrossSuccess(WWW www)
    {
        // Validates the event response, rebuilds RoundData.DrNearList and the event fields, then
        // either uploads pending score edits or fetches fresh scores. The success callbacks for
        // both go to the LeaderBoard scene.
        Dictionary<string, object> rs = MiniJSON.Json.Deserialize(www.text) as Dictionary<string, object>;

        foreach (string key in rs.Keys)
        {
            try
            {
                Debug.Log("[GetEvent] " + key + " -> " + rs[key].ToString());
            }
            catch (NullReferenceException)
            {
                Debug.Log("[GetEvent] " + key + " -> null");
            }
        }

        // 値のバリデート
        if (!rs.ContainsKey("result"))
        {
            Debug.LogError("GetEventでresultが返ってないよ！");
            Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。" + Environment.NewLine + "何度も続くようであれば開発元に連絡してください。", null);
            return;
        }

        int result = -1;
        if (!int.TryParse(rs["result"].ToString(), out result))
        {
            Debug.LogError("GetEventでresultの変換に失敗したよ！[" + rs["result"] + "]");
            Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。" + Environment.NewLine + "何度も続くようであれば開発元に連絡してください。", null);
            return;
        }

        // ドラコン・ニアピン対象ホール情報
        Dictionary<string, string>[] golfCourseData = DBUtil.GetCourseList(GolfCourseData.GolfCourseID);
        // drnear_list maps course IDs to dictionaries keyed "1".."9".
        Dictionary<string, object> DrNearList = rs["drnear_list"] as Dictionary<string, object>;
        int count = golfCourseData.Length;
        // One row per course in the local table, nine columns each; a course missing from the
        // response keeps a row of nulls.
        RoundData.DrNearList = new string[count, 9];
        for (int i = 0; i < RoundData.DrNearList.GetLength(0); i++)
        {
            string courseID = golfCourseData[i]["course_id"];
            // データ有無判定
            if (DrNearList.ContainsKey(courseID))
            {
                Dictionary<string, object> DrNear = DrNearList[courseID] as Dictionary<string, object>;
                for (int j = 0; j < RoundData.DrNearList.GetLength(1); j++)
                {
                    // Column j takes the value under key j + 1, so column 0 comes from "1".
                    RoundData.DrNearList[i, j] = DrNear[(j + 1).ToString()].ToString();
                }
            }
        }

        // Event mode and times are copied from the response unchanged; a non-integer event_mode
        // makes int.Parse throw.
        RoundData.EventMode = int.Parse(rs["event_mode"].ToString());
        RoundData.EventStartTime = rs["event_start"].ToString();
        RoundData.EventEndTime = rs["event_end"].ToString();

        // Any true entry in UpdateFlg means some hole has edits that have not been sent.
        if (Array.IndexOf(RoundData.UpdateFlg, true) >= 0)
        {
            // 入力データがあるとき
            Popup.StartIndicator();
            List<object> memberList = new List<object>();
            for (int MemberIndex = 0; MemberIndex < PLAYER_MAX; MemberIndex++)
            {
                // Member slots fill in order, so the first empty ID ends the list.
                if (string.IsNullOrEmpty(RoundData.MemberID[MemberIndex]))
                {
                    break;
                }

                Dictionary<string, object> scoreDic = new Dictionary<string, object>();
                for (int HoleIndex = 0; HoleIndex < RoundData.UpdateFlg.Length; HoleIndex++)
                {
                    // Only updated holes are sent, keyed by 1-based hole number.
                    if (RoundData.UpdateFlg[HoleIndex])
                    {
                        IDictionary pushData;
                        Hashtable requestData = new Hashtable();
                        requestData.Add("point", RoundData.Point[MemberIndex, HoleIndex]);
                        pushData = requestData;

                        // スコア
                        if (RoundData.ScoreInputFlg[MemberIndex, HoleIndex] == OwnerData.MemberID && RoundData.Score[MemberIndex, HoleIndex] == -1)
                        {
                            // A hole that this user entered but left at -1 is sent as score 0; all
                            // other scores go as stored.
                            pushData.Add("score", 0);
                        }
                        else
                        {
                            pushData.Add("score", RoundData.Score[MemberIndex, HoleIndex]);
                        }

                        // パット
                        if (RoundData.InputOtherPuttFlg)
                        {
                            // When others' putts are input, pat is sent only for holes this user
                            // entered. Otherwise pat -1 is sent for holes whose input flag is
                            // empty, the owner's, or "0", and no pat key for the rest.
                            if (RoundData.ScoreInputFlg[MemberIndex, HoleIndex] == OwnerData.MemberID)
                            {
                                pushData.Add("pat", RoundData.Putt[MemberIndex, HoleIndex]);
                            }
                        }
                        else
                        {
                            if (string.IsNullOrEmpty(RoundData.ScoreInputFlg[MemberIndex, HoleIndex])
                                || RoundData.ScoreInputFlg[MemberIndex, HoleIndex] == OwnerData.MemberID
                                || RoundData.ScoreInputFlg[MemberIndex, HoleIndex] == "0")
                            {
                                pushData.Add("pat", -1);
                            }
                        }

                        // フェアウェイ、ティーショットクラブ、ガードバンカー、ペナルティ、OB、DrYds、NearYds、パーオン、パーセーブ判定
                        if (MemberIndex == 0)
                        {
                            // Per-hole shot details are held once per hole, not per player, so
                            // they are attached to slot 0's entry only.
                            if (!string.IsNullOrEmpty(RoundData.FairClass[HoleIndex]))
                            {
                                pushData.Add("fair_class", RoundData.FairClass[HoleIndex]);
                            }
                            if (!string.IsNullOrEmpty(RoundData.TeeOffClubClass[HoleIndex]))
                            {
                                pushData.Add("tee_off_club_class", RoundData.TeeOffClubClass[HoleIndex]);
                            }
                            pushData.Add("guard_bunker_flg", RoundData.GuardBunkerFlg[HoleIndex] ? "1" : "0");
                            pushData.Add("penalty_count", RoundData.PenaltyCount[HoleIndex].ToString());
                            pushData.Add("ob_count", RoundData.OBCount[HoleIndex].ToString());
                            pushData.Add("dr_yds", RoundData.DrYds[HoleIndex].ToString());
                            pushData.Add("near_yds", RoundData.NearYds[HoleIndex].ToString());

                            // パーオン判定
                            string parOn = "0";
                            // Par-on holds when the strokes before putting leave at least two
                            // strokes of par. Par 4, score 4 and 2 putts give 4 - (4 - 2) = 2, so
                            // "1"; score 5 with 2 putts gives 1, so "0".
                            if (RoundData.Par[HoleIndex] - (RoundData.Score[MemberIndex, HoleIndex] - RoundData.Putt[MemberIndex, HoleIndex]) >= 2)
                            {
                                parOn = "1";
                            }
                            pushData.Add("par_on_flg", parOn);

                            // パーセーブ判定
                            string sandSave = "0";
                            // ガードバンカーありの場合
                            if (RoundData.GuardBunkerFlg[HoleIndex])
                            {
                                // With a guard bunker, one putt or fewer records "1" and more
                                // records "2"; without one, "0" is recorded.
                                if (RoundData.Putt[MemberIndex, HoleIndex] <= 1)
                                {
                                    sandSave = "1";
                                }
                                else
                                {
                                    sandSave = "2";
                                }
                            }
                            pushData.Add("sand_save_flg", sandSave);
                        }

                        // Keyed by 1-based hole number as text, so hole index 0 is stored under
                        // "1".
                        scoreDic[(HoleIndex + 1).ToString()] = pushData;
                    }
                }

                IDictionary member;
                Hashtable memberData = new Hashtable();
                memberData.Add("mem_no", RoundData.MemberID[MemberIndex]);
                memberData.Add("not_mem_no", RoundData.NotMemberID[MemberIndex]);
                // Each member entry carries both player numbers and that member's updated holes.
                memberData.Add("score_list", scoreDic);
                member = memberData;
                memberList.Add(member);
            }

            IDictionary pushScoreData;
            Hashtable scoreData = new Hashtable();
            scoreData.Add("mem_no", OwnerData.MemberID);
            scoreData.Add("device_id", Util.GetDeviceID());
            scoreData.Add("compe_seq", RoundData.CompeSeq);
            scoreData.Add("group_id", RoundData.GroupID);
            // The whole group is sent in one request.
            scoreData.Add("member_list", memberList);
            pushScoreData = scoreData;

            // InputScoreGross loads the returned member list into RoundData, saves it, then
            // changes scene.
            API.InputScoreJson(this,
                pushScoreData,
                Maintenance,
                NetworkDisable,
                Timeout,
                InputScoreGross,
                Fail);
        }
        else
        {
            Popup.StartIndicator();

            IDictionary data;
            Hashtable requestData = new Hashtable();
            requestData.Add("mem_no", OwnerData.MemberID);
            requestData.Add("device_id", Util.GetDeviceID());
            requestData.Add("compe_seq", RoundData.CompeSeq);
            requestData.Add("group_id", RoundData.GroupID);
            // hole_no "99" and ext_flg "1" are sent as fixed values for the fetch of all scores.
            requestData.Add("hole_no", "99");
            requestData.Add("ext_flg", "1");
            data = requestData;

            // GetScoreGross loads the fetched scores into RoundData before leaving for
            // LeaderBoard.
            API.GetScoreJson(this,
                data,
                Maintenance,
                NetworkDisable,
                Timeout,
                GetScoreGross,
                Fail);
        }
    }

    /// <summary>
    /// イベント情報の取得失敗メソッド
    /// </summary>
    /// <param name="www">WWWオブジェクト</param>
    private void GetEventGrossFail(WWW www)
    {
        // Failure path of the event request. It does not rebuild DrNearList, but otherwise sends
        // pending scores or fetches scores just as the success path does.
        if (Array.IndexOf(RoundData.UpdateFlg, true) >= 0)
        {
            // 入力データがあるとき
            Popup.StartIndicator();
            List<object> memberList = new List<object>();
            for (int memberIndex = 0; memberIndex < PLAYER_MAX; memberIndex++)
            {
                // As in the success path, the first empty member slot ends the gathering.
                if (string.IsNullOrEmpty(RoundData.MemberID[memberIndex]))
                {
                    break;
                }

                Dictionary<string, object> scoreDic = new Dictionary<string, object>();
                for (int holeIndex = 0; holeIndex < RoundData.UpdateFlg.Length; holeIndex++)
                {
                    if (RoundData.UpdateFlg[holeIndex])
                    {
                        IDictionary pushData;
                        Hashtable requestData = new Hashtable();
                        requestData.Add("point", RoundData.Point[memberIndex, holeIndex]);
                        pushData = requestData;

                        // スコア
                        if (RoundData.ScoreInputFlg[memberIndex, holeIndex] == OwnerData.MemberID && RoundData.Score[memberIndex, holeIndex] == -1)
                        {
                            // A user-entered but blank hole is again sent as score 0.
                            pushData.Add("score", 0);
                        }
                        else
                        {
                            pushData.Add("score", RoundData.Score[memberIndex, holeIndex]);
                        }

                        // パット
                        if (RoundData.InputOtherPuttFlg)
                        {
                            // Putt rules match the success path: pat is sent only under the same
                            // flag conditions.
                            if (RoundData.ScoreInputFlg[memberIndex, holeIndex] == OwnerData.MemberID)
                            {
                                pushData.Add("pat", RoundData.Putt[memberIndex, holeIndex]);
                            }
                        }
                        else
                        {
                            if (string.IsNullOrEmpty(RoundData.ScoreInputFlg[memberIndex, holeIndex])
                                || RoundData.ScoreInputFlg[memberIndex, holeIndex] == OwnerData.MemberID
                                || RoundData.ScoreInputFlg[memberIndex, holeIndex] == "0")
                            {
                                pushData.Add("pat", -1);
                            }
                        }

                        // フェアウェイ、ティーショットクラブ、ガードバンカー、ペナルティ、OB、DrYds、NearYds、パーオン、パーセーブ判定
                        if (memberIndex == 0)
                        {
                            // Shot details are added only to slot 0, as in the success path.
                            if (!string.IsNullOrEmpty(RoundData.FairClass[holeIndex]))
                            {
                                pushData.Add("fair_class", RoundData.FairClass[holeIndex]);
                            }
                            if (!string.IsNullOrEmpty(RoundData.TeeOffClubClass[holeIndex]))
                            {
                                pushData.Add("tee_off_club_class", RoundData.TeeOffClubClass[holeIndex]);
                            }
                            pushData.Add("guard_bunker_flg", RoundData.GuardBunkerFlg[holeIndex] ? "1" : "0");
                            pushData.Add("penalty_count", RoundData.PenaltyCount[holeIndex].ToString());
                            pushData.Add("ob_count", RoundData.OBCount[holeIndex].ToString());
                            pushData.Add("dr_yds", RoundData.DrYds[holeIndex].ToString());
                            pushData.Add("near_yds", RoundData.NearYds[holeIndex].ToString());

                            // パーオン判定
                            string parOn = "0";
                            // Example: par 3, score 3, 1 putt gives 3 - 2 = 1, so par-on stays
                            // "0".
                            if (RoundData.Par[holeIndex] - (RoundData.Score[memberIndex, holeIndex] - RoundData.Putt[memberIndex, holeIndex]) >= 2)
                            {
                                parOn = "1";
                            }
                            pushData.Add("par_on_flg", parOn);

                            // パーセーブ判定
                            string sandSave = "0";
                            // ガードバンカーありの場合
                            if (RoundData.GuardBunkerFlg[holeIndex])
                            {
                                // Example: bunker on the hole and 2 putts records sand save "2".
                                if (RoundData.Putt[memberIndex, holeIndex] <= 1)
                                {
                                    sandSave = "1";
                                }
                                else
                                {
                                    sandSave = "2";
                                }
                            }
                            pushData.Add("sand_save_flg", sandSave);
                        }

                        scoreDic[(holeIndex + 1).ToString()] = pushData;
                    }
                }

                IDictionary member;
                Hashtable memberData = new Hashtable();
                memberData.Add("mem_no", RoundData.MemberID[memberIndex]);
                memberData.Add("not_mem_no", RoundData.NotMemberID[memberIndex]);
                memberData.Add("score_list", scoreDic);
                member = memberData;
                memberList.Add(member);
            }

            IDictionary pushScoreData;
            Hashtable scoreData = new Hashtable();
            scoreData.Add("mem_no", OwnerData.MemberID);
            scoreData.Add("device_id", Util.GetDeviceID());
            scoreData.Add("compe_seq", RoundData.CompeSeq);
            scoreData.Add("group_id", RoundData.GroupID);
            scoreData.Add("member_list", memberList);
            pushScoreData = scoreData;

            // Success of the upload again goes to InputScoreGross and then LeaderBoard.
            API.InputScoreJson(this,
                pushScoreData,
                Maintenance,
                NetworkDisable,
                Timeout,
                InputScoreGross,
                Fail);
        }
        else
        {
            Popup.StartIndicator();

            IDictionary data;
            Hashtable requestData = new Hashtable();
            requestData.Add("mem_no", OwnerData.MemberID);
            requestData.Add("device_id", Util.GetDeviceID());
            requestData.Add("compe_seq", RoundData.CompeSeq);
            requestData.Add("group_id", RoundData.GroupID);
            requestData.Add("hole_no", "99");
            requestData.Add("ext_flg", "1");
            data = requestData;

            // With nothing pending, scores are fetched and GetScoreGross changes scene.
            API.GetScoreJson(this,
                data,
                Maintenance,
                NetworkDisable,
                Timeout,
                GetScoreGross,
                Fail);
        }
    }

    /// <summary>
    /// グロススコア入力成功メソッド
    /// </summary>
    /// <param name="www">WWWオブジェクト</param>
    private void InputScoreGross(WWW www)
    {
        // RoundData is refreshed and saved first, then the scene changes. The change happens even
        // when InputScoreSuccess returned early on bad data.
        InputScoreSuccess(www);
        Shutter.ChangeScene("LeaderBoard");
    }

    /// <summary>
    /// グロススコア取得成功メソッド
    /// </summary>
    /// <param name="www">WWWオブジェクト</param>
    private void GetScoreGross(WWW www)
    {
        // Same order as InputScoreGross, but for the plain score fetch.
        GetScoreSuccess(www);
        Shutter.ChangeScene("LeaderBoard");
    }

    /// <summary>
    /// 入力成功メソッド
    /// </summary>
    /// <param name="www">WWWオブジェクト</param>
    private void InputScoreSuccess(WWW www)
    {
        // Checks result and member_list, then rewrites the member and per-hole score arrays from
        // the server.
        Dictionary<string, object> rs = MiniJSON.Json.Deserialize(www.text) as Dictionary<string, object>;

        foreach (string key in rs.Keys)
        {
            try
            {
                Debug.Log("[InputScore] " + key + " -> " + rs[key].ToString());
            }
            catch (NullReferenceException)
            {
                Debug.Log("[InputScore] " + key + " -> null");
            }
        }

        // 値のバリデート
        if (!rs.ContainsKey("result"))
        {
            Debug.LogError("InputScoreでresultが返ってないよ！");
            Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。" + Environment.NewLine + "何度も続くようであれば開発元に連絡してください。", null);
            return;
        }

        int result = -1;
        if (!int.TryParse(rs["result"].ToString(), out result))
        {
            Debug.LogError("InputScoreでresultの変換に失敗したよ！[" + rs["result"] + "]");
            Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。" + Environment.NewLine + "何度も続くようであれば開発元に連絡してください。", null);
            return;
        }

        // スコアデータ更新
        if (!rs.ContainsKey("member_list"))
        {
            // Without member_list nothing is overwritten and the pending flags stay set.
            Debug.LogError("InputScoreでmember_listが返ってないよ！");
            Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。" + Environment.NewLine + "何度も続くようであれば開発元に連絡してください。", null);
            return;
        }
        List<object> memberList = rs["member_list"] as List<object>;
        // Slots past the returned members are cleared to defaults: empty strings, score -1, putts
        // 2 and point -1000.
        for (int i = 0; i < RoundData.MemberID.Length; i++)
        {
            if (i >= memberList.Count)
            {
                RoundData.MemberID[i] = string.Empty;
                RoundData.NotMemberID[i] = string.Empty;
                RoundData.MemberName[i] = string.Empty;
                RoundData.TeeID[i] = string.Empty;
                RoundData.CancelFlg[i] = string.Empty;
                RoundData.FriendID[i] = string.Empty;

                for (int j = 0; j < HOLE_MAX; j++)
                {
                    RoundData.ScoreInputFlg[i, j] = string.Empty;
                    RoundData.Score[i, j] = -1;
                    RoundData.Putt[i, j] = 2;
                    RoundData.Point[i, j] = -1000;
                }
            }
            else
            {
                Dictionary<string, object> member = memberList[i] as Dictionary<string, object>;
                RoundData.MemberID[i] = member["mem_no"].ToString();
                RoundData.NotMemberID[i] = member["not_mem_no"].ToString();
                RoundData.MemberName[i] = member["mem_name"].ToString();
                RoundData.TeeID[i] = member["tee_id"].ToString();
                RoundData.CancelFlg[i] = member["cancel_flg"].ToString();
                RoundData.FriendID[i] = member["friend_no"].ToString();

                Dictionary<string, object> scoreList = member["score_list"] as Dictionary<string, object>;
                // Holes are read by 1-based key, up to the width of RoundData.Score.
                for (int j = 0; j < RoundData.Score.GetLength(1); j++)
                {
                    Dictionary<string, object> score = scoreList[(j + 1).ToString()] as Dictionary<string, object>;
                    RoundData.ScoreInputFlg[i, j] = score["score_flg"].ToString();
                    // Mapping 0 back to -1 reverses the upload rule, where a blank hole entered by
                    // this user is sent as 0.
                    RoundData.Score[i, j] = int.Parse(score["score"].ToString());
                    // 0の時は未入力時の扱いに
                    if (RoundData.Score[i, j] == 0)
                    {
                        RoundData.Score[i, j] = -1;
                    }
                    RoundData.Putt[i, j] = int.Parse(score["pat"].ToString());
                    RoundData.Point[i, j] = int.Parse(score["point"].ToString());
                }
            }
        }

        // A new array of 18 false values leaves nothing pending, so later navigation takes the
        // fetch path instead of the upload path.
        RoundData.UpdateFlg = new bool[HOLE_MAX];

        // セーブ
        Util.SaveScoreData(true);
    }

    /// <summary>
    /// ソートボタンニアピン
    /// </summary>
    public void OnClickNearpin()
    {
        // Switches to near-pin: repaints the sort buttons, moves the window to the start and
        // selects the first qualifying hole. It then requests data only if the matching cache is
        // empty.
        GameObject.Find("SortRight_Button").GetComponent<Image>().color = new Color32(0xff, 0xe0, 0x00, 0xff);
        GameObject.Find("SortCenter_Button").GetComponent<Image>().color = new Color32(0xff, 0xff, 0xff, 0xff);

        holeIndex = 0;
        if (isMonthly)
        {
            // Monthly mode takes the first hole with par 3 or less.
            hole = monthlyNearPinHole[0];
        }
        else
        {
            if (nearpinHole.Length == 0)
            {
                hole = -1;
            }
            else
            {
                hole = nearpinHole[0];
            }
        }

        // isNearpin must change before SetHole and SetListData, because both read it.
        isNearpin = true;
        // Entry is enabled only when a hole is selected, mirroring the check in Start.
        GameObject.Find("InputImage").transform.FindChild("InputButton").GetComponent<Button>().interactable = hole != -1;
        SetHole();

        // リスト判定
        Popup.StartIndicator();

        IDictionary data;
        Hashtable requestData = new Hashtable();
        requestData.Add("mem_no", OwnerData.MemberID);
        requestData.Add("device_id", Util.GetDeviceID());
        data = requestData;

        if (isMonthly)
        {
            data.Add("golf_course_id", GolfCourseData.GolfCourseID);

            // A cached, non-empty course-wide list is reused without a request.
            if (nearpinAllList == null || nearpinAllList.Count == 0)
            {
                API.ListAllNearPinContest(this,
                    data,
                    Maintenance,
                    NetworkDisable,
                    Timeout,
                    ListSuccess,
                    Fail);
            }
            else
            {
                SetListData();
            }
        }
        else if (RoundData.Status != RoundData.ROUND_STATUS.SIMULATION)
        {
            data.Add("compe_seq", RoundData.CompeSeq);
            data.Add("event_seq", RoundData.EventSeq);

            // A cached per-competition near-pin list is likewise reused as is.
            if (nearpinList == null || nearpinList.Count == 0)
            {
                API.ListNearPinContest(this,
                    data,
                    Maintenance,
                    NetworkDisable,
                    Timeout,
                    ListSuccess,
                    Fail);
            }
            else
            {
                SetListData();
            }
        }
        else
        {
            // Simulation status redraws from the caches and the local saves.
            SetListData();
        }
    }

    /// <summary>
    /// ソートボタンドラコン
    /// </summary>
    public void OnClickDracon()
    {
        // Drive-contest counterpart of OnClickNearpin, with the colours of the two sort buttons
        // swapped.
        GameObject.Find("SortRight_Button").GetComponent<Image>().color = new Color32(0xff, 0xff, 0xff, 0xff);
        GameObject.Find("SortCenter_Button").GetComponent<Image>().color = new Color32(0xff, 0xe0, 0x00, 0xff);

        holeIndex = 0;
        if(isMonthly)
        {
            // Monthly mode takes the first hole whose par is above 3.
            hole = monthlyDraconHole[0];
        }
        else
        {
            if (draconHole.Length == 0)
            {
                hole = -1;
            }
            else
            {
                hole = draconHole[0];
            }
        }

        // The flag changes before the redraw, for the same reason as in OnClickNearpin.
        isNearpin = false;
        GameObject.Find("InputImage").transform.FindChild("InputButton").GetComponent<Button>().interactable = hole != -1;
        SetHole();

        // リスト判定
        Popup.StartIndicator();

        IDictionary data;
        Hashtable requestData = new Hashtable();
        requestData.Add("mem_no", OwnerData.MemberID);
        requestData.Add("device_id", Util.GetDeviceID());
        data = requestData;

        if(isMonthly)
        {
            data.Add("golf_course_id", GolfCourseData.GolfCourseID);
            
            // The course-wide drive-contest list is fetched only while it is null or empty.
            if (draconAllList == null || draconAllList.Count == 0)
            {
                API.ListAllDriveContest(this,
                    data,
                    Maintenance,
                    NetworkDisable,
                    Timeout,
                    ListSuccess,
                    Fail);
            }
            else
            {
                // API要求しない
                SetListData();
            }
        }
        else if(RoundData.Status != RoundData.ROUND_STATUS.SIMULATION)
        {
            data.Add("compe_seq", RoundData.CompeSeq);
            data.Add("event_seq", RoundData.EventSeq);
            
            // Same reuse rule for the per-competition drive-contest list.
            if (draconList == null || draconList.Count == 0)
            {
                API.ListDriveContest(this,
                    data,
                    Maintenance,
                    NetworkDisable,
                    Timeout,
                    ListSuccess,
                    Fail);
            }
            else
            {
                // API要求しない
                SetListData();
            }
        }
        else
        {
            SetListData();
        }
    }

    /// <summary>
    /// ソートボタン月例(ドラコン・ニヤピン)
    /// </summary>
    public void OnClickMonthly()
    {
        // オフライン時
        if(RoundData.Status == RoundData.ROUND_STATUS.SIMULATION)
        {
            // Simulation status goes straight to the ranking scene without syncing.
            Shutter.ChangeScene("LeaderBoardRanking");
            return;
        }

        // スコア情報全送信状態判定
        if(Array.IndexOf(RoundData.UpdateFlg, true) >= 0)
        {
            // 入力データがあるとき
            Popup.StartIndicator();
            // Pending edits are uploaded in the same payload shape as in the event handlers before
            // the ranking scene opens.
            List<object> memberList = new List<object>();
            for (int memberIndex = 0; memberIndex < PLAYER_MAX; memberIndex++)
            {
                if (string.IsNullOrEmpty(RoundData.MemberID[memberIndex]))
                {
                    break;
                }

                Dictionary<string, object> scoreDic = new Dictionary<string, object>();
                for (int holeIndex = 0; holeIndex < RoundData.UpdateFlg.Length; holeIndex++)
                {
                    if (RoundData.UpdateFlg[holeIndex])
                    {
                        IDictionary pushData;
                        Hashtable requestData = new Hashtable();
                        requestData.Add("point", RoundData.Point[memberIndex, holeIndex]);
                        pushData = requestData;
                        
                        // スコア
                        if (RoundData.ScoreInputFlg[memberIndex, holeIndex] == OwnerData.MemberID && RoundData.Score[memberIndex, holeIndex] == -1)
                        {
                            // A blank hole entered by this user is sent as 0, matching the other
                            // upload builders.
                            pushData.Add("score", 0);
                        }
                        else
                        {
                            pushData.Add("score", RoundData.Score[memberIndex, holeIndex]);
                        }

                        // パット
                        if(RoundData.InputOtherPuttFlg)
                        {
                            // With others' putts input, pat goes only for this user's own entries.
                            if(RoundData.ScoreInputFlg[memberIndex, holeIndex] == OwnerData.MemberID)
                            {
                                pushData.Add("pat", RoundData.Putt[memberIndex, holeIndex]);
                            }
                        }
                        else
                        {
                            if (string.IsNullOrEmpty(RoundData.ScoreInputFlg[memberIndex, holeIndex])
                                || RoundData.ScoreInputFlg[memberIndex, holeIndex] == OwnerData.MemberID
                                || RoundData.ScoreInputFlg[memberIndex, holeIndex] == "0")
                            {
                                pushData.Add("pat", -1);
                            }
                        }

                        // フェアウェイ、ティーショットクラブ、ガードバンカー、ペナルティ、OB、DrYds、NearYds、パーオン、パーセーブ判定
                        if(memberIndex == 0)
                        {
                            if (!string.IsNullOrEmpty(RoundData.FairClass[holeIndex]))
                            {
                                pushData.Add("fair_class", RoundData.FairClass[holeIndex]);
                            }
                            if (!string.IsNullOrEmpty(RoundData.TeeOffClubClass[holeIndex]))
                            {
                                pushData.Add("tee_off_club_class", RoundData.TeeOffClubClass[holeIndex]);
                            }
                            pushData.Add("guard_bunker_flg", RoundData.GuardBunkerFlg[holeIndex] ? "1" : "0");
                            pushData.Add("penalty_count", RoundData.PenaltyCount[holeIndex].ToString());
                            pushData.Add("ob_count", RoundData.OBCount[holeIndex].ToString());
                            pushData.Add("dr_yds", RoundData.DrYds[holeIndex].ToString());
                            pushData.Add("near_yds", RoundData.NearYds[holeIndex].ToString());

                            // パーオン判定
                            string parOn = "0";
                            // Par-on uses the same par - (score - putts) >= 2 test; par 5, score 5
                            // and 2 putts give 2, so "1".
                            if (RoundData.Par[holeIndex] - (RoundData.Score[memberIndex, holeIndex] - RoundData.Putt[memberIndex, holeIndex]) >= 2)
                            {
                                parOn = "1";
                            }
                            pushData.Add("par_on_flg", parOn);

                            // パーセーブ判定
                            string sandSave = "0";
                            // ガードバンカーありの場合
                            if(RoundData.GuardBunkerFlg[holeIndex])
                            {
                                // Sand save uses the same bunker and putt rule: "1" for at most
                                // one putt, otherwise "2".
                                if (RoundData.Putt[memberIndex, holeIndex] <= 1)
                                {
                                    sandSave = "1";
                                }
                                else
                                {
                                    sandSave = "2";
                                }
                            }
                            pushData.Add("sand_save_flg", sandSave);
                        }

                        scoreDic[(holeIndex + 1).ToString()] = pushData;
                    }
                }

                IDictionary member;
                Hashtable memberData = new Hashtable();
                memberData.Add("mem_no", RoundData.MemberID[memberIndex]);
                memberData.Add("not_mem_no", RoundData.NotMemberID[memberIndex]);
                memberData.Add("score_list", scoreDic);
                member = memberData;
                memberList.Add(member);
            }

            IDictionary pushScoreData;
            Hashtable scoreData = new Hashtable();
            scoreData.Add("mem_no", OwnerData.MemberID);
            scoreData.Add("device_id", Util.GetDeviceID());
            scoreData.Add("compe_seq", RoundData.CompeSeq);
            scoreData.Add("group_id", RoundData.GroupID);
            scoreData.Add("member_list", memberList);
            pushScoreData = scoreData;

            // InputScoreMonthly saves the server's view of the scores, then opens
            // LeaderBoardRanking.
            API.InputScoreJson(this,
                pushScoreData,
                Maintenance,
                NetworkDisable,
                Timeout,
                InputScoreMonthly,
                Fail);
        }
        else
        {
            Popup.StartIndicator();

            IDictionary data;
            Hashtable requestData = new Hashtable();
            requestData.Add("mem_no", OwnerData.MemberID);
            requestData.Add("device_id", Util.GetDeviceID());
            requestData.Add("compe_seq", RoundData.CompeSeq);
            requestData.Add("group_id", RoundData.GroupID);
            requestData.Add("hole_no", "99");
            requestData.Add("ext_flg", "1");
            data = requestData;

            // Without pending edits, the fetched scores go to GetScoreMonthly.
            API.GetScoreJson(this,
                data,
                Maintenance,
                NetworkDisable,
                Timeout,
                GetScoreMonthly,
                Fail);
        }
    }

    /// <summary>
    /// グロススコア入力成功メソッド
    /// </summary>
    /// <param name="www">WWWオブジェクト</param>
    private void InputScoreMonthly(WWW www)
    {
        InputScoreSuccess(www);
        // WasInputPlayerData is reset before the ranking scene loads.
        LeaderBoardRanking.WasInputPlayerData = false;
        Shutter.ChangeScene("LeaderBoardRanking");
    }

    /// <summary>
    /// グロススコア取得成功メソッド
    /// </summary>
    /// <param name="www">WWWオブジェクト</param>
    private void GetScoreMonthly(WWW www)
    {
        GetScoreSuccess(www);
        // Same reset as InputScoreMonthly, after the fetched scores are stored.
        LeaderBoardRanking.WasInputPlayerData = false;
        Shutter.ChangeScene("LeaderBoardRanking");
    }

    /// <summary>
    /// スコア情報更新取得
    /// </summary>
    private void GetScoreSuccess(WWW www)
    {
        // Like InputScoreSuccess, it rewrites the member and score arrays. For the owner's own
        // entry it also copies the per-hole shot details. Unlike InputScoreSuccess, it leaves
        // UpdateFlg as it is.
        Dictionary<string, object> rs = MiniJSON.Json.Deserialize(www.text) as Dictionary<string, object>;
        foreach (string key in rs.Keys)
        {
            try
            {
                Debug.Log("[InputScore] " + key + " -> " + rs[key].ToString());
            }
            catch (NullReferenceException)
            {
                Debug.Log("[InputScore] " + key + " -> null");
            }
        }

        // 値のバリデート
        if (!rs.ContainsKey("result"))
        {
            Debug.LogError("InputScoreでresultが返ってないよ！");
            Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。" + Environment.NewLine + "何度も続くようであれば開発元に連絡してください。", null);
            return;
        }

        int result = -1;
        if (!int.TryParse(rs["result"].ToString(), out result))
        {
            Debug.LogError("InputScoreでresultの変換に失敗したよ！[" + rs["result"] + "]");
            Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。" + Environment.NewLine + "何度も続くようであれば開発元に連絡してください。", null);
            return;
        }

        // スコアデータ更新
        if (!rs.ContainsKey("member_list"))
        {
            Debug.LogError("InputScoreでmember_listが返ってないよ！");
            Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。" + Environment.NewLine + "何度も続くようであれば開発元に連絡してください。", null);
            return;
        }
        List<object> memberList = rs["member_list"] as List<object>;
        for (int i = 0; i < RoundData.MemberID.Length; i++)
        {
            // Slots beyond the returned members are reset to the same defaults as in
            // InputScoreSuccess.
            if (i >= memberList.Count)
            {
                RoundData.MemberID[i] = string.Empty;
                RoundData.NotMemberID[i] = string.Empty;
                RoundData.MemberName[i] = string.Empty;
                RoundData.TeeID[i] = string.Empty;
                RoundData.CancelFlg[i] = string.Empty;
                RoundData.FriendID[i] = string.Empty;

                for (int j = 0; j < HOLE_MAX; j++)
                {
                    RoundData.ScoreInputFlg[i, j] = string.Empty;
                    RoundData.Score[i, j] = -1;
                    RoundData.Putt[i, j] = 2;
                    RoundData.Point[i, j] = -1000;
                }
            }
            else
            {
                Dictionary<string, object> member = memberList[i] as Dictionary<string, object>;
                RoundData.MemberID[i] = member["mem_no"].ToString();
                RoundData.NotMemberID[i] = member["not_mem_no"].ToString();
                RoundData.MemberName[i] = member["mem_name"].ToString();
                RoundData.TeeID[i] = member["tee_id"].ToString();
                RoundData.CancelFlg[i] = member["cancel_flg"].ToString();
                RoundData.FriendID[i] = member["friend_no"].ToString();

                Dictionary<string, object> scoreList = member["score_list"] as Dictionary<string, object>;
                // Reads 18 keys, "1".."18", from each member's score_list.
                for (int j = 0; j < HOLE_MAX; j++)
                {
                    Dictionary<string, object> score = scoreList[(j + 1).ToString()] as Dictionary<string, object>;
                    RoundData.ScoreInputFlg[i, j] = score["score_flg"].ToString();
                    RoundData.Score[i, j] = int.Parse(score["score"].ToString());
                    // 0の時は未入力時の扱いに
                    if(RoundData.Score[i, j] == 0)
                    {
                        RoundData.Score[i, j] = -1;
                    }
                    RoundData.Putt[i, j] = int.Parse(score["pat"].ToString());
                    RoundData.Point[i, j] = int.Parse(score["point"].ToString());

                    // Only the entry whose mem_no equals the owner's member number fills the
                    // shared per-hole detail arrays.
                    if (member["mem_no"].ToString() == OwnerData.MemberID)
                    {
                        RoundData.FairClass[j] = score["fair_class"].ToString();
                        RoundData.TeeOffClubClass[j] = score["tee_off_club_class"].ToString();
                        // Flags are decoded from strings. Bunker and par-on are true for anything
                        // but "0", and sand save only for "1", so a stored "2" reads as false.
                        RoundData.GuardBunkerFlg[j] = score["guard_bunker_flg"].ToString() != "0";
                        RoundData.PenaltyCount[j] = int.Parse(score["penalty_count"].ToString());
                        RoundData.OBCount[j] = int.Parse(score["ob_count"].ToString());
                        RoundData.DrYds[j] = int.Parse(score["dr_yds"].ToString());
                        RoundData.NearYds[j] = int.Parse(score["near_yds"].ToString());
                        RoundData.ParOnFlg[j] = score["par_on_flg"].ToString() != "0";
                        RoundData.SandSaveFlg[j] = score["sand_save_flg"].ToString() == "1";
                    }
                }


            }
        }

        // セーブ
        Util.SaveScoreData(true);
    }

    /// <summary>
    /// ソートボタンイベント
    /// </summary>
    public void OnClickEvent()
    {
        // Leaves monthly mode. It fixes the tab order, shows the input button again, selects the
        // first competition hole (or -1), and redraws from the per-competition cache without a
        // request.
        isMonthly = false;

        // 引継ぎソートボタンが誤っている場合に修正
        int monthlyIndex = GameObject.Find("MonthlyButton").transform.GetSiblingIndex();

        // Restores EventButton after MonthlyButton in sibling order, as Start does for event mode.
        if (monthlyIndex > GameObject.Find("EventButton").transform.GetSiblingIndex())
        {
            GameObject.Find("MonthlyButton").transform.SetSiblingIndex(GameObject.Find("EventButton").transform.GetSiblingIndex());
            GameObject.Find("EventButton").transform.SetSiblingIndex(monthlyIndex);
        }

        // The input button is shown again here, but its interactable state is left as it was.
        GameObject.Find("InputImage").transform.FindChild("InputButton").gameObject.SetActive(true);

        if (isNearpin)
        {
            if (nearpinHole.Length == 0)
            {
                hole = -1;
            }
            else
            {
                hole = nearpinHole[0];
            }
        }
        else
        {
            if (draconHole.Length == 0)
            {
                hole = -1;
            }
            else
            {
                hole = draconHole[0];
            }
        }

        // The window restarts at the first qualifying hole.
        holeIndex = 0;
        SetHole();
        // SetList is called directly, so the loading indicator is neither started nor stopped
        // here.
        SetList();
    }

    /// <summary>
    /// スコアカード画面へ
    /// </summary>
    public void OnClickScoreCard()
    {
        // Simulation status opens the score card at once; otherwise the server sync runs first.
        if (RoundData.Status == RoundData.ROUND_STATUS.SIMULATION)
        {
            GoScoreCard();
        }
        else
        {
            Popup.StartIndicator();
            RoundData.ServerSync(this, GoScoreCard);
        }
    }
    
    private void GoScoreCard()
    {
        // ScoreCard is told to return to this scene, and the screen turns to landscape before the
        // scene changes.
        ScoreCard.PrevScene = "LeaderBoard";
        Screen.orientation = ScreenOrientation.Landscape;
        Shutter.ChangeScene("ScoreCard");
    }

    /// <summary>
    /// イベント情報の取得成功メソッド
    /// </summary>
    /// <param name="www">WWWオブジェクト</param>
    private void GetEventSuccess(WWW www)
    {
        // Same flow as GetEventGrossSuccess, but its callbacks lead to ScoreCard or
        // LeaderBoardRanking instead of LeaderBoard.
        Dictionary<string, object> rs = MiniJSON.Json.Deserialize(www.text) as Dictionary<string, object>;

        foreach (string key in rs.Keys)
        {
            try
            {
                Debug.Log("[GetEvent] " + key + " -> " + rs[key].ToString());
            }
            catch (NullReferenceException)
            {
                Debug.Log("[GetEvent] " + key + " -> null");
            }
        }

        // 値のバリデート
        if (!rs.ContainsKey("result"))
        {
            Debug.LogError("GetEventでresultが返ってないよ！");
            Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。" + Environment.NewLine + "何度も続くようであれば開発元に連絡してください。", null);
            return;
        }

        int result = -1;
        if (!int.TryParse(rs["result"].ToString(), out result))
        {
            Debug.LogError("GetEventでresultの変換に失敗したよ！[" + rs["result"] + "]");
            Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。" + Environment.NewLine + "何度も続くようであれば開発元に連絡してください。", null);
            return;
        }

        // ドラコン・ニアピン対象ホール情報
        Dictionary<string, string>[] golfCourseData = DBUtil.GetCourseList(GolfCourseData.GolfCourseID);
        // The target-hole table is rebuilt with the same course-row, nine-column layout as in
        // GetEventGrossSuccess.
        Dictionary<string, object> DrNearList = rs["drnear_list"] as Dictionary<string, object>;
        int count = golfCourseData.Length;
        RoundData.DrNearList = new string[count, 9];
        for (int i = 0; i < RoundData.DrNearList.GetLength(0); i++)
        {
            string courseID = golfCourseData[i]["course_id"];
            // データ有無判定
            if (DrNearList.ContainsKey(courseID))
            {
                Dictionary<string, object> DrNear = DrNearList[courseID] as Dictionary<string, object>;
                for (int j = 0; j < RoundData.DrNearList.GetLength(1); j++)
                {
                    RoundData.DrNearList[i, j] = DrNear[(j + 1).ToString()].ToString();
                }
            }
        }

        RoundData.EventMode = int.Parse(rs["event_mode"].ToString());
        RoundData.EventStartTime = rs["event_start"].ToString();
        RoundData.EventEndTime = rs["event_end"].ToString();

        // Any pending hole selects the upload path below.
        if (Array.IndexOf(RoundData.UpdateFlg, true) >= 0)
        {
            // 入力データがあるとき
            Popup.StartIndicator();
            List<object> memberList = new List<object>();
            for (int MemberIndex = 0; MemberIndex < PLAYER_MAX; MemberIndex++)
            {
                if (string.IsNullOrEmpty(RoundData.MemberID[MemberIndex]))
                {
                    // スコアカード画面へ
                    ScoreCard.PrevScene = "LeaderBoard";
                    Screen.orientation = ScreenOrientation.Landscape;
                    Shutter.ChangeScene("ScoreCard");
                    break;
                }

                Dictionary<string, object> scoreDic = new Dictionary<string, object>();
                for (int HoleIndex = 0; HoleIndex < RoundData.UpdateFlg.Length; HoleIndex++)
                {
                    if (RoundData.UpdateFlg[HoleIndex])
                    {
                        IDictionary pushData;
                        Hashtable requestData = new Hashtable();
                        requestData.Add("point", RoundData.Point[MemberIndex, HoleIndex]);
                        pushData = requestData;

                        // スコア
                        if (RoundData.ScoreInputFlg[MemberIndex, HoleIndex] == OwnerData.MemberID && RoundData.Score[MemberIndex, HoleIndex] == -1)
                        {
                            // A blank hole entered by this user is sent as score 0.
                            pushData.Add("score", 0);
                        }
                        else
                        {
                            pushData.Add("score", RoundData.Score[MemberIndex, HoleIndex]);
                        }

                        // パット
                        if (RoundData.InputOtherPuttFlg)
                        {
                            if (RoundData.ScoreInputFlg[MemberIndex, HoleIndex] == OwnerData.MemberID)
                            {
                                pushData.Add("pat", RoundData.Putt[MemberIndex, HoleIndex]);
                            }
                        }
                        else
                        {
                            if (string.IsNullOrEmpty(RoundData.ScoreInputFlg[MemberIndex, HoleIndex])
                                || RoundData.ScoreInputFlg[MemberIndex, HoleIndex] == OwnerData.MemberID
                                || RoundData.ScoreInputFlg[MemberIndex, HoleIndex] == "0")
                            {
                                // pat -1 goes only for holes with an empty, own or "0" input flag
                                // when others' putts are not input.
                                pushData.Add("pat", -1);
                            }
                        }

                        // フェアウェイ、ティーショットクラブ、ガードバンカー、ペナルティ、OB、DrYds、NearYds、パーオン、パーセーブ判定
                        if (MemberIndex == 0)
                        {
                            if (!string.IsNullOrEmpty(RoundData.FairClass[HoleIndex]))
                            {
                                pushData.Add("fair_class", RoundData.FairClass[HoleIndex]);
                            }
                            if (!string.IsNullOrEmpty(RoundData.TeeOffClubClass[HoleIndex]))
                            {
                                pushData.Add("tee_off_club_class", RoundData.TeeOffClubClass[HoleIndex]);
                            }
                            pushData.Add("guard_bunker_flg", RoundData.GuardBunkerFlg[HoleIndex] ? "1" : "0");
                            pushData.Add("penalty_count", RoundData.PenaltyCount[HoleIndex].ToString());
                            pushData.Add("ob_count", RoundData.OBCount[HoleIndex].ToString());
                            pushData.Add("dr_yds", RoundData.DrYds[HoleIndex].ToString());
                            pushData.Add("near_yds", RoundData.NearYds[HoleIndex].ToString());

                            // パーオン判定
                            string parOn = "0";
                            // Par-on test as before: par minus (score - putts) must reach 2.
                            if (RoundData.Par[HoleIndex] - (RoundData.Score[MemberIndex, HoleIndex] - RoundData.Putt[MemberIndex, HoleIndex]) >= 2)
                            {
                                parOn = "1";
                            }
                            pushData.Add("par_on_flg", parOn);

                            // パーセーブ判定
                            string sandSave = "0";
                            // ガードバンカーありの場合
                            if (RoundData.GuardBunkerFlg[HoleIndex])
                            {
                                // Sand save: "1" for at most one putt out of a bunker, otherwise
                                // "2".
                                if (RoundData.Putt[MemberIndex, HoleIndex] <= 1)
                                {
                                    sandSave = "1";
                                }
                                else
                                {
                                    sandSave = "2";
                                }
                            }
                            pushData.Add("sand_save_flg", sandSave);
                        }

                        scoreDic[(HoleIndex + 1).ToString()] = pushData;
                    }
                }

                IDictionary member;
                Hashtable memberData = new Hashtable();
                memberData.Add("mem_no", RoundData.MemberID[MemberIndex]);
                memberData.Add("not_mem_no", RoundData.NotMemberID[MemberIndex]);
                memberData.Add("score_list", scoreDic);
                member = memberData;
                memberList.Add(member);
            }

            IDictionary pushScoreData;
            Hashtable scoreData = new Hashtable();
            scoreData.Add("mem_no", OwnerData.MemberID);
            scoreData.Add("device_id", Util.GetDeviceID());
            scoreData.Add("compe_seq", RoundData.CompeSeq);
            scoreData.Add("group_id", RoundData.GroupID);
            scoreData.Add("member_list", memberList);
            pushScoreData = scoreData;

            // Success goes to InputScoreMonthly, which opens LeaderBoardRanking.
            API.InputScoreJson(this,
                pushScoreData,
                Maintenance,
                NetworkDisable,
                Timeout,
                InputScoreMonthly,
                Fail);
        }
        else
        {
            Popup.StartIndicator();

            IDictionary data;
            Hashtable requestData = new Hashtable();
            requestData.Add("mem_no", OwnerData.MemberID);
            requestData.Add("device_id", Util.GetDeviceID());
            requestData.Add("compe_seq", RoundData.CompeSeq);
            requestData.Add("group_id", RoundData.GroupID);
            requestData.Add("hole_no", "99");
            requestData.Add("ext_flg", "1");
            data = requestData;

            // Without pending edits, the fetch result goes to GetScoreCard.
            API.GetScoreJson(this,
                data,
                Maintenance,
                NetworkDisable,
                Timeout,
                GetScoreCard,
                Fail);
        }
    }

    /// <summary>
    /// イベント情報の取得失敗メソッド
    /// </summary>
    /// <param name="www">WWWオブジェクト</param>
    private void GetEventFail(WWW www)
    {
        // スコア情報全送信状態判定
        if (Array.IndexOf(RoundData.UpdateFlg, true) >= 0)
        {
            // 入力データがあるとき
            Popup.StartIndicator();
            // Failure path of the event request. It skips the DrNearList rebuild but builds the
            // same upload, including the ScoreCard request on the first empty slot.
            List<object> memberList = new List<object>();
            for (int memberIndex = 0; memberIndex < PLAYER_MAX; memberIndex++)
            {
                if (string.IsNullOrEmpty(RoundData.MemberID[memberIndex]))
                {
                    // スコアカード画面へ
                    ScoreCard.PrevScene = "LeaderBoard";
                    Screen.orientation = ScreenOrientation.Landscape;
                    Shutter.ChangeScene("ScoreCard");
                    break;
                }

                Dictionary<string, object> scoreDic = new Dictionary<string, object>();
                for (int holeIndex = 0; holeIndex < RoundData.UpdateFlg.Length; holeIndex++)
                {
                    if (RoundData.UpdateFlg[holeIndex])
                    {
                        IDictionary pushData;
                        Hashtable requestData = new Hashtable();
                        requestData.Add("point", RoundData.Point[memberIndex, holeIndex]);
                        pushData = requestData;

                        // スコア
                        if (RoundData.ScoreInputFlg[memberIndex, holeIndex] == OwnerData.MemberID && RoundData.Score[memberIndex, holeIndex] == -1)
                        {
                            // A blank hole entered by this user is again sent as 0.
                            pushData.Add("score", 0);
                        }
                        else
                        {
                            pushData.Add("score", RoundData.Score[memberIndex, holeIndex]);
                        }

                        // パット
                        if (RoundData.InputOtherPuttFlg)
                        {
                            // Putts are included only for this user's own entries when others'
                            // putts are input.
                            if (RoundData.ScoreInputFlg[memberIndex, holeIndex] == OwnerData.MemberID)
                            {
                                pushData.Add("pat", RoundData.Putt[memberIndex, holeIndex]);
                            }
                        }
                        else
                        {
                            if (string.IsNullOrEmpty(RoundData.ScoreInputFlg[memberIndex, holeIndex])
                                || RoundData.ScoreInputFlg[memberIndex, holeIndex] == OwnerData.MemberID
                                || RoundData.ScoreInputFlg[memberIndex, holeIndex] == "0")
                            {
                                pushData.Add("pat", -1);
                            }
                        }

                        // フェアウェイ、ティーショットクラブ、ガードバンカー、ペナルティ、OB、DrYds、NearYds、パーオン、パーセーブ判定
                        if (memberIndex == 0)
                        {
                            if (!string.IsNullOrEmpty(RoundData.FairClass[holeIndex]))
                            {
                                pushData.Add("fair_class", RoundData.FairClass[holeIndex]);
                            }
                            if (!string.IsNullOrEmpty(RoundData.TeeOffClubClass[holeIndex]))
                            {
                                pushData.Add("tee_off_club_class", RoundData.TeeOffClubClass[holeIndex]);
                            }
                            pushData.Add("guard_bunker_flg", RoundData.GuardBunkerFlg[holeIndex] ? "1" : "0");
                            pushData.Add("penalty_count", RoundData.PenaltyCount[holeIndex].ToString());
                            pushData.Add("ob_count", RoundData.OBCount[holeIndex].ToString());
                            pushData.Add("dr_yds", RoundData.DrYds[holeIndex].ToString());
                            pushData.Add("near_yds", RoundData.NearYds[holeIndex].ToString());

                            // パーオン判定
                            string parOn = "0";
                            // Par-on is computed from slot 0's score and putts, since only slot 0
                            // reaches this block.
                            if (RoundData.Par[holeIndex] - (RoundData.Score[memberIndex, holeIndex] - RoundData.Putt[memberIndex, holeIndex]) >= 2)
                            {
                                parOn = "1";
                            }
                            pushData.Add("par_on_flg", parOn);

                            // パーセーブ判定
                            string sandSave = "0";
                            // ガードバンカーありの場合
                            if (RoundData.GuardBunkerFlg[holeIndex])
                            {
                                // Bunker holes record "1" or "2" by putt count, as elsewhere.
                                if (RoundData.Putt[memberIndex, holeIndex] <= 1)
                                {
                                    sandSave = "1";
                                }
                                else
                                {
                                    sandSave = "2";
                                }
                            }
                            pushData.Add("sand_save_flg", sandSave);
                        }

                        scoreDic[(holeIndex + 1).ToString()] = pushData;
                    }
                }

                IDictionary member;
                Hashtable memberData = new Hashtable();
                memberData.Add("mem_no", RoundData.MemberID[memberIndex]);
                memberData.Add("not_mem_no", RoundData.NotMemberID[memberIndex]);
                memberData.Add("score_list", scoreDic);
                member = memberData;
                memberList.Add(member);
            }

            IDictionary pushScoreData;
            Hashtable scoreData = new Hashtable();
            scoreData.Add("mem_no", OwnerData.MemberID);
            scoreData.Add("device_id", Util.GetDeviceID());
            scoreData.Add("compe_seq", RoundData.CompeSeq);
            scoreData.Add("group_id", RoundData.GroupID);
            scoreData.Add("member_list", memberList);
            pushScoreData = scoreData;

            // Success here likewise goes to InputScoreMonthly.
            API.InputScoreJson(this,
                pushScoreData,
                Maintenance,
                NetworkDisable,
                Timeout,
                InputScoreMonthly,
                Fail);
        }
        else
        {
            Popup.StartIndicator();

            IDictionary data;
            Hashtable requestData = new Hashtable();
            requestData.Add("mem_no", OwnerData.MemberID);
            requestData.Add("device_id", Util.GetDeviceID());
            requestData.Add("compe_seq", RoundData.CompeSeq);
            requestData.Add("group_id", RoundData.GroupID);
            requestData.Add("hole_no", "99");
            requestData.Add("ext_flg", "1");
            data = requestData;

            // With nothing pending, GetScoreCard stores the scores and opens the score card.
            API.GetScoreJson(this,
                data,
                Maintenance,
                NetworkDisable,
                Timeout,
                GetScoreCard,
                Fail);
        }
    }

    /// <summary>
    /// グロススコア入力成功メソッド
    /// </summary>
    /// <param name="www">WWWオブジェクト</param>
    private void InputScoreCard(WWW www)
    {
        // Stores the returned scores, then opens the score card in landscape, returning to this
        // scene.
        InputScoreSuccess(www);
        ScoreCard.PrevScene = "LeaderBoard";
        Screen.orientation = ScreenOrientation.Landscape;
        Shutter.ChangeScene("ScoreCard");
    }

    /// <summary>
    /// グロススコア取得成功メソッド
    /// </summary>
    /// <param name="www">WWWオブジェクト</param>
    private void GetScoreCard(WWW www)
    {
        // Stores the fetched scores, including the owner's shot details, then opens the score
        // card.
        GetScoreSuccess(www);
        ScoreCard.PrevScene = "LeaderBoard";
        Screen.orientation = ScreenOrientation.Landscape;
        Shutter.ChangeScene("ScoreCard");
    }

    /// <summary>
    /// [DN]枠表示
    /// </summary>
    public void OnClickDNPanel()
    {
        // Prepares the entry panel. It finds the first cached record of the current competition
        // for this hole, puts its yds in the input and selects the matching player slot; when
        // there is none, it clears both.
        string memberName = string.Empty;

        // Starts from no selection, so a hole without a record leaves every button white.
        selectIndex = -1;

        List<object> dataList = null;

        // Only the per-competition caches are read here, whatever isMonthly says.
        if (isNearpin)
        {
            if (hole >= 9)
            {
                try
                {
                    Dictionary<string, object> dic = nearpinList[RoundData.InCourseID] as Dictionary<string, object>;
                    dataList = dic[(hole % 9 + 1).ToString()] as List<object>;
                }
                catch (Exception)
                {
                    dataList = null;
                }
            }
            else
            {
                try
                {
                    Dictionary<string, object> dic = nearpinList[RoundData.OutCourseID] as Dictionary<string, object>;
                    dataList = dic[(hole % 9 + 1).ToString()] as List<object>;
                }
                catch (Exception)
                {
                    dataList = null;
                }
            }

        }
        else
        {
            if (hole >= 9)
            {
                try
                {
                    Dictionary<string, object> dic = draconList[RoundData.InCourseID] as Dictionary<string, object>;
                    dataList = dic[(hole % 9 + 1).ToString()] as List<object>;
                }
                catch (Exception)
                {
                    dataList = null;
                }
            }
            else
            {
                try
                {
                    Dictionary<string, object> dic = draconList[RoundData.OutCourseID] as Dictionary<string, object>;
                    dataList = dic[(hole % 9 + 1).ToString()] as List<object>;
                }
                catch (Exception)
                {
                    dataList = null;
                }
            }
        }

        // No records for this hole leave the input field empty.
        if(dataList == null || dataList.Count == 0)
        {
            memberName = string.Empty;
        }
        else
        {
            string memberID = string.Empty;
            string notMemberID = string.Empty;
            for (int i = 0; i < dataList.Count; i++)
            {
                Dictionary<string, object> data = dataList[i] as Dictionary<string, object>;
                if (data["compe_seq"].ToString() == RoundData.CompeSeq)
                {
                    memberID = data["mem_no"].ToString();
                    notMemberID = data["not_mem_no"].ToString();
                    // The text placed in the input field is the record's yds value.
                    memberName = data["yds"].ToString();

                    for (int j = 0; j < PLAYER_MAX; j++)
                    {
                        // A player slot matches only when both member and non-member numbers
                        // agree; with no match, selectIndex stays -1.
                        if(RoundData.MemberID[j] == memberID && RoundData.NotMemberID[j] == notMemberID)
                        {
                            selectIndex = j;
                            break;
                        }
                    }
                    break;
                }
            }
        }

        // 入力欄設定
        GameObject.Find("DN_InputField").GetComponent<InputField>().text = memberName;

        // Repaints the filled player buttons so that only the matched slot is yellow.
        for (int i = 0; i < PLAYER_MAX; i++)
        {
            // 空では無い場合
            if (!string.IsNullOrEmpty(RoundData.MemberID[i]))
            {
                Transform dnButton = GameObject.Find("DN_BGImage").transform.FindChild("DNButton" + i);
                if (selectIndex == i)
                {
                    dnButton.gameObject.GetComponent<Image>().color = new Color32(0xff, 0xe0, 0x00, 0xff);
                }
                else
                {
                    dnButton.gameObject.GetComponent<Image>().color = new Color32(0xff, 0xff, 0xff, 0xff);
                }
            }
        }
    }

    /// <summary>
    /// [DN]一時データ登録
    /// </summary>
    private void AddDrnearData()
    {
        // In simulation status, stores an entry in the caches. The course -> hole -> list path is
        // built on demand, so the first entry on a hole creates the containers.
        Dictionary<string, object> byCourseIDList;
        List<object> byCourseHoleNoList;
        Dictionary<string, object> dataDic;

        if (isNearpin)
        {
            if (nearpinList == null)
            {
                // A cache that was never loaded, or was cleared by Init, is started empty.
                nearpinList = new Dictionary<string, object>();
            }

            if (hole < 9)
            {
                if (!nearpinList.ContainsKey(RoundData.OutCourseID))
                {
                    nearpinList.Add(RoundData.OutCourseID, new Dictionary<string, object>());
                }
            }
            else
            {
                if (!nearpinList.ContainsKey(RoundData.InCourseID))
                {
                    nearpinList.Add(RoundData.InCourseID, new Dictionary<string, object>());
                }
            }

            // Holes 0-8 go under the out course ID and 9-17 under the in course ID, the same split
            // used for lookups.
            byCourseIDList = nearpinList[hole < 9 ? RoundData.OutCourseID : RoundData.InCourseID] as Dictionary<string, object>;

            // ホールの判定
            if (!byCourseIDList.ContainsKey((hole % 9 + 1).ToString()))
            {
                // The hole key counts from 1 within each nine, so hole 10 uses "2".
                byCourseIDList[(hole % 9 + 1).ToString()] = new List<object>();
            }
            byCourseHoleNoList = byCourseIDList[(hole % 9 + 1).ToString()] as List<object>;

            // 大会データを削除する
            byCourseHoleNoList.Clear();

            // The hole list was cleared just before, so it now holds only the new record; each
            // simulated entry replaces the previous one.
            dataDic = new Dictionary<string, object>();
            dataDic.Add("compe_seq", RoundData.CompeSeq);
            dataDic.Add("course_id", hole < 9 ? RoundData.OutCourseID : RoundData.InCourseID);
            // course_hole_no is stored as an int here, while server records may carry strings.
            // Comparisons elsewhere go through ToString, so both read the same.
            dataDic.Add("course_hole_no", hole % 9 + 1);
            dataDic.Add("group_id", RoundData.GroupID);
            dataDic.Add("mem_no", RoundData.MemberID[selectIndex]);
            dataDic.Add("not_mem_no", RoundData.NotMemberID[selectIndex]);
			dataDic.Add("mem_name", RoundData.MemberName[selectIndex]);
            dataDic.Add("tee_id", RoundData.TeeID[selectIndex]);
			// yds is taken from the input field as typed, after OnGUI's digit filter.
			dataDic.Add("yds", GameObject.Find("DN_InputField").GetComponent<InputField>().text);
            // The timestamp has the same format as the server entry_date, so SetList's string
            // comparison orders it correctly.
            dataDic.Add("datetime", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));

            // Inserted at the front, so this record is drawn as rank "1".
            byCourseHoleNoList.Insert(0, dataDic);

            byCourseIDList[(hole % 9 + 1).ToString()] = byCourseHoleNoList;
            nearpinList[hole < 9 ? RoundData.OutCourseID : RoundData.InCourseID] = byCourseIDList;
        }
        else
        {
            if (draconList == null)
            {
                draconList = new Dictionary<string, object>();
            }

            if (hole < 9)
            {
                if (!draconList.ContainsKey(RoundData.OutCourseID))
                {
                    draconList.Add(RoundData.OutCourseID, new Dictionary<string, object>());
                }
            }
            else
            {
                if (!draconList.ContainsKey(RoundData.InCourseID))
                {
                    draconList.Add(RoundData.InCourseID, new Dictionary<string, object>());
                }
            }

            byCourseIDList = draconList[hole < 9 ? RoundData.OutCourseID : RoundData.InCourseID] as Dictionary<string, object>;

            // ホールの判定
            if (!byCourseIDList.ContainsKey((hole % 9 + 1).ToString()))
            {
                byCourseIDList[(hole % 9 + 1).ToString()] = new List<object>();
            }
            byCourseHoleNoList = byCourseIDList[(hole % 9 + 1).ToString()] as List<object>;

            // 大会データを削除する
            byCourseHoleNoList.Clear();

            dataDic = new Dictionary<string, object>();
            dataDic.Add("compe_seq", RoundData.CompeSeq);
            dataDic.Add("course_id", hole < 9 ? RoundData.OutCourseID : RoundData.InCourseID);
            dataDic.Add("course_hole_no", hole % 9 + 1);
            dataDic.Add("group_id", RoundData.GroupID);
            dataDic.Add("mem_no", RoundData.MemberID[selectIndex]);
            dataDic.Add("not_mem_no", RoundData.NotMemberID[selectIndex]);
			dataDic.Add("mem_name", RoundData.MemberName[selectIndex]);
            dataDic.Add("tee_id", RoundData.TeeID[selectIndex]);
			dataDic.Add("yds", GameObject.Find("DN_InputField").GetComponent<InputField>().text);
            dataDic.Add("datetime", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            // The drive-contest branch stores copies of the record, the hole list and the course
            // dictionary instead of the originals; SetList reads the same content either way.
            byCourseHoleNoList.Insert(0, new Dictionary<string, object>(dataDic));

            byCourseIDList[(hole % 9 + 1).ToString()] = new List<object>(byCourseHoleNoList);
            draconList[hole < 9 ? RoundData.OutCourseID : RoundData.InCourseID] = new Dictionary<string, object>(byCourseIDList);
        }

        // SetList runs directly; in simulation status OnClickInputDN never started the indicator.
        SetList();
    }

    /// <summary>
    /// [DN]一時データ削除
    /// </summary>
    private void DeleteDrnearData()
    {
        // Removes from the cache the first record on the current hole whose mem_no equals the
        // device owner's member number, not the selected player's.
        try
        {
            Dictionary<string, object> byCourseIDList = null;
            List<object> byCourseHoleNoList = null;

            try
            {
                if(isNearpin)
                {
                    byCourseIDList = nearpinList[hole < 9 ? RoundData.OutCourseID : RoundData.InCourseID] as Dictionary<string, object>;
                }
                else
                {
                    byCourseIDList = draconList[hole < 9 ? RoundData.OutCourseID : RoundData.InCourseID] as Dictionary<string, object>;
                }
                
                byCourseHoleNoList = byCourseIDList[(hole % 9 + 1).ToString()] as List<object>;
            }
            catch (Exception)
            {
                // A missing cache, course or hole becomes an empty list, which leads to the
                // no-data message below.
                byCourseHoleNoList = new List<object>();
            }

            bool find = false;
            // ホールの判定
            for (int i = 0; i < byCourseHoleNoList.Count; i++)
            {
                Dictionary<string, object> dataList = byCourseHoleNoList[i] as Dictionary<string, object>;
                // ドラコンorニヤピンは自身のデータを削除
                if (dataList["mem_no"].ToString() == OwnerData.MemberID)
                {
                    // Only the first matching record is removed, and the scan stops there.
                    byCourseHoleNoList.RemoveAt(i);
                    find = true;
                    break;
                }
            }

            // With no record of the owner on this hole, a message is shown and the caches are left
            // untouched.
            if(!find)
            {
                Popup.PopupMessageBox("削除できるデータが存在しません。", null);
                return;
            }

            // The hole list is edited in place, so these write-backs store the same objects under
            // their keys again.
            byCourseIDList[(hole % 9 + 1).ToString()] = byCourseHoleNoList;

            if (isNearpin)
            {
                nearpinList[hole < 9 ? RoundData.OutCourseID : RoundData.InCourseID] = byCourseIDList;
            }
            else
            {
                draconList[hole < 9 ? RoundData.OutCourseID : RoundData.InCourseID] = byCourseIDList;
            }

            // Redraws the rows and stops the indicator if one is running.
            SetListData();
        }
        catch (Exception)
        {
            // Any other exception also ends in the no-data message.
            Popup.PopupMessageBox("削除できるデータが存在しません。", null);
        }
    }

    /// <summary>
    /// [DN]キーボード表示
    /// </summary>
    public void OnClickDNInput()
    {
        // Opens the platform number pad, seeded with the current field text; OnGUI and Update then
        // poll it.
        dnKeyboard = TouchScreenKeyboard.Open(GameObject.Find("DN_InputField").GetComponent<InputField>().text, TouchScreenKeyboardType.NumberPad);
    }

    /// <summary>
    /// Stays non-null while a keyboard opened by OnClickDNInput is in use; OnGUI clears it when
    /// typing is done.
    /// </summary>
    private TouchScreenKeyboard dnKeyboard;
    /// <summary>
    /// Holds the filtered keyboard text that Update copies into the input field.
    /// </summary>
    private string dnInputStr = string.Empty;

    /// <summary>
    /// Runs on every GUI event and keeps the keyboard text to at most three digits.
    /// </summary>
    void OnGUI()
    {
        if (dnKeyboard != null)
        {
            // Taken from the keyboard on each call, so the latest typed text is always filtered.
            dnInputStr = dnKeyboard.text;

            // Filtering runs only while typing continues and when the field text differs from the
            // keyboard text.
            if (!dnKeyboard.done && GameObject.Find("DN_InputField").GetComponent<InputField>().text != dnInputStr)
            {
                // 正規表現でチェック
                dnInputStr = Regex.Replace(dnInputStr, @"[^0-9]", string.Empty);
                // ３文字を超えていたら４文字目以降は削除
                if (dnInputStr.Length > 3)
                {
                    // Example: "12a34" becomes "1234" after the digit filter and "123" after this
                    // cut.
                    dnInputStr = dnInputStr.Substring(0, 3);
                }
                // 数値のみに変換
                if (dnInputStr != dnKeyboard.text)
                {
                    // Writes back to the keyboard only when filtering changed something, so
                    // unchanged input is not reset.
                    dnKeyboard.text = dnInputStr;
                }
            }

            if (dnKeyboard.done)
            {
                // Once the keyboard reports done, the reference is dropped, which ends the polling
                // in both OnGUI and Update.
                dnKeyboard = null;
            }
        }
    }

    void Update()
    {
        // While the keyboard is visible, the field mirrors the filtered text and the caret is
        // moved to the end.
        if (dnKeyboard != null && TouchScreenKeyboard.visible)
        {
            GameObject.Find("DN_InputField").GetComponent<InputField>().text = dnInputStr;
            GameObject.Find("DN_InputField").GetComponent<InputField>().MoveTextEnd(true);
        }
    }
}
