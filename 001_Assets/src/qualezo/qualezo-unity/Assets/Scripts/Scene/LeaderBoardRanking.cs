/*
 * Builds a golf leaderboard screen: it projects the owner's current round to an 18-hole gross,
 * merges that projection into a ranked list fetched from the server (or copied from `LoadedList`
 * in simulation), and draws up to 99 rows in a scroll list. Static fields keep the list, the
 * top/my-rank tab choice and whether the owner's row was already inserted, so scene reloads and
 * tab switches reuse them. `Init` must run before a fresh load so the owner's row is inserted
 * again. Button handlers upload any changed hole scores (or download the current ones) through
 * `API`, copy the response into `RoundData`, save it, and switch scenes.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MiniJSON;

/// <summary>
/// Unity component for the leaderboard scene; `Start` draws the owner's own line at the bottom and
/// begins loading, and `SetLeaderBoard` draws the rows.
/// </summary>
public class LeaderBoardRanking : MonoBehaviour {

	/// <summary>
	/// Height of one row, used for the row offsets, the scroll position and the content size.
	/// </summary>
	private const int CONTENT_HEIGHT = 56;
	/// <summary>
	/// Hole count used for the score loops and when resetting `RoundData` arrays and `UpdateFlg`.
	/// </summary>
	private const int HOLE_MAX = 18;
	/// <summary>
	/// Upper bound on member slots sent in a score upload; the loop also stops at the first empty
	/// member ID.
	/// </summary>
	private const int PLAYER_MAX = 4;

	/// <summary>
	/// Row prefab; each copy must have the children Rank_Text, Name_Text, Score_Text, Gross_Text
	/// and Tee_Image.
	/// </summary>
	public GameObject listBoardPrefub;
	/// <summary>
	/// Indexed by a tee's icon_class divided by 10 minus one, e.g. icon_class "30" picks index 2.
	/// </summary>
	public Sprite[] TEE_IMAGE;
	public Sprite[] LIST_IMAGE; //上から当日トップ・本人・偶数・奇数

	/// <summary>
	/// Working ranking list; null means nothing has been loaded, and it survives scene reloads
	/// because it is static.
	/// </summary>
	private static List<object> leaderBoardList = null;
	/// <summary>
	/// Source rows for simulation; `Start` copies each row out of it so `SetLeaderBoard` edits
	/// never reach these dictionaries.
	/// </summary>
	private static List<object> loadedList = new List<object>();

	/// <summary>
	/// Which tab is shown; static, so the choice survives reloads and is passed on to the next
	/// scene.
	/// </summary>
	private static bool isTopRank = false;
	/// <summary>
	/// True once the owner's row has been sorted in and inserted, so later redraws only look it up
	/// instead of inserting it again.
	/// </summary>
	private static bool wasInputPlayerData = false;

	/// <summary>
	/// Rank rate computed for the owner's row; shown in MyRankText and used to set the scroll
	/// offset.
	/// </summary>
	private static int viewRankRate = 0;

	/// <summary>
	/// Copies the incoming list, but the row dictionaries inside are still shared with the caller.
	/// </summary>
	public static List<object> LoadedList {
		set {
			loadedList = new List<object>(value);
		}
	}

	public static bool IsTopRank {
		set {
			isTopRank = value;
		}
	}

	/// <summary>
	/// A set during simulation is ignored, so simulation keeps control of this flag through
	/// `Start`.
	/// </summary>
	public static bool WasInputPlayerData {
		set {
			//シミュレーションの時は反映しない
			if(RoundData.Status != RoundData.ROUND_STATUS.SIMULATION) {
				// Setting it to false forces the next `SetLeaderBoard` to sort again and insert
				// the owner's row again.
				wasInputPlayerData = value;
			}
		}
	}

	/// <summary>
	/// Resets the shared state, so the next draw starts from an empty list and a fresh insertion.
	/// </summary>
	public static void Init() {
		//Loadeするとき
		wasInputPlayerData = false;

		leaderBoardList = null;
	}

	// Use this for initialization
	void Start () {
		// Destroy is deferred until the end of the frame, so the old rows are gone only after this
		// frame.
		foreach (Transform child in GameObject.Find("Scroll_List").transform) {
			Destroy (child.gameObject);
		}
        GameObject.Find("PlayerCountText").GetComponent<Text>().text = string.Empty;
        GameObject.Find("AverageText").GetComponent<Text>().text = string.Empty;

		// Highlights the button of the active tab and makes the other one white.
		if(isTopRank) {
			GameObject.Find("MyButton").GetComponent<Image>().color = new Color32(255,255,255,255);
			GameObject.Find("TopButton").GetComponent<Image>().color = new Color32(0,191,255,255);
		} else {
			GameObject.Find("MyButton").GetComponent<Image>().color = new Color32(255,100,0,255);
			GameObject.Find("TopButton").GetComponent<Image>().color = new Color32(255,255,255,255);
		}

        //画面下のスコアなどを初期化
        GameObject.Find("MyRankText").GetComponent<Text>().text = "---";
		// Falls back to sprite index 0 when the owner's tee is not in the local tee list.
		Dictionary<string, string>[] arr = DBUtil.GetTeeList(GolfCourseData.GolfCourseID);
		//そもそもTEEIDが登録されてなかった時用
		int icon_class = 0;
		foreach (Dictionary<string, string> tDic in arr) {
			if(tDic ["tee_id"] == RoundData.TeeID [0]) {
				// Throws if icon_class is not numeric; e.g. "20" gives 20 / 10 - 1 = 1.
				icon_class = int.Parse (tDic ["icon_class"]) / 10 - 1;
				break;
			}
		}
		GameObject.Find("MyTeeImage").GetComponent<Image>().sprite = TEE_IMAGE[icon_class];
		GameObject.Find("MyNameText").GetComponent<Text>().text = Util.FitString(OwnerData.Name, GameObject.Find("MyNameText").transform);
		int par = 0;
		int score = 0;
		int play_hole = 0;
		// Only holes with a positive score count as played; unplayed holes hold -1, as the
		// response handlers below store it.
		for(int i = 0 ; i < HOLE_MAX ; i++) {
			int glossScore = RoundData.Score [0, i];
			if(glossScore > 0) {
				par += RoundData.Par [i];
				score += glossScore;
				play_hole++;
			}
		}
		// Over/under par across the played holes only.
		int scoreNum = score - par;
		int ParAll = 0;
		foreach (int par_temp in RoundData.Par) {
			ParAll += par_temp;
		}
		int grossNum = 0;
		if(play_hole == 0) {
			grossNum = ParAll;
		} else {
			// Scales the played holes to 18 holes. Example: 9 holes, par 36, score 40, ParAll 72
			// gives 4 / 9 * 18 = 8, so gross 80 and "+8". Mathf.RoundToInt rounds a .5 to the even
			// neighbour.
			grossNum = Mathf.RoundToInt (scoreNum / (float)play_hole * 18) + ParAll;
		}
		// The display score is derived from the projected gross, so it always matches the gross
		// shown next to it.
		int scoreNumView = grossNum - ParAll;
		string scoreView = string.Empty;
		if(scoreNumView == 0) {
			scoreView = "±0";
		} else if(scoreNumView > 0) {
			scoreView = "+" + scoreNumView.ToString();
		} else {
			scoreView = scoreNumView.ToString();
		}
		GameObject.Find("MyScoreText").GetComponent<Text>().text = scoreView;
		// `SetLeaderBoard` later reads this text back as the owner's gross when it ranks the
		// owner, so it must be set first.
		GameObject.Find("MyGrossText").GetComponent<Text>().text = grossNum.ToString();

		//デバッグシーンじゃなかったら
		if(RoundData.Status != RoundData.ROUND_STATUS.SIMULATION) {
			// Request body identifying the member, the device and the course pair whose
			// leaderboard is wanted.
			IDictionary body;
			body = new Hashtable () {
				{ "mem_no" , OwnerData.MemberID },
				{ "device_id" , Util.GetDeviceID() },
				{ "golf_course_id" , GolfCourseData.GolfCourseID },
				{ "out_course_id" , RoundData.OutCourseID },
				{ "in_course_id" , RoundData.InCourseID }
			};

			Popup.StartIndicator();
			// Passes separate callbacks for maintenance, no network, timeout, success and failure;
			// success goes on to `ListAllLeaderBoardSuccess`.
			API.ListAllLeaderBoard(this, body, Maintenance, NetworkDisable, Timeout, ListAllLeaderBoardSuccess, Fail);
		} else {
			// Simulation builds a fresh list of new dictionaries, so the ranking increments in
			// `SetLeaderBoard` do not pile up in `loadedList` over repeated visits.
			leaderBoardList = new List<object>();
			foreach(var temp in loadedList) {
				Dictionary<string,object> moveData = new Dictionary<string, object>();
				Dictionary<string,object> fromData = temp as Dictionary<string,object>;
				foreach(var key in fromData.Keys) {
					moveData[key] = fromData[key];
				}
				leaderBoardList.Add (moveData);
			}
			// Forces the owner's row to be inserted into the fresh copy.
			wasInputPlayerData = false;
			SetLeaderBoard ();
		}

	}

	/// <summary>
	/// Parses the leaderboard response and redraws; a response without a "result" key or with a
	/// non-integer result stops with a popup and leaves the list as it was.
	/// </summary>
	void ListAllLeaderBoardSuccess(WWW www) {
		Dictionary<string,object> dic = Json.Deserialize (www.text) as Dictionary<string,object>;

		// Logs every key; a null JSON value throws on ToString and is logged as "null" instead.
		foreach(var temp in dic.Keys) {
			try {
				Debug.Log ("[ListAllLeaderBoard] " + temp + " -> " + dic[temp].ToString());
			} catch(System.NullReferenceException) {
				Debug.Log ("[ListAllLeaderBoard] " + temp + " -> null");
			}
		}

		if(!dic.ContainsKey("result")) {
			Debug.LogError ("ListAllLeaderBoardでresultが返ってないよ！");
			Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。" + System.Environment.NewLine + "何度も続くようであれば開発元に連絡してください。", null);
			return;
		}
		int result = -1;
		// Only checks that the result parses as an integer; its value is not tested.
		if(!int.TryParse(dic ["result"].ToString(), out result)) {
			Debug.LogError ("ListAllLeaderBoardでresultの変換に失敗したよ！[" + dic["result"] + "]");
			Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。" + System.Environment.NewLine + "何度も続くようであれば開発元に連絡してください。", null);
			return;
		}

		// If "leaderboard" is not a JSON array the cast gives null, and `SetLeaderBoard` then
		// shows the empty state.
		leaderBoardList = dic ["leaderboard"] as List<object>;

		SetLeaderBoard ();
	}

	void Maintenance() {
		Popup.PopupMessageBox("ただいまサーバーメンテナンス中です。" + System.Environment.NewLine + "ご不便をおかけいたしますが再開までもうしばらくお待ちください。", null);
	}

	void NetworkDisable() {
		Popup.PopupMessageBox("通信エラーが発生しました。" + System.Environment.NewLine + "通信環境の良いところで再度アクセスしてください。", null);
	}

	void Timeout() {
		Popup.PopupMessageBox("タイムアウトエラーが発生しました。" + System.Environment.NewLine + "通信環境の良いところで再度アクセスしてください。", null);
	}

	void Fail (WWW www) {
		string resultCode = string.Empty;
		try {
			if(www.responseHeaders.ContainsKey("STATUS") == true) {
				resultCode = www.responseHeaders["STATUS"];
			} else {
				resultCode = www.responseHeaders["NULL"];
			}
		} catch(System.Exception) {
			resultCode = www.error;
		}
		Debug.Log ("FriendEntryResponseCode:" + resultCode);
		// Substring matching means any text containing "400" takes this branch, so the order of
		// the checks matters.
		if(resultCode.Contains("400")) {
			Popup.PopupMessageBox("システムエラーです。", null);
		} else if(resultCode.Contains("401") || resultCode.Contains("No authentication challenges found")) {
			// This popup also gets a callback, Util.GoFirstScene, unlike the other branches, which
			// pass null.
			Popup.PopupMessageBox("データは引継がれました。", Util.GoFirstScene);
		} else if(resultCode.Contains("404")) {
			Popup.PopupMessageBox("通信エラーが発生しました。" + System.Environment.NewLine + "通信環境の良いところで再度アクセスしてください。", null);
		} else if(resultCode.Contains("405")) {
			Popup.PopupMessageBox("NGワードです。", null);
		} else if(resultCode.Contains("406")) {
			Popup.PopupMessageBox("データがありません。", null);
		} else {
			Popup.PopupMessageBox("通信エラーが発生しました。" + System.Environment.NewLine + "通信環境の良いところで再度アクセスしてください。", null);
		}
	}

	/// <summary>
	/// Rebuilds the visible rows from `leaderBoardList`: on the first pass it sorts, re-ranks and
	/// inserts the owner's row, then picks a window of at most 99 rows, draws them and updates the
	/// count, average and scroll position.
	/// </summary>
	void SetLeaderBoard() {
		foreach (Transform child in GameObject.Find("Scroll_List").transform) {
			Destroy (child.gameObject);
		}
		// Empty state: zero-height content, count "0", average "±0", then the loading indicator is
		// stopped.
		if(leaderBoardList == null) {
			GameObject.Find("Scroll_List").GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
			GameObject.Find("Scroll_List").GetComponent<RectTransform>().sizeDelta = new Vector2(GameObject.Find("Scroll_List").GetComponent<RectTransform>().sizeDelta.x, 0);
			GameObject.Find("PlayerCountText").GetComponent<Text>().text = "0";
			GameObject.Find("AverageText").GetComponent<Text>().text = "±0";
			Popup.StopIndicator();
			return;
		}

		bool hitFlg = false;

		//並び順やら格納の処理
		int myViewRank = 0;
		// The sort, re-rank and insert happen once per load; tab switches take the else branch.
		if(!wasInputPlayerData) {
			viewRankRate = 0;//Clearしておく
			int myRank = 0;
			int myRankRate = 0;
			// Sorts ascending by gross. Ties go first to the current-play row, then to null names,
			// then by the string CompareTo; equal names fall back to member number, with negative
			// numbers last.
			leaderBoardList.Sort( //意味のないように見えるがこうしないとnow_play_dataが毎回違う位置になっちゃう
				delegate (object x, object y) {
					Dictionary<string, object> xCheck = x as Dictionary<string, object>;
					Dictionary<string, object> yCheck = y as Dictionary<string, object>;

					// Every row needs a numeric "gross", or int.Parse throws in the middle of the
					// sort.
					int iX = int.Parse (xCheck ["gross"].ToString ());
					int iY = int.Parse (yCheck ["gross"].ToString ());
					if(iX == iY) {
						//ネームすら登録されてない存在かどうか
						if(xCheck.ContainsKey("now_play_data")) {
							// Two current-play rows count as equal; one current-play row sorts
							// before any row without that key.
							return yCheck.ContainsKey("now_play_data") ? 0 : -1;
						}
						if (yCheck.ContainsKey ("now_play_data")) { //xかyのどちらかが今あるプレイヤー
							return 1;
						}
						// A null name sorts before a named row.
						if(xCheck["mem_name"] == null) {
							//Nameがないとしても詰めておかないといけない
							return yCheck["mem_name"] == null ? 0 : -1;
						}
						if(yCheck["mem_name"] == null) {
							return 1;
						}

						// String.CompareTo(object) uses a culture-sensitive comparison of the
						// current culture.
						int temp = xCheck ["mem_name"].ToString ().CompareTo (yCheck ["mem_name"]);
						if(temp == 0) { //スコアも一緒で名前も一緒だったら
							int memNoX = int.Parse (xCheck ["mem_no"].ToString ());
							int memNoY = int.Parse (yCheck ["mem_no"].ToString ());
							// Among equal names, rows with a negative member number go after rows
							// with a non-negative one, whose numbers sort ascending.
							if(memNoX < 0 && memNoY < 0) {
								return 0;
							}
							if(memNoX < 0) {
								return 1;
							}
							if(memNoY < 0) {
								return -1;
							}
							return memNoX - memNoY;
						}

						//非会員に対する処理
						if(xCheck ["mem_name"].ToString () == "非会員") {
							// This literal name sorts after any other differing name with the same
							// gross.
							return 1;
						}
						if(yCheck ["mem_name"].ToString () == "非会員") {
							return -1;
						}

						return temp;
					}

					// Lower gross ranks first, e.g. 72 before 75.
					return iX - iY;
				}
			);

			// The owner's projected gross as text, compared both as a string and as an integer
			// below.
			string myGross = GameObject.Find("MyGrossText").GetComponent<Text>().text;

			// Drops any leftover current-play row while scanning, then ranks the owner against the
			// remaining rows.
			for(int i = 0 ; i < leaderBoardList.Count ; i++) {
				Dictionary<string, object> temp = leaderBoardList[i] as Dictionary<string, object>;

				// After RemoveAt the next row shifts into index i, so it is re-read here; if the
				// removed row was last, the loop ends.
				if(temp.ContainsKey("now_play_data")) {
					leaderBoardList.RemoveAt(i);
					if(i >= leaderBoardList.Count) {
						break;
					}
					temp = leaderBoardList[i] as Dictionary<string, object>;
				}

				//まだ見つかってなくて
				if(myGross == temp["gross"].ToString() && !hitFlg) {
					//ここだと記録する
					myRank = i + 1;
					// On an equal gross the owner shares that row's ranking_rate; on the first
					// larger gross (the branch below) the owner's rate is simply the position i +
					// 1.
					myRankRate = int.Parse(temp["ranking_rate"].ToString());
					hitFlg = true;
				} else if(int.Parse (myGross) < int.Parse (temp["gross"].ToString()) && !hitFlg) {
					//それまでの値よりも自分の方が大きかったらここだ
					myRank = i + 1;
					myRankRate = i + 1;
					hitFlg = true;
				}

				// From the owner's spot on, every row's ranking moves down one. Rows tied with the
				// owner keep their ranking_rate, and others also move down one. Example: grosses
				// 70/72/72/75 with rates 1/2/2/4 and an owner at 72 give a rank of 2, a rate of 2,
				// and the 75 row becomes 5.
				if(hitFlg) {
					//ここから先のランクを変更する
					(leaderBoardList[i] as Dictionary<string, object>)["ranking"] = int.Parse(temp["ranking"].ToString()) + 1;
					if(temp["gross"].ToString() != myGross) {
						(leaderBoardList[i] as Dictionary<string, object>)["ranking_rate"] = int.Parse(temp["ranking_rate"].ToString()) + 1;
					}
				}
			}
			// No row matched, so the owner (or the sole row if the list was empty) goes last:
			// Count + 1.
			if(myRank == 0) {
				myRank = leaderBoardList.Count + 1;
				myRankRate = leaderBoardList.Count + 1;
			}
			// Saved statically because the else branch on later redraws does not compute it.
			viewRankRate = myRankRate;
			Dictionary<string, object> dic = new Dictionary<string, object>();
			dic.Add("ranking", myRank);
			dic.Add("ranking_rate", myRankRate);
			dic.Add("mem_no", OwnerData.MemberID);
			dic.Add("mem_name", OwnerData.Name);
			dic.Add("tee_id", RoundData.TeeID[0]);
			dic.Add("score", GameObject.Find("MyScoreText").GetComponent<Text>().text);
			dic.Add("gross", GameObject.Find("MyGrossText").GetComponent<Text>().text);
			dic.Add("compe_seq", RoundData.CompeSeq);
			dic.Add("now_play_data", "1");
			// Insertion at myRank - 1 places the owner before any rows tied at the same gross.
			leaderBoardList.Insert (myRank - 1, dic);

			wasInputPlayerData = true; //並び終わり、自分のデータを挿入し終わったら

			myViewRank = myRank - 1;
		} else {
			// Later redraws locate the owner's row by the marker key; if several rows carry it,
			// the last one wins.
			for(int i = 0 ; i < leaderBoardList.Count ; i++) {
				Dictionary<string, object> temp = leaderBoardList[i] as Dictionary<string, object>;
				if(temp.ContainsKey("now_play_data")) {
					myViewRank = i;
				}
			}
		}
		Transform grid = GameObject.Find ("Scroll_List").transform;

		Dictionary<string, string>[] arr = DBUtil.GetTeeList (GolfCourseData.GolfCourseID);

		int scoreAll = 0;

		//51以下だったり 51-98だったり 99越えてたり
		int end = 99;
		// Window selection: the top tab shows the first 99 rows, and a short list is shown whole.
		if(isTopRank) {
			myViewRank = 0;
			end = 99;
		} else if(leaderBoardList.Count < 99) {
			myViewRank = 0;
			end = leaderBoardList.Count;
		} else if(myViewRank < 49) {
			// When the owner is among the first 49 rows, the first 99 rows are shown.
			myViewRank = 0;
			end = 99;
		} else if(myViewRank + 50 > leaderBoardList.Count) {
			end = leaderBoardList.Count;
			myViewRank = end - 99;
		} else {
			// Otherwise the owner sits 49 rows below the top, e.g. index 120 in 200 rows shows
			// rows 71 to 169.
			myViewRank -= 49;
			end = myViewRank + 99;
		}

		// Mathf.Min keeps the loop inside the list when end is 99 but fewer rows exist.
		for(int i = myViewRank ; i < Mathf.Min(end, leaderBoardList.Count) ; i++) {
			Dictionary<string, object> temp = leaderBoardList[i] as Dictionary<string, object>;

			GameObject obj = (GameObject)Instantiate(listBoardPrefub) as GameObject;
			obj.transform.SetParent(grid, false);
			// Rows stack downwards from the window start, e.g. window offset 3 gives y = -168.
			obj.GetComponent<RectTransform>().anchoredPosition = new Vector2(obj.GetComponent<RectTransform>().anchoredPosition.x,
				CONTENT_HEIGHT * (-1 * (i - myViewRank)));

			// The shown rank is ranking_rate, so tied rows show the same number.
			obj.transform.FindChild("Rank_Text").GetComponent<Text>().text = temp["ranking_rate"].ToString();

			// A null name shows an empty name, fitted by Util.FitString like any other name.
			if(temp["mem_name"] == null) {
				obj.transform.FindChild("Name_Text").GetComponent<Text>().text = Util.FitString(string.Empty, obj.transform.FindChild("Name_Text").transform);
			} else {
				obj.transform.FindChild("Name_Text").GetComponent<Text>().text = Util.FitString(temp["mem_name"].ToString(), obj.transform.FindChild("Name_Text").transform);
			}

			obj.transform.FindChild("Rank_Text").GetComponent<Text>().font = FontChecker.ReturnMatchFont(obj.transform.FindChild("Rank_Text").GetComponent<Text>());
			obj.transform.FindChild("Name_Text").GetComponent<Text>().font = FontChecker.ReturnMatchFont(obj.transform.FindChild("Name_Text").GetComponent<Text>());
			obj.transform.FindChild("Score_Text").GetComponent<Text>().font = FontChecker.ReturnMatchFont(obj.transform.FindChild("Score_Text").GetComponent<Text>());

			// A missing or non-numeric score is shown as "±0" and adds 0 to the average.
			int intNum = 0;
			try {
				intNum = int.Parse(temp["score"].ToString());
			} catch(System.Exception) {
				intNum = 0;
			}
			if(intNum == 0) {
				obj.transform.FindChild("Score_Text").GetComponent<Text>().text = "±" + intNum.ToString();
			} else if(intNum > 0) {
				obj.transform.FindChild("Score_Text").GetComponent<Text>().text = "+" + intNum.ToString();
			} else {
				obj.transform.FindChild("Score_Text").GetComponent<Text>().text = intNum.ToString();
			}
			scoreAll += intNum;

			obj.transform.FindChild("Gross_Text").GetComponent<Text>().text = temp["gross"].ToString();
			obj.transform.FindChild("Gross_Text").GetComponent<Text>().font = FontChecker.ReturnMatchFont(obj.transform.FindChild("Gross_Text").GetComponent<Text>());

			// Same tee icon lookup as in `Start`, with index 0 when the row's tee is unknown.
			int icon_class = 0;
			foreach (Dictionary<string, string> tDic in arr) {
				if(tDic ["tee_id"] == temp["tee_id"].ToString()) {
					icon_class = int.Parse (tDic ["icon_class"]) / 10 - 1;
					break;
				}
			}
			obj.transform.FindChild("Tee_Image").GetComponent<Image>().sprite = TEE_IMAGE[icon_class];

			//見えてる
			if(isTopRank && temp["ranking_rate"].ToString() == "1") {
				// On the top tab the first-place rows use the first sprite, even when one of them
				// is the owner's.
				obj.GetComponent<Image>().sprite = LIST_IMAGE[0];
			} else if(temp["mem_no"].ToString() == OwnerData.MemberID) {
				// The owner's own rows: the current-play row uses sprite 1, and any other row with
				// the owner's member number uses sprite 4; a row without the marker key throws and
				// lands on sprite 4 too.
				try {
					string temp_np = temp["now_play_data"].ToString();
					if(temp_np == "1") {
						obj.GetComponent<Image>().sprite = LIST_IMAGE[1];
					} else {
						obj.GetComponent<Image>().sprite = LIST_IMAGE[4];
					}
				} catch(System.Exception) {
					obj.GetComponent<Image>().sprite = LIST_IMAGE[4];
				}
			} else {
				// Other rows alternate sprites by list index, not by window offset.
				if(i%2 == 0) {
					obj.GetComponent<Image>().sprite = LIST_IMAGE[2];
				} else {
					obj.GetComponent<Image>().sprite = LIST_IMAGE[3];
				}
			}
		}

		// The top tab scrolls to the very top.
		if(isTopRank) {
			GameObject.Find("MyRankText").GetComponent<Text>().text = viewRankRate.ToString();
			GameObject.Find ("Scroll_List").GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
		} else {
			int viewPlayer = 0;
			//viewRanking用のものが見つかったら終了
			for(int i = 0 ; i < leaderBoardList.Count ; i++) {
				Dictionary<string, object> temp = leaderBoardList[i] as Dictionary<string, object>;
				if(temp["mem_no"].ToString() == OwnerData.MemberID && temp.ContainsKey("now_play_data")) {
					viewPlayer = i + 1;
					break;
				}
			}
			// Scroll offset is the owner's rank rate minus the window start, in rows, e.g. rate
			// 121 and start 71 scroll by 56 * 49 = 2744.
			GameObject.Find("MyRankText").GetComponent<Text>().text = viewRankRate.ToString();
			//表示されてることを考慮する
			GameObject.Find ("Scroll_List").GetComponent<RectTransform>().anchoredPosition = new Vector2(0,
				CONTENT_HEIGHT * ((viewRankRate - 1) - myViewRank));
		}

		// The content height covers only the drawn rows.
		GameObject.Find("Scroll_List").GetComponent<RectTransform>().sizeDelta = new Vector2(GameObject.Find("Scroll_List").GetComponent<RectTransform>().sizeDelta.x,
			CONTENT_HEIGHT * Mathf.Min(end - myViewRank, leaderBoardList.Count));

		// The player count is the number of drawn rows, at most 99, not the whole list length.
		GameObject.Find("PlayerCountText").GetComponent<Text>().text = Mathf.Min(end - myViewRank, leaderBoardList.Count).ToString();
		// Average score over the drawn rows, rounded, then shown with a sign.
		scoreAll = Mathf.RoundToInt (scoreAll / (float)Mathf.Min(end - myViewRank, leaderBoardList.Count));
		string scoreText = string.Empty;
		if(scoreAll == 0) {
			scoreText = "±0";
		} else if(scoreAll > 0) {
			scoreText = "+" + scoreAll.ToString();
		} else {
			scoreText = scoreAll.ToString();
		}
		GameObject.Find("AverageText").GetComponent<Text>().text = scoreText;

		Popup.StopIndicator();
	}

	/// <summary>
	/// Switches to the top tab and redraws from the list already loaded, without a network call.
	/// </summary>
	public void OnClickTopRank() {
		isTopRank = true;

		GameObject.Find("MyButton").GetComponent<Image>().color = new Color32(255,255,255,255);
		GameObject.Find("TopButton").GetComponent<Image>().color = new Color32(0,191,255,255);

		SetLeaderBoard ();
	}

	/// <summary>
	/// Switches to the my-rank tab and redraws from the list already loaded.
	/// </summary>
	public void OnClickMyRank() {
		isTopRank = false;

		GameObject.Find("MyButton").GetComponent<Image>().color = new Color32(255,100,0,255);
		GameObject.Find("TopButton").GetComponent<Image>().color = new Color32(255,255,255,255);

		SetLeaderBoard ();
	}

	/// <summary>
	/// Leaves for the LeaderBoard scene. Unsent hole changes are uploaded first; with none, the
	/// current scores are downloaded; simulation just switches scenes.
	/// </summary>
	public void OnClickEvent() {
		//デバッグ状態の時
		if(RoundData.Status == RoundData.ROUND_STATUS.SIMULATION) {
			// Passes the current tab choice on to the next scene.
			LeaderBoard.IsTopRank = isTopRank;
			Shutter.ChangeScene("LeaderBoard");
			return;
		}

		//もし、スコア入力してたら入力して、そうじゃなかったら普通に進めば良いと思われる
		if(System.Array.IndexOf(RoundData.UpdateFlg, true) >= 0) {
			// Upload payload: one entry per filled member slot, each holding only the holes
			// flagged in `UpdateFlg`.
			Popup.StartIndicator();

			List<object> member_list = new List<object>();
			// Stops at the first empty member ID, so the slots after a gap are not sent.
			for(int i = 0 ; i < PLAYER_MAX ; i++) {
				if(string.IsNullOrEmpty(RoundData.MemberID[i])) {
					break;
				}
				Dictionary<string,object> dic = new Dictionary<string,object>();
				// Hole keys are one-based strings, e.g. hole index 0 becomes "1".
				for(int j = 0 ; j < RoundData.UpdateFlg.Length ; j++) {
					if(RoundData.UpdateFlg[j]) {
						IDictionary score_list = new Hashtable () {
							{ "point" , RoundData.Point[i,j] }
						};
						// Unentered holes are -1 locally; when the owner holds the input flag for
						// the hole it is sent as 0, and the response handlers turn 0 back into -1.
						if(RoundData.ScoreInputFlg[i,j] == OwnerData.MemberID && RoundData.Score[i,j] == -1) {
							score_list.Add("score", 0);
						} else {
							score_list.Add("score", RoundData.Score[i,j]);
						}

						// With other players' putts enabled, "pat" is sent only for holes the
						// owner entered; otherwise -1 is sent for holes with no input flag, "0",
						// or the owner's flag.
						if(RoundData.InputOtherPuttFlg) {
							if(RoundData.ScoreInputFlg[i,j] == OwnerData.MemberID) {
								score_list.Add("pat", RoundData.Putt[i,j]);
							}
						} else if(string.IsNullOrEmpty(RoundData.ScoreInputFlg[i,j]) || RoundData.ScoreInputFlg[i,j] == OwnerData.MemberID || RoundData.ScoreInputFlg[i,j] == "0") {
							score_list.Add("pat", -1);
						}
						//itemデータを入れるのはownerさんだけ
						if(i == 0) {
							// Item statistics are sent only for member slot 0.
							if(!string.IsNullOrEmpty(RoundData.FairClass[j])) {
								score_list.Add("fair_class", RoundData.FairClass[j]);
							}
							if(!string.IsNullOrEmpty(RoundData.TeeOffClubClass[j])) {
								score_list.Add ("tee_off_club_class", RoundData.TeeOffClubClass[j]);
							}
							score_list.Add ("guard_bunker_flg", RoundData.GuardBunkerFlg[j] ? "1" : "0");
							score_list.Add("penalty_count", RoundData.PenaltyCount[j].ToString());
							score_list.Add("ob_count", RoundData.OBCount[j].ToString());
							score_list.Add("dr_yds", RoundData.DrYds[j].ToString());
							score_list.Add("near_yds", RoundData.NearYds[j].ToString());
							//パーオン
							string par_on_flg = "0";
							// Par-on when par minus strokes to the green (score minus putts) is at
							// least 2, e.g. par 4, score 4, 2 putts gives 4 - 2 = 2, so "1"; score
							// 5 gives 1, so "0".
							if(RoundData.Par[j] - (RoundData.Score[i,j] - RoundData.Putt[i,j]) >= 2) {
								//パーオンした
								par_on_flg = "1";
							}
							score_list.Add("par_on_flg", par_on_flg);

							//アプローチ
							string sand_save_flg = "0";
							// The flag stays "0" unless the hole is marked with a guard bunker;
							// then one putt or fewer gives "1" and more gives "2".
							if(RoundData.GuardBunkerFlg[j]) {
								if(RoundData.Putt[i,j] <= 1) {
									//アプローチしてワンパットで上がった
									sand_save_flg = "1";
								} else {
									//アプローチしてパットを２つ以上かかってしまった
									sand_save_flg = "2";
								}
							}

							score_list.Add("sand_save_flg", sand_save_flg);
						}
						dic[(j+1).ToString()] = score_list;
					}
				}
				IDictionary dicAll = new Hashtable () {
					{"mem_no", RoundData.MemberID[i]},
					{"not_mem_no", RoundData.NotMemberID[i]},
					{"score_list", dic }
				};
				member_list.Add(dicAll);
			}

			IDictionary body;
			body = new Hashtable () {
				{ "mem_no" , OwnerData.MemberID },
				{ "device_id" , Util.GetDeviceID() },
				{ "compe_seq" , RoundData.CompeSeq },
				{ "group_id" , RoundData.GroupID },
				{ "member_list" , member_list }
			};
			// On success `InputScoreEvent` stores the returned scores and moves on.
			API.InputScoreJson(this, body, Maintenance, NetworkDisable ,Timeout ,InputScoreEvent , Fail);
		} else {
			// Nothing to upload, so the current scores are requested instead and handled by
			// `GetScoreEvent`.
			Popup.StartIndicator();
			IDictionary body;
			body = new Hashtable () {
				{ "mem_no" , OwnerData.MemberID },
				{ "device_id" , Util.GetDeviceID() },
				{ "compe_seq" , RoundData.CompeSeq },
				{ "group_id" , RoundData.GroupID },
				{ "hole_no" , "99" },
				{ "ext_flg" , "1" }
			};
			API.GetScoreJson (this, body, Maintenance, NetworkDisable, Timeout, GetScoreEvent, Fail);
		}
	}

	/// <summary>
	/// Stores the upload response, then changes scene even if `InputScoreSuccess` returned early
	/// with an error popup.
	/// </summary>
	void InputScoreEvent(WWW www) {
		InputScoreSuccess(www);

		LeaderBoard.IsTopRank = isTopRank;
		Shutter.ChangeScene("LeaderBoard");
	}

	/// <summary>
	/// Stores the downloaded scores and then changes to the LeaderBoard scene.
	/// </summary>
	void GetScoreEvent(WWW www) {
		//Dictionaryを空にした状態で呼ばせることにします
		GetScoreSuccess(www);

		LeaderBoard.IsTopRank = isTopRank;
		Shutter.ChangeScene("LeaderBoard");
	}

	/// <summary>
	/// Opens the score card in landscape; outside simulation, RoundData.ServerSync runs first and
	/// `GoScoreCard` is passed as its callback.
	/// </summary>
	public void OnClickScoreCard() {
		//デバッグ状態の時
		if(RoundData.Status == RoundData.ROUND_STATUS.SIMULATION) {
			// Records this scene so the score card knows where it came from.
			ScoreCard.PrevScene = Application.loadedLevelName;
			Screen.orientation = ScreenOrientation.LandscapeLeft;
			Shutter.ChangeScene("ScoreCard");

			return;
		}

		Popup.StartIndicator();
		RoundData.ServerSync(this, GoScoreCard);
	}

	void GoScoreCard() {
		ScoreCard.PrevScene = Application.loadedLevelName;
		Screen.orientation = ScreenOrientation.LandscapeLeft;
		Shutter.ChangeScene("ScoreCard");
	}

	/// <summary>
	/// Stores the event data from the response into `RoundData`, then uploads changed holes or
	/// downloads scores exactly as `OnClickEvent` does, but ends at the ScoreCard scene.
	/// </summary>
	void GetEventSuccess(WWW www) {
		Dictionary<string, object> dic = Json.Deserialize (www.text) as Dictionary<string, object>;

		foreach(var temp in dic.Keys) {
			try {
				Debug.Log ("[GetEvent] " + temp + " -> " + dic[temp].ToString());
			} catch(System.NullReferenceException) {
				Debug.Log ("[GetEvent] " + temp + " -> null");
			}
		}

		if(!dic.ContainsKey("result")) {
			Debug.LogError ("GetEventでresultが返ってないよ！");
			Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。" + System.Environment.NewLine + "何度も続くようであれば開発元に連絡してください。", null);
			return;
		}
		int result = -1;
		if(!int.TryParse(dic ["result"].ToString(), out result)) {
			Debug.LogError ("GetEventでresultの変換に失敗したよ！[" + dic["result"] + "]");
			Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。" + System.Environment.NewLine + "何度も続くようであれば開発元に連絡してください。", null);
			return;
		}

		//DrNear
		Dictionary<string, string>[] allCourseListIDs = DBUtil.GetCourseList (GolfCourseData.GolfCourseID);
		// Per-course values, keyed by course ID and then by the one-based strings "1" to "9".
		Dictionary<string, object> drnearList = dic ["drnear_list"] as Dictionary<string, object>;

		// One row per local course; courses absent from the response keep null entries.
		int defSize = allCourseListIDs.Length;
		RoundData.DrNearList = new string[defSize,9];

		for(int i = 0 ; i < RoundData.DrNearList.GetLength(0) ; i++) {
			string id = allCourseListIDs[i]["course_id"];
			// A course listed in the response must have all nine keys, or the indexer throws.
			if(drnearList.ContainsKey(id)) {
				Dictionary<string, object> inDic = drnearList[id] as Dictionary<string, object>;
				for(int j = 0 ; j < RoundData.DrNearList.GetLength(1) ; j++) {
					RoundData.DrNearList[i,j] = inDic[(j+1).ToString()].ToString();
				}
			}
		}

		// Event mode must be numeric; the start and end are stored as the raw strings.
		RoundData.EventMode = int.Parse(dic ["event_mode"].ToString());
		RoundData.EventStartTime = dic ["event_start"].ToString();
		RoundData.EventEndTime = dic ["event_end"].ToString();

		//もし、スコア入力してたら入力して、そうじゃなかったら普通に進めば良いと思われる
		if(System.Array.IndexOf(RoundData.UpdateFlg, true) >= 0) {
			// Same payload as in `OnClickEvent`, built into dic2 because dic already holds the
			// response.
			Popup.StartIndicator();

			List<object> member_list = new List<object>();
			for(int i = 0 ; i < PLAYER_MAX ; i++) {
				if(string.IsNullOrEmpty(RoundData.MemberID[i])) {
					break;
				}
				Dictionary<string,object> dic2 = new Dictionary<string,object>();
				for(int j = 0 ; j < RoundData.UpdateFlg.Length ; j++) {
					if(RoundData.UpdateFlg[j]) {
						IDictionary score_list = new Hashtable () {
							{ "point" , RoundData.Point[i,j] }
						};
						if(RoundData.ScoreInputFlg[i,j] == OwnerData.MemberID && RoundData.Score[i,j] == -1) {
							score_list.Add("score", 0);
						} else {
							score_list.Add("score", RoundData.Score[i,j]);
						}

						if(RoundData.InputOtherPuttFlg) {
							if(RoundData.ScoreInputFlg[i,j] == OwnerData.MemberID) {
								score_list.Add("pat", RoundData.Putt[i,j]);
							}
						} else if(string.IsNullOrEmpty(RoundData.ScoreInputFlg[i,j]) || RoundData.ScoreInputFlg[i,j] == OwnerData.MemberID || RoundData.ScoreInputFlg[i,j] == "0") {
							score_list.Add("pat", -1);
						}
						//itemデータを入れるのはownerさんだけ
						if(i == 0) {
							if(!string.IsNullOrEmpty(RoundData.FairClass[j])) {
								score_list.Add("fair_class", RoundData.FairClass[j]);
							}
							if(!string.IsNullOrEmpty(RoundData.TeeOffClubClass[j])) {
								score_list.Add ("tee_off_club_class", RoundData.TeeOffClubClass[j]);
							}
							score_list.Add ("guard_bunker_flg", RoundData.GuardBunkerFlg[j] ? "1" : "0");
							score_list.Add("penalty_count", RoundData.PenaltyCount[j].ToString());
							score_list.Add("ob_count", RoundData.OBCount[j].ToString());
							score_list.Add("dr_yds", RoundData.DrYds[j].ToString());
							score_list.Add("near_yds", RoundData.NearYds[j].ToString());
							//パーオン
							string par_on_flg = "0";
							if(RoundData.Par[j] - (RoundData.Score[i,j] - RoundData.Putt[i,j]) >= 2) {
								//パーオンした
								par_on_flg = "1";
							}
							score_list.Add("par_on_flg", par_on_flg);

							//アプローチ
							string sand_save_flg = "0";
							if(RoundData.GuardBunkerFlg[j]) {
								if(RoundData.Putt[i,j] <= 1) {
									//アプローチしてワンパットで上がった
									sand_save_flg = "1";
								} else {
									//アプローチしてパットを２つ以上かかってしまった
									sand_save_flg = "2";
								}
							}

							score_list.Add("sand_save_flg", sand_save_flg);
						}
						dic2[(j+1).ToString()] = score_list;
					}
				}
				IDictionary dicAll = new Hashtable () {
					{"mem_no", RoundData.MemberID[i]},
					{"not_mem_no", RoundData.NotMemberID[i]},
					{"score_list", dic2 }
				};
				member_list.Add(dicAll);
			}

			IDictionary body;
			body = new Hashtable () {
				{ "mem_no" , OwnerData.MemberID },
				{ "device_id" , Util.GetDeviceID() },
				{ "compe_seq" , RoundData.CompeSeq },
				{ "group_id" , RoundData.GroupID },
				{ "member_list" , member_list }
			};
			// Success goes to `InputScoreCard`, which ends at the score card rather than the
			// leaderboard.
			API.InputScoreJson(this, body, Maintenance, NetworkDisable ,Timeout , InputScoreCard , Fail);
		} else {
			Popup.StartIndicator();
			IDictionary body;
			body = new Hashtable () {
				{ "mem_no" , OwnerData.MemberID },
				{ "device_id" , Util.GetDeviceID() },
				{ "compe_seq" , RoundData.CompeSeq },
				{ "group_id" , RoundData.GroupID },
				{ "hole_no" , "99" },
				{ "ext_flg" , "1" }
			};
			// Success goes to `GetScoreCard`, which ends at the score card.
			API.GetScoreJson (this, body, Maintenance, NetworkDisable, Timeout, GetScoreCard, Fail);
		}
	}

	/// <summary>
	/// Same upload-or-download step as `GetEventSuccess`, without storing any event data first.
	/// </summary>
	void GetEventFail(WWW www) {
		//もし、スコア入力してたら入力して、そうじゃなかったら普通に進めば良いと思われる
		if(System.Array.IndexOf(RoundData.UpdateFlg, true) >= 0) {
			Popup.StartIndicator();

			List<object> member_list = new List<object>();
			for(int i = 0 ; i < PLAYER_MAX ; i++) {
				if(string.IsNullOrEmpty(RoundData.MemberID[i])) {
					break;
				}
				Dictionary<string,object> dic = new Dictionary<string,object>();
				for(int j = 0 ; j < RoundData.UpdateFlg.Length ; j++) {
					if(RoundData.UpdateFlg[j]) {
						IDictionary score_list = new Hashtable () {
							{ "point" , RoundData.Point[i,j] }
						};
						if(RoundData.ScoreInputFlg[i,j] == OwnerData.MemberID && RoundData.Score[i,j] == -1) {
							score_list.Add("score", 0);
						} else {
							score_list.Add("score", RoundData.Score[i,j]);
						}

						if(RoundData.InputOtherPuttFlg) {
							if(RoundData.ScoreInputFlg[i,j] == OwnerData.MemberID) {
								score_list.Add("pat", RoundData.Putt[i,j]);
							}
						} else if(string.IsNullOrEmpty(RoundData.ScoreInputFlg[i,j]) || RoundData.ScoreInputFlg[i,j] == OwnerData.MemberID || RoundData.ScoreInputFlg[i,j] == "0") {
							score_list.Add("pat", -1);
						}
						//itemデータを入れるのはownerさんだけ
						if(i == 0) {
							if(!string.IsNullOrEmpty(RoundData.FairClass[j])) {
								score_list.Add("fair_class", RoundData.FairClass[j]);
							}
							if(!string.IsNullOrEmpty(RoundData.TeeOffClubClass[j])) {
								score_list.Add ("tee_off_club_class", RoundData.TeeOffClubClass[j]);
							}
							score_list.Add ("guard_bunker_flg", RoundData.GuardBunkerFlg[j] ? "1" : "0");
							score_list.Add("penalty_count", RoundData.PenaltyCount[j].ToString());
							score_list.Add("ob_count", RoundData.OBCount[j].ToString());
							score_list.Add("dr_yds", RoundData.DrYds[j].ToString());
							score_list.Add("near_yds", RoundData.NearYds[j].ToString());
							//パーオン
							string par_on_flg = "0";
							if(RoundData.Par[j] - (RoundData.Score[i,j] - RoundData.Putt[i,j]) >= 2) {
								//パーオンした
								par_on_flg = "1";
							}
							score_list.Add("par_on_flg", par_on_flg);

							//アプローチ
							string sand_save_flg = "0";
							if(RoundData.GuardBunkerFlg[j]) {
								if(RoundData.Putt[i,j] <= 1) {
									//アプローチしてワンパットで上がった
									sand_save_flg = "1";
								} else {
									//アプローチしてパットを２つ以上かかってしまった
									sand_save_flg = "2";
								}
							}

							score_list.Add("sand_save_flg", sand_save_flg);
						}
						dic[(j+1).ToString()] = score_list;
					}
				}
				IDictionary dicAll = new Hashtable () {
					{"mem_no", RoundData.MemberID[i]},
					{"not_mem_no", RoundData.NotMemberID[i]},
					{"score_list", dic }
				};
				member_list.Add(dicAll);
			}

			IDictionary body;
			body = new Hashtable () {
				{ "mem_no" , OwnerData.MemberID },
				{ "device_id" , Util.GetDeviceID() },
				{ "compe_seq" , RoundData.CompeSeq },
				{ "group_id" , RoundData.GroupID },
				{ "member_list" , member_list }
			};
			// Success goes to `InputScoreCard`.
			API.InputScoreJson(this, body, Maintenance, NetworkDisable ,Timeout , InputScoreCard , Fail);
		} else {
			Popup.StartIndicator();
			IDictionary body;
			body = new Hashtable () {
				{ "mem_no" , OwnerData.MemberID },
				{ "device_id" , Util.GetDeviceID() },
				{ "compe_seq" , RoundData.CompeSeq },
				{ "group_id" , RoundData.GroupID },
				{ "hole_no" , "99" },
				{ "ext_flg" , "1" }
			};
			// Success goes to `GetScoreCard`.
			API.GetScoreJson (this, body, Maintenance, NetworkDisable, Timeout, GetScoreCard, Fail);
		}
	}

	/// <summary>
	/// Stores the downloaded scores, then opens the score card in landscape with this scene
	/// recorded as the previous one.
	/// </summary>
	void GetScoreCard(WWW www) {
		GetScoreSuccess(www);

		//ここにリーダーボード経由を記録しとく
		ScoreCard.PrevScene = Application.loadedLevelName;
		Screen.orientation = ScreenOrientation.LandscapeLeft;
		Shutter.ChangeScene("ScoreCard");
	}

	/// <summary>
	/// Stores the upload response, then opens the score card the same way.
	/// </summary>
	void InputScoreCard(WWW www) {
		InputScoreSuccess(www);

		//ここにリーダーボード経由を記録しとく
		ScoreCard.PrevScene = Application.loadedLevelName;
		Screen.orientation = ScreenOrientation.LandscapeLeft;
		Shutter.ChangeScene("ScoreCard");
	}

	/// <summary>
	/// Copies the member list and the per-hole scores from an upload response into `RoundData`,
	/// clears the update flags and saves; a missing result or member_list stops with a popup and
	/// changes nothing.
	/// </summary>
	void InputScoreSuccess(WWW www) {
		Dictionary<string,object> dic = Json.Deserialize(www.text) as Dictionary<string,object>;

		foreach(var temp in dic.Keys) {
			try {
				Debug.Log ("[InputScore] " + temp + " -> " + dic[temp].ToString());
			} catch(System.NullReferenceException) {
				Debug.Log ("[InputScore] " + temp + " -> null");
			}
		}

		if(!dic.ContainsKey("result")) {
			Debug.LogError ("InputScoreでresultが返ってないよ！");
			Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。" + System.Environment.NewLine + "何度も続くようであれば開発元に連絡してください。", null);
			return;
		}
		int result = -1;
		if(!int.TryParse(dic ["result"].ToString(), out result)) {
			Debug.LogError ("InputScoreでresultの変換に失敗したよ！[" + dic["result"] + "]");
			Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。" + System.Environment.NewLine + "何度も続くようであれば開発元に連絡してください。", null);
			return;
		}

		if(!dic.ContainsKey("member_list")) {
			Debug.LogError ("InputScoreでmember_listが返ってないよ！");
			Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。" + System.Environment.NewLine + "何度も続くようであれば開発元に連絡してください。", null);
			return;
		}
		// A member_list that is not an array makes this null, and reading its Count then throws.
		List<object> memberArr = dic ["member_list"] as List<object>;

		// Every local slot is rewritten; slots beyond the returned members are reset.
		for(int i = 0 ; i < RoundData.MemberID.Length ; i++) {
			// Reset defaults: empty IDs and flags, score -1, 2 putts, point -1000.
			if(i >= memberArr.Count) {
				RoundData.MemberID[i] = string.Empty;
				RoundData.NotMemberID[i] = string.Empty;
				RoundData.MemberName[i] = string.Empty;
				RoundData.TeeID[i] = string.Empty;
				RoundData.CancelFlg[i] = string.Empty;
				RoundData.FriendID[i] = string.Empty;

				for(int j = 0 ; j < HOLE_MAX ; j++) {
					RoundData.ScoreInputFlg[i,j] = string.Empty;
					RoundData.Score[i,j] = -1;
					RoundData.Putt[i,j] = 2;
					RoundData.Point[i,j] = -1000;
				}
			} else {
				// Each returned member must have every field read here; a missing key throws
				// KeyNotFoundException.
				Dictionary<string,object> member_dic = memberArr[i] as Dictionary<string,object>;
				RoundData.MemberID[i] = member_dic["mem_no"].ToString();
				RoundData.NotMemberID[i] = member_dic["not_mem_no"].ToString();
				RoundData.MemberName[i] = member_dic["mem_name"].ToString();
				RoundData.TeeID[i] = member_dic["tee_id"].ToString();
				RoundData.CancelFlg[i] = member_dic["cancel_flg"].ToString();
				RoundData.FriendID[i] = member_dic["friend_no"].ToString();

				Dictionary<string,object> scoreData = member_dic["score_list"] as Dictionary<string,object>;

				// Loops over the second dimension of Score; the response must hold a key for every
				// hole index.
				for(int j = 0 ; j < RoundData.Score.GetLength(1) ; j++) {
					Dictionary<string,object> temp = scoreData[(j+1).ToString()] as Dictionary<string,object>;

					RoundData.ScoreInputFlg[i,j] = temp["score_flg"].ToString();
					RoundData.Score[i,j] = int.Parse(temp["score"].ToString());
					// A server score of 0 is stored as -1, so `Start` and the payload builders
					// treat it as unplayed.
					if(RoundData.Score[i,j] == 0) {
						RoundData.Score[i,j] = -1;
					}
					RoundData.Putt[i,j] = int.Parse(temp["pat"].ToString());
					RoundData.Point[i,j] = int.Parse(temp["point"].ToString());
				}
			}
		}

		//flgは全部削除しておく
		RoundData.UpdateFlg = new bool[HOLE_MAX];

		// Clearing the flags here means the next leave takes the download path unless new edits
		// are made.
		Util.SaveScoreData(true);
	}

	/// <summary>
	/// Same as `InputScoreSuccess`, but it also restores the owner's per-hole item data and leaves
	/// `UpdateFlg` untouched.
	/// </summary>
	void GetScoreSuccess(WWW www) {
		Dictionary<string,object> dic = Json.Deserialize(www.text) as Dictionary<string,object>;

		foreach(var temp in dic.Keys) {
			try {
				Debug.Log ("[InputScore] " + temp + " -> " + dic[temp].ToString());
			} catch(System.NullReferenceException) {
				Debug.Log ("[InputScore] " + temp + " -> null");
			}
		}

		if(!dic.ContainsKey("result")) {
			Debug.LogError ("InputScoreでresultが返ってないよ！");
			Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。" + System.Environment.NewLine + "何度も続くようであれば開発元に連絡してください。", null);
			return;
		}
		int result = -1;
		if(!int.TryParse(dic ["result"].ToString(), out result)) {
			Debug.LogError ("InputScoreでresultの変換に失敗したよ！[" + dic["result"] + "]");
			Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。" + System.Environment.NewLine + "何度も続くようであれば開発元に連絡してください。", null);
			return;
		}

		if(!dic.ContainsKey("member_list")) {
			Debug.LogError ("InputScoreでmember_listが返ってないよ！");
			Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。" + System.Environment.NewLine + "何度も続くようであれば開発元に連絡してください。", null);
			return;
		}
		List<object> memberArr = dic ["member_list"] as List<object>;

		// The slot reset and copy follow the same rules as in `InputScoreSuccess`.
		for(int i = 0 ; i < RoundData.MemberID.Length ; i++) {
			if(i >= memberArr.Count) {
				RoundData.MemberID[i] = string.Empty;
				RoundData.NotMemberID[i] = string.Empty;
				RoundData.MemberName[i] = string.Empty;
				RoundData.TeeID[i] = string.Empty;
				RoundData.CancelFlg[i] = string.Empty;
				RoundData.FriendID[i] = string.Empty;

				for(int j = 0 ; j < HOLE_MAX ; j++) {
					RoundData.ScoreInputFlg[i,j] = string.Empty;
					RoundData.Score[i,j] = -1;
					RoundData.Putt[i,j] = 2;
					RoundData.Point[i,j] = -1000;
				}
			} else {
				Dictionary<string,object> member_dic = memberArr[i] as Dictionary<string,object>;
				RoundData.MemberID[i] = member_dic["mem_no"].ToString();
				RoundData.NotMemberID[i] = member_dic["not_mem_no"].ToString();
				RoundData.MemberName[i] = member_dic["mem_name"].ToString();
				RoundData.TeeID[i] = member_dic["tee_id"].ToString();
				RoundData.CancelFlg[i] = member_dic["cancel_flg"].ToString();
				RoundData.FriendID[i] = member_dic["friend_no"].ToString();
				Dictionary<string,object> scoreData = member_dic["score_list"] as Dictionary<string,object>;

				// This loop runs over HOLE_MAX holes, and the response must contain "1" to "18".
				for(int j = 0 ; j < HOLE_MAX ; j++) {
					Dictionary<string,object> temp = scoreData[(j+1).ToString()] as Dictionary<string,object>;
					RoundData.ScoreInputFlg[i,j] = temp["score_flg"].ToString();
					RoundData.Score[i,j] = int.Parse(temp["score"].ToString());
					// Zero becomes -1, as in `InputScoreSuccess`.
					if(RoundData.Score[i,j] == 0) {
						RoundData.Score[i,j] = -1;
					}
					RoundData.Putt[i,j] = int.Parse(temp["pat"].ToString());
					RoundData.Point[i,j] = int.Parse(temp["point"].ToString());

					//自分のデータならItemを突っ込んでおく
					if(member_dic["mem_no"].ToString() == OwnerData.MemberID) {
						// Only the member whose number equals the owner's fills the shared item
						// arrays, and every item key must be present.
						RoundData.FairClass[j] = temp["fair_class"].ToString();
						RoundData.TeeOffClubClass[j] = temp["tee_off_club_class"].ToString();
						// Any value other than "0" counts as true.
						RoundData.GuardBunkerFlg[j] = temp["guard_bunker_flg"].ToString() != "0";
						RoundData.PenaltyCount[j] = int.Parse(temp["penalty_count"].ToString());
						RoundData.OBCount[j] = int.Parse(temp["ob_count"].ToString());
						RoundData.DrYds[j] = int.Parse(temp["dr_yds"].ToString());
						RoundData.NearYds[j] = int.Parse(temp["near_yds"].ToString());
						RoundData.ParOnFlg[j] = temp["par_on_flg"].ToString() != "0";
						// Only "1" counts as a sand save; "2" and "0" both become false.
						RoundData.SandSaveFlg[j] = temp["sand_save_flg"].ToString() == "1";
					}
				}
			}
		}

		// Saves the refreshed data through Util.SaveScoreData(true).
		Util.SaveScoreData(true);
	}
}
