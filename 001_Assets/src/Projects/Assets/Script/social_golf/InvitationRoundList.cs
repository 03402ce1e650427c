/*
 * Builds a scrollable list of rounds fetched from the server with list_type 1, one prefab button
 * per entry, and lets the user open, unlock and delete entries. Start and OnClickUpdate clear the
 * children of "Scroll_List" and call API.ListRound. ListRoundSuccess then parses the JSON, fills
 * inviteList and isLock, and instantiates the rows. The click handlers treat a row's position in
 * inviteList, in isLock and among the children of "Scroll_List" as the same index. Edit mode
 * (isEdit) shows the lock buttons, each lock toggles its row's delete button, and a confirmed
 * delete calls API.AbortRoundJson and then reruns Start to rebuild the list.
 */
using MiniJSON;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 招待型を表示するクラス.
/// </summary>
public class InvitationRoundList : MonoBehaviour
{
	/// <summary>
	/// リストボタンの縦の値.
	/// </summary>
	private const int BUTTON_HEIGHT = 120;

	/// <summary>
	/// リストボタンのプレハブ.
	/// </summary>
	public GameObject ListButtonPrefub;

	/// <summary>
	/// リスト画像.
	/// </summary>
	public Sprite[] LIST_IMAGE;

	/// <summary>
	/// ロック画像.
	/// </summary>
	public Sprite[] LOCK_IMAGE;

	/// <summary>
	/// リスト情報.
	/// </summary>
	private List<object> inviteList;

	/// <summary>
	/// 編集中かどうか.
	/// </summary>
	private bool isEdit = false;

	/// <summary>
	/// ロック中かどうかのフラグ.
	/// </summary>
	private bool[] isLock = new bool[]{ };

	/// <summary>
	/// 削除するリストの位置.
	/// </summary>
	private int deleteIndex = -1;

	/// <summary>
	/// Runs on scene load and is called again by DeleteSuccess, so each call logs the page, clears
	/// the old rows and fetches a fresh list; the indicator started here is stopped at the end of
	/// ListRoundSuccess.
	/// </summary>
	void Start()
	{
		//ページトラッキング
		GoogleAnalytics.PageTracking(this, "招待一覧");

		//リストを削除する
		foreach (Transform n in GameObject.Find("Scroll_List").transform)
		{
			// Unity defers Destroy to the end of the frame, so the old rows remain children until
			// then; the new rows are only added later, in the response callback.
			Destroy(n.gameObject);
		}
		//リストの親の大きさを変える
		RectTransform parentRect = GameObject.Find("Scroll_List").GetComponent<RectTransform>();
		// The content height drops to zero and the current width is kept; ListRoundSuccess sets
		// the height again from the entry count.
		parentRect.sizeDelta = new Vector2(GameObject.Find("Scroll_List").GetComponent<RectTransform>().sizeDelta.x, 0);

		//通信中の表示
		Popup.StartIndicator();

		//リスト取得
		IDictionary hash = new Hashtable()
		{
			{
				"mem_no", OwnerData.MemberID
			},
			{
				"device_id", Util.GetDeviceID()
			},
			{
				"list_type", 1
			},
		};

		// The handlers are passed in this order: maintenance, no network, timeout, success with
		// the WWW response, and failure with the WWW response; Delete reuses all of them except
		// success.
		API.ListRound(this,
		              hash,
		              ListRoundMaintenance,
		              ListRoundNetworkDisable,
		              ListRoundTimeout,
		              ListRoundSuccess,
		              ListRoundFail);
	}

	/// <summary>
	/// サーバーメンテナンス中のコールバック.
	/// </summary>
	void ListRoundMaintenance()
	{
		// Shows fixed text in a message box with no follow-up action; the no-network and timeout
		// handlers below follow the same pattern with their own text.
		string str = "ただいまサーバーメンテナンス中です。" + Environment.NewLine +
			"ご不便をおかけいたしますが再開までもうしばらくお待ちください。";

		Popup.PopupMessageBox(str, null);
	}

	/// <summary>
	/// 通信不通のコールバック.
	/// </summary>
	void ListRoundNetworkDisable()
	{
		string str = "通信エラーが発生しました。" + Environment.NewLine
			+ "通信環境の良いところで再度アクセスしてください。";

		Popup.PopupMessageBox(str, null);
	}

	/// <summary>
	/// タイムアウトのコールバック.
	/// </summary>
	void ListRoundTimeout()
	{
		string str = "タイムアウトエラーが発生しました。" + Environment.NewLine
			+ "通信環境の良いところで再度アクセスしてください。";
		
		Popup.PopupMessageBox(str, null);
	}

	/// <summary>
	/// リスト取得成功.
	/// </summary>
	void ListRoundSuccess(WWW www)
	{
		// The body is parsed with MiniJSON and each top-level key is logged; a "result" key whose
		// string form parses to the int 0 is required before "round_list" is read.
		var json = MiniJSON.Json.Deserialize(www.text) as Dictionary<string, object>;
		//ResponseHeaderをLogに出力する
		foreach (string key in json.Keys)
		{
			Debug.Log("[InvitationRoundList] " + key + " -> " + json[key]);
		}

		//resultがあるかどうか
		if (!json.ContainsKey("result"))
		{
			//サーバーエラー
			Debug.LogError("DataSuccessionでresultが返ってないよ！");
			string str = "サーバーから正しく値を取得できませんでした。" + Environment.NewLine
				+ "何度も続くようであれば開発元に連絡してください。";

			Popup.PopupMessageBox(str, null);

			return;
		}
		// Starts at -1, and TryParse overwrites it only on valid integer text, e.g. "0" gives 0
		// while "ok" makes TryParse return false.
		int ret = -1;
		//intに変換できるかどうか
		if (!int.TryParse(json["result"].ToString(), out ret))
		{
			//サーバーエラー
			Debug.LogError("DataSuccessionでresultの変換に失敗したよ！[" + json["result"] + "]");
			string str = "サーバーから正しく値を取得できませんでした。" + Environment.NewLine
				+ "何度も続くようであれば開発元に連絡してください。";

			Popup.PopupMessageBox(str, null);

			return;
		}

		//resultをチェック
		if (ret != 0)
		{
			//resultが0以外
			Debug.LogError("DataSuccessionでresultが0じゃなかったよ！[" + json["result"] + "]");
			// A non-zero result shows the server's own "message" text instead of a fixed one.
			Popup.PopupMessageBox(json["message"].ToString(), null);

			return;
		}

		//リストが取得できた
		inviteList = json["round_list"] as List<object>;

		//ロックを全て有効にする
		isLock = new bool[inviteList.Count];
		// Every row starts locked, so no delete button is visible until the user enters edit mode
		// and toggles that row's lock.
		for (int i = 0; i < isLock.Length; i++)
		{
			isLock[i] = true;
		}
		Text titleText = GameObject.Find("ListTitleText").GetComponent<Text>();
		// The title shows the entry count over a fixed 10, e.g. 3 entries give "(3/10)".
		titleText.text = "招待されているラウンド(" + inviteList.Count.ToString() + "/" + 10.ToString() + ")";
		//リストの親の大きさを変える
		RectTransform parentRect = GameObject.Find("Scroll_List").GetComponent<RectTransform>();
		// The content height is one BUTTON_HEIGHT per entry, e.g. 5 entries give 5 × 120 = 600.
		parentRect.sizeDelta = new Vector2(GameObject.Find("Scroll_List").GetComponent<RectTransform>().sizeDelta.x, BUTTON_HEIGHT * inviteList.Count);
		// Moves the content down by half its height with integer division, e.g. 5 entries give
		// -600 / 2 = -300, and 3 entries give -360 / 2 = -180.
		GameObject.Find("Scroll_List").GetComponent<RectTransform>().anchoredPosition = new Vector2(0, (-BUTTON_HEIGHT * inviteList.Count) / 2);

		//リスト描画
		Transform parent = GameObject.Find("Scroll_List").transform;
		// index advances with the enumeration of inviteList, so row i is placed at y = -120 × i
		// (0, -120, -240 …) and gets sprite LIST_IMAGE[i % 2], alternating between the first two
		// sprites.
		int index = 0;
		foreach (object l in inviteList)
		{
			GameObject button = Instantiate(ListButtonPrefub) as GameObject;

			// Passing false keeps the prefab's local layout values instead of preserving its world
			// position under the new parent.
			button.transform.SetParent(parent, false);

			var dic = l as Dictionary<string, object>;
			foreach (string key in dic.Keys)
			{
				Debug.Log("[create_list] " + key + " -> " + dic[key]);
			}
			//色変更
			button.GetComponent<Image>().sprite = LIST_IMAGE[(index % 2)];

			//フォントチェック
			button.transform.FindChild("DateText").GetComponent<Text>().font = FontChecker.ReturnMatchFont(button.transform.FindChild("DateText").GetComponent<Text>());
			button.transform.FindChild("TitleText").GetComponent<Text>().font = FontChecker.ReturnMatchFont(button.transform.FindChild("TitleText").GetComponent<Text>());
			button.transform.FindChild("GolfCourseText").GetComponent<Text>().font = FontChecker.ReturnMatchFont(button.transform.FindChild("GolfCourseText").GetComponent<Text>());

			//テキスト入力
			button.transform.FindChild("DateText").GetComponent<Text>().text = dic["play_date"].ToString();
			// The title and golf course texts go through Util.FitString together with their own
			// transform; the date string is set unchanged.
			button.transform.FindChild("TitleText").GetComponent<Text>().text = Util.FitString(dic["event_name"].ToString(), button.transform.FindChild("TitleText"));
			button.transform.FindChild("GolfCourseText").GetComponent<Text>().text = Util.FitString(DBUtil.GetGolfCourseName(dic["golf_course_id"].ToString()), button.transform.FindChild("GolfCourseText"));

			//コースを調べる
			string courseStr = string.Empty;
			//ゴルフ場名から検索
			try
			{
				// Joins the out-course and in-course names with "x"; any exception from the
				// lookups or from a missing key leaves the course text empty and lets the loop
				// continue.
				courseStr = DBUtil.GetCourseName(dic["golf_course_id"].ToString(), dic["out_course_id"].ToString()) +
					"x" + DBUtil.GetCourseName(dic["golf_course_id"].ToString(), dic["in_course_id"].ToString());
			}
			catch (Exception e)
			{
				//何もしない
				courseStr = string.Empty;
			}
			button.transform.FindChild("CourseText").GetComponent<Text>().text = Util.FitString(courseStr, button.transform.FindChild("CourseText"));
			button.transform.FindChild("CourseText").GetComponent<Text>().font = FontChecker.ReturnMatchFont(button.transform.FindChild("CourseText").GetComponent<Text>());

			//イベントを追加
			int tempIndex = index;
			// tempIndex is a fresh copy on each iteration, so each listener keeps its own row
			// number instead of sharing index, which ends at the entry count.
			button.GetComponent<Button>().onClick.AddListener(() => {
				OnClickList(tempIndex);
			});
			button.transform.FindChild("Lock_Button").GetComponent<Button>().onClick.AddListener(() => {
				OnClickLock(tempIndex);
			});
			button.transform.FindChild("ListDelet_Button").GetComponent<Button>().onClick.AddListener(() => {
				OnClickDelete(tempIndex);
			});

			//削除ボタンの表示を設定する
			button.transform.FindChild("Lock_Button").gameObject.SetActive(isEdit);
			// Lock buttons follow the current edit state, and delete buttons show only on unlocked
			// rows; isLock was just reset to all true, so every new row starts with its delete
			// button hidden.
			button.transform.FindChild("ListDelet_Button").gameObject.SetActive(!isLock[index]);
			button.transform.FindChild("ListDelet_Button").FindChild("Text").GetComponent<Text>().font = FontChecker.ReturnMatchFont(button.transform.FindChild("ListDelet_Button").FindChild("Text").GetComponent<Text>());

			//位置の設定
			button.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -BUTTON_HEIGHT * index);
			index++;
		}
		// Closes the indicator opened by Start or OnClickUpdate once every row has been built.
		Popup.StopIndicator();
	}

	/// <summary>
	/// リスト取得失敗.
	/// </summary>
	void ListRoundFail(WWW www)
	{
		// Shared by the list and delete requests; it picks a status string and maps the first
		// matching code to a message box.
		string responseCode = string.Empty;
		try
		{
			if (www.responseHeaders.ContainsKey("STATUS"))
			{
				responseCode = www.responseHeaders["STATUS"];
			} else {
				responseCode = www.responseHeaders["NULL"];
			}
		}
		catch (Exception e)
		{
			responseCode = www.error;
		}
		// Codes are matched as substrings, in order; e.g. "HTTP/1.1 401 Unauthorized" contains
		// "401" and shows a box whose callback is Util.GoFirstScene, while a string with none of
		// the listed codes gets the generic network message.
		Debug.Log("ListRoundResponseCode:" + responseCode);

		//メッセージ枠の表示
		if (responseCode.Contains("400"))
		{
			//システムエラー
			Popup.PopupMessageBox("システムエラーです。", null);
		}
		else if (responseCode.Contains("401") || responseCode.Contains("No authentication challenges found"))
		{
			//Basic認証エラー
			Popup.PopupMessageBox("データは引継がれました。", Util.GoFirstScene);
		} else if (responseCode.Contains("404")) {
			//通信エラー
			Popup.PopupMessageBox("通信エラーが発生しました。" + Environment.NewLine
			                      + "通信環境の良いところで再度アクセスしてください。", null);
		} else if (responseCode.Contains("405")) {
			//NGワード
			Popup.PopupMessageBox("NGワードです。", null);
		} else if (responseCode.Contains("406")) {
			//データなし
			Popup.PopupMessageBox("データがありません。", null);
		} else {
			//上記以外
			Popup.PopupMessageBox("通信エラーが発生しました。" + Environment.NewLine
			                      + "通信環境の良いところで再度アクセスしてください。", null);
		}
	}

	/// <summary>
	/// リストボタンをクリックしたとき.
	/// </summary>
	/// <param name="i">I.</param>
	void OnClickList(int i)
	{
		//編集中でなければ詳細に進む
		if (!isEdit)
		{
			// Taps are ignored in edit mode; otherwise the selected row's ids are copied into
			// static holders and sent on with the scene change.
			Debug.Log("OnClickList:" + i);
			var dic = inviteList[i] as Dictionary<string, object>;
			// ListType 1 matches the list_type 1 that was used to fetch this list.
			RoundData.ListType = 1;

			IDictionary hash = new Hashtable()
			{
				{
					"mem_no", OwnerData.MemberID
				},
				{
					"device_id", Util.GetDeviceID()
				},
				{
					"compe_seq", dic["compe_seq"].ToString()
				},
				{
					"event_seq", dic["event_seq"].ToString()
				},
				{
					"group_id", dic["group_id"].ToString()
				},
			};

			// These static fields, and GolfCourseData.GolfCourseID below, are set before
			// GoNextScene, so they hold this row's values when the scene changes.
			RoundData.CompeSeq = dic["compe_seq"].ToString();
			RoundData.EventSeq = dic["event_seq"].ToString();
			RoundData.GroupID = dic["group_id"].ToString();

			GolfCourseData.GolfCourseID = dic["golf_course_id"].ToString();

			// The same three sequence ids, plus the member and device ids, are handed to RoundInfo
			// as its request parameters.
			RoundInfo.SendData = hash;
			Shutter.GoNextScene("RoundInfo");
		}
	}

	/// <summary>
	/// リストボタンを削除するをクリックしたとき.
	/// </summary>
	/// <param name="i">I.</param>
	void OnClickDelete(int i)
	{
		// The confirm callback Delete takes no arguments, so the chosen row is kept in
		// deleteIndex; Cancel passes null and leaves the value set.
		deleteIndex = i;
		Popup.PopupYesCancelBox("招待を断りリストから削除します。" + Environment.NewLine + "よろしいですか？", Delete, null);
	}

	/// <summary>
	/// 削除する.
	/// </summary>
	void Delete()
	{
		//通信中
		Popup.StartIndicator();
		// Reads inviteList at deleteIndex, i.e. the list as it stood when the delete button was
		// pressed; the row's keys are logged, then its compe_seq is sent with locate_flg 0 and
		// navi_flg 1.
		Debug.Log("OnClickList:" + deleteIndex);
		var dic = inviteList[deleteIndex] as Dictionary<string, object>;
		foreach(string key in dic.Keys)
		{
			Debug.Log(key + " -> " + dic[key]);
		}
		
		IDictionary hash = new Hashtable()
		{
			{
				"mem_no", OwnerData.MemberID
			},
			{
				"device_id", Util.GetDeviceID()
			},
			{
				"compe_seq", dic["compe_seq"].ToString()
			},
			{
				"locate_flg", 0
			},
			{
				"navi_flg", 1
			},
		};
		
		// Reuses the list handlers for maintenance, network, timeout and failure; only success
		// goes to DeleteSuccess.
		API.AbortRoundJson(this,
		                   hash,
		                   ListRoundMaintenance,
		                   ListRoundNetworkDisable,
		                   ListRoundTimeout,
		                   DeleteSuccess,
		                   ListRoundFail);
	}

	/// <summary>
	/// 削除成功.
	/// </summary>
	/// <param name="www">Www.</param>
	void DeleteSuccess(WWW www)
	{
		// Leaves edit mode and restores the update button and the edit label, as OnClickEdit does
		// when editing ends; Start then refetches and rebuilds every row, and the response body is
		// not read.
		isEdit = false;
		GameObject.Find("UpdateButton").GetComponent<Button>().interactable = true;
		GameObject.Find("EditText").GetComponent<Text>().text = "編集";
		
		Popup.StopIndicator();
		//リストを描画し直す
		Start();
	}

	/// <summary>
	/// ロックボタンを押したとき.
	/// </summary>
	/// <param name="i">I.</param>
	void OnClickLock(int i)
	{
		//ロックを開閉する
		isLock[i] = !isLock[i];
		//削除ボタンを変更する
		Transform parent = GameObject.Find("Scroll_List").transform;
		// Walks the row children in order and pairs child n with isLock[n]; every row's delete
		// button and lock sprite are refreshed, not just row i.
		int index = 0;
		foreach (Transform n in parent)
		{
			GameObject button = n.gameObject;
			if (isLock[index])
			{
				//削除表示無効、ロック表示有効
				button.transform.FindChild("ListDelet_Button").gameObject.SetActive(false);
				button.transform.FindChild("ListDelet_Button").FindChild("Text").GetComponent<Text>().font = FontChecker.ReturnMatchFont(button.transform.FindChild("ListDelet_Button").FindChild("Text").GetComponent<Text>());

				// Locked rows use LOCK_IMAGE[0] and unlocked rows use LOCK_IMAGE[1].
				button.transform.FindChild("Lock_Button").GetComponent<Image>().sprite = LOCK_IMAGE[0];
			} else {
				//削除表示有効、ロック表示無効
				button.transform.FindChild("ListDelet_Button").gameObject.SetActive(true);
				button.transform.FindChild("ListDelet_Button").FindChild("Text").GetComponent<Text>().font = FontChecker.ReturnMatchFont(button.transform.FindChild("ListDelet_Button").FindChild("Text").GetComponent<Text>());

				button.transform.FindChild("Lock_Button").GetComponent<Image>().sprite = LOCK_IMAGE[1];
			}
			index++;
		}
	}

	/// <summary>
	/// 編集ボタンを押したとき.
	/// </summary>
	public void OnClickEdit()
	{
		//編集ボタンを変える
		isEdit = !isEdit;
		// Toggles edit mode; the update button is disabled while editing, and the label switches
		// between the two texts.
		GameObject.Find("UpdateButton").GetComponent<Button>().interactable = !isEdit;
		if (isEdit)
		{
			GameObject.Find("EditText").GetComponent<Text>().text = "完了";
		} else {
			GameObject.Find("EditText").GetComponent<Text>().text = "編集";
		}

		//ロックを全て有効にする
		for (int i = 0; i < isLock.Length; i++)
		{
			// Both entering and leaving edit mode relock every row, so both branches below hide
			// the delete buttons and each edit session starts with all rows locked.
			isLock[i] = true;
		}
		//削除ボタンを変更する
		Transform parent = GameObject.Find("Scroll_List").transform;
		int index = 0;
		foreach (Transform n in parent)
		{
			GameObject button = n.gameObject;
			// Lock buttons show only while editing, with the locked sprite LOCK_IMAGE[0] to match
			// the reset isLock.
			if (!isEdit)
			{
				//編集終了時
				//削除、ロック表示無効
				button.transform.FindChild("ListDelet_Button").gameObject.SetActive(false);
				button.transform.FindChild("ListDelet_Button").FindChild("Text").GetComponent<Text>().font = FontChecker.ReturnMatchFont(button.transform.FindChild("ListDelet_Button").FindChild("Text").GetComponent<Text>());

				button.transform.FindChild("Lock_Button").gameObject.SetActive(false);
			} else {
				//編集中
				//削除表示無効、ロック表示有効
				button.transform.FindChild("ListDelet_Button").gameObject.SetActive(false);
				button.transform.FindChild("ListDelet_Button").FindChild("Text").GetComponent<Text>().font = FontChecker.ReturnMatchFont(button.transform.FindChild("ListDelet_Button").FindChild("Text").GetComponent<Text>());

				button.transform.FindChild("Lock_Button").gameObject.SetActive(true);
				button.transform.FindChild("Lock_Button").GetComponent<Image>().sprite = LOCK_IMAGE[0];
			}
			if (isEdit)
			{
				//編集中は位置を変える
				Vector2 titleTextAnchoredPosition = button.transform.FindChild("TitleText").GetComponent<RectTransform>().anchoredPosition;
				Vector2 dateTextAnchoredPosition = button.transform.FindChild("DateText").GetComponent<RectTransform>().anchoredPosition;
				Vector2 golfCourseTextAnchoredPosition = button.transform.FindChild("GolfCourseText").GetComponent<RectTransform>().anchoredPosition;
				Vector2 courseTextAnchoredPosition = button.transform.FindChild("CourseText").GetComponent<RectTransform>().anchoredPosition;

				Vector2 titleTextsizeDelta = button.transform.FindChild("TitleText").GetComponent<RectTransform>().sizeDelta;
				Vector2 dateTextsizeDelta = button.transform.FindChild("DateText").GetComponent<RectTransform>().sizeDelta;
				Vector2 golfCourseTextsizeDelta = button.transform.FindChild("GolfCourseText").GetComponent<RectTransform>().sizeDelta;
				Vector2 courseTextsizeDelta = button.transform.FindChild("CourseText").GetComponent<RectTransform>().sizeDelta;

				// In edit mode each field moves 80 to the right, and all but the date also narrow
				// by 80, compared with the other branch: e.g. the golf course text goes from x 20,
				// width 540 to x 100, width 460, and the title from x 200, width 360 to x 280,
				// width 280; only the x components change.
				titleTextAnchoredPosition.x = 280.0f;
				titleTextsizeDelta.x = 280.0f;
				dateTextAnchoredPosition.x = 100.0f;
				golfCourseTextAnchoredPosition.x = 100.0f;
				golfCourseTextsizeDelta.x = 460.0f;
				courseTextAnchoredPosition.x = 100.0f;
				courseTextsizeDelta.x = 460.0f;

				button.transform.FindChild("TitleText").GetComponent<RectTransform>().anchoredPosition = titleTextAnchoredPosition;
				button.transform.FindChild("DateText").GetComponent<RectTransform>().anchoredPosition = dateTextAnchoredPosition;
				button.transform.FindChild("GolfCourseText").GetComponent<RectTransform>().anchoredPosition = golfCourseTextAnchoredPosition;
				button.transform.FindChild("CourseText").GetComponent<RectTransform>().anchoredPosition = courseTextAnchoredPosition;

				button.transform.FindChild("TitleText").GetComponent<RectTransform>().sizeDelta = titleTextsizeDelta;
				button.transform.FindChild("DateText").GetComponent<RectTransform>().sizeDelta = dateTextsizeDelta;
				button.transform.FindChild("GolfCourseText").GetComponent<RectTransform>().sizeDelta = golfCourseTextsizeDelta;
				button.transform.FindChild("CourseText").GetComponent<RectTransform>().sizeDelta = courseTextsizeDelta;

				//Textを変更する
				var dic = inviteList[index] as Dictionary<string, object>;
				// The texts are set again through Util.FitString with each field at its new width;
				// inviteList[index] relies on the child order matching the list order.
				button.transform.FindChild("DateText").GetComponent<Text>().text = dic["play_date"].ToString();
				button.transform.FindChild("TitleText").GetComponent<Text>().text = Util.FitString(dic["event_name"].ToString(), button.transform.FindChild("TitleText"));
				button.transform.FindChild("GolfCourseText").GetComponent<Text>().text = Util.FitString(DBUtil.GetGolfCourseName(dic["golf_course_id"].ToString()), button.transform.FindChild("GolfCourseText"));
				//コースを調べる
				string courseStr = string.Empty;
				//ゴルフ場名から検索
				try
				{
					courseStr = DBUtil.GetCourseName(dic["golf_course_id"].ToString(), dic["out_course_id"].ToString()) +
						"x" + DBUtil.GetCourseName(dic["golf_course_id"].ToString(), dic["in_course_id"].ToString());
				}
				catch (Exception e)
				{
					//何もしない
					courseStr = string.Empty;
				}
				button.transform.FindChild("CourseText").GetComponent<Text>().text = Util.FitString(courseStr, button.transform.FindChild("CourseText"));
			} else {
				//編集終了時も位置を変える
				Vector2 titleTextAnchoredPosition = button.transform.FindChild("TitleText").GetComponent<RectTransform>().anchoredPosition;
				Vector2 dateTextAnchoredPosition = button.transform.FindChild("DateText").GetComponent<RectTransform>().anchoredPosition;
				Vector2 golfCourseTextAnchoredPosition = button.transform.FindChild("GolfCourseText").GetComponent<RectTransform>().anchoredPosition;
				Vector2 courseTextAnchoredPosition = button.transform.FindChild("CourseText").GetComponent<RectTransform>().anchoredPosition;
				
				Vector2 titleTextsizeDelta = button.transform.FindChild("TitleText").GetComponent<RectTransform>().sizeDelta;
				Vector2 dateTextsizeDelta = button.transform.FindChild("DateText").GetComponent<RectTransform>().sizeDelta;
				Vector2 golfCourseTextsizeDelta = button.transform.FindChild("GolfCourseText").GetComponent<RectTransform>().sizeDelta;
				Vector2 courseTextsizeDelta = button.transform.FindChild("CourseText").GetComponent<RectTransform>().sizeDelta;
				
				// Non-edit layout, the reverse of the edit shift: each field moves 80 to the left
				// and, except the date, widens by 80.
				titleTextAnchoredPosition.x = 200.0f;
				titleTextsizeDelta.x = 360.0f;
				dateTextAnchoredPosition.x = 20.0f;
				golfCourseTextAnchoredPosition.x = 20.0f;
				golfCourseTextsizeDelta.x = 540.0f;
				courseTextAnchoredPosition.x = 20.0f;
				courseTextsizeDelta.x = 540.0f;
				
				button.transform.FindChild("TitleText").GetComponent<RectTransform>().anchoredPosition = titleTextAnchoredPosition;
				button.transform.FindChild("DateText").GetComponent<RectTransform>().anchoredPosition = dateTextAnchoredPosition;
				button.transform.FindChild("GolfCourseText").GetComponent<RectTransform>().anchoredPosition = golfCourseTextAnchoredPosition;
				button.transform.FindChild("CourseText").GetComponent<RectTransform>().anchoredPosition = courseTextAnchoredPosition;
				
				button.transform.FindChild("TitleText").GetComponent<RectTransform>().sizeDelta = titleTextsizeDelta;
				button.transform.FindChild("DateText").GetComponent<RectTransform>().sizeDelta = dateTextsizeDelta;
				button.transform.FindChild("GolfCourseText").GetComponent<RectTransform>().sizeDelta = golfCourseTextsizeDelta;
				button.transform.FindChild("CourseText").GetComponent<RectTransform>().sizeDelta = courseTextsizeDelta;

				//Textを変更する
				var dic = inviteList[index] as Dictionary<string, object>;
				// The same refill as in the edit branch, so text fitted to the narrower fields is
				// redone for the wider ones.
				button.transform.FindChild("DateText").GetComponent<Text>().text = dic["play_date"].ToString();
				button.transform.FindChild("TitleText").GetComponent<Text>().text = Util.FitString(dic["event_name"].ToString(), button.transform.FindChild("TitleText"));
				button.transform.FindChild("GolfCourseText").GetComponent<Text>().text = Util.FitString(DBUtil.GetGolfCourseName(dic["golf_course_id"].ToString()), button.transform.FindChild("GolfCourseText"));
				//コースを調べる
				string courseStr = string.Empty;
				//ゴルフ場名から検索
				try
				{
					courseStr = DBUtil.GetCourseName(dic["golf_course_id"].ToString(), dic["out_course_id"].ToString()) +
						"x" + DBUtil.GetCourseName(dic["golf_course_id"].ToString(), dic["in_course_id"].ToString());
				}
				catch (Exception e)
				{
					//何もしない
					courseStr = string.Empty;
				}
				button.transform.FindChild("CourseText").GetComponent<Text>().text = Util.FitString(courseStr, button.transform.FindChild("CourseText"));
			}
			index++;
		}
	}

	/// <summary>
	/// 更新ボタンを押したとき.
	/// </summary>
	public void OnClickUpdate()
	{
		//通信中
		Popup.StartIndicator();
		//リストを削除する
		foreach (Transform n in GameObject.Find("Scroll_List").transform)
		{
			// The same clear-and-fetch as Start, but the indicator starts before the rows are
			// cleared and no page tracking is sent.
			Destroy(n.gameObject);
		}
		//リストの親の大きさを変える
		RectTransform parentRect = GameObject.Find("Scroll_List").GetComponent<RectTransform>();
		parentRect.sizeDelta = new Vector2(GameObject.Find("Scroll_List").GetComponent<RectTransform>().sizeDelta.x, 0);
		//リスト取得
		IDictionary hash = new Hashtable()
		{
			{
				"mem_no", OwnerData.MemberID
			},
			{
				"device_id", Util.GetDeviceID()
			},
			{
				"list_type", 1
			},
		};
		
		// The response goes through ListRoundSuccess, which relocks every row and builds the rows
		// from the current isEdit; the update button is disabled in edit mode, so isEdit is
		// normally false here.
		API.ListRound(this,
		              hash,
		              ListRoundMaintenance,
		              ListRoundNetworkDisable,
		              ListRoundTimeout,
		              ListRoundSuccess,
		              ListRoundFail);
	}

	/// <summary>
	/// 戻るボタンのクリック.
	/// </summary>
	public void OnClickReturn()
	{
		//戻り処理
		if(inviteList == null || inviteList.Count == 0)
		{
			//リストなし
			RoundSelect.ShowInvitationIcon = false;
		} else {
			//リストあり
			RoundSelect.ShowInvitationIcon = true;
		}
		// Before going back, tells RoundSelect whether any entries were loaded; a list that was
		// never fetched (null) counts as empty.
		Shutter.BackPrevScene("RoundSelect");
	}
}
