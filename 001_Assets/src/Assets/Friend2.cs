/*
 * Shows the player's friend list from a JSON cache in persistent storage, merged with changes
 * fetched from the server. Start loads the cache and requests the list. ListFriendSuccess merges
 * the reply into the cache file, and SortFriendData sorts the merged list, clears the scroll view
 * and raises setFriendFlg so that Update builds rows a few per frame through SetFriend.
 * startIndex, skipCount and isLock are shared by these steps and by the lock, delete and edit
 * handlers: click handlers hold list positions, while lock state is kept per visible row. Deleting
 * a friend sends one flagged entry to the server and rebuilds the rows from the merged reply.
 */
using MiniJSON;
using System;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// フレンド一覧画面
/// </summary>
public class Friend2 : MonoBehaviour
{
	// Inspecterで紐づけるためのPublic変数として定義
	public GameObject addButtonPrefub;
	public GameObject lightGrayButtonPrefub;
	public GameObject grayButtonPrefub;
	/// <summary>
	/// OnClickLock shows index 0 on the lock button while a row is locked and index 1 while it is
	/// unlocked.
	/// </summary>
	public Sprite[] LOCK_IMAGE;

	/**
	 * 設定情報のうちメンバー設定で設定したいIndexを待ち受けます
	 */
	static int memberIndex = -1;

	/**
	 * 遷移元情報
	 */
	static string prevScene = string.Empty;

	/**
	 * メンバー設定で設定したいIndexを待ち受けます
	 */
	public static int MemberIndex
	{
		// Write-only, so another scene sets it before this one loads; OnClickFriend only uses it
		// when it is above zero.
		set { memberIndex = value; }
	}

	/**
	 * 遷移元情報
	 */
	public static string PrevScene
	{
		// Static so the value survives the scene load. When it equals "MemberSetting", friends
		// already in MemberSetting.FriendID get no row, and tapping a friend returns to that
		// scene.
		set { prevScene = value; }
	}

	/// <summary>
	/// Merged friend entries, each a Dictionary&lt;string, object&gt; from the JSON. Click handlers
	/// index into this list, so rows must be rebuilt whenever it is reordered.
	/// </summary>
	private List<object> margeFriendList = new List<object>();
	private GameObject listHeader;
	/// <summary>
	/// While this is true, Update keeps calling SetFriend; SetFriend clears it once startIndex
	/// passes the end of the list.
	/// </summary>
	private bool setFriendFlg;
	/// <summary>
	/// 0 sorts by name, 1 by play count, and any other value by play date.
	/// </summary>
	private int sortPattern;
	/// <summary>
	/// 0 shows everyone, 1 only entries whose player_id has at least 9 characters, and 2 only
	/// shorter ones.
	/// </summary>
	private int viewPattern;
	/// <summary>
	/// Decides whether lock buttons are shown on newly built rows.
	/// </summary>
	private bool isEdit;

	private List<object> allFriendList = new List<object>();
	private List<object> memberFriendList = new List<object>();
	private List<object> notMemberFriendList = new List<object>();
	/// <summary>
	/// Lock state per visible row, not per list entry. SortFriendData sizes it to the list length,
	/// which always fits because rows never outnumber entries.
	/// </summary>
	private bool[] isLock = new bool[0];
	/// <summary>
	/// Position in margeFriendList of the next entry SetFriend will handle.
	/// </summary>
	private int startIndex;
	/// <summary>
	/// Entries skipped so far; startIndex minus skipCount gives the visible row number, which is
	/// used for the stripe colour and for isLock.
	/// </summary>
	private int skipCount;

	// Startメソッドはインスタンス生成時に自動的に呼ばれます
	private void Start()
	{
		setFriendFlg = false;

		//デモ：Scroll_ListのChildrenを全削除
		foreach (Transform childTransform in GameObject.Find("Scroll_List").transform)
		{
			// Clears rows left in the scene before any data arrives.
			Destroy(childTransform.gameObject);
		}

		listHeader = GameObject.Find("ListTitleText");
		// Shows a zero count until the server reply has been merged and sorted.
		listHeader.GetComponent<Text>().text = "フレンド(0/300)";

		// ローカルデータ取得
		IDictionary requestParams = new System.Collections.Hashtable()
		{
			{ "mem_no", OwnerData.MemberID },
			{ "device_id", Util.GetDeviceID() }
		};

		margeFriendList = LoadFriendList();
		string updateTime = LoadFriendListGetTime();
		// The cached fetch time is sent only when the cache holds entries; with no file or an
		// empty list, the request carries no update field.
		if (!string.IsNullOrEmpty(updateTime) && margeFriendList.Count != 0)
		{
			requestParams.Add("update", updateTime);
		}

		// The indicator stays up until SetFriend finishes the last row.
		Popup.StartIndicator();

		API.ListFriend(
			monoBehaviour: this,
			sendData: requestParams,
			maintenanceDelegate: Maintenance,
			networkDisableDelegate: NetworkDisable,
			timeoutDelegate: Timeout,
			doneDelegate: ListFriendSuccess,
			failDelegate: Fail
		);
	}

	// 更新処理
	private void Update()
	{
		if (setFriendFlg)
		{
			// Handles at most ten entries per frame, so a list of 300 takes about 30 frames rather
			// than stalling one. The inner check stops early once SetFriend clears the flag.
			for (int i = 0; i < 10; i++)
			{
				if (setFriendFlg)
				{
					SetFriend();
				}
				else
				{
					break;
				}
			}
		}
	}

	/// <summary>
	/// リストに詳細を格納します
	/// </summary>
	private void SetFriend()
	{
		//リストの数だけリストの生成をする
		if (margeFriendList.Count <= startIndex)
		{
			// Every entry has been handled, so the build ends and the indicator is stopped.
			setFriendFlg = false;
			Popup.StopIndicator();
			return;
		}

		Dictionary<string, object> friendData = margeFriendList[startIndex] as Dictionary<string, object>;
		// When a member is being chosen, friends found in MemberSetting.FriendID at an index above
		// zero are counted as skipped and get no row.
		if (prevScene == "MemberSetting" &&
			Array.IndexOf(MemberSetting.FriendID, friendData["friend_no"].ToString()) > 0)
		{
			startIndex++;
			skipCount++;
			return;
		}

		Transform contentPanel = GameObject.Find("Scroll_List").transform;
		string playerID = friendData["player_id"].ToString();
		GameObject listObject = null;
		// Rows alternate between two prefabs by visible row. The order is swapped when the list
		// has 300 entries, because then no add button sits above the rows.
		if (margeFriendList.Count < 300)
		{
			if ((startIndex - skipCount) % 2 == 0)
			{
				listObject = Instantiate(grayButtonPrefub) as GameObject;
			}
			else
			{
				listObject = Instantiate(lightGrayButtonPrefub) as GameObject;
			}
		}
		else
		{
			if ((startIndex - skipCount) % 2 == 0)
			{
				listObject = Instantiate(lightGrayButtonPrefub) as GameObject;
			}
			else
			{
				listObject = Instantiate(grayButtonPrefub) as GameObject;
			}
		}
		listObject.transform.SetParent(contentPanel, false);

		listObject.transform.FindChild("NameText").GetComponent<Text>().text = friendData["friend_name"].ToString();
		// A player_id shorter than 9 characters marks a non-member, which is shown without the
		// member image.
		if (playerID.Length < 9)
		{
			listObject.transform.FindChild("IDText").GetComponent<Text>().text = "[ID:非会員]";
			listObject.transform.FindChild("MemberImage").GetComponent<Image>().enabled = false;
		}
		else
		{
			string id = string.Empty;
			// Inserts a space before every third character after the first, so "123456789" becomes
			// "123 456 789": i = 3 and i = 6 add the spaces.
			for (int i = 0; i < playerID.Length; i++)
			{
				if (i % 3 == 0 && i != 0)
				{
					id += " ";
				}

				id += playerID[i];
			}

			listObject.transform.FindChild("IDText").GetComponent<Text>().text = "[ID:" + id + "]";
			listObject.transform.FindChild("MemberImage").GetComponent<Image>().enabled = true;
		}

		// The values are copied into locals so that each listener keeps this row's values after
		// startIndex moves on. The lock button gets the visible row; the other buttons get the
		// list position.
		int num = startIndex;
		int row = startIndex - skipCount;
		listObject.transform.GetComponent<Button>().onClick.AddListener(delegate () { OnClickFriend(num); });

		listObject.transform.FindChild("Lock_Button").GetComponent<Button>().onClick.AddListener(delegate () { OnClickLock(row); });
		listObject.transform.FindChild("ListDelet_Button").GetComponent<Button>().onClick.AddListener(delegate () { OnClickDelete(num); });
		listObject.transform.FindChild("ListEdit_Button").GetComponent<Button>().onClick.AddListener(delegate () { OnClickFriendEdit(num); });

		//鍵ボタン
		listObject.transform.FindChild("Lock_Button").gameObject.SetActive(isEdit);

		// Rows start locked after a sort, so delete and edit stay hidden until the lock is
		// toggled.
		bool active = !isLock[startIndex - skipCount];
		//削除ボタン
		listObject.transform.FindChild("ListDelet_Button").gameObject.SetActive(active);
		//編集ボタン
		listObject.transform.FindChild("ListEdit_Button").gameObject.SetActive(active);

		// Each row is built before it is filtered. A row that fails the view filter is destroyed
		// and counted as skipped, so the next row keeps the right stripe colour and isLock slot.
		switch (viewPattern)
		{
			case 0:
				//何もしない
				startIndex++;
				break;
			case 1:
				//会員のみ
				if (playerID.Length < 9)
				{
					Destroy(listObject);
					startIndex++;
					skipCount++;
					return;
				}
				startIndex++;
				break;
			case 2:
				//非会員のみ
				if (playerID.Length >= 9)
				{
					Destroy(listObject);
					startIndex++;
					skipCount++;
					return;
				}
				startIndex++;
				break;
			default:
				break;
		}
	}

	/// <summary>
	/// フレンドリストのソートをします
	/// </summary>
	private void SortFriendData()
	{
		// SetFriend stops this indicator when the last row is built.
		Popup.StartIndicator();

		//デモ：Scroll_ListのChildrenを全削除
		foreach (Transform childTransform in GameObject.Find("Scroll_List").transform)
		{
			Destroy(childTransform.gameObject);
		}

		GameObject.Find("ListTitleText").GetComponent<Text>().text = "フレンド(" + margeFriendList.Count.ToString() + "/300)";

		// Every row starts locked, and the array is sized to the whole list so any visible row
		// number fits.
		isLock = new bool[margeFriendList.Count];
		for (int i = 0; i < isLock.Length; i++)
		{
			isLock[i] = true;
		}

		switch (sortPattern)
		{
			case 0:
				// Sorts in place. Positions change, which is why the rows are rebuilt afterwards.
				margeFriendList.Sort(new NameComparer());
				break;
			case 1:
				margeFriendList.Sort(new PlayCountComparer());
				break;
			default:
				margeFriendList.Sort(new PlayDateComparer());
				break;
		}

		// Rewinds the incremental build so Update starts creating rows on the next frame.
		startIndex = 0;
		skipCount = 0;

		setFriendFlg = true;

		Transform contentPanel = GameObject.Find("Scroll_List").transform;

		// The add button is created here, before any row, so it is the first child of the list;
		// OnClickLock's row counting relies on this.
		if (margeFriendList.Count < 300)
		{
			GameObject listObject = Instantiate(addButtonPrefub) as GameObject;
			listObject.transform.SetParent(contentPanel, false);

			listObject.transform.GetComponent<Button>().onClick.AddListener(delegate () { AddFriend(); });
		}
	}

	private void AddFriend()
	{
		// The same 300 limit that hides the add button.
		if (margeFriendList.Count >= 300)
		{
			Popup.PopupMessageBox("登録人数が上限に達しています。"
				+ Environment.NewLine
				+ "これ以上登録することはできません。");
			return;
		}

		// false puts FriendEntry in new-entry mode; OnClickFriendEdit sets it to true for editing.
		FriendEntry.UpdateFlg = false;
		Shutter.GoNextScene("FriendEntry");
	}

	/// <summary>
	/// メンテナンスの場合に「メンテナンス中」の表示をします
	/// </summary>
	private void Maintenance()
	{
		Popup.PopupMessageBox("ただいまサーバーメンテナンス中です。"
			+ Environment.NewLine
			+ "ご不便をおかけいたしますが再開までもうしばらくお待ちください。");
	}

	/// <summary>
	/// ネットワークが切断されている場合に「ネットワーク切断中」の表示をします
	/// </summary>
	private void NetworkDisable()
	{
		Popup.PopupMessageBox("通信エラーが発生しました。"
			+ Environment.NewLine
			+ "通信環境の良いところで再度アクセスしてください。");
	}

	/// <summary>
	/// タイムアウトの場合に「タイムアウトエラー」の表示をします
	/// </summary>
	private void Timeout()
	{
		Popup.PopupMessageBox("タイムアウトエラーが発生しました。"
			+ Environment.NewLine
			+ "通信環境の良いところで再度アクセスしてください。");
	}

	private void Fail(WWW www)
	{
		string responseCode = string.Empty;
		try
		{
			// 正常な場合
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

		// The codes below are matched as substrings of this text, in the order written; for
		// "HTTP/1.1 404 Not Found" the 404 branch is taken.
		Debug.Log("FriendEntryResponseCode:" + responseCode);

		// パラメーター不正
		if (responseCode.Contains("400"))
		{
			Popup.PopupMessageBox("システムエラーです。");
		}
		// OTP認証エラー
		else if (responseCode.Contains("401") ||
			responseCode.Contains("No authentication challenges found"))
		{
			// Util.GoFirstScene is handed to the popup as its follow-up action.
			Popup.PopupMessageBox("データは引継がれました。", Util.GoFirstScene);
		}
		// APIURI指定ミス
		else if (responseCode.Contains("404"))
		{
			Popup.PopupMessageBox("通信エラーが発生しました。"
				+ Environment.NewLine
				+ "通信環境の良いところで再度アクセスしてください。");
		}
		// NGワード
		else if (responseCode.Contains("405"))
		{
			Popup.PopupMessageBox("NGワードです。");
		}
		// データなし
		else if (responseCode.Contains("406"))
		{
			Popup.PopupMessageBox("データがありません。");
		}
		// エラー
		else
		{
			Popup.PopupMessageBox("通信エラーが発生しました。"
				+ Environment.NewLine
				+ "通信環境の良いところで再度アクセスしてください。");
		}
	}

	private void ListFriendSuccess(WWW www)
	{
		Dictionary<string, object> response = Json.Deserialize(www.text) as Dictionary<string, object>;
		// A null value makes ToString throw; the catch logs that key as null.
		foreach (string key in response.Keys)
		{
			try
			{
				Debug.Log("[ListFriend] " + key + " -> " + response[key].ToString());
			}
			catch (NullReferenceException)
			{
				Debug.Log("[ListFriend] " + key + " -> null");
			}
		}

		if (!response.ContainsKey("result"))
		{
			Debug.LogError("ListFriendでresultが返ってないよ！");
			Popup.PopupMessageBox(
				"サーバーから正しく値を取得できませんでした。"
				+ Environment.NewLine
				+ "何度も続くようであれば開発元に連絡してください。");
			return;
		}
		// The parsed value is not compared any further, so any integer result goes on to the
		// merge.
		int result = -1;
		if (!int.TryParse(response["result"].ToString(), out result))
		{
			Debug.LogError("ListFriendでresultの変換に失敗したよ！[" + response["result"] + "]");
			Popup.PopupMessageBox(
				"サーバーから正しく値を取得できませんでした。"
				+ Environment.NewLine
				+ "何度も続くようであれば開発元に連絡してください。");
			return;
		}

		// The reply is merged into the cache file before the list is sorted and the rows are
		// rebuilt.
		margeFriendList = SaveFriendList(response["friend_list"] as List<object>);
		SortFriendData();
	}

	// フレンド情報を保存します
	private List<object> SaveFriendList(List<object> newFriendList)
	{
		// An empty reply returns the cache and leaves the file untouched, so the stored fetch time
		// stays as it was.
		if (newFriendList.Count <= 0)
		{
			Debug.Log("新規に保存する必要はない");
			return LoadFriendList();
		}

		List<object> friendList = LoadFriendList();

		for (int i = 0; i < newFriendList.Count; i++)
		{
			bool add = true;
			bool delete = false;
			Dictionary<string, object> newFriendData = newFriendList[i] as Dictionary<string, object>;
			// New entries with an empty name are ignored.
			if (string.IsNullOrEmpty(newFriendData["friend_name"].ToString()))
			{
				continue;
			}

			// Matches entries by friend_no: an update replaces the cached entry in place, and a
			// del_flg of "1" removes it. For a cache of A and B and a reply holding B with del_flg
			// "1" plus a new C, the result is A and C.
			for (int j = 0; j < friendList.Count; j++)
			{
				Dictionary<string, object> friendData = friendList[j] as Dictionary<string, object>;
				// A cached entry with an empty name is dropped. The break ends the scan for the
				// current new entry, which is then appended unless it is flagged as deleted.
				if (string.IsNullOrEmpty(friendData["friend_name"].ToString()))
				{
					friendList.RemoveAt(j);
					break;
				}

				if (newFriendData["friend_no"].ToString() == friendData["friend_no"].ToString())
				{
					if (newFriendData["del_flg"].ToString() != "1")
					{
						friendList[j] = newFriendData;
						add = false;
					}
					else
					{
						friendList.RemoveAt(j);
						delete = true;
					}
					break;
				}
			}

			// Entries flagged as deleted are never appended, even when they were not in the cache.
			if (add && !delete && newFriendData["del_flg"].ToString() != "1")
			{
				friendList.Add(newFriendData);
			}
		}

		Dictionary<string, object> saveData = new Dictionary<string, object>();
		// Local time of this save; Start sends it back as update on the next visit.
		saveData["friend_list_get_time"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
		saveData["friend_list"] = friendList;
		string friendDataJson = Json.Serialize(saveData);

		string filePath = Application.persistentDataPath + "/FriendData.json";
		try
		{
			// Overwrites the whole file with the merged list and the new time.
			using (StreamWriter sw = new StreamWriter(filePath, false, Encoding.UTF8))
			{
				sw.Write(friendDataJson);
			}
		}
		catch (Exception)
		{
			// The merged list is still returned and shown even though the write failed.
			Popup.PopupMessageBox("フレンドファイルの書き込みに失敗しました。");
			return friendList;
		}

		return friendList;
	}

	// フレンドリストを取得します
	private List<object> LoadFriendList()
	{
		string filePath = Application.persistentDataPath + "/FriendData.json";
		// No file yet means there are no cached friends.
		if (!File.Exists(filePath))
		{
			return new List<object>();
		}

		string friendDataJson = string.Empty;
		try
		{
			using (StreamReader sr = new StreamReader(filePath, Encoding.UTF8))
			{
				friendDataJson = sr.ReadToEnd();
			}
		}
		catch (Exception)
		{
			Debug.Log("friendList失敗");
			Popup.PopupMessageBox("フレンドファイルの読み込みに失敗しました。");
			return new List<object>();
		}

		Dictionary<string, object> friendData = Json.Deserialize(friendDataJson) as Dictionary<string, object>;
		// Returns the stored friend_list; LoadFriendListGetTime reads the time field separately.
		return friendData["friend_list"] as List<object>;
	}

	// フレンド取得時刻を取得します
	private string LoadFriendListGetTime()
	{
		string filePath = Application.persistentDataPath + "/FriendData.json";
		if (!File.Exists(filePath))
		{
			return string.Empty;
		}

		string friendDataJson = string.Empty;
		try
		{
			using (StreamReader sr = new StreamReader(filePath, Encoding.GetEncoding("UTF-8")))
			{
				friendDataJson = sr.ReadToEnd();
			}
		}
		catch (Exception)
		{
			Debug.Log("getTime失敗");
			Popup.PopupMessageBox("フレンドファイルの読み込みに失敗しました。");
			return string.Empty;
		}

		Dictionary<string, object> friendData = Json.Deserialize(friendDataJson) as Dictionary<string, object>;
		// Returns the time string as SaveFriendList wrote it.
		return friendData["friend_list_get_time"].ToString();
	}

	// フレンドをタップしたときの挙動
	private void OnClickFriend(int index)
	{
		// Taps do nothing unless the screen was opened from member setting.
		if (prevScene == "MemberSetting")
		{
			Dictionary<string, object> friendinfo = margeFriendList[index] as Dictionary<string, object>;
			// Both branches clear prevScene before returning, keeping the name in a local so the
			// return still goes to that scene.
			if (0 < memberIndex)
			{
				MemberSetting.SetMember(friendinfo, memberIndex);
				string prev = prevScene;
				prevScene = string.Empty;
				Shutter.BackPrevScene(prev);
			}
			else
			{
				Debug.LogError("MemberIndexが設定されていません。");
				string prev = prevScene;
				prevScene = string.Empty;
				Shutter.BackPrevScene(prev);
			}
		}
	}

	// ロックをタップしたときの挙動
	private void OnClickLock(int i)
	{
		// i is the visible row. The loop below reapplies button state to every row from isLock.
		isLock[i] = !isLock[i];
		Transform contentPanel = GameObject.Find("Scroll_List").transform;
		// j counts only children that have the row buttons. On the add button, the button lookup
		// throws, and the empty catch skips it without advancing j, so j stays equal to the row
		// number.
		int j = 0;
		foreach (Transform childTransform in contentPanel)
		{
			GameObject listObject = childTransform.gameObject;
			try
			{
				//ロック解除
				if (isLock[j])
				{
					listObject.transform.FindChild("ListDelet_Button").gameObject.SetActive(false);
					switch (viewPattern)
					{
						// In the unfiltered view, locked rows keep the edit button only for
						// non-members, as read from the ID text.
						case 0:
							//何もしない
							if (!listObject.transform.FindChild("IDText").GetComponent<Text>().text.Contains("非会員"))
							{
								listObject.transform.FindChild("ListEdit_Button").gameObject.SetActive(false);
							}
							else
							{
								listObject.transform.FindChild("ListEdit_Button").gameObject.SetActive(true);
							}
							break;

						case 1:
							//会員のみ
							listObject.transform.FindChild("ListEdit_Button").gameObject.SetActive(false);
							break;
						case 2:
							//非会員のみ
							listObject.transform.FindChild("ListEdit_Button").gameObject.SetActive(true);
							break;
					}

					listObject.transform.FindChild("Lock_Button").GetComponent<Image>().sprite = LOCK_IMAGE[0];
				}
				//ロックする
				else
				{
					// Unlocked rows show the delete button and hide the edit button.
					listObject.transform.FindChild("ListDelet_Button").gameObject.SetActive(true);
					listObject.transform.FindChild("ListEdit_Button").gameObject.SetActive(false);
					listObject.transform.FindChild("Lock_Button").GetComponent<Image>().sprite = LOCK_IMAGE[1];
				}
				j++;
			}
			catch (Exception)
			{
			}
		}
	}

	// 削除をクリックしたときの挙動
	private void OnClickDelete(int i)
	{
		// SetFriend stops this indicator after DeleteSuccess rebuilds the rows.
		Popup.StartIndicator();
		Debug.Log("OnClickList:" + i.ToString());
		Dictionary<string, object> friend = margeFriendList[i] as Dictionary<string, object>;
		foreach (string key in friend.Keys)
		{
			Debug.Log(key + " -> " + friend[key]);
		}
		// The deletion is sent as a one-entry friend_list with del_flg "1" and star "0", copying
		// friend_no, mem_no and friend_name from the entry.
		List<object> friendJson = new List<object>();
		Dictionary<string, object> friendStr = new Dictionary<string, object>();
		friendStr["friend_no"] = friend["friend_no"].ToString();
		friendStr["mem_no"] = friend["mem_no"].ToString();
		friendStr["friend_name"] = friend["friend_name"].ToString();
		friendStr["star"] = "0";
		friendStr["del_flg"] = "1";
		friendJson.Add(friendStr);
		IDictionary updateParams = new System.Collections.Hashtable()
		{
			{ "mem_no", OwnerData.MemberID },
			{ "device_id", Util.GetDeviceID() },
			{ "friend_list", friendJson }
		};

		API.UpdateFriendJson(
			monoBehaviour: this,
			sendData: updateParams,
			maintenanceDelegate: Maintenance,
			networkDisableDelegate: NetworkDisable,
			timeoutDelegate: Timeout,
			doneDelegate: DeleteSuccess,
			failDelegate: Fail
		);
	}

	// 削除成功メソッド
	private void DeleteSuccess(WWW www)
	{
		Dictionary<string, object> response = Json.Deserialize(www.text) as Dictionary<string, object>;
		foreach (string key in response.Keys)
		{
			try
			{
				// A nested list's ToString contains "List" in its type name, so its entries are
				// logged field by field.
				if (response[key].ToString().Contains("List"))
				{
					List<object> jsonList = response[key] as List<object>;
					foreach (object check in jsonList)
					{
						Dictionary<string, object> friend = check as Dictionary<string, object>;
						foreach (string closeKey in friend.Keys)
						{
							Debug.Log("[UpdateFriend][" + key + "]" + closeKey + " -> " + friend[closeKey].ToString());
						}
					}
				}
				Debug.Log("[UpdateFriend] " + key + " -> " + response[key].ToString());
			}
			catch (NullReferenceException)
			{
				Debug.Log("[UpdateFriend] " + key + " -> null");
			}
		}

		if (!response.ContainsKey("result"))
		{
			Debug.LogError("UpdateFriendでresultが返ってないよ！");
			Popup.PopupMessageBox(
				"サーバーから正しく値を取得できませんでした。"
				+ Environment.NewLine
				+ "何度も続くようであれば開発元に連絡してください。");
			return;
		}
		int result = -1;
		if (!int.TryParse(response["result"].ToString(), out result))
		{
			Debug.LogError("UpdateFriendでresultの変換に失敗したよ！[" + response["result"] + "]");
			Popup.PopupMessageBox(
				"サーバーから正しく値を取得できませんでした。"
				+ Environment.NewLine
				+ "何度も続くようであれば開発元に連絡してください。");
			return;
		}

		// Merges the reply's friend_list into the cache, which removes the entries the server
		// returned with del_flg "1".
		margeFriendList = SaveFriendList(response["friend_list"] as List<object>);

		// Leaves edit mode so the rebuilt rows hide the lock button.
		isEdit = false;
		GameObject.Find("EditText").GetComponent<Text>().text = "編集";

		foreach (Transform childTransform in GameObject.Find("Scroll_List").transform)
		{
			Destroy(childTransform.gameObject);
		}

		// Rows are rebuilt in the merged list's current order; isLock and the header count are not
		// reset here.
		startIndex = 0;
		skipCount = 0;

		setFriendFlg = true;

		Transform contentPanel = GameObject.Find("Scroll_List").transform;

		if (margeFriendList.Count < 300)
		{
			GameObject listObject = Instantiate(addButtonPrefub) as GameObject;
			listObject.transform.SetParent(contentPanel, false);

			listObject.transform.GetComponent<Button>().onClick.AddListener(delegate () { AddFriend(); });
		}
	}

	// 編集をクリックした場合の挙動
	private void OnClickFriendEdit(int i)
	{
		//編集{Edit}
		FriendEntry.UpdateFlg = true;
		Dictionary<string, object> friendinfo = margeFriendList[i] as Dictionary<string, object>;
		// friend_no must parse as an int, or this throws before the scene changes.
		FriendEntry.FriendNo = int.Parse(friendinfo["friend_no"].ToString());
		FriendEntry.FriendName = friendinfo["friend_name"].ToString();
		Shutter.GoNextScene("FriendEntry");
	}

	// 名前でソート
	private class NameComparer : IComparer<object>
	{
		public int Compare(object data1, object data2)
		{
			Dictionary<string, object> friend1 = data1 as Dictionary<string, object>;
			Dictionary<string, object> friend2 = data2 as Dictionary<string, object>;
			string order1 = friend1["friend_name"].ToString();
			string order2 = friend2["friend_name"].ToString();
			// Culture-sensitive string comparison, in ascending order.
			return order1.CompareTo(order2);
		}
	}

	// player_playcountでソート
	private class PlayCountComparer : IComparer<object>
	{
		public int Compare(object data1, object data2)
		{
			Dictionary<string, object> friend1 = data1 as Dictionary<string, object>;
			Dictionary<string, object> friend2 = data2 as Dictionary<string, object>;
			// Ascending by play count; a non-numeric value throws during the sort.
			int order1 = int.Parse(friend1["play_count"].ToString());
			int order2 = int.Parse(friend2["play_count"].ToString());
			return order1.CompareTo(order2);
		}
	}

	// player_playdateでソート
	private class PlayDateComparer : IComparer<object>
	{
		public int Compare(object data1, object data2)
		{
			Dictionary<string, object> friend1 = data1 as Dictionary<string, object>;
			Dictionary<string, object> friend2 = data2 as Dictionary<string, object>;
			string order1 = friend1["play_date"].ToString();
			string order2 = friend2["play_date"].ToString();
			// Compares the text, so the order is chronological only when all dates share one
			// fixed-width format.
			return order1.CompareTo(order2);
		}
	}
}
