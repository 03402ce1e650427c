/*
 * Runs the course settings screen of round creation. Static fields hold the chosen play date,
 * weather, wind, course pair, start hole, green and per-hole driving/near-pin codes, so they
 * outlive scene changes and can be set through the static setters. Start rebuilds the screen from
 * that state, moves the play date into an open competition's date range, fills defaults from
 * DBUtil, and asks the server for par, handicap and yardage data unless a cached response is held.
 * OnClickNext hands the settings to MemberSetting for a new round. OnClickReturn, when editing an
 * existing round, sends only the changed fields through UpdateCourseJson, then reloads the round
 * through GetRound and GetInfoColumn before going back. All three server calls share the
 * Maintenance, NetworkDisable, Timeout and GetGolfDataFail handlers.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;

public class CourseSetting : MonoBehaviour {

	/// <summary>
	/// Play date as yyyy-MM-dd; when it is empty, Start treats it as today.
	/// </summary>
	static string playDate = string.Empty;
	/// <summary>
	/// Zero-based index into WIND; it is sent to the server as index + 1 in two digits, so 0
	/// becomes "01".
	/// </summary>
	static int windIndex = 0;
	/// <summary>
	/// Zero-based index into the WEATHER sprites, encoded for the server the same way as windIndex.
	/// </summary>
	static int weatherIndex = 0;
	/// <summary>
	/// Label shown for each windIndex, five entries indexed 0 to 4.
	/// </summary>
	readonly string[] WIND = {"無風","微風","弱風","中風","強風"};
	public Sprite[] WEATHER;
	/// <summary>
	/// Front and back course names joined by 'x', so "A" and "B" give "AxB"; every reader splits on
	/// 'x' and uses parts 0 and 1.
	/// </summary>
	static string course = string.Empty;
	/// <summary>
	/// Start hole as display text; the hole number is recovered by removing the hole suffix before
	/// it is sent.
	/// </summary>
	static string startHole = "1ホール";
	static string green = string.Empty;
	/// <summary>
	/// Driving/near-pin codes per hole, one row per course of the golf course in DBUtil order and
	/// nine columns, each "01", "02" or "03".
	/// </summary>
	static string[,] drnear = null;
	static string leaderboard = string.Empty;
	/// <summary>
	/// Cached GetGolfDataJson response; when it is non-null, Start reuses it instead of calling the
	/// server again.
	/// </summary>
	static Dictionary<string, object> courseData = null;
	public Sprite[] BUTTON_IMAGE;
	/// <summary>
	/// Scene that opened this one: "RoundSetting" means an existing round is being edited, and
	/// "RoundShare" means the screen was reached from sharing.
	/// </summary>
	static string prevScene = string.Empty;
	/// <summary>
	/// Start of the open competition, compared as a string with "yyyy-MM-dd 00:00:00" values, so it
	/// needs that same layout for the ordering in Start to hold.
	/// </summary>
	static string openCompeStartDate = string.Empty;
	//大会の終了日
	static string openCompeEndDate = string.Empty;
	static Dictionary<string, int> lookupA;
	static Dictionary<string, int> lookupB;

	public static string PlayDate {
		get { return CourseSetting.playDate; }
		set { CourseSetting.playDate = value; }
	}
	/// <summary>
	/// Write-only setters like this one let other code store a choice here before this scene starts
	/// again.
	/// </summary>
	public static int WindIndex {
		set {
			windIndex = value;
		}
	}
	public static int WeatherIndex {
		set {
			weatherIndex = value;
		}
	}

	public static string Course {
		get {
			return course;
		}
		set {
			course = value;
		}
	}

	public static string StartHole {
		set {
			startHole = value;
		}
	}

	public static string Green {
		set {
			green = value;
		}
	}

	public static string[,] Drnear {
		set {
			drnear = value;
		}
	}

	public static string Leaderboard {
		set {
			leaderboard = value;
		}
	}

	public static Dictionary<string, object> CourseData {
		set {
			courseData = value;
		}
	}

	public static string PrevScene {
		set {
			prevScene = value;
		}
	}

	/// <summary>
	/// Puts the round choices back to their defaults and drops the cached server data, but leaves
	/// prevScene and the open competition dates unchanged.
	/// </summary>
	public static void Reset() {
		CourseSetting.playDate = string.Empty;
		CourseSetting.windIndex = 0;
		CourseSetting.weatherIndex = 0;
		CourseSetting.course = string.Empty;
		CourseSetting.startHole = "1ホール";
		CourseSetting.green = string.Empty;
		CourseSetting.drnear = null;
		CourseSetting.leaderboard = string.Empty;
		CourseSetting.courseData = null;
	}

    public static string OpenCompeStartDate
    {
        set { CourseSetting.openCompeStartDate = value; }
    }

    public static string OpenCompeEndDate
    {
        set { CourseSetting.openCompeEndDate = value; }
    }

	// Use this for initialization
	void Start() {
		GoogleAnalytics.PageTracking(this, "コース設定");

		// When a round is edited from RoundSetting, Next is hidden and the course button is
		// disabled, with the inactive sprite and white text.
		if (prevScene == "RoundSetting") {
			GameObject.Find("Background_Panel").transform.FindChild("Next_Button").gameObject.SetActive(false);
			GameObject.Find("Course_Button").transform.FindChild("Button").GetComponent<Button>().interactable = false;
			GameObject.Find("Course_Button").transform.FindChild("Button").GetComponent<Image>().sprite = BUTTON_IMAGE[1];
			GameObject.Find("CourseText").GetComponent<Text>().color = new Color32(255, 255, 255, 255);
		} else {
			// For a new round, the course button is enabled only when the golf course has more
			// than two courses; with one or two, the default pairing built below is kept.
			if (DBUtil.GetCourseList(GolfCourseData.GolfCourseID).Length <= 2) {
				GameObject.Find("Background_Panel").transform.FindChild("Next_Button").gameObject.SetActive(true);
				GameObject.Find("Course_Button").transform.FindChild("Button").GetComponent<Button>().interactable = false;
				GameObject.Find("Course_Button").transform.FindChild("Button").GetComponent<Image>().sprite = BUTTON_IMAGE[1];
				GameObject.Find("CourseText").GetComponent<Text>().color = new Color32(255, 255, 255, 255);
			} else {
				GameObject.Find("Background_Panel").transform.FindChild("Next_Button").gameObject.SetActive(true);
				GameObject.Find("Course_Button").transform.FindChild("Button").GetComponent<Button>().interactable = true;
				GameObject.Find("Course_Button").transform.FindChild("Button").GetComponent<Image>().sprite = BUTTON_IMAGE[0];
				GameObject.Find("CourseText").GetComponent<Text>().color = new Color32(50, 50, 50, 255);
			}
		}

		// The golf course name is fitted to the size of its text object by Util.FitString.
		GameObject.Find("GolfCourseText").GetComponent<Text>().text = Util.FitString((string)DBUtil.GetGolfCourseName(GolfCourseData.GolfCourseID), GameObject.Find("GolfCourseText").transform);

		// An empty date or today's date is checked against the open competition window; any other
		// chosen date is kept unless it falls outside that window.
		if (string.IsNullOrEmpty(playDate) || playDate == DateTime.Today.ToString("yyyy-MM-dd")) {
            if (string.IsNullOrEmpty(openCompeStartDate))
            {
                GameObject.Find("PlayDateText").GetComponent<Text>().text = "今日";
                playDate = System.DateTime.Today.ToString("yyyy-MM-dd");
            }
            else
            {
                //大会の日のセット
                playDate = System.DateTime.Today.ToString("yyyy-MM-dd") + " 00:00:00";
                // The comparison is ordinal on strings, which follows date order because both
                // sides use the yyyy-MM-dd HH:mm:ss layout. Today inside the window keeps today, a
                // date before it moves to the start day, and a date after it moves to the end day.
                if (playDate.CompareTo(openCompeStartDate) >= 0 && //プレー日の日>=大会開始日
                    playDate.CompareTo(openCompeEndDate) <= 0)     //プレー日の日<=大会終了日
                {
                    GameObject.Find("PlayDateText").GetComponent<Text>().text = "今日";
                    playDate = System.DateTime.Today.ToString("yyyy-MM-dd");
                }
                else if (playDate.CompareTo(openCompeStartDate) < 0) { //プレー日の日<大会開始日
                    // Splitting on '-', ' ' and ':' gives year, month, day, hour, minute and
                    // second, so the first three parts rebuild a yyyy-MM-dd date without the time.
                    string[] date = openCompeStartDate.Split("- :".ToCharArray());
                    playDate = date[0] + "-" + date[1] + "-" + date[2];
                    GameObject.Find("PlayDateText").GetComponent<Text>().text = playDate;
                }
                else
                {                                                        //プレー日の日>大会終了日
                    string[] date = openCompeEndDate.Split("- :".ToCharArray());
                    playDate = date[0] + "-" + date[1] + "-" + date[2];
                    GameObject.Find("PlayDateText").GetComponent<Text>().text = playDate;
                }
            }
		} else {
            // Unless both competition dates are present, the stored date is shown unchanged.
            if (string.IsNullOrEmpty(openCompeStartDate) || string.IsNullOrEmpty(openCompeEndDate))
            {//公開大会データが無い場合
                GameObject.Find("PlayDateText").GetComponent<Text>().text = playDate;
            }
            else
            {
                //大会の日のセット
                string tempDate = playDate + " 00:00:00";
                // The chosen date gets a midnight time added only for comparison with the
                // competition bounds; playDate itself stays date-only.
                if (tempDate.CompareTo(openCompeStartDate) >= 0 && //プレー日の日>=大会開始日
                    tempDate.CompareTo(openCompeEndDate) <= 0)     //プレー日の日<=大会終了日
                {
                    GameObject.Find("PlayDateText").GetComponent<Text>().text = playDate;
                }
                else if (tempDate.CompareTo(openCompeStartDate) < 0)
                {//プレー日の日<大会開始日
                    string[] date = openCompeStartDate.Split("- :".ToCharArray());
                    playDate = date[0] + "-" + date[1] + "-" + date[2];
                    GameObject.Find("PlayDateText").GetComponent<Text>().text = playDate;
                }
                else
                {//プレー日の日>大会終了日
                    string[] date = openCompeEndDate.Split("- :".ToCharArray());
                    playDate = date[0] + "-" + date[1] + "-" + date[2];
                    GameObject.Find("PlayDateText").GetComponent<Text>().text = playDate;
                }
            }
		}
		// weatherIndex and windIndex must lie within WEATHER and WIND; both start at 0.
		GameObject.Find("WeatherImage").GetComponent<Image>().sprite = WEATHER[weatherIndex];
		GameObject.Find("WindText").GetComponent<Text>().text = WIND[windIndex];

		// The default pairing puts the first course at the front and the second at the back; a
		// golf course with one course plays it twice, so "A" gives "AxA".
		if (string.IsNullOrEmpty(course)) {
			var courses = DBUtil.GetCourseList(GolfCourseData.GolfCourseID);
			string front = courses[0]["course_name"];
			string back = courses[0]["course_name"];
			if (courses.Length > 1) {
				back = courses[1]["course_name"];
			}
			course = front + "x" + back;
			GameObject.Find("CourseText").GetComponent<Text>().text = Util.FitString(course, GameObject.Find("CourseText").transform);
		} else {
			GameObject.Find("CourseText").GetComponent<Text>().text = Util.FitString(course, GameObject.Find("CourseText").transform);
		}
		GameObject.Find("StartHoleText").GetComponent<Text>().text = startHole;

		// The green button is enabled only when there are at least two greens; an empty green
		// defaults to the first entry in the list.
		if (DBUtil.GetGreenList(GolfCourseData.GolfCourseID).Length <= 1) {
			GameObject.Find("Green_Button").transform.FindChild("Button").GetComponent<Button>().interactable = false;
			GameObject.Find("Green_Button").transform.FindChild("Button").GetComponent<Image>().sprite = BUTTON_IMAGE[1];
			GameObject.Find("GreenText").GetComponent<Text>().color = new Color32(255, 255, 255, 255);
		} else {
			GameObject.Find("Green_Button").transform.FindChild("Button").GetComponent<Button>().interactable = true;
			GameObject.Find("Green_Button").transform.FindChild("Button").GetComponent<Image>().sprite = BUTTON_IMAGE[0];
			GameObject.Find("GreenText").GetComponent<Text>().color = new Color32(50, 50, 50, 255);
		}

		if (string.IsNullOrEmpty(green)) {
			green = (string)DBUtil.GetGreenList(GolfCourseData.GolfCourseID)[0]["green_name"];
			GameObject.Find("GreenText").GetComponent<Text>().text = green;
		} else {
			GameObject.Find("GreenText").GetComponent<Text>().text = green;
		}

		// 共有するラウンドから戻ってきた時のドラコン・ニアピン情報の復旧
		if ((drnear == null && RoundData.EventMode == 2) || (RoundData.EventMode == 3 || prevScene == "RoundShare")) {
			drnear = RoundData.DrNearList;
		}
		// With nothing to restore, a grid of one row per course and nine holes is built, with
		// every hole marked "01".
		if (drnear == null) {
			GameObject.Find("DrnearText").GetComponent<Text>().text = "未設定";
			var courseAB = DBUtil.GetCourseList(GolfCourseData.GolfCourseID);
			drnear = new string[courseAB.Length, 9];
			for (int courseIndex = 0 ; courseIndex < drnear.GetLength(0) ; courseIndex++) {
				for (int hole = 0 ; hole < drnear.GetLength(1) ; hole++) {
					drnear[courseIndex, hole] = "01"; // 01:なし 02:ドラコン 03:ニアピン
				}
			}
		} else {
			var drNearText = string.Empty;
			var outCourse1 = 0;
			var inCourse2 = 0;
			// The row indices of the front and back names are found by scanning the course list; a
			// name that is not found leaves index 0.
			var courseNames = Course.Split(new char[] { 'x' }); // 前半後半のコース名
			var courseDatas = DBUtil.GetCourseList(GolfCourseData.GolfCourseID); // ゴルフ場の全コース
			for (int i = 0 ; i < courseDatas.Length ; i++) {
				if (courseDatas[i]["course_name"] == courseNames[0]) {
					outCourse1 = i;
				}
				if (courseDatas[i]["course_name"] == courseNames[1]) {
					inCourse2 = i;
				}
			}
			List<int> driving = new List<int>();
			List<int> nearpin = new List<int>();
			// Back-nine holes are numbered 9 to 17, so hole 0 of the in course is recorded as 9;
			// only the counts of these two lists decide the label.
			for (int hole = 0 ; hole < drnear.GetLength(1) ; hole++) {
				switch (drnear[outCourse1, hole]) {
					case "02":
						driving.Add(hole);
						break;
					case "03":
						nearpin.Add(hole);
						break;
				}
				switch (drnear[inCourse2, hole]) {
					case "02":
						driving.Add(hole + 9);
						break;
					case "03":
						nearpin.Add(hole + 9);
						break;
				}
			}
			drNearText = string.Empty;
			if (driving.Count == 0 && nearpin.Count == 0) {
				drNearText = "未設定";
			} else if (prevScene == "RoundShare" || RoundData.EventMode == 2 || RoundData.EventMode == 3) {
				drNearText = "設定を見る";
			} else {
				drNearText = "設定あり";
			}
			GameObject.Find("DrnearText").GetComponent<Text>().text = drNearText;
		}

		// The server is asked for par data only when no response is cached; the indicator started
		// here is stopped at the end of SetCourseData.
		if (courseData == null) {
			// パー情報取得
			Hashtable getGolfSendData = new Hashtable() {
				{ "mem_no", OwnerData.MemberID },
				{ "device_id", Util.GetDeviceID() },
				{ "golf_course_id", GolfCourseData.GolfCourseID }
			};
			Popup.StartIndicator();
			API.GetGolfDataJson(this, getGolfSendData, () => Maintenance(), () => NetworkDisable(), () => Timeout(), (obj) => GetGolfDataSuccess(obj), (obj) => GetGolfDataFail(obj));
		} else {
			SetCourseData(courseData);
		}

		// 公開大会設定から遷移した場合は、大会設定可への遷移フラグをON
		if (prevScene == "RoundShare" || RoundData.EventMode == 2 || RoundData.EventMode == 3) {
			DrivingSet.SetOpenCompe = true;
		} else {
			DrivingSet.SetOpenCompe = false;
		}
	}

	/// <summary>
	/// From RoundSetting, the user is asked whether to save: yes calls SendChangeAPI and cancel
	/// calls ReturnRoundSetting. With no previous scene, it goes back to RoundCreate. Otherwise
	/// prevScene is cleared before leaving, so a later visit starts without it.
	/// </summary>
	public void OnClickReturn() {
		if (prevScene == "RoundSetting") {
			Popup.PopupYesCancelBox("変更を保存しますか？", SendChangeAPI, ReturnRoundSetting);
		} else if (string.IsNullOrEmpty(prevScene)) {
			Shutter.BackPrevScene("RoundCreate");
		} else {
			var temp = prevScene;
			prevScene = string.Empty;
			Shutter.BackPrevScene(temp);
		}
	}

	/// <summary>
	/// Builds an update request that holds only the values that differ from those stored in
	/// RoundData, then sends it; the response continues in UpdateSuccess.
	/// </summary>
	void SendChangeAPI() {
		Popup.StartIndicator();
		var courseNames = course.Split(new char[] { 'x' }); // 前半後半のコース名
		var frontDrnear = new string[9];
		var backDrnear = new string[9];

		var courseA1 = 0;
		var courseB2 = 0;
		var courseData = DBUtil.GetCourseList(GolfCourseData.GolfCourseID); // ゴルフ場の全コース
		for (int i = 0 ; i < courseData.Length ; i++) {
			if (courseData[i]["course_name"] == courseNames[0]) {
				courseA1 = i;
			}
			if (courseData[i]["course_name"] == courseNames[1]) {
				courseB2 = i;
			}
		}
		// Copies the nine codes of the chosen front and back courses out of the per-course grid.
		for (int hole = 0 ; hole < frontDrnear.Length ; hole++) {
			frontDrnear[hole] = drnear[courseA1, hole];
			backDrnear[hole] = drnear[courseB2, hole];
		}

		List<object> frontDrnearList = new List<object>();
		List<object> backDrnearList = new List<object>();
		// A null first element shifts the codes so that hole n sits at list index n, which gives
		// ten elements for nine holes.
		frontDrnearList.Add(null);
		backDrnearList.Add(null);
		for (int count = 0 ; count < frontDrnear.Length ; count++) {
			frontDrnearList.Add(frontDrnear[count]);
			backDrnearList.Add(backDrnear[count]);
		}

		Hashtable sendData = new Hashtable() {
				{ "mem_no", OwnerData.MemberID },
				{ "device_id", Util.GetDeviceID() },
				{ "compe_seq", RoundData.CompeSeq },
				{ "event_seq", RoundData.EventSeq },
				{ "group_id", RoundData.GroupID },
		};
		// コンペ情報の変更
		if (playDate != RoundData.PlayDate) {
			sendData.Add("play_date", playDate);
		}
		// RoundData.StartHole is zero-based, so 0 matches the label for hole 1, and the value sent
		// is "1".
		if (startHole != (RoundData.StartHole + 1).ToString() + "ホール") {
			sendData.Add("start_hole", startHole.Replace("ホール", string.Empty));
		}
		if (DBUtil.GetGreenID(GolfCourseData.GolfCourseID, green) != RoundData.GreenID) {
			sendData.Add("green_id", DBUtil.GetGreenID(GolfCourseData.GolfCourseID, green));
		}
		// The stored classes are zero-based indices like the local ones; only the value sent is
		// shifted, so index 2 goes out as "03".
		if (weatherIndex != RoundData.WeatherClass) {
			sendData.Add("weather_class", (weatherIndex + 1).ToString("D2"));
		}
		if (windIndex != RoundData.WindClass) {
			sendData.Add("wind_class", (windIndex + 1).ToString("D2"));
		}
		// ドラコン・ニアピンの変更
		bool frontChanged = false;
		// Each half's codes and its course ID are sent only if at least one of its nine holes
		// differs from the DrNearList row for that course.
		for (int hole = 0 ; hole < frontDrnear.Length ; hole++) {
			if (frontDrnear[hole] != RoundData.DrNearList[courseA1, hole]) {
				frontChanged = true;
				break;
			}
		}
		if (frontChanged) {
			sendData.Add("out_course_id", RoundData.OutCourseID);
			sendData.Add("out_drnear", frontDrnearList);
		}
		bool backChanged = false;
		for (int hole = 0 ; hole < backDrnear.Length ; hole++) {
			if (backDrnear[hole] != RoundData.DrNearList[courseB2, hole]) {
				backChanged = true;
				break;
			}
		}
		if (backChanged) {
			sendData.Add("in_course_id", RoundData.InCourseID);
			sendData.Add("in_drnear", backDrnearList);
		}
		API.UpdateCourseJson(this, sendData, () => Maintenance(), () => NetworkDisable(), () => Timeout(), (obj) => UpdateSuccess(obj), (obj) => GetGolfDataFail(obj));
	}

	/// <summary>
	/// Drops the edits, clears prevScene and returns to RoundSetting.
	/// </summary>
	void ReturnRoundSetting() {
		prevScene = string.Empty;
		Shutter.BackPrevScene("RoundSetting");
	}

	/// <summary>
	/// Hands every setting to MemberSetting in server form: green ID, play date, two-digit weather
	/// and wind classes, start hole number, both course IDs, and the nine codes for each half.
	/// </summary>
	public void OnClickNext() {
		MemberSetting.GreenID = DBUtil.GetGreenID(GolfCourseData.GolfCourseID, green);
		MemberSetting.PlayDate = playDate;
		MemberSetting.WeatherClass = (weatherIndex + 1).ToString("D2");
		MemberSetting.WindClass = (windIndex + 1).ToString("D2");
		MemberSetting.StartHole = startHole.Replace("ホール", string.Empty);
		// The two halves of the course string give the course IDs, and the front/back indices
		// found below pick the grid rows.
		var courseNames = course.Split(new char[] { 'x' }); // 前半後半のコース名
		MemberSetting.OutCourseID = DBUtil.GetCourseID(GolfCourseData.GolfCourseID, courseNames[0]).ToString();
		MemberSetting.InCourseID = DBUtil.GetCourseID(GolfCourseData.GolfCourseID, courseNames[1]).ToString();
		var frontDrnear = new string[9];
		var backDrnear = new string[9];
		var courseA1 = 0;
		var courseB2 = 0;
		var courseData = DBUtil.GetCourseList(GolfCourseData.GolfCourseID); // ゴルフ場の全コース
		for (int i = 0 ; i < courseData.Length ; i++) {
			if (courseData[i]["course_name"] == courseNames[0]) {
				courseA1 = i;
			}
			if (courseData[i]["course_name"] == courseNames[1]) {
				courseB2 = i;
			}
		}
		for (int hole = 0 ; hole < frontDrnear.Length ; hole++) {
			frontDrnear[hole] = drnear[courseA1, hole];
			backDrnear[hole] = drnear[courseB2, hole];
		}
		MemberSetting.OutDrNear = frontDrnear;
		MemberSetting.InDrNear = backDrnear;

		Popup.CancelChange(true);
		// Arriving from RoundShare skips the leaderboard-sharing prompt; otherwise yes opens round
		// search and no opens member setting.
		if (prevScene == "RoundShare") {
			MemberSetting.PrevScene = UnityEngine.Application.loadedLevelName;
			GoMemberSetting();
		} else {
			Popup.PopupYesCancelBox("イベントコードとパスワードがわかれば他の組とリーダーボードを共有できます。" + Environment.NewLine
				+ "設定しますか？" + Environment.NewLine + "ラウンド開始後でもリーダーボード共有設定ができます。", GoRoundSearch, GoMemberSetting);
		}
	}

	/// <summary>
	/// Sets RoundShare.IsRoundSetting to false and records this scene as RoundSearch's previous
	/// scene before switching.
	/// </summary>
	void GoRoundSearch() {
		Popup.CancelChange(false);
		// 共有画面から来た場合は、編集モードとする
		RoundShare.IsRoundSetting = false;
		RoundSearch.PrevScene = "CourseSetting";
		Shutter.GoNextScene("RoundSeach");
	}

	void GoMemberSetting() {
		Popup.CancelChange(false);
		Shutter.GoNextScene("MemberSetting");
	}

	/// <summary>
	/// Passes the current weather and wind indices to the Weather scene before switching to it.
	/// </summary>
	public void OnClickWeather() {
		Weather.WeatherIndex = weatherIndex;
		Weather.WindIndex = windIndex;
		Shutter.GoNextScene("Weather");
	}

	void Maintenance() {
		Popup.PopupMessageBox("ただいまサーバーメンテナンス中です。" + Environment.NewLine
			+ "ご不便をおかけいたしますが再開までもうしばらくお待ちください。"
			, null);
	}

	void NetworkDisable() {
		Popup.PopupMessageBox("通信エラーが発生しました。" + Environment.NewLine
			+ "通信環境の良いところで再度アクセスしてください。"
			, null);
	}

	void Timeout() {
		Popup.PopupMessageBox("タイムアウトエラーが発生しました。" + Environment.NewLine
			+ "通信環境の良いところで再度アクセスしてください。"
			, null);
	}

	/// <summary>
	/// Copies the response into the courseData cache, then requires a numeric result. A result of 0
	/// continues, 202 sets NonBillingFlg and still continues, and any other value shows an error
	/// and stops. A null value throws on ToString and is skipped by the catch, so the cache holds
	/// only non-null keys. The cache is filled before the result checks run.
	/// </summary>
	void GetGolfDataSuccess(WWW www) {
		var resData = MiniJSON.Json.Deserialize(www.text) as Dictionary<string, object>;
		courseData = new Dictionary<string, object>();
		foreach (var key in resData.Keys) {
			try {
				UnityEngine.Debug.Log("[GetGolfData] " + key + " -> " + resData[key].ToString());
				courseData[key] = resData[key];
			} catch (NullReferenceException nrex) {
				UnityEngine.Debug.Log("[GetGolfData] " + key + " -> " + "null");
			}
		}
		if (!resData.ContainsKey("result")) {
			UnityEngine.Debug.LogError("GetGolfDataでresultが返ってないよ！");
			Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。" + Environment.NewLine
				+ "何度も続くようであれば開発元に連絡してください。", null);
			return;
		}
		var outVal = -1;
		if (!Int32.TryParse(resData["result"].ToString(), out outVal)) {
			UnityEngine.Debug.LogError("GetGolfDataでresultの変換に失敗したよ！[" + resData["result"] + "]");
			Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。" + Environment.NewLine
				+ "何度も続くようであれば開発元に連絡してください。", null);
			return;
		}
		if (outVal != 0) {
			UnityEngine.Debug.LogError("GetGolfDataでresultが0じゃなかったよ！[" + resData["result"] + "]");
			if (outVal == 202) {
				OwnerData.NonBillingFlg = true;
			} else {
				Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。" + Environment.NewLine
					+ "何度も続くようであれば開発元に連絡してください。", null);
				return;
			}
		}

		SetCourseData(resData);
	}

	/// <summary>
	/// Resolves the out and in course IDs from the course pair, then writes 18-element par,
	/// handicap, dnc and yardage arrays to RoundData: holes 1 to 9 come from the out course,
	/// followed by those of the in course.
	/// </summary>
	void SetCourseData(Dictionary<string, object> resData) {
		// 前半後半のコースの設定
		RoundData.OutCourseID = DBUtil.GetCourseID(GolfCourseData.GolfCourseID, Course.Split(new char[] { 'x' })[0]).ToString();
		RoundData.InCourseID = DBUtil.GetCourseID(GolfCourseData.GolfCourseID, Course.Split(new char[] { 'x' })[1]).ToString();

		// パー情報
		List<object> courseList = null;
		// A missing "course" key makes the dictionary indexer throw; that schedules a retry in
		// five seconds instead of going on.
		try {
			courseList = resData["course"] as List<object>;
		} catch (Exception ex) {
			// サーバーからパー情報を取得できなかった際は、少し待ってもう一度リトライする
			StartCoroutine(WaitAndGetGolfData());
			return;
		}
		var frontPar = new int[9];
		var frontHcp = new int[9];
		var frontDnc = new string[9];
		var backPar = new int[9];
		var backHcp = new int[9];
		var backDnc = new string[9];
		// Per-hole keys are numbered from 1, so count 0 reads "par1", "hcp1" and "dnc1". When both
		// halves use the same course ID, one entry fills both arrays.
		foreach (var data in courseList) {
			var course = data as Dictionary<string, object>;
			if (course["course_id"].ToString() == RoundData.OutCourseID) {
				for (int count = 0 ; count < 9 ; count++) {
					frontPar[count] = int.Parse(course["par" + (count + 1).ToString()].ToString());
					frontHcp[count] = int.Parse(course["hcp" + (count + 1).ToString()].ToString());
					frontDnc[count] = course["dnc" + (count + 1).ToString()].ToString();
				}
			}
			if (course["course_id"].ToString() == RoundData.InCourseID) {
				for (int count = 0 ; count < 9 ; count++) {
					backPar[count] = int.Parse(course["par" + (count + 1).ToString()].ToString());
					backHcp[count] = int.Parse(course["hcp" + (count + 1).ToString()].ToString());
					backDnc[count] = course["dnc" + (count + 1).ToString()].ToString();
				}
			}
			foreach (var key in course.Keys) {
				UnityEngine.Debug.Log("[GetGolfData][course]" + key + " -> " + course[key]);
			}
		}
		// frontPar fills parList indices 0 to 8 and backPar fills 9 to 17; a half with no matching
		// entry stays all zeros, or all nulls for dnc.
		var parList = new int[frontPar.Length + backPar.Length];
		var hcpList = new int[frontHcp.Length + backHcp.Length];
		var dncList = new string[frontDnc.Length + backDnc.Length];
		Array.Copy(frontPar, parList, frontPar.Length);
		Array.Copy(backPar, 0, parList, frontPar.Length, backPar.Length);
		Array.Copy(frontHcp, hcpList, frontHcp.Length);
		Array.Copy(backHcp, 0, hcpList, frontHcp.Length, backHcp.Length);
		Array.Copy(frontDnc, dncList, frontDnc.Length);
		Array.Copy(backDnc, 0, dncList, frontDnc.Length, backDnc.Length);
		RoundData.Par = parList;
		RoundData.Hcp = hcpList;
		RoundData.Dnc = dncList;

		// For each half, yardages are read only from the detail row that matches the default tee
		// and the selected green.
		var teeID = DBUtil.GetTeeDefault(GolfCourseData.GolfCourseID)["tee_id"]; // ティーの指定
		var outYds = new int[9];
		var inYds = new int[9];
		var courseDetailList = resData["course_detail"] as List<object>;
		foreach (var data in courseDetailList) {
			var courseDetail = data as Dictionary<string, object>;
			if (courseDetail["course_id"].ToString() == RoundData.OutCourseID && courseDetail["tee_id"].ToString() == teeID && courseDetail["green_id"].ToString() == DBUtil.GetGreenID(GolfCourseData.GolfCourseID, green)) {
				for (int count = 0 ; count < 9 ; count++) {
					outYds[count] = int.Parse(courseDetail["yds" + (count + 1).ToString()].ToString());
				}
			}
			if (courseDetail["course_id"].ToString() == RoundData.InCourseID && courseDetail["tee_id"].ToString() == teeID && courseDetail["green_id"].ToString() == DBUtil.GetGreenID(GolfCourseData.GolfCourseID, green)) {
				for (int count = 0 ; count < 9 ; count++) {
					inYds[count] = int.Parse(courseDetail["yds" + (count + 1).ToString()].ToString());
				}
			}
			foreach (var key in courseDetail.Keys) {
				try {
					UnityEngine.Debug.Log("[GetGolfData][course]" + key + " -> " + courseDetail[key].ToString());
				} catch (Exception ex) {
					UnityEngine.Debug.Log("[GetGolfData][course]" + key + " -> " + "null");
				}
			}
		}
		var ydsList = new int[outYds.Length + inYds.Length];
		Array.Copy(outYds, ydsList, outYds.Length);
		Array.Copy(inYds, 0, ydsList, outYds.Length, inYds.Length);
		RoundData.Yds = ydsList;

		// The indicator is stopped only on this path; the retry path has already returned, and
		// WaitAndGetGolfData starts its own indicator.
		Popup.StopIndicator();
	}

	void GetGolfDataFail(WWW www) {
		var error = string.Empty;
		try {
			if (www.responseHeaders.ContainsKey("STATUS")) {
				error = www.responseHeaders["STATUS"];
			} else {
				error = www.responseHeaders["NULL"];
			}
		} catch (Exception ex) {
			error = www.error;
		}

		Debug.Log("InputRoundResponseCode:" + error);
		// Codes are matched as substrings in the order 400, 401, 404, 405, 406, and the first one
		// found wins; 401 also returns to the first scene.
		if (error.Contains("400")) {
			Popup.PopupMessageBox("システムエラーです。", null);
		} else if (error.Contains("401") || error.Contains("No authentication challenges found")) {
			Popup.PopupMessageBox("データは引継がれました。", Util.GoFirstScene);
		} else if (error.Contains("404")) {
			Popup.PopupMessageBox("通信エラーが発生しました。" + Environment.NewLine + "通信環境の良いところで再度アクセスしてください。", null);
		} else if (error.Contains("405")) {
			Popup.PopupMessageBox("NGワードです。", null);
		} else if (error.Contains("406")) {
			Popup.PopupMessageBox("データがありません。", null);
		} else {
			Popup.PopupMessageBox("通信エラーが発生しました。" + Environment.NewLine + "通信環境の良いところで再度アクセスしてください。", null);
		}
	}

	public void OnClickDN() {
		// 未設定だったり、表示範囲ゴルフ場外のドラコン・ニアピンが設定されている場合は初期化する
		DrivingSet.Drnear = RoundData.DrNearFixUpdate(drnear);
		Shutter.GoNextScene("DrivingSet");
	}

	/// <summary>
	/// Checks that the update response has a numeric result, then reads the whole round again with
	/// GetRound so RoundData matches the server; a non-zero result is not stopped here.
	/// </summary>
	void UpdateSuccess(WWW www) {
		var resData = MiniJSON.Json.Deserialize(www.text) as Dictionary<string, object>;
		foreach (var key in resData.Keys) {
			try {
				UnityEngine.Debug.Log("[GetGolfData] " + key + " -> " + resData[key].ToString());
			} catch (NullReferenceException nrex) {
				UnityEngine.Debug.Log("[GetGolfData] " + key + " -> " + "null");
			}
		}
		if (!resData.ContainsKey("result")) {
			UnityEngine.Debug.LogError("GetGolfDataでresultが返ってないよ！");
			Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。" + Environment.NewLine
				+ "何度も続くようであれば開発元に連絡してください。", null);
			return;
		}
		var outVal = -1;
		if (!Int32.TryParse(resData["result"].ToString(), out outVal)) {
			UnityEngine.Debug.LogError("GetGolfDataでresultの変換に失敗したよ！[" + resData["result"] + "]");
			Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。" + Environment.NewLine
				+ "何度も続くようであれば開発元に連絡してください。", null);
			return;
		}

		// ラウンドを取得
		Hashtable getRoundSendData = new Hashtable() {
				{ "mem_no", OwnerData.MemberID },
				{ "device_id", Util.GetDeviceID() },
				{ "compe_seq", RoundData.CompeSeq },
				{ "event_seq", RoundData.EventSeq },
				{ "group_id", RoundData.GroupID }
		};
		API.GetRound(this, getRoundSendData, () => Maintenance(), () => NetworkDisable(), () => Timeout(), (obj) => GetRoundSuccess(obj), (obj) => GetGolfDataFail(obj));
	}

	/// <summary>
	/// Static loader that fills this screen's state from RoundData, trying each part on its own.
	/// The returned text has one line for each part that threw, and is empty when all parts
	/// succeed.
	/// </summary>
	public static string SetCourseData() {
		playDate = RoundData.PlayDate;
		weatherIndex = RoundData.WeatherClass;
		windIndex = RoundData.WindClass;
		startHole = (RoundData.StartHole + 1).ToString() + "ホール";
		string exListStr = string.Empty;
		try {
			// Array.Copy on the two-dimensional arrays copies every element in row-major order, so
			// the new grid has the same shape and contents.
			drnear = new string[RoundData.DrNearList.GetLength(0), RoundData.DrNearList.GetLength(1)];
			Array.Copy(RoundData.DrNearList, drnear, drnear.Length);
		} catch (Exception ex) {
			exListStr += "ドラコン・ニアピン:" + ex.Message + Environment.NewLine;
		}
		try {
			green = DBUtil.GetGreenName(GolfCourseData.GolfCourseID, RoundData.GreenID);
		} catch (Exception ex) {
			exListStr += "グリーン:" + ex.Message + Environment.NewLine;
		}
		try {
			course = DBUtil.GetCourseName(GolfCourseData.GolfCourseID, RoundData.OutCourseID) + "x" + DBUtil.GetCourseName(GolfCourseData.GolfCourseID, RoundData.InCourseID);
		} catch (Exception ex) {
			exListStr += "ゴルフ場:" + ex.Message + Environment.NewLine;
		}
		return exListStr;
	}

	/// <summary>
	/// After a non-zero result, only 202 has an effect, setting NonBillingFlg; processing goes on
	/// whenever the result parsed.
	/// </summary>
	void GetRoundSuccess(WWW www) {
		var resData = MiniJSON.Json.Deserialize(www.text) as Dictionary<string, object>;
		foreach (var key in resData.Keys) {
			try {
				UnityEngine.Debug.Log("[GetRound] " + key + " -> " + resData[key].ToString());
			} catch (NullReferenceException nrex) {
				UnityEngine.Debug.Log("[GetRound] " + key + " -> " + "null");
			}
		}
		if (!resData.ContainsKey("result")) {
			UnityEngine.Debug.LogError("DataSuccessionでresultが返ってないよ！");
			Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。" + Environment.NewLine + "何度も続くようであれば開発元に連絡してください。", null);
			return;
		}
		var outVal = -1;
		if (!Int32.TryParse(resData["result"].ToString(), out outVal)) {
			UnityEngine.Debug.LogError("DataSuccessionでresultの変換に失敗したよ！[" + resData["result"] + "]");
			Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。" + Environment.NewLine + "何度も続くようであれば開発元に連絡してください。", null);
			return;
		}
		if (outVal != 0) {
			UnityEngine.Debug.LogError("DataSuccessionでresultが0じゃなかったよ！[" + resData["result"] + "]");
			if (outVal == 202) {
				OwnerData.NonBillingFlg = true;
			}
		}

		// Scoreデータの取得
		if (RoundData.Status == RoundData.ROUND_STATUS.ROUND) {
			Util.LoadScoreData();
		}

		GetInfoColumn(resData);

		// prevScene is cleared before returning to RoundSetting.
		prevScene = string.Empty;

		Shutter.BackPrevScene("RoundSetting");
	}

	/// <summary>
	/// Copies the round fields into RoundData, turning the one-based weather, wind and start hole
	/// values into zero-based ones; start_hole "1" becomes 0.
	/// </summary>
	void GetInfoColumn(Dictionary<string, object> resData) {
		RoundData.WeatherClass = int.Parse(resData["weather_class"].ToString()) - 1;
		RoundData.WindClass = int.Parse(resData["wind_class"].ToString()) - 1;
		RoundData.OutCourseID = resData["out_course_id"].ToString();
		RoundData.InCourseID = resData["in_course_id"].ToString();
		RoundData.StartHole = int.Parse(resData["start_hole"].ToString()) - 1;
		RoundData.GreenID = resData["green_id"].ToString();
		RoundData.PlayDate = resData["play_date"].ToString();

		// グループIDからメンバー名を出す
		var resultMemData = new string[4];
		var groupList = resData["group_list"] as List<object>;
		foreach (Dictionary<string, object> group in groupList) {
			if (group["compe_seq"].ToString() == RoundData.CompeSeq && group["group_id"].ToString() == RoundData.GroupID) {
				var memberList = group["member_list"] as List<object>;
				for (var count = 0 ; count < memberList.Count ; count++) {
					var memData = memberList[count] as Dictionary<string, object>;
					resultMemData[count] = memData["mem_name"].ToString();
				}
				break;
			}
		}

		// Rebuilds DrNearList with one row per course in DBUtil order, reading holes by the keys
		// "1" to "9". A row whose course ID is missing from drnear_list keeps null entries.
		var courseData = DBUtil.GetCourseList(GolfCourseData.GolfCourseID);
		var drNearData = resData["drnear_list"] as Dictionary<string, object>;
		var courseCount = courseData.Length;
		RoundData.DrNearList = new string[courseCount, 9];
		for (int course = 0 ; course < RoundData.DrNearList.GetLength(0) ; course++) {
			var courseId = courseData[course]["course_id"];
			// 今取ってるコースとは別のコースが来てるので、必要なものだけ取得
			if (drNearData.ContainsKey(courseId)) {
				var holeData = drNearData[courseId] as Dictionary<string, object>;
				for (int hole = 0 ; hole < RoundData.DrNearList.GetLength(1) ; hole++) {
					RoundData.DrNearList[course, hole] = holeData[(hole + 1).ToString()].ToString();
				}
			}
		}

		// イベントモード
		RoundData.EventMode = int.Parse(resData["event_mode"].ToString());
		RoundData.EventStartTime = resData["event_start"].ToString();
		RoundData.EventEndTime = resData["event_end"].ToString();
	}

	/// <summary>
	/// Retry path: it shows the indicator, waits five seconds, then repeats Start's GetGolfDataJson
	/// request with the same handlers.
	/// </summary>
	IEnumerator WaitAndGetGolfData() {
		Popup.StartIndicator();
		yield return new WaitForSeconds(5);
		// パー情報再取得
		Hashtable getGolfSendData = new Hashtable() {
				{ "mem_no", OwnerData.MemberID },
				{ "device_id", Util.GetDeviceID() },
				{ "golf_course_id", GolfCourseData.GolfCourseID  }
			};
		API.GetGolfDataJson(this, getGolfSendData, () => Maintenance(), () => NetworkDisable(), () => Timeout(), (obj) => GetGolfDataSuccess(obj), (obj) => GetGolfDataFail(obj));
	}
}
