/*
 * Fetches the rounds the owner created from the server and shows each as a button in ListPanel,
 * with a create button while fewer than ten exist. Start clears static state held by other scene
 * classes, removes the panel's children and calls API.ListRound. ListRoundSuccess, or
 * ListRoundUpdateSuccess when reached from OnClickUpdate, checks the JSON result, stores the rows
 * in createList, resets isLock to all true and builds one button per row. Edit mode adds lock
 * buttons, and unlocking a row shows its delete button. Confirming a delete calls
 * API.AbortRoundJson, whose success runs Start again to rebuild the list.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class RoundList : MonoBehaviour {

    /// <summary>
    /// Height of one row. ListPanel gets this times the row count including the create button,
    /// capped at ten rows; for example, 3 rounds give 120 * min(10, 4) = 480.
    /// </summary>
    private const int BUTTON_HEIGHT = 120;

    /// <summary>
    /// Instantiated once per round; the prefab must have children named DateText, TitleText,
    /// GolfCourseText, CourseText, Lock_Button and ListDelet_Button, because every row lookup finds
    /// them by name.
    /// </summary>
    public GameObject ListButtonPrefub;
    /// <summary>
    /// Instantiated once per list build and only while fewer than ten rounds exist; it becomes the
    /// panel's first child.
    /// </summary>
    public GameObject CreateButtonPrefub;

    /// <summary>
    /// One flag per entry of createList, using the same index; true means locked with the delete
    /// button hidden. It starts empty so the loop in OnClickEdit does nothing before a list
    /// arrives, and it is reset to all true on every load and every edit toggle.
    /// </summary>
    private bool[] isLock = new bool[0];

    /// <summary>
    /// Rows from the server's "round_list", each a string-keyed dictionary; position i matches the
    /// index captured by row i's button listeners.
    /// </summary>
    List<object> createList;
    /// <summary>
    /// Toggled by OnClickEdit and cleared by DeleteSuccess; while true, row clicks are ignored and
    /// the update button is not interactable.
    /// </summary>
    private bool isEdit;

	/// <summary>
	/// Row backgrounds chosen by listCount % 2, so at least two sprites are needed.
	/// </summary>
	public Sprite[] LIST_IMAGE;
	/// <summary>
	/// Lock button sprites: index 0 is shown for a locked row and index 1 for an unlocked row.
	/// </summary>
	public Sprite[] LOCK_IMAGE;

    /// <summary>
    /// Written by OnClickDelete before the confirmation popup and read by Delete when the user
    /// confirms; -1 until a delete button is pressed.
    /// </summary>
    private int deleteIndex = -1;

	/// <summary>
	/// The compe and group ids passed to API.GetRound; GetInfoColumn copies these buffered values
	/// into RoundData instead of reading them from the response.
	/// </summary>
	string compeBuf = string.Empty;
	string groupIDBuf = string.Empty;

	/// <summary>
	/// Also called again by DeleteSuccess, so each run must reset everything and request a fresh
	/// list; the list arrives later through the callbacks given to API.ListRound.
	/// </summary>
	void Start () {

        //酷いけど使われない値をゼロ初期化
        MemberSetting.Init();
		RoundData.Init();
        RoundSearch.Init();
		LeaderBoard.IsTopRank = false;
		LeaderBoardRanking.IsTopRank = false;
		LeaderBoardDN.Init ();
		GolfCourseData.GolfCourseID = string.Empty;
		GolfCourseSelect.Init();
		DrivingSet.SetOpenCompe = false;
		CourseSetting.PrevScene = string.Empty;

		//解析
		GoogleAnalytics.PageTracking(this, "ラウンド一覧");

		// The open-compe start and end dates in PlayDay and CourseSetting are all set to an empty
		// string.
		string buf = string.Empty;
		PlayDay.OpenCompeStartDate = buf;
		CourseSetting.OpenCompeStartDate = buf;

		buf = string.Empty;
		PlayDay.OpenCompeEndDate = buf;
		CourseSetting.OpenCompeEndDate = buf;

		//最初に作ったオブジェクトは消しておく
		foreach (Transform n in GameObject.Find("ListPanel").transform)
		{
			// Destroy takes effect at the end of the frame, and the new rows are only built when
			// the asynchronous list response arrives.
			Destroy(n.gameObject);
		}

		createList = new List<object>();

		// Stopped in ListRoundSuccess after the rows are built.
		Popup.StartIndicator();

		//参加型投稿一覧
		Hashtable sendData = new Hashtable();
		sendData.Add("mem_no", OwnerData.MemberID);
		sendData.Add("device_id", Util.GetDeviceID());
		sendData.Add ("list_type", 0);
		// Callback order is maintenance, network disabled, timeout, success, fail; every request
		// in this class uses the same first three handlers and ListRoundFail.
		API.ListRound(this, sendData, ListRoundMaintenance, ListRoundNetworkDisable, ListRoundTimeout, ListRoundSuccess, ListRoundFail);
	}

	/// <summary>
	/// Shown when the API layer reports server maintenance; shared by all requests here.
	/// </summary>
	private void ListRoundMaintenance()
	{
		Popup.PopupMessageBox("ただいまサーバーメンテナンス中です。" + System.Environment.NewLine + "ご不便をおかけいたしますが再開までもうしばらくお待ちください。");
	}

	/// <summary>
	/// Network-unavailable handler shared by all requests in this class.
	/// </summary>
	private void ListRoundNetworkDisable()
	{
		Popup.PopupMessageBox("通信エラーが発生しました。" + System.Environment.NewLine + "通信環境の良いところで再度アクセスしてください。");
	}

	/// <summary>
	/// Timeout handler shared by all requests in this class.
	/// </summary>
	private void ListRoundTimeout()
	{
		Popup.PopupMessageBox("タイムアウトエラーが発生しました。" + System.Environment.NewLine + "通信環境の良いところで再度アクセスしてください。");
	}

	/// <summary>
	/// A missing "result", a non-integer "result" or a code other than 0 each shows a popup and
	/// returns, leaving the panel empty after Start's clear. Only code 0 builds rows.
	/// </summary>
	private void ListRoundSuccess(WWW www)
	{
		var dic = MiniJSON.Json.Deserialize(www.text) as Dictionary<string, object>;

		foreach (string key in dic.Keys)
		{
			Debug.Log("[RoundList] " + key + " -> " + dic[key]);
		}

		//keyがない等のエラーの場合ははじく
		if (!dic.ContainsKey("result"))
		{
			Debug.LogError("DataSuccessionでresultが返ってないよ！");
			//例外エラーメッセージ(エラーコードと共通でいいかも)
			Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。" + System.Environment.NewLine + "何度も続くようであれば開発元に連絡してください。");
			return;
		}

		int code = -1;
		if (!int.TryParse(dic["result"].ToString(), out code))
		{
			Debug.LogError("DataSuccessionでresultの変換に失敗したよ！[" + dic["result"] + "]");
			//例外エラーメッセージ
			Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。" + System.Environment.NewLine + "何度も続くようであれば開発元に連絡してください。");
			return;
		}

		//成功時の処理(リトライで帰ってきたりするかもしれない)
		if (code != 0)
		{
			Debug.LogError("DataSuccessionでresultが0じゃなかったよ！[" + dic["result"] + "]");
			// A non-zero code shows the server's "message" text directly.
			Popup.PopupMessageBox(dic["message"].ToString());
			return;
		}

		// The "as" cast yields null if "round_list" is not a JSON array.
		createList = dic["round_list"] as List<object>;

        // All rows start locked, so no delete button is visible after a load.
        isLock = new bool[createList.Count];

        for(int i = 0; i<isLock.Length; i++) {
            isLock[i] = true;
        }

        //背景にスコア一覧格納のパネルを敷く(新規作成ボタンがある場合ない場合で高さを変える)
        GameObject.Find("ListTitleText").GetComponent<Text>().text = "あなたが作成したラウンド(" + createList.Count + "/10)";
        // Row count plus one reserves a slot for the create button, capped at ten: 9 rounds give
        // min(10, 10) * 120 = 1200, and 10 rounds (no create button) also give 1200.
        GameObject.Find("ListPanel").GetComponent<RectTransform>().sizeDelta = new Vector2(GameObject.Find("ListPanel").GetComponent<RectTransform>().sizeDelta.x, BUTTON_HEIGHT * Mathf.Min(10, (createList.Count+1)));


        //作られたボタンの親
        Transform parentTransform = GameObject.Find("ListPanel").transform;

        //作成数が9以下のときだけ作成ボタンが使える
        if (createList.Count < 10)
        {
            //新規参加型スコアをつけるボタンの作成
            GameObject createButtonObject = (GameObject)Instantiate(CreateButtonPrefub);

            //ボタンのトランスフォームの親をリストのパネルにする
            createButtonObject.transform.SetParent(parentTransform, false);

            // FontChecker chooses the font from the button's own Text component.
            createButtonObject.transform.FindChild("Text").GetComponent<Text>().font = FontChecker.ReturnMatchFont(createButtonObject.transform.FindChild("Text").GetComponent<Text>());

            //ボタンが押されたときに実行する処理
            createButtonObject.GetComponent<Button>().onClick.AddListener(() => OnClickCreate());
        }

        //リストの数だけ功くる
        int listCount = 0;
		// Rows are parented after the create button, so when it exists child k of ListPanel shows
		// createList[k - 1]; OnClickEdit and OnClickLock handle that offset through their
		// try/catch counters.
		foreach (object obj in createList)
		{
			GameObject tempButtonObj = (GameObject)Instantiate(ListButtonPrefub);

			//ボタンのトランスフォームの親をリストのパネルにする
			tempButtonObj.transform.SetParent(parentTransform, false);

			// Fields read from each row here and later: play_date, event_name, golf_course_id,
			// out_course_id, in_course_id, compe_seq, event_seq and group_id.
			var temp0 = obj as Dictionary<string, object>;
			//個の中にラウンド情報がいっぱいある。
			foreach (string key in temp0.Keys)
			{
				Debug.Log("[create_list] " + key + " -> " + temp0[key]);
			}

            // Alternates backgrounds: rows 0, 2, 4 use sprite 0 and rows 1, 3 use sprite 1.
            tempButtonObj.GetComponent<Image>().sprite = LIST_IMAGE[listCount % 2];

			// Each label's font is chosen by FontChecker from that label's own Text component.
			tempButtonObj.transform.FindChild("DateText").GetComponent<Text>().font = FontChecker.ReturnMatchFont(tempButtonObj.transform.FindChild("DateText").GetComponent<Text>());
			tempButtonObj.transform.FindChild("TitleText").GetComponent<Text>().font = FontChecker.ReturnMatchFont(tempButtonObj.transform.FindChild("TitleText").GetComponent<Text>());
			tempButtonObj.transform.FindChild("GolfCourseText").GetComponent<Text>().font = FontChecker.ReturnMatchFont(tempButtonObj.transform.FindChild("GolfCourseText").GetComponent<Text>());

			//編集可能な要素の描写(ロックは編集時のみセットアクティブでOn)
			tempButtonObj.transform.FindChild("DateText").GetComponent<Text>().text = temp0["play_date"].ToString();
			// Util.FitString receives both the string and the target label's transform.
			tempButtonObj.transform.FindChild("TitleText").GetComponent<Text>().text = Util.FitString(temp0["event_name"].ToString(), tempButtonObj.transform.FindChild("TitleText"));
			// The course id is turned into a name through DBUtil before fitting.
			tempButtonObj.transform.FindChild("GolfCourseText").GetComponent<Text>().text = Util.FitString(DBUtil.GetGolfCourseName(temp0["golf_course_id"].ToString()), tempButtonObj.transform.FindChild("GolfCourseText"));
				

			//編集不可能な要素の描写(多分ローカルでの取得結果)
			string courseName = string.Empty;

			// Out and in course names are joined with "x"; any exception here leaves the label
			// empty instead of aborting the loop for the remaining rows.
			try
			{
                courseName = DBUtil.GetCourseName(temp0["golf_course_id"].ToString(), temp0["out_course_id"].ToString()) + "x" + DBUtil.GetCourseName(temp0["golf_course_id"].ToString(), temp0["in_course_id"].ToString());
			}
			catch (Exception e)
			{
				courseName = string.Empty;
			}

            tempButtonObj.transform.FindChild("CourseText").GetComponent<Text>().text = Util.FitString(courseName, tempButtonObj.transform.FindChild("CourseText"));
            tempButtonObj.transform.FindChild("CourseText").GetComponent<Text>().font = FontChecker.ReturnMatchFont(tempButtonObj.transform.FindChild("CourseText").GetComponent<Text>());



            //リスト追加用処理
            int index = listCount;
            // index is a fresh local in each iteration, so every lambda keeps its own row number;
            // capturing listCount would give every button its final value.
            tempButtonObj.GetComponent<Button>().onClick.AddListener(() => OnClickList(index));

            //鍵追加
            tempButtonObj.transform.FindChild("Lock_Button").GetComponent<Button>().onClick.AddListener(() => OnClickLock(index));

            //ゴミ箱追加
            tempButtonObj.transform.FindChild("ListDelet_Button").GetComponent<Button>().onClick.AddListener(() => OnClickDelete(index));

            //鍵がかかっていないなら編集モードならゴミ箱を出す
            tempButtonObj.transform.FindChild("Lock_Button").gameObject.SetActive(isEdit);
            // Lock buttons follow isEdit. The delete button shows only for unlocked rows, which
            // right after the reset above is none.
            tempButtonObj.transform.FindChild("ListDelet_Button").gameObject.SetActive(!isLock[listCount]);

            tempButtonObj.transform.FindChild("ListDelet_Button").FindChild("Text").GetComponent<Text>().font = FontChecker.ReturnMatchFont(tempButtonObj.transform.FindChild("ListDelet_Button").FindChild("Text").GetComponent<Text>());

            listCount++;
		}

        // Reached only when every row was built without an uncaught exception.
        Popup.StopIndicator();
	}

	private void ListRoundFail(WWW www)
	{
		//レスポンスコードを取る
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
		catch (Exception e)
		{
			responseCode = www.error;
		}

		Debug.Log("ListRoundResponseCode:" + responseCode);

		// Substring checks run in order and the first match wins; for example, "HTTP/1.1 404 Not
		// Found" skips 400 and 401 and shows the 404 message. A 401, or that authentication text,
		// sends the user to the first scene after the popup.
		if (responseCode.Contains("400"))
		{
			//400
			Popup.PopupMessageBox("システムエラーです。");
		}
		else if (responseCode.Contains("401") || responseCode.Contains("No authentication challenges found"))
		{
			//メンバー情報不一致
			Popup.PopupMessageBox("データは引継がれました。",Util.GoFirstScene);
		}
		else if (responseCode.Contains("404"))
		{
			//404
			Popup.PopupMessageBox("通信エラーが発生しました。" + System.Environment.NewLine + "通信環境の良いところで再度アクセスしてください。");
		}
		else if (responseCode.Contains("405"))
		{
			//NGワードなどが使われた
			//ここに来ることないだろうが一応
			Popup.PopupMessageBox("NGワードです。");
		}
		else if (responseCode.Contains("406"))
		{
			//データが無い
			Popup.PopupMessageBox("データがありません。");
		}
		else
		{
			// Any status not matched above gets the generic network message.
			Popup.PopupMessageBox("通信エラーが発生しました。" + System.Environment.NewLine + "通信環境の良いところで再度アクセスしてください。");
		}
	}

	//リストがクリックされたとき
	void OnClickList(int i)
	{
		// i is the row index captured when the button was built, so it indexes createList
		// directly.
		Debug.Log("OnClickList:" + i);

		// Looked up before the edit check, so the index must be valid even when the click is then
		// ignored.
		var dic = createList[i] as Dictionary<string, object>;

		//もし編集状態ならボタン押下を無視する
		if (!isEdit)
		{
			// ListType 0 matches the list_type sent when the list was requested.
			RoundData.ListType = 0;
			Hashtable hash = new Hashtable();
			hash = new Hashtable()
			{
				{"mem_no",OwnerData.MemberID}
			   ,{"device_id",Util.GetDeviceID()}
				,{"compe_seq",dic["compe_seq"].ToString()}
				,{"event_seq",dic["event_seq"].ToString()}
				,{"group_id",dic["group_id"].ToString()}
			};

			// RoundData, GolfCourseData and RoundInfo.SendData are static, set before the scene
			// change so the RoundInfo scene can read them.
			RoundData.CompeSeq = dic["compe_seq"].ToString();
			RoundData.EventSeq = dic["event_seq"].ToString();
			RoundData.GroupID = dic["group_id"].ToString();
			GolfCourseData.GolfCourseID = dic["golf_course_id"].ToString();

			//送るjsonデータをセット
			RoundInfo.SendData = hash;

			// Leaves this scene; nothing after this call depends on the list.
			Shutter.GoNextScene("RoundInfo");
		}
	}

	//ラウンド作成ボタンが押されたとき
	void OnClickCreate()
	{
		//解析
		GoogleAnalytics.EventTracking(this, "ボタン", "ラウンド新規作成");

		// RoundCreate text, the RoundInfo message flag and the RoundSearch previous scene are
		// reset before switching scenes.
		RoundCreate.InitText();
		RoundInfo.ViewMessageFlg = true;
		RoundSearch.PrevScene = string.Empty;

		Shutter.GoNextScene("RoundCreate");
	}

    //編集ボタンが押されたとき
    public void OnClickEdit()
    {
        // Each press flips between edit and normal modes; the label and the update button follow
        // the new value.
        isEdit = !isEdit;
        
        //編集の場合更新できない
        GameObject.Find("UpdateButton").GetComponent<Button>().interactable = !isEdit;

        if (isEdit)
        {
            // While editing, the button reads "done"; otherwise it reads "edit".
            GameObject.Find("EditText").GetComponent<Text>().text = "完了";
        }
        else
        {
            GameObject.Find("EditText").GetComponent<Text>().text = "編集";
        }

        //全ラウンドをロック
        for (int i = 0; i < isLock.Length; i++)
        {
            // Every toggle relocks all rows, so entering edit mode starts with every delete button
            // hidden and every lock showing sprite 0.
            isLock[i] = true;
        }


        // Walks ListPanel's children in order, including the create button when present.
        Transform parentTransform = GameObject.Find("ListPanel").transform;

        // counter tracks the createList index for the current child and must stay aligned with the
        // child order.
        int counter = 0;
        // Each round row is restyled for the new mode and its texts are refilled from createList.
        foreach (Transform o in parentTransform)
        {
            //子供オブジェクト
            GameObject childObject = o.gameObject;

            // The create button has no ListDelet_Button child, so its lookup throws; the catch
            // then undoes the increment for that child.
            try
            {
                //編集開始時はゴミ箱を消す
                if (!isEdit)
                {
                    // Leaving edit mode hides both the delete and lock buttons.
                    childObject.transform.FindChild("ListDelet_Button").gameObject.SetActive(false);

                    childObject.transform.FindChild("Lock_Button").gameObject.SetActive(false);

                }
                else
                {
                    // Entering edit mode shows the lock button with the locked sprite and keeps
                    // the delete button hidden until a row is unlocked.
                    childObject.transform.FindChild("ListDelet_Button").gameObject.SetActive(false);

                    childObject.transform.FindChild("Lock_Button").gameObject.SetActive(true);
                    // Sprite 0 matches the all-locked state set above.
                    childObject.transform.FindChild("Lock_Button").GetComponent<Image>().sprite = LOCK_IMAGE[0];
                }

                //編集開始してるなら先に引き伸ばす
                if (isEdit)
                {
                    // Edit layout moves every label 80 units right and narrows it by 80 compared
                    // with normal mode: title x 200 to 280 with width 360 to 280, other labels x
                    // 20 to 100 with widths 540 to 460.
                    Vector2 titlePos = childObject.transform.FindChild("TitleText").GetComponent<RectTransform>().anchoredPosition;
                    Vector2 datePos = childObject.transform.FindChild("DateText").GetComponent<RectTransform>().anchoredPosition;
                    Vector2 golfCoursePos = childObject.transform.FindChild("GolfCourseText").GetComponent<RectTransform>().anchoredPosition;
                    Vector2 coursePos = childObject.transform.FindChild("CourseText").GetComponent<RectTransform>().anchoredPosition;

                    Vector2 titleDelta = childObject.transform.FindChild("TitleText").GetComponent<RectTransform>().sizeDelta;
                    Vector2 dateDelta = childObject.transform.FindChild("DateText").GetComponent<RectTransform>().sizeDelta;
                    Vector2 golfCourseDelta = childObject.transform.FindChild("GolfCourseText").GetComponent<RectTransform>().sizeDelta;
                    Vector2 courseDelta = childObject.transform.FindChild("CourseText").GetComponent<RectTransform>().sizeDelta;

                    titlePos.x = 280;
                    titleDelta.x = 280;

                    // DateText moves but keeps its width in both layouts.
                    datePos.x = 100;

                    golfCoursePos.x = 100;
                    golfCourseDelta.x = 460;

                    coursePos.x = 100;
                    courseDelta.x = 460;

                    // Positions and sizes are written back before the texts are refitted, so
                    // FitString works against the new widths.
                    childObject.transform.FindChild("TitleText").GetComponent<RectTransform>().anchoredPosition = titlePos;
                    childObject.transform.FindChild("DateText").GetComponent<RectTransform>().anchoredPosition = datePos;
                    childObject.transform.FindChild("GolfCourseText").GetComponent<RectTransform>().anchoredPosition = golfCoursePos;
                    childObject.transform.FindChild("CourseText").GetComponent<RectTransform>().anchoredPosition = coursePos;

                    childObject.transform.FindChild("TitleText").GetComponent<RectTransform>().sizeDelta = titleDelta;
                    childObject.transform.FindChild("DateText").GetComponent<RectTransform>().sizeDelta = dateDelta;
                    childObject.transform.FindChild("GolfCourseText").GetComponent<RectTransform>().sizeDelta = golfCourseDelta;
                    childObject.transform.FindChild("CourseText").GetComponent<RectTransform>().sizeDelta = courseDelta;

                    //編集開始したときにしか処理しない部分があるので坪以下再セット
                    var dic = createList[counter] as Dictionary<string, object>;

                    childObject.transform.FindChild("DateText").GetComponent<Text>().text = dic["play_date"].ToString();
                    childObject.transform.FindChild("TitleText").GetComponent<Text>().text = Util.FitString(dic["event_name"].ToString(), childObject.transform.FindChild("TitleText"));
                    childObject.transform.FindChild("GolfCourseText").GetComponent<Text>().text = Util.FitString(DBUtil.GetGolfCourseName(dic["golf_course_id"].ToString()), childObject.transform.FindChild("GolfCourseText"));

                    string courseName = string.Empty;
                    try
                    {
                        // Same "x"-joined out and in course names as the initial build, empty on
                        // any exception.
                        courseName = DBUtil.GetCourseName(dic["golf_course_id"].ToString(), dic["out_course_id"].ToString()) + "x" + DBUtil.GetCourseName(dic["golf_course_id"].ToString(), dic["in_course_id"].ToString());
                    }
                    catch (Exception e)
                    {
                        courseName = string.Empty;
                    }

                    childObject.transform.FindChild("CourseText").GetComponent<Text>().text = Util.FitString(courseName, childObject.transform.FindChild("CourseText"));
                }
                else
                {
                    // Normal layout restores title x 200 and width 360, and x 20 with width 540
                    // for the other labels.
                    Vector2 titlePos = childObject.transform.FindChild("TitleText").GetComponent<RectTransform>().anchoredPosition;
                    Vector2 datePos = childObject.transform.FindChild("DateText").GetComponent<RectTransform>().anchoredPosition;
                    Vector2 golfCoursePos = childObject.transform.FindChild("GolfCourseText").GetComponent<RectTransform>().anchoredPosition;
                    Vector2 coursePos = childObject.transform.FindChild("CourseText").GetComponent<RectTransform>().anchoredPosition;

                    Vector2 titleDelta = childObject.transform.FindChild("TitleText").GetComponent<RectTransform>().sizeDelta;
                    Vector2 dateDelta = childObject.transform.FindChild("DateText").GetComponent<RectTransform>().sizeDelta;
                    Vector2 golfCourseDelta = childObject.transform.FindChild("GolfCourseText").GetComponent<RectTransform>().sizeDelta;
                    Vector2 courseDelta = childObject.transform.FindChild("CourseText").GetComponent<RectTransform>().sizeDelta;

                    titlePos.x = 200;
                    titleDelta.x = 360;

                    datePos.x = 20;

                    golfCoursePos.x = 20;
                    golfCourseDelta.x = 540;

                    coursePos.x = 20;
                    courseDelta.x = 540;

                    childObject.transform.FindChild("TitleText").GetComponent<RectTransform>().anchoredPosition = titlePos;
                    childObject.transform.FindChild("DateText").GetComponent<RectTransform>().anchoredPosition = datePos;
                    childObject.transform.FindChild("GolfCourseText").GetComponent<RectTransform>().anchoredPosition = golfCoursePos;
                    childObject.transform.FindChild("CourseText").GetComponent<RectTransform>().anchoredPosition = coursePos;

                    childObject.transform.FindChild("TitleText").GetComponent<RectTransform>().sizeDelta = titleDelta;
                    childObject.transform.FindChild("DateText").GetComponent<RectTransform>().sizeDelta = dateDelta;
                    childObject.transform.FindChild("GolfCourseText").GetComponent<RectTransform>().sizeDelta = golfCourseDelta;
                    childObject.transform.FindChild("CourseText").GetComponent<RectTransform>().sizeDelta = courseDelta;

                    //編集開始したときにしか処理しない部分があるので坪以下再セット
                    var dic = createList[counter] as Dictionary<string, object>;

                    childObject.transform.FindChild("DateText").GetComponent<Text>().text = dic["play_date"].ToString();
                    childObject.transform.FindChild("TitleText").GetComponent<Text>().text = Util.FitString(dic["event_name"].ToString(), childObject.transform.FindChild("TitleText"));
                    childObject.transform.FindChild("GolfCourseText").GetComponent<Text>().text = Util.FitString(DBUtil.GetGolfCourseName(dic["golf_course_id"].ToString()), childObject.transform.FindChild("GolfCourseText"));

                    string courseName = string.Empty;
                    try
                    {
                        courseName = DBUtil.GetCourseName(dic["golf_course_id"].ToString(), dic["out_course_id"].ToString()) + "x" + DBUtil.GetCourseName(dic["golf_course_id"].ToString(), dic["in_course_id"].ToString());
                    }
                    catch (Exception e)
                    {
                        courseName = string.Empty;
                    }

                    childObject.transform.FindChild("CourseText").GetComponent<Text>().text = Util.FitString(courseName, childObject.transform.FindChild("CourseText"));
                }


            }
            catch (Exception e)
            {
                // Cancels the increment below for any child that threw, mainly the create button,
                // so it does not consume a createList index.
                counter--;
            }

            // Runs for every child, including those that threw.
            counter++;
        }
    }

    //鍵ボタンが押されたとき
    void OnClickLock(int i)
    {
        // Only row i changes; the loop then redraws every row from isLock so the buttons match the
        // array.
        isLock[i] = !isLock[i];

        Transform parentTransform = GameObject.Find("ListPanel").transform;

        // Same child-to-row alignment as OnClickEdit, handled differently below.
        int counter = 0;
        foreach (Transform o in parentTransform)
        {
            //子供オブジェクト
            GameObject childObject = o.gameObject;

            try
            {
                //ロック中はゴミ箱を消す
                if (isLock[counter])
                {
                    childObject.transform.FindChild("ListDelet_Button").gameObject.SetActive(false);
                    // Locked rows hide the delete button and show sprite 0.
                    childObject.transform.FindChild("Lock_Button").GetComponent<Image>().sprite = LOCK_IMAGE[0];
                }
                else
                {
                    childObject.transform.FindChild("ListDelet_Button").gameObject.SetActive(true);
                    // Unlocked rows show the delete button and sprite 1.
                    childObject.transform.FindChild("Lock_Button").GetComponent<Image>().sprite = LOCK_IMAGE[1];
                }

                // Incremented inside the try, so a child that threw is skipped without moving to
                // the next row index.
                counter++;
            }
            catch (Exception e)
            {
            }
        }
    }

    //ゴミ箱が押されたら
    void OnClickDelete(int i)
    {
        //ゴミ箱ボタンが押されたらこの番号を使う
        deleteIndex = i;

        // deleteIndex is set before the popup because Delete is invoked later with no argument;
        // Delete runs only if the user accepts.
        Popup.PopupYesCancelBox("あなたが作成したラウンドをリストから削除します。" + System.Environment.NewLine + "よろしいですか？", Delete);
    }

    /// <summary>
    /// Sends the delete request for the row stored in deleteIndex.
    /// </summary>
    void Delete()
    {
        // Stopped in DeleteSuccess before the list is rebuilt.
        Popup.StartIndicator();

        Debug.Log("OnClickList:" + deleteIndex);

        // Reads the row confirmed in OnClickDelete.
        var dic = createList[deleteIndex] as Dictionary<string, object>;
        foreach (string key in dic.Keys)
        {
            Debug.Log(key + " -> " + dic[key]);
        }   

        Hashtable hash = new Hashtable();

        // Only the row's compe_seq identifies the round; locate_flg and navi_flg are sent as fixed
        // values.
        hash = new Hashtable()
                    {
                        {"mem_no",OwnerData.MemberID}
                       ,{"device_id",Util.GetDeviceID()}
                        ,{"compe_seq",dic["compe_seq"].ToString()}
                        ,{"locate_flg",0}
                        ,{"navi_flg",1}
                    };

        // Failures reuse the list handlers, and success goes to DeleteSuccess.
        API.AbortRoundJson(this, hash, ListRoundMaintenance, ListRoundNetworkDisable, ListRoundTimeout, DeleteSuccess, ListRoundFail);
    }

	//ラウンド情報を取得する
	void OnClickEdit(int i)
	{
		// Overload of OnClickEdit that requests one round's details through API.GetRound instead
		// of toggling edit mode.
		Debug.Log("OnClickList:" + i);

		var dic = createList[i] as Dictionary<string, object>;
		foreach (string key in dic.Keys)
		{
			Debug.Log(key + " -> " + dic[key]);
		}   

			Hashtable hash = new Hashtable();
					
						hash = new Hashtable()
						{
							{"mem_no",OwnerData.MemberID}
							,{"device_id",Util.GetDeviceID()}
							,{"compe_seq",dic["compe_seq"].ToString()}
							,{"event_seq",dic["event_seq"].ToString()}
							,{"group_id",dic["group_id"].ToString()}
						};

				// Buffered so that GetInfoColumn, called later from GetRoundSuccess, can store
				// these ids in RoundData.
				compeBuf = dic["compe_seq"].ToString();
				groupIDBuf = dic["group_id"].ToString();
				
					// The response is handled by GetRoundSuccess.
					API.GetRound(this, hash, ListRoundMaintenance, ListRoundNetworkDisable, ListRoundTimeout, GetRoundSuccess, ListRoundFail);

	}

    //削除成功
    void DeleteSuccess(WWW www)
    {
        // Leaves edit mode the same way OnClickEdit would, then Start clears the panel and
        // refetches the list; the response body is not read.
        isEdit = false;
        GameObject.Find("UpdateButton").GetComponent<Button>().interactable = true;
        GameObject.Find("EditText").GetComponent<Text>().text = "編集";
        Popup.StopIndicator();
        Start();
    }
	//ラウンド取得成功
	void GetRoundSuccess(WWW www)
	{
		// Uses the same result checks as the list handlers.
		var dic = MiniJSON.Json.Deserialize(www.text) as Dictionary<string, object>;

		foreach (string key in dic.Keys)
		{
			// A null JSON value would throw on ToString, so it is logged as null instead.
			try
			{
				Debug.Log("[GetRound] " + key + " -> " + dic[key].ToString());
			}
			catch(NullReferenceException ex)
			{
				Debug.Log("[GetRound] " + key + " -> null");
			}
		}

		//keyがない等のエラーの場合ははじく
		if (!dic.ContainsKey("result"))
		{
			Debug.LogError("DataSuccessionでresultが返ってないよ！");
			//例外エラーメッセージ(エラーコードと共通でいいかも)
			Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。" + System.Environment.NewLine + "何度も続くようであれば開発元に連絡してください。");
			return;
		}

		int code = -1;
		if (!int.TryParse(dic["result"].ToString(), out code))
		{
			Debug.LogError("DataSuccessionでresultの変換に失敗したよ！[" + dic["result"] + "]");
			//例外エラーメッセージ
			Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。" + System.Environment.NewLine + "何度も続くようであれば開発元に連絡してください。");
			return;
		}

		//成功時の処理(リトライで帰ってきたりするかもしれない)
		if (code != 0)
		{
			Debug.LogError("DataSuccessionでresultが0じゃなかったよ！[" + dic["result"] + "]");
			if(code == 202)
			{
				OwnerData.NonBillingFlg = true;
			}
		}

		//ここで結果格納してる
		GetInfoColumn(dic);

		// The indicator is stopped only when GetInfoColumn completes without throwing.
		Popup.StopIndicator();
	}



	//取得したラウンド情報を格納
	void GetInfoColumn(Dictionary<string, object> resData)
	{
		//各種初期設定
		RoundData.WeatherClass = int.Parse(resData["weather_class"].ToString()) - 1;
		// Weather and wind classes arrive 1-based and are stored 0-based; for example, wind_class
		// "3" becomes 2. int.Parse throws on non-numeric text.
		RoundData.WindClass = int.Parse(resData["wind_class"].ToString()) - 1;
	
		// Taken from compeBuf and groupIDBuf, so OnClickEdit(int) must have run first.
		RoundData.CompeSeq = compeBuf;
		RoundData.GroupID = groupIDBuf;

		RoundData.EventSeq = resData["event_seq"].ToString();
		RoundData.OutCourseID = resData["out_course_id"].ToString();
		RoundData.InCourseID = resData["in_course_id"].ToString();
		// 　-1の件は何か起きた時のため
		RoundData.StartHole = int.Parse(resData["start_hole"].ToString()) - 1;
		RoundData.PlayDate = resData["play_date"].ToString();
		RoundData.GreenID = resData["green_id"].ToString();


		// A fresh four-slot array; slots beyond the group's member count stay null.
		RoundData.MemberName = new string[4];

		//groupリストから正しいデータを取得
		List<object> groupList = resData["group_list"] as List<object>;
		// The first group whose compe_seq and group_id match the buffered ids supplies the names;
		// if none matches, all four slots stay null. Each element is cast to a dictionary, so a
		// non-object entry throws.
		foreach (Dictionary<string, object> group in groupList)
		{
			if (group["compe_seq"].ToString() == RoundData.CompeSeq && group["group_id"].ToString() == RoundData.GroupID)
			{
				List<object> memberList = group["member_list"] as List<object>;

				//最大４人なので少なくても安全
				for (int i = 0; i < memberList.Count; i++)
				{
					// The array has four slots, so member_list must hold at most four entries; a
					// fifth would throw IndexOutOfRangeException.
					RoundData.MemberName[i] = ((Dictionary<string, object>)memberList[i])["mem_name"].ToString();
				}

				break;
			}
		}
	}

	/// <summary>
	/// Repeats Start's request without resetting the other scene classes, and sends the response to
	/// ListRoundUpdateSuccess.
	/// </summary>
	public void OnClickUpdate()
	{
		Popup.StartIndicator();

		//参加型投稿一覧
		Hashtable sendData = new Hashtable();
		sendData.Add("mem_no", OwnerData.MemberID);
		sendData.Add("device_id", Util.GetDeviceID());
		sendData.Add ("list_type", 0);

		// Uses the same list_type 0 and failure handlers as Start.
		API.ListRound(this, sendData, ListRoundMaintenance, ListRoundNetworkDisable, ListRoundTimeout, ListRoundUpdateSuccess, ListRoundFail);
	}

	/// <summary>
	/// Old rows are destroyed and createList emptied before the response is checked, so a missing,
	/// non-numeric or non-zero result leaves the panel empty, as it does after Start.
	/// </summary>
	private void ListRoundUpdateSuccess(WWW www)
	{
		foreach (Transform n in GameObject.Find("ListPanel").transform)
		{
			Destroy(n.gameObject);
		}
		createList = new List<object>();
		var dic = MiniJSON.Json.Deserialize(www.text) as Dictionary<string, object>;

		foreach (string key in dic.Keys)
		{
			Debug.Log("[RoundList] " + key + " -> " + dic[key]);
		}

		//keyがない等のエラーの場合ははじく
		if (!dic.ContainsKey("result"))
		{
			Debug.LogError("DataSuccessionでresultが返ってないよ！");
			//例外エラーメッセージ(エラーコードと共通でいいかも)
			Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。" + System.Environment.NewLine + "何度も続くようであれば開発元に連絡してください。");
			return;
		}

		int code = -1;
		if (!int.TryParse(dic["result"].ToString(), out code))
		{
			Debug.LogError("DataSuccessionでresultの変換に失敗したよ！[" + dic["result"] + "]");
			//例外エラーメッセージ
			Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。" + System.Environment.NewLine + "何度も続くようであれば開発元に連絡してください。");
			return;
		}

		//成功時の処理(リトライで帰ってきたりするかもしれない)
		if (code != 0)
		{
			Debug.LogError("DataSuccessionでresultが0じゃなかったよ！[" + dic["result"] + "]");
			Popup.PopupMessageBox(dic["message"].ToString());
			return;
		}

		// Rebuilds isLock, the panel height and the row buttons in the same way as
		// ListRoundSuccess.
		createList = dic["round_list"] as List<object>;

		isLock = new bool[createList.Count];

		for(int i = 0; i<isLock.Length; i++) {
			isLock[i] = true;
		}

		//背景にスコア一覧格納のパネルを敷く(新規作成ボタンがある場合ない場合で高さを変える)
		GameObject.Find("ListTitleText").GetComponent<Text>().text = "あなたが作成したラウンド(" + createList.Count + "/10)";
		// Same height rule as ListRoundSuccess, for example 4 rounds give 120 * 5 = 600.
		GameObject.Find("ListPanel").GetComponent<RectTransform>().sizeDelta = new Vector2(GameObject.Find("ListPanel").GetComponent<RectTransform>().sizeDelta.x, BUTTON_HEIGHT * Mathf.Min(10, (createList.Count+1)));


		//作られたボタンの親
		Transform parentTransform = GameObject.Find("ListPanel").transform;

		//作成数が9以下のときだけ作成ボタンが使える
		if (createList.Count < 10)
		{
			//新規参加型スコアをつけるボタンの作成
			GameObject createButtonObject = (GameObject)Instantiate(CreateButtonPrefub);

			//ボタンのトランスフォームの親をリストのパネルにする
			createButtonObject.transform.SetParent(parentTransform, false);

			//ボタンが押されたときに実行する処理
			createButtonObject.GetComponent<Button>().onClick.AddListener(() => OnClickCreate());
		}

		//リストの数だけ功くる
		int listCount = 0;
		foreach (object obj in createList)
		{
			GameObject tempButtonObj = (GameObject)Instantiate(ListButtonPrefub);

			//ボタンのトランスフォームの親をリストのパネルにする
			tempButtonObj.transform.SetParent(parentTransform, false);

			var temp0 = obj as Dictionary<string, object>;
			//個の中にラウンド情報がいっぱいある。
			foreach (string key in temp0.Keys)
			{
				Debug.Log("[create_list] " + key + " -> " + temp0[key]);
			}

			// Backgrounds alternate by row parity here too.
			tempButtonObj.GetComponent<Image>().sprite = LIST_IMAGE[listCount % 2];

			//編集可能な要素の描写(ロックは編集時のみセットアクティブでOn)
			tempButtonObj.transform.FindChild("DateText").GetComponent<Text>().text = temp0["play_date"].ToString();
			tempButtonObj.transform.FindChild("TitleText").GetComponent<Text>().text = Util.FitString(temp0["event_name"].ToString(), tempButtonObj.transform.FindChild("TitleText"));
			tempButtonObj.transform.FindChild("GolfCourseText").GetComponent<Text>().text = Util.FitString(DBUtil.GetGolfCourseName(temp0["golf_course_id"].ToString()), tempButtonObj.transform.FindChild("GolfCourseText"));



			//編集不可能な要素の描写(多分ローカルでの取得結果)
			string courseName = string.Empty;

			try
			{
				courseName = DBUtil.GetCourseName(temp0["golf_course_id"].ToString(), temp0["out_course_id"].ToString()) + "x" + DBUtil.GetCourseName(temp0["golf_course_id"].ToString(), temp0["in_course_id"].ToString());
			}
			catch (Exception e)
			{
				courseName = string.Empty;
			}


			// Course text is joined and fitted as in ListRoundSuccess.
			tempButtonObj.transform.FindChild("CourseText").GetComponent<Text>().text = Util.FitString(courseName, tempButtonObj.transform.FindChild("CourseText"));



			//リスト追加用処理
			int index = listCount;
			// Each listener captures the per-iteration index, as in ListRoundSuccess.
			tempButtonObj.GetComponent<Button>().onClick.AddListener(() => OnClickList(index));

			//鍵追加
			tempButtonObj.transform.FindChild("Lock_Button").GetComponent<Button>().onClick.AddListener(() => OnClickLock(index));

			//ゴミ箱追加
			tempButtonObj.transform.FindChild("ListDelet_Button").GetComponent<Button>().onClick.AddListener(() => OnClickDelete(index));

			//鍵がかかっていないなら編集モードならゴミ箱を出す
			tempButtonObj.transform.FindChild("Lock_Button").gameObject.SetActive(isEdit);
			// Delete buttons stay hidden because every row was just locked.
			tempButtonObj.transform.FindChild("ListDelet_Button").gameObject.SetActive(!isLock[listCount]);

			listCount++;
		}
		// Reached after all rows are built.
		Popup.StopIndicator();
	}
}
