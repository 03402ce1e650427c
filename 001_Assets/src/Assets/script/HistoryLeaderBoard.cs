/*
 * Shows the leaderboards for a past round: a gross board and an all-player ranking board from the
 * server, and driver-contest and near-pin boards chosen per hole. Start caches scene objects by
 * name, builds per-hole contest tables from RoundData.DrNearList and a tee-icon table, then a
 * coroutine sends the first leaderboard request. Success callbacks parse the JSON into m_dataList
 * or m_drNearDic and set m_panelCount and m_addPanelCount. Update then builds every pending board
 * prefab in one frame from those counters. m_addPanelCount is the shared cursor: -1 means nothing
 * is pending, and each panel call builds one board and advances it.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using MiniJSON;

public class HistoryLeaderBoard : MonoBehaviour {
	/// <summary>
	/// Board i is placed at y = -BOARD_HEIGHT * i, and the scroll content height is BOARD_HEIGHT *
	/// m_panelCount (10 boards give 560), so rows and content stay aligned only while both use this
	/// value.
	/// </summary>
	private const int BOARD_HEIGHT = 56; // 常にボードの高さは56で！
	/// <summary>
	/// Caps m_panelCount for the gross and ranking lists, and stops Update for every mode;
	/// SelectListBoardTop picks which window of this many entries is shown.
	/// </summary>
	private const int SCROLL_BOARD_MAX = 99; // ボード生成最大数

	/// <summary>
	/// Scroll positions subtract this from the panel count, so it acts as the number of boards
	/// visible at once.
	/// </summary>
	private const int WINDOW_HEIGHT_PER_BOARD = 9; // 画面上に排出されている1ボードの高さ

	private const int SW_OFF = 0;
	private const int SW_ON = 1;

	/// <summary>
	/// Values stored in m_modeNum; Update sends MODE_GROSS and MODE_RANKING to SetListPanel and the
	/// two contest modes to SetDrConListPanel.
	/// </summary>
	private const int MODE_GROSS = 0;
	private const int MODE_DR_CON = 1;
	private const int MODE_NEAR_PIN = 2;
	private const int MODE_RANKING = 3;

	/// <summary>
	/// Passed to SetModeButton; the matching sort button gets sprite index 1 and the other two get
	/// index 0.
	/// </summary>
	private const int SORT_LEFT = 0;
	private const int SORT_CENTER = 1;
	private const int SORT_RIGHT = 2;

	private const int PL_OWNER = 0;

	// ============================================================
	// ボード生成用プレファブ
	// ============================================================
	public GameObject ListBoardPrefub;
	/// <summary>
	/// ListBoardPrefub rows need Rank/Name/Score/Gross text and Tee_Image children;
	/// DrconBoardPrefub rows need Rank/Name/Yds text and Tee_Image.
	/// </summary>
	public GameObject DrconBoardPrefub;
	private SpriteData m_spriteData;

	private GameObject m_modePanel;

	private GameObject m_sortButtonLeft;
	private GameObject m_sortButtonCenter;
	private GameObject m_sortButtonRight;
	
	private GameObject m_GrossBottom;
	
	private GameObject m_GrossCanbas;
	private GameObject m_DrConCanbas;
	private GameObject m_RankingCanbas;
	
	private GameObject m_GrossScrollList;
	private GameObject m_DrConScrollList;
	private GameObject m_RankingScrollList;
	
	private GameObject m_GrossScrollBar;
	private GameObject m_RankingScrollBar;

	/// <summary>
	/// Holds the gross or ranking boards built since the last reset; contest boards are not added
	/// here.
	/// </summary>
	private List<GameObject> m_boardList;

	/// <summary>
	/// The four hole buttons show a window of up to four contest slots, starting at slot
	/// m_holeSlide.
	/// </summary>
	private GameObject[] m_buttonObjectList;

	private GameObject m_HoleLeftButton;
	private GameObject m_HoleRightButton;

	// ============================================================
	// ラウンドボード上で使用するゲームオブジェクト
	// ============================================================
	private GameObject m_PlayerCountText;
	private GameObject m_AverageText;

	private GameObject m_myButton;
	private GameObject m_1stButton;

	private Color m_buttonColorOrange;
	private Color m_buttonColorBlue;
	private Color m_buttonColorWhite;

	/// <summary>
	/// True in "My" view, where the list window is placed around m_myRank and the scrollbar jumps
	/// to the player's row; false in "1st" view, which starts from the top.
	/// </summary>
	private bool m_DispMyRankFlag;
	/// <summary>
	/// Zero-based list position where the player's row appears, or -1 when it cannot be placed.
	/// </summary>
	private int	m_myRank;
	/// <summary>
	/// True when the server list holds the player's own entry for this compe_seq; when false, a row
	/// built from the player's data is inserted and counted in m_grossMemberCount.
	/// </summary>
	private bool m_myRankInFlag;
	/// <summary>
	/// Set when the inserted player's score equals the gross of the entry it was placed before.
	/// </summary>
	private bool m_myTieScoreFlag;
	/// <summary>
	/// Compared against each entry's gross to find where an unlisted player would rank.
	/// </summary>
	private int m_myScore;
	private string m_strMyScore;
	private string m_strMyGross;
	/// <summary>
	/// One-based tee id, read as m_teeImageTbl[m_myTeeId - 1], so it must stay within 1..9.
	/// </summary>
	private int m_myTeeId;

	private GameObject m_MyDataBoard;

	private int m_modeNum;

	/// <summary>
	/// Leaderboard entries as MiniJSON dictionaries, in server order; positions in this list are
	/// the ranks that m_myRank and m_listTopRank use.
	/// </summary>
	private List<object> m_dataList;
	private Transform m_listTransform;

	private List<object> m_drNearDataList;
	/// <summary>
	/// Contest response keyed by course id, then by hole number within that course, giving a list
	/// of entries.
	/// </summary>
	private Dictionary<string, object> m_drNearDic;
	private Transform m_drNearListTransform;

	// ============================================================
	// TeeData用変数
	// ============================================================
	private Dictionary<string, string>[] m_teeList;
	/// <summary>
	/// Maps tee_id - 1 (0..8) to an index into SpriteData.TEE_ICON_SPRITE.
	/// </summary>
	private int[] m_teeImageTbl;

	// ============================================================
	// Driver Contest、Near Pin用変数
	// ============================================================
	private int[] m_drConCourseList;
	private int[] m_drConHoleList;
	private int[] m_drConHoleDispList;
	private int m_drConHoleCount;

	/// <summary>
	/// Slot index of the selected contest hole; m_holeSlide is the slot shown on the first hole
	/// button.
	/// </summary>
	private int m_drNearHoleSelect;
	private int m_holeSlide;

	private int[] m_nearPinCourseList;
	private int[] m_nearPinHoleList;
	private int[] m_nearPinHoleDispList;
	private int m_nearPinHoleCount;

	/// <summary>
	/// Record which contest kind m_drNearDic was last loaded for, so SetMode can reuse it instead
	/// of requesting again.
	/// </summary>
	private bool m_drConLoadFlag;
	private bool m_nearPinLoadFlag;
	private bool m_rankingLoadFlag;

	// 次に表示するはずのBoard枚数
	private int m_grossMemberCount;
	
	// 現在表示するはずのBoard枚数
	private int m_panelCount;

	// Board追加カウンタ
	private int m_addPanelCount;
	
	// gameObjectに表示する時の一番上の順位
	private int m_listTopRank;

	// 平均合計用
	private int m_scoreAdder;
	private int m_scoreAverage;
	
	// ============================================================
	// スタート
	// ============================================================
	void Start () {
		// GameObject.Find only finds active objects, so every object named here must be active
		// when Start runs.
		m_spriteData = GameObject.Find("SpriteData").GetComponent<SpriteData>();
		
		// ============================================================
		// キャンバスの取得
		// ============================================================
		m_GrossBottom = GameObject.Find("GrossBottom");

		m_modePanel = GameObject.Find("Mode_Panel");

		m_sortButtonLeft = GameObject.Find("SortLeft_Button");
		m_sortButtonCenter = GameObject.Find("SortCenter_Button");
		m_sortButtonRight = GameObject.Find("SortRight_Button");

		m_GrossCanbas = GameObject.Find("Gross_Canvas");
		m_DrConCanbas = GameObject.Find("DN_Canvas");
		m_RankingCanbas = GameObject.Find("Ranking_Canvas");
		
		m_GrossScrollList = GameObject.Find("Gross_ScrollList");
		m_DrConScrollList = GameObject.Find("DN_ScrollList");
		m_RankingScrollList = GameObject.Find("Ranking_ScrollList");
		
		m_GrossScrollBar = GameObject.Find("Gross_Scrollbar");
		m_RankingScrollBar = GameObject.Find("Scrollbar");

		m_PlayerCountText = GameObject.Find("PlayerCount_Text");
		m_AverageText = GameObject.Find("Average_Text");

		m_myButton = GameObject.Find("My_Button");
		m_1stButton = GameObject.Find("1st_Button");

		m_MyDataBoard = GameObject.Find("MyDataBoard");
		
		// The hole buttons are looked up before they are hidden, because Find could not reach them
		// once inactive.
		m_buttonObjectList = new GameObject[4];
		m_buttonObjectList[0] = GameObject.Find("Hole1_Button");
		m_buttonObjectList[1] = GameObject.Find("Hole2_Button");
		m_buttonObjectList[2] = GameObject.Find("Hole3_Button");
		m_buttonObjectList[3] = GameObject.Find("Hole4_Button");
		
		for(int i = 0; i < 4; ++i){
			Text text_ = m_buttonObjectList[i].transform.FindChild("Text").GetComponent<Text>();
			text_.font = FontChecker.ReturnMatchFont(text_);
			m_buttonObjectList[i].SetActive(false);
		}

		m_HoleLeftButton = GameObject.Find ("HoleLeft_Button");
		m_HoleRightButton = GameObject.Find ("HoleRight_Button");
		
		// Tub制御クラスのタブ設定メソッドを実行
		TabControl.SetUpTub2("Tab2","Left_Tab", "Right_Tab", MODE_GROSS);
		// モード設定を初期化
		SetMode(MODE_GROSS);

		m_buttonColorOrange = new Color32(255,100,000,255);
		m_buttonColorBlue = new Color32(000,176,255,255);
		m_buttonColorWhite = Color.white;

		m_myButton.GetComponent<Image>().color = m_buttonColorOrange;
		m_1stButton.GetComponent<Image>().color = m_buttonColorWhite;

	
		//フラグ、カウンタなどを初期化
		m_DispMyRankFlag = true;
		m_myRank = -1;
		m_myRankInFlag = false;
		// Own total from the chosen round; it positions the player among entries when their own
		// row is missing.
		m_myScore = HistoryRound.Score;
		m_strMyScore = "---";
		m_strMyGross = "---";
		// Default tee 1, so m_myTeeId - 1 indexes slot 0 of the tee table when no own row is
		// found.
		m_myTeeId = 1;	// 自分の行が無い時はティー1の画像


		m_modeNum = MODE_GROSS;
		m_grossMemberCount = 0;
		m_panelCount = 0;
		// -1 makes Update skip board building until a success callback sets the counter to 0.
		m_addPanelCount = -1;
		m_listTopRank = 0;
		m_scoreAdder = 0;

		// DriverContest、NearPinの初期化
		m_drConCourseList = new int[18];
		m_drConHoleList = new int[18];
		m_drConHoleDispList = new int[18];
		m_drConHoleCount = 0;

		m_drNearHoleSelect = 0;
		m_holeSlide = 0;

		m_nearPinCourseList = new int[18];
		m_nearPinHoleList = new int[18];
		m_nearPinHoleDispList = new int[18];
		m_nearPinHoleCount = 0;

		RoundData.DrNearList = RoundData.DrNearList;

		// Positions of the out and in courses in the course list, which are the first index of
		// RoundData.DrNearList; they stay 0 and 1 when no course_id matches.
		int outNo_ = 0;
		int inNo_ = 1;

		Dictionary<string, string>[] golfCourseList = DBUtil.GetCourseList(GolfCourseData.GolfCourseID);
		for(int i = 0; i < golfCourseList.Length; ++i){
			if(golfCourseList[i]["course_id"] == RoundData.OutCourseID){
				outNo_ = i;
			}
			if(golfCourseList[i]["course_id"] == RoundData.InCourseID){
				inNo_ = i;
			}
		}

		bool drConFlag_ = false;
		bool nearPinFlag_ = false;

		m_drConHoleCount = 0;
		m_nearPinHoleCount = 0;

		// ウェルカムセリモニー、フリースタートはDrNearListが何も無いのでスルーされる
		for(int i = 0; i < 9; ++i){
			if(RoundData.DrNearList[outNo_,i] == "02"){
				drConFlag_ = true;
				m_drConCourseList[m_drConHoleCount] = outNo_;
				m_drConHoleList[m_drConHoleCount] = i + 1;
				m_drConHoleDispList[m_drConHoleCount] = i + 1;
				++m_drConHoleCount;
			}
			if(RoundData.DrNearList[outNo_,i] == "03"){
				nearPinFlag_ = true;
				m_nearPinCourseList[m_nearPinHoleCount] = i;
				m_nearPinHoleList[m_nearPinHoleCount] = i + 1;
				m_nearPinHoleDispList[m_nearPinHoleCount] = i + 1;
				++m_nearPinHoleCount;
			}
		}

		for(int i = 0; i < 9; ++i){
			if(RoundData.DrNearList[inNo_,i] == "02"){
				drConFlag_ = true;
				m_drConCourseList[m_drConHoleCount] = inNo_;
				m_drConHoleList[m_drConHoleCount] = i + 1;
				m_drConHoleDispList[m_drConHoleCount] = i + 10;
				++m_drConHoleCount;
			}
			if(RoundData.DrNearList[inNo_,i] == "03"){
				nearPinFlag_ = true;
				m_nearPinCourseList[m_nearPinHoleCount] = inNo_;
				m_nearPinHoleList[m_nearPinHoleCount] = i + 1;
				m_nearPinHoleDispList[m_nearPinHoleCount] = i + 10;
				++m_nearPinHoleCount;
			}
		}

		// The contest sort buttons accept clicks only when at least one hole of that kind was
		// found.
		if(drConFlag_){
			m_sortButtonCenter.GetComponent<Button>().interactable = true;
		}else{
			m_sortButtonCenter.GetComponent<Button>().interactable = false;
		}
		
		if(nearPinFlag_){
			m_sortButtonRight.GetComponent<Button>().interactable = true;
		}else{
			m_sortButtonRight.GetComponent<Button>().interactable = false;
		}

		m_teeList = DBUtil.GetTeeList(HistoryRound.strLinksId);
		// Every tee slot starts at icon index 2 until the tee list replaces it.
		m_teeImageTbl = new int[9];
		for (int i = 0; i < 9; ++i) {
			m_teeImageTbl[i] = 2;
		}
		for(int i = 0; i < m_teeList.Length; ++i) {
			int num_ = 0;
			int tbl_ = 0;

			// A tee_id from 1 to 9 fills slot tee_id - 1, and any other number falls back to slot
			// 0; if tee_id does not parse, the row index i is used as the slot.
			if (int.TryParse(m_teeList[i]["tee_id"], out num_)) {
				if (num_ > 0 && num_ < 10) {
					tbl_ = num_ - 1;
				}
			}
			else {
				Debug.LogWarning("Teeのtee_idのParseに失敗");
				tbl_ = i;
			}
			if(int.TryParse(m_teeList[i]["icon_class"], out num_)){
				// icon_class is divided by 10 and reduced by one; for example "30" gives icon
				// index 2.
				m_teeImageTbl[tbl_] = (num_ / 10) - 1;
				Debug.Log("tbl[" + tbl_ + "] = " + m_teeImageTbl[tbl_] + ":" + m_teeList[i]["tee_name"] + " " + m_teeList[i]["icon_class"]);
			}else{
				Debug.LogWarning("Teeのicon_classのParseに失敗");
			}
		}

		// ラウンド情報をDBから取得し、Boardを生成する
		StartCoroutine(WaitAndRequest());
	}
	
	/// <summary>
	/// Runs as a coroutine started by Start; the success, fail, timeout, maintenance and network
	/// callbacks are passed to API.ListLeaderBoard.
	/// </summary>
	IEnumerator WaitAndRequest(){
		// 他キャンバスの処理完了待ち
		yield return new WaitForSeconds(0.2f);
		// 通信開始を表示する
		Popup.StartIndicator();

		Hashtable requestData_ = new Hashtable();
		requestData_.Add("mem_no", OwnerData.MemberID);
		requestData_.Add("device_id", Util.GetDeviceID());
		requestData_.Add("compe_seq", HistoryRound.strCompeSeq);
		// The request names this round by compe_seq, with event_seq fixed to "0".
		requestData_.Add("event_seq", "0");

		IDictionary sendData = requestData_;
		
		// 他のクラスからでもラウンドリストを脱出ボタンで取得できるように遷移先をここで定義
		API.ListLeaderBoard(this, sendData, ListLeaderBoardMaintenance, ListLeaderBoardNetworkDisable, ListLeaderBoardTimeout, ListLeaderBoardSuccess, ListLeaderBoardFail);
	}
	
	void ListLeaderBoardMaintenance() {
		Popup.PopupMessageBox("ただいまサーバーメンテナンス中です。" + Environment.NewLine + "ご不便をおかけいたしますが再開までもうしばらくお待ちください。");
		return;
	}

	void ListLeaderBoardNetworkDisable(){
		Popup.PopupMessageBox("通信エラーが発生しました。" + Environment.NewLine + "通信環境の良いところで再度アクセスしてください。");
	}

	void ListLeaderBoardTimeout() {
		Popup.PopupMessageBox("タイムアウトエラーが発生しました。" + Environment.NewLine + "通信環境の良いところで再度アクセスしてください。");
	}

	void ListLeaderBoardFail(WWW www){
		string responseCode_ = string.Empty;
		try{
			if(www.responseHeaders.ContainsKey("STATUS")){
				responseCode_ = www.responseHeaders["STATUS"];
			}else{
				responseCode_ = www.responseHeaders["NULL"];
			}
		}catch(Exception){
			responseCode_ = www.error;
		}

		Debug.Log("ListLeaderBoardResponseCode:" + responseCode_);

		if(responseCode_.Contains("400")){
			Popup.PopupMessageBox("システムエラーです。");
		}else if(responseCode_.Contains("401")){
			Popup.PopupMessageBox("認証エラーです。");
		}else if(responseCode_.Contains("404")){
			Popup.PopupMessageBox("通信エラーが発生しました。" + Environment.NewLine + "通信環境の良いところで再度アクセスしてください。");
		}else if(responseCode_.Contains("405")){
			Popup.PopupMessageBox("NGワードです。");
		}else if(responseCode_.Contains("406")){
			Popup.PopupMessageBox("データがありません。");
		}else{
			Popup.PopupMessageBox("通信エラーが発生しました。" + Environment.NewLine + "通信環境の良いところで再度アクセスしてください。");
		}
	}
	
	/// <summary>
	/// Handles responses for both the gross and the ranking request; a result other than 0 shows
	/// the server's message and leaves the current boards unchanged.
	/// </summary>
	void ListLeaderBoardSuccess(WWW www){
		// 通信開始を削除する
		Popup.StopIndicator();

		Dictionary<string, object> event_ = Json.Deserialize(www.text) as Dictionary<string, object>;
		foreach (string key_ in event_.Keys)
		{
			Debug.Log("[LeaderBoard] " + key_ + " -> " + event_[key_]);
		}

		if (!event_.ContainsKey("result"))
		{
			Debug.LogError("DataSuccessionでresultが返ってないよ！");
			Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。" + Environment.NewLine + "何度も続くようであれば開発元に連絡してください。");
			return;
		}

		int result_ = -1;
		if (!System.Int32.TryParse(event_["result"].ToString(), out result_))
		{
			Debug.LogError("DataSuccessionでresultの変換に失敗したよ！[" + event_["result"] + "]");
			Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。" + Environment.NewLine + "何度も続くようであれば開発元に連絡してください。");
			return;
		}

		if (result_ != 0)
		{
			Debug.LogError("DataSuccessionでresultが0じゃなかったよ！[" + event_["result"] + "]");
			Popup.PopupMessageBox(event_["message"].ToString());
			return;
		}

		m_dataList = event_["leaderboard"] as List<object>;
		m_grossMemberCount = m_dataList.Count;

		// Ranking state is cleared on each response so a reload does not keep the previous
		// placement.
		m_myRank = -1;
		m_myRankInFlag = false;
		m_myTieScoreFlag = false;
		m_scoreAdder = 0;
		// Zero-based position of the entry being scanned.
		int rank_ = 0;
		
		foreach(object list_ in m_dataList){
			Dictionary<string,object> tmp_ = list_ as Dictionary<string,object>;
			
			int score_;
			string strText_;
			if (Int32.TryParse(tmp_["score"].ToString(),out score_)) {
				// Only scores that parse are added to the total, but the average still divides by
				// every entry.
				m_scoreAdder += score_;
				strText_ = Util.ToSignedString(score_);
			}
			else {
				Debug.LogError("scoreのParseに失敗!");
				strText_ = tmp_["score"].ToString();
			}
			
			// The own row must match both member and compe_seq; the same member's other rounds
			// count as ordinary rows.
			if (tmp_["mem_no"].ToString() == OwnerData.MemberID && tmp_["compe_seq"].ToString() == HistoryRound.strCompeSeq) {
				m_myRank = rank_;
				m_myRankInFlag = true;
				m_strMyScore = strText_;
				// In ranking mode the gross shows as is; otherwise a finished round ("F" or "F*")
				// shows its gross, and anything else shows bracketed, for example hole_no 7 gives
				// "[7]".
				if (m_modeNum == MODE_RANKING) {
					m_strMyGross = tmp_["gross"].ToString();
				}
				else {
					Debug.LogWarning("hole_no = " + tmp_["hole_no"].ToString());
					if(tmp_["hole_no"].ToString() == "F"){
						m_strMyGross = tmp_["gross"].ToString();
					}else if(tmp_["hole_no"].ToString() == "F*"){
						m_strMyGross = tmp_["gross"].ToString();
					}else if(tmp_["hole_no"].ToString() == "S"){
						m_strMyGross = "[S]";
					}else if(tmp_["hole_no"].ToString() == "S*"){
						m_strMyGross = "[S*]";
					}else{
						m_strMyGross = "[" + tmp_["hole_no"].ToString() + "]";
					}
				}
				int tee_ = 0;
				if(Int32.TryParse(tmp_["tee_id"].ToString(),out tee_)){
					m_myTeeId = tee_;
				}
				m_MyDataBoard.transform.FindChild("Rank_Text").GetComponent<Text>().text = tmp_["ranking_rate"].ToString();
				Debug.Log("MyRank = " + m_myRank);
			}
			int realGross_;
			if (Int32.TryParse(tmp_["gross"].ToString(), out realGross_)) {

			}
			else {
				Debug.LogError("scoreのParseに失敗!");
			}
			// For a full 18-hole round with no own row, the first entry whose gross is at least
			// the player's score sets the insert position. For grosses 80, 85, 90 and a score of
			// 85, m_myRank becomes 1, the tie flag is set and the board shows rank 2.
			if (HistoryRound.ScoreCount == 18 && !m_myRankInFlag && m_myRank < 0 && realGross_ >= m_myScore) {
				m_myRank = rank_;
				Debug.Log("MyRank = " + m_myRank);
				m_MyDataBoard.transform.FindChild("Rank_Text").GetComponent<Text>().text = (m_myRank + 1).ToString();
				if (realGross_ == m_myScore) {
					m_myTieScoreFlag = true;
				}
			}

			++rank_;
		}
		
		if(m_grossMemberCount > 0){
			// Integer average over server entries only, taken before the inserted row is counted;
			// for example a sum of 7 over 3 entries gives 2.
			m_scoreAverage = m_scoreAdder / m_grossMemberCount;
		}else{
			m_scoreAverage = 0;
		}

		// If the player is not listed: a full round scoring worse than every entry is placed last,
		// while fewer than 18 scores leaves the rank at -1. In both cases the count grows by one
		// to make room for the inserted row.
		if (!m_myRankInFlag) {
			if (m_myRank < 0) {
				Debug.Log("ScoreCount = " + HistoryRound.ScoreCount);
				if (HistoryRound.ScoreCount == 18) {
					m_myRank = m_grossMemberCount;
					Debug.Log("MyRank = " + m_myRank);
					m_MyDataBoard.transform.FindChild("Rank_Text").GetComponent<Text>().text = (m_myRank + 1).ToString();
				}
				else {
					Debug.Log("MyRank = ---");
				}
			}
			++m_grossMemberCount;
		}

		if(m_grossMemberCount < SCROLL_BOARD_MAX){
			m_panelCount = m_grossMemberCount;
		}else{
			m_panelCount = SCROLL_BOARD_MAX;
		}
		
		// Chooses the first data index shown, which SetListPanel adds to each slot.
		m_listTopRank = SelectListBoardTop();

		if(m_modeNum == MODE_GROSS){
			// Only the list of the current mode is resized and targeted, so a ranking response
			// fills Ranking_ScrollList.
			m_GrossScrollList.GetComponent<RectTransform>().sizeDelta = new Vector2(m_GrossScrollList.GetComponent<RectTransform>().sizeDelta.x, (BOARD_HEIGHT * m_panelCount));
			m_listTransform = m_GrossScrollList.transform;
		}else{
			m_RankingScrollList.GetComponent<RectTransform>().sizeDelta = new Vector2(m_RankingScrollList.GetComponent<RectTransform>().sizeDelta.x, (BOARD_HEIGHT * m_panelCount));
			m_listTransform = m_RankingScrollList.transform;
		}

		m_boardList = new List<GameObject>();
		if(m_panelCount > 0){
			// Setting the cursor to 0 lets the next Update build the boards.
			m_addPanelCount = 0;
		}else{
			m_addPanelCount = -1;
		}
	}

	// Board枚数選択を開始し、追加スタート
	private void ResetListPanel(){
		Debug.Log("ResetListPanel");
		if(m_modeNum == MODE_GROSS){
			m_boardList = new List<GameObject>();
			foreach (Transform child_ in m_GrossScrollList.transform) {
				GameObject.Destroy(child_.gameObject);
			}
		}else{
			m_boardList = new List<GameObject>();
			foreach (Transform child_ in m_RankingScrollList.transform) {
				GameObject.Destroy(child_.gameObject);
			}
		}

		m_listTopRank = SelectListBoardTop();

		if(m_panelCount > 0){
			m_addPanelCount = 0;
		}
	}

	// 値を更新するスタートランクを選択
	private int SelectListBoardTop(){
		if(!m_DispMyRankFlag){
			return 0;
		}else{
			if(m_grossMemberCount <= SCROLL_BOARD_MAX){
				return 0;
			}else{
				if(m_myRank < 0){
					return (m_grossMemberCount) - SCROLL_BOARD_MAX;
				}else{
					if(m_myRank <= 49){
						return 0;
					}else{
						if(m_myRank < (m_grossMemberCount - 49)){
							return m_myRank - 49;
						}else{
							return (m_grossMemberCount) - SCROLL_BOARD_MAX;
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Builds the board for slot m_addPanelCount. Frame sprite 2 marks the player's row, 3 marks
	/// rank 1 in 1st view, 4 marks the same member's other rounds, and otherwise slots alternate
	/// between 0 and 1.
	/// </summary>
	private void SetListPanel(){
		bool mymemFlag_ = false;

		// panelNum_ is the screen slot, and dataNum_ is the offset from m_listTopRank into
		// m_dataList.
		int panelNum_ = m_addPanelCount;
		int dataNum_ = m_addPanelCount;
		// An inserted player row takes a slot, so slots at or after it read the previous entry.
		// With m_myRank 1 and top 0, slot 1 becomes the player's row and slot 2 reads entry 1; an
		// unranked player fills the last slot.
		if(!m_myRankInFlag){
			if(m_myRank < 0){
				if(m_addPanelCount >= m_panelCount - 1){
					dataNum_ = m_addPanelCount - 1;
				}
			}else{
				if(m_listTopRank + panelNum_ >= m_myRank){
					if(m_addPanelCount > 0){
						dataNum_ = m_addPanelCount - 1;
					}else{
						dataNum_ = 0;
					}
				}
			}
		}

		GameObject inst_ = GameObject.Instantiate(ListBoardPrefub) as GameObject;
		inst_.transform.SetParent(m_listTransform, false);
		inst_.transform.localPosition = new Vector3(0.0f,(-BOARD_HEIGHT) * panelNum_,0.0f);

		inst_.transform.FindChild("Rank_Text").GetComponent<Text>().font = FontChecker.ReturnMatchFont(inst_.transform.FindChild("Rank_Text").GetComponent<Text>());
		inst_.transform.FindChild("Name_Text").GetComponent<Text>().font = FontChecker.ReturnMatchFont(inst_.transform.FindChild("Name_Text").GetComponent<Text>());
		inst_.transform.FindChild("Score_Text").GetComponent<Text>().font = FontChecker.ReturnMatchFont(inst_.transform.FindChild("Score_Text").GetComponent<Text>());
		inst_.transform.FindChild("Gross_Text").GetComponent<Text>().font = FontChecker.ReturnMatchFont(inst_.transform.FindChild("Gross_Text").GetComponent<Text>());

		// With an empty server list, the only board is the player's own row, ranked "---".
		if (m_dataList.Count < 1) {
			inst_.GetComponent<Image>().sprite = m_spriteData.SLIDE_FRAME_LEADER_BOARD[2];
			mymemFlag_ = true;
			inst_.transform.FindChild("Tee_Image").GetComponent<Image>().sprite = m_spriteData.TEE_ICON_SPRITE[m_teeImageTbl[m_myTeeId - 1]];
			inst_.transform.FindChild("Rank_Text").GetComponent<Text>().text = "---";
			inst_.transform.FindChild("Name_Text").GetComponent<Text>().text = OwnerData.NickName;
			inst_.transform.FindChild("Score_Text").GetComponent<Text>().text = m_strMyScore;
			inst_.transform.FindChild("Gross_Text").GetComponent<Text>().text = m_strMyGross;
		}
		else {
			object list_ = m_dataList[m_listTopRank + dataNum_];
			Dictionary<string, object> tmp_ = list_ as Dictionary<string, object>;

			int rankNum_ = 0;
			Int32.TryParse(tmp_["ranking_rate"].ToString(), out rankNum_);

			// Unranked inserted row in the last slot; at slot 0 in 1st view it takes the rank-1
			// frame.
			if (!m_myRankInFlag && m_myRank < 0 && m_addPanelCount >= m_panelCount - 1) {
				if(panelNum_ == 0 && !m_DispMyRankFlag) {
					inst_.GetComponent<Image>().sprite = m_spriteData.SLIDE_FRAME_LEADER_BOARD[3];
				} else {
					inst_.GetComponent<Image>().sprite = m_spriteData.SLIDE_FRAME_LEADER_BOARD[2];
				}
				mymemFlag_ = true;
			} else if (rankNum_ == 1 && !m_DispMyRankFlag && m_myRank == 0 && panelNum_ == 0) {
				inst_.GetComponent<Image>().sprite = m_spriteData.SLIDE_FRAME_LEADER_BOARD[3];
				mymemFlag_ = true;
			}
			else {
				if (rankNum_ == 1 && !m_DispMyRankFlag && (m_myRank != 0 || m_myTieScoreFlag)) {
					inst_.GetComponent<Image>().sprite = m_spriteData.SLIDE_FRAME_LEADER_BOARD[3];
				} else {
					// Checked before the member match, so the inserted slot shows the player even
					// though it read a neighbouring entry.
					if (!m_myRankInFlag && m_listTopRank + panelNum_ == m_myRank) {
						inst_.GetComponent<Image>().sprite = m_spriteData.SLIDE_FRAME_LEADER_BOARD[2];
						mymemFlag_ = true;
					} else if (tmp_["mem_no"].ToString() == OwnerData.MemberID) {
						if (tmp_["compe_seq"].ToString() == HistoryRound.strCompeSeq) {
							inst_.GetComponent<Image>().sprite = m_spriteData.SLIDE_FRAME_LEADER_BOARD[2];
						}
						else {
							inst_.GetComponent<Image>().sprite = m_spriteData.SLIDE_FRAME_LEADER_BOARD[4];
						}
					}
					else {
						inst_.GetComponent<Image>().sprite = m_spriteData.SLIDE_FRAME_LEADER_BOARD[panelNum_ % 2];
					}
				}
			}

			// Ordinary rows show server data; below an inserted player the server rank is raised
			// by one, so ranking_rate 2 shows as 3.
			if (!mymemFlag_) {
				int num_ = 0;
				if (Int32.TryParse(tmp_["tee_id"].ToString(), out num_)) {
					// tee_id must be 1..9 to index the tee table.
					inst_.transform.FindChild("Tee_Image").GetComponent<Image>().sprite = m_spriteData.TEE_ICON_SPRITE[m_teeImageTbl[num_ - 1]];
				}
				if (!m_myRankInFlag) {
					if (m_myRank >= 0) {
						if (m_listTopRank + panelNum_ > m_myRank) {
							++rankNum_;
						}
					}
				}
				inst_.transform.FindChild("Rank_Text").GetComponent<Text>().text = rankNum_.ToString();
				inst_.transform.FindChild("Name_Text").GetComponent<Text>().text = Util.FitString(tmp_["mem_name"].ToString(), inst_.transform.FindChild("Name_Text").transform);
				inst_.transform.FindChild("Score_Text").GetComponent<Text>().text = Util.ToSignedString(tmp_["score"].ToString());
				string grossStr_;
				if(m_modeNum == MODE_RANKING){
					grossStr_ = tmp_["gross"].ToString();
				}else{
					if(tmp_["hole_no"].ToString() == "F"){
						grossStr_ = tmp_["gross"].ToString();
					}else if(tmp_["hole_no"].ToString() == "F*"){
						grossStr_ = tmp_["gross"].ToString();
					}else if(tmp_["hole_no"].ToString() == "S"){
						grossStr_ = "[S]";
					}else if(tmp_["hole_no"].ToString() == "S*"){
						grossStr_ = "[S*]";
					}else{
						grossStr_ = "[" + tmp_["hole_no"].ToString() + "]";
					}
				}
				inst_.transform.FindChild("Gross_Text").GetComponent<Text>().text = grossStr_;
			}else{
				Debug.Log("選択中のラウンドデータに書き換え。順位＝"+panelNum_);
				inst_.transform.FindChild("Tee_Image").GetComponent<Image>().sprite = m_spriteData.TEE_ICON_SPRITE[m_teeImageTbl[m_myTeeId - 1]];
				// Rows built from own data show m_myRank + 1, or "---" when unranked; the full
				// name is used only in gross mode.
				inst_.transform.FindChild("Rank_Text").GetComponent<Text>().text = m_myRank < 0 ? "---" : (m_myRank + 1).ToString();
				inst_.transform.FindChild("Name_Text").GetComponent<Text>().text = m_modeNum == MODE_GROSS ? OwnerData.Name : OwnerData.NickName;
				inst_.transform.FindChild("Score_Text").GetComponent<Text>().text = m_strMyScore;
				inst_.transform.FindChild("Gross_Text").GetComponent<Text>().text = m_strMyGross;
			}
		}

		m_boardList.Add(inst_);
		++m_addPanelCount;
		// Shows build progress; the final board replaces it with the full count, including any
		// inserted row.
		m_PlayerCountText.GetComponent<Text>().text = m_addPanelCount.ToString();

		if(m_addPanelCount >= m_panelCount){
			m_PlayerCountText.GetComponent<Text>().text = m_grossMemberCount.ToString();
			m_AverageText.GetComponent<Text>().text = Util.ToSignedString(m_scoreAverage);
			float num_;
			// Scroll value 1.0 is used for the top of the list. In My view the value comes from
			// the player's slot: with 99 panels and the player 49 slots below the top, 1 - 49/90
			// gives about 0.456. When fewer than nine rows remain below, it is 0.
			if(!m_DispMyRankFlag){
				num_ = 1.0f;
			}else{
				if(m_panelCount > WINDOW_HEIGHT_PER_BOARD && m_myRank >= 0){
					if((m_panelCount - (m_myRank - m_listTopRank)) > WINDOW_HEIGHT_PER_BOARD){
						num_ = 1.0f - ((float)(m_myRank - m_listTopRank) / (float)(m_panelCount - WINDOW_HEIGHT_PER_BOARD));
					}else{
						num_ = 0.0f;
					}
				}else{
					num_ = 0.0f;
				}
			}
			if(m_modeNum == MODE_GROSS){
				m_GrossScrollBar.GetComponent<Scrollbar>().value = num_;
				
			}else{
				if(m_modeNum == MODE_RANKING){
					m_RankingScrollBar.GetComponent<Scrollbar>().value = num_;
				}
			}
		}
	}


	/// <summary>
	/// Serves both the driver-contest and the near-pin request; the current mode decides whether
	/// drcon_list or near_list is kept.
	/// </summary>
	private void ListDriveContestSuccess(WWW www) {
		// 通信開始を削除する
		Popup.StopIndicator();

		Dictionary<string, object> data_ = Json.Deserialize(www.text) as Dictionary<string, object>;
		foreach (string key_ in data_.Keys) {
			Debug.Log("[Driver Contest] " + key_ + " -> " + data_[key_]);
		}

		if (!data_.ContainsKey("result")) {
			Debug.LogError("DataSuccessionでresultが返ってないよ！");
			Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。" + Environment.NewLine + "何度も続くようであれば開発元に連絡してください。");
			return;
		}

		int result_ = -1;
		if (!Int32.TryParse(data_["result"].ToString(), out result_)) {
			Debug.LogError("DataSuccessionでresultの変換に失敗したよ！[" + data_["result"] + "]");
			Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。" + Environment.NewLine + "何度も続くようであれば開発元に連絡してください。");
			return;
		}

		if (result_ != 0) {
			Debug.LogError("DataSuccessionでresultが0じゃなかったよ！[" + data_["result"] + "]");
			Popup.PopupMessageBox(data_["message"].ToString());
			return;
		}

		if(m_modeNum == MODE_DR_CON){
			m_drNearDic = data_["drcon_list"] as Dictionary<string,object>;
		}else{
			m_drNearDic = data_["near_list"] as Dictionary<string,object>;
		}

		// A new response restarts the hole window at slot 0, and the list, highlight and arrows
		// are rebuilt to match.
		m_holeSlide = 0;
		SetDrConList();
		ChangeHoleSelectButton(0);
		CheckLRButton();
	}

	/// <summary>
	/// Labels the four hole buttons from the current window, destroys the contest rows, and sets
	/// the panel count for the selected slot. Update then builds that slot's entries.
	/// </summary>
	private void SetDrConList(){
		int holeCount_ = 0;
		if(m_modeNum == MODE_DR_CON){
			holeCount_ = m_drConHoleCount;
		}else{
			holeCount_ = m_nearPinHoleCount;
		}
		Debug.Log("DrConHoleCount=" + holeCount_);

		for(int i = 0; i < 4; ++i){
			if(m_holeSlide + i < holeCount_){
				if(m_modeNum == MODE_DR_CON){
					m_buttonObjectList[i].transform.FindChild("Text").GetComponent<Text>().text = m_drConHoleDispList[m_holeSlide + i].ToString();
				}else{
					m_buttonObjectList[i].transform.FindChild("Text").GetComponent<Text>().text = m_nearPinHoleDispList[m_holeSlide + i].ToString();
				}
				m_buttonObjectList[i].SetActive(true);
				Debug.Log("Button[" + i + "] -> Active");
			}else{
				m_buttonObjectList[i].transform.FindChild("Text").GetComponent<Text>().text = string.Empty;
				m_buttonObjectList[i].SetActive(false);
				Debug.Log("Button[" + i + "] -> Not Active");
			}
		}

		foreach (Transform child_ in m_DrConScrollList.transform) {
			GameObject.Destroy(child_.gameObject);
		}

		if(m_drNearDic != null){
			int holeRealNum_ = 0;

			if(m_modeNum == MODE_DR_CON){
				holeRealNum_ = m_drConHoleDispList[m_drNearHoleSelect];
			}else {
				holeRealNum_ = m_nearPinHoleDispList[m_drNearHoleSelect];
			}

			string courseKey_;
			// Display holes 1..9 belong to the out course and 10..18 to the in course; for example
			// display 12 looks up the in-course id, then hole key "3".
			if(holeRealNum_ <= 9){
				courseKey_ = HistoryRound.OutCourseId.ToString();
			}else{
				courseKey_ = HistoryRound.InCourseId.ToString();
			}

			Dictionary<string,object> courseDat_;
			if(m_drNearDic.ContainsKey(courseKey_)){
				courseDat_ = m_drNearDic[courseKey_] as Dictionary<string,object>;
			}else{
				courseDat_ = null;
			}

			if(courseDat_ != null){
				string hodeKey_;
				if(m_modeNum == MODE_DR_CON){
					hodeKey_ = m_drConHoleList[m_drNearHoleSelect].ToString();
					Debug.Log("DrCon[Hole]" + hodeKey_);
				}else{
					hodeKey_ = m_nearPinHoleList[m_drNearHoleSelect].ToString();
					Debug.Log("NearPin[Hole]" + hodeKey_);
				}
				if(courseDat_.ContainsKey(hodeKey_)){
					m_drNearDataList = courseDat_[hodeKey_] as List<object>;
					
					// Reading the first element requires each hole's list to hold at least one
					// entry.
					Dictionary<string,object> tmp_ = m_drNearDataList[0] as Dictionary<string,object>;
					Debug.Log ("DATA : " + tmp_.Count);
					
					m_panelCount = m_drNearDataList.Count;
				}else{
					m_drNearDataList = null;
					m_panelCount = 0;
				}
			}else{
				// A missing course or hole gives zero panels, and the cursor becomes -1 so nothing
				// is built.
				m_panelCount = 0;
			}
		}else{
			m_panelCount = 0;
		}

		m_DrConScrollList.GetComponent<RectTransform>().sizeDelta = new Vector2(m_DrConScrollList.GetComponent<RectTransform>().sizeDelta.x, BOARD_HEIGHT * m_panelCount);
		m_drNearListTransform = m_DrConScrollList.transform;

		if(m_panelCount > 0){
			m_addPanelCount = 0;
		}else{
			m_addPanelCount = -1;
		}
	}

	/// <summary>
	/// Builds one contest row for slot m_addPanelCount from m_drNearDataList. Only the first row
	/// gets rank "1"; the rest show "---".
	/// </summary>
	private void SetDrConListPanel(){
		int panelNum_ = m_addPanelCount;

		object list_ = m_drNearDataList[panelNum_];

		GameObject inst_ = GameObject.Instantiate(DrconBoardPrefub) as GameObject;
		inst_.transform.SetParent(m_drNearListTransform, false);

		Dictionary<string,object> tmp_ = list_ as Dictionary<string,object>;

		inst_.transform.localPosition = new Vector3(0.0f,-BOARD_HEIGHT * panelNum_,0.0f);
		
		inst_.transform.FindChild("Rank_Text").GetComponent<Text>().font = FontChecker.ReturnMatchFont(inst_.transform.FindChild("Rank_Text").GetComponent<Text>());
		inst_.transform.FindChild("Name_Text").GetComponent<Text>().font = FontChecker.ReturnMatchFont(inst_.transform.FindChild("Name_Text").GetComponent<Text>());
		inst_.transform.FindChild("Yds_Text").GetComponent<Text>().font = FontChecker.ReturnMatchFont(inst_.transform.FindChild("Yds_Text").GetComponent<Text>());

		// Contest rows alternate between two frame sprites by slot.
		inst_.GetComponent<Image>().sprite = m_spriteData.SLIDE_FRAME_DR_CON[panelNum_ % 2];
		
		int num_ = 0;
		if(Int32.TryParse(tmp_["tee_id"].ToString(),out num_)){
			inst_.transform.FindChild("Tee_Image").GetComponent<Image>().sprite = m_spriteData.TEE_ICON_SPRITE[m_teeImageTbl[num_ - 1]];
		}
		if(panelNum_ == 0){
			inst_.transform.FindChild("Rank_Text").GetComponent<Text>().text = "1";
		}else{
			inst_.transform.FindChild("Rank_Text").GetComponent<Text>().text = "---";
		}
		inst_.transform.FindChild("Name_Text").GetComponent<Text>().text = Util.FitString(tmp_["mem_name"].ToString(),inst_.transform.FindChild("Name_Text").transform);
		inst_.transform.FindChild("Yds_Text").GetComponent<Text>().text = tmp_["yds"].ToString();

		Debug.Log("[course]" + tmp_["course_id"].ToString());
		Debug.Log("[hole]" + tmp_["course_hole_no"].ToString());
		
		++m_addPanelCount;
		
		// 全件追加したらロード中のインジケータを非表示にする
		if(m_addPanelCount >= m_panelCount){
			Popup.StopIndicator();
		}
	}
	
	// Update is called once per frame
	void Update () {
		// Board表示数区分け
		if(m_addPanelCount >= 0){
			for(int i = m_addPanelCount; i < m_panelCount; ++i){
				if(m_addPanelCount < m_panelCount && m_addPanelCount < SCROLL_BOARD_MAX){
					if(m_modeNum == MODE_GROSS || m_modeNum == MODE_RANKING){
						SetListPanel();
					}else{
						SetDrConListPanel();
					}
				}else{
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// Returning to the gross tab clears its rows and requests the leaderboard again, which
	/// rebuilds the list through ListLeaderBoardSuccess.
	/// </summary>
	public void OnClickEventTab(){
		Debug.Log("OnClickEventTab");
		TabControl.ChangeTab2(MODE_GROSS);
		if(m_modeNum != MODE_GROSS){
			SetMode(MODE_GROSS);
			SetModeButton(SORT_LEFT);

			m_GrossScrollBar.GetComponent<Scrollbar>().value = 1.0f;
			foreach (Transform child_ in m_GrossScrollList.transform) {
				GameObject.Destroy(child_.gameObject);
			}
			
			// 通信開始を表示する
			Popup.StartIndicator();
			
			Hashtable requestData_ = new Hashtable();
			requestData_.Add("mem_no", OwnerData.MemberID);
			requestData_.Add("device_id", Util.GetDeviceID());
			requestData_.Add("compe_seq", HistoryRound.strCompeSeq);
			requestData_.Add("event_seq", "0");
			
			IDictionary sendData = requestData_;
			
			// 他のクラスからでもラウンドリストを脱出ボタンで取得できるように遷移先をここで定義
			API.ListLeaderBoard(this, sendData, ListLeaderBoardMaintenance, ListLeaderBoardNetworkDisable, ListLeaderBoardTimeout, ListLeaderBoardSuccess, ListLeaderBoardFail);
		}
	}

	/// <summary>
	/// The ranking request names the course and its out and in courses instead of a compe_seq.
	/// </summary>
	public void OnClickRankTab(){
		Debug.Log("OnClickRankTab");
		TabControl.ChangeTab2(1);
		if(m_modeNum != MODE_RANKING){
			SetMode(MODE_RANKING);
			SetModeButton(SORT_LEFT);
			
			// Fills the fixed own-data board before the request; Rank_Text stays "---" unless the
			// response finds or places the player.
			m_MyDataBoard.transform.FindChild("Tee_Image").GetComponent<Image>().sprite = m_spriteData.TEE_ICON_SPRITE[m_teeImageTbl[m_myTeeId - 1]];
			m_MyDataBoard.transform.FindChild("Rank_Text").GetComponent<Text>().text = "---";
			m_MyDataBoard.transform.FindChild("Name_Text").GetComponent<Text>().text = OwnerData.NickName;
			m_MyDataBoard.transform.FindChild("Score_Text").GetComponent<Text>().text = m_strMyScore;
			m_MyDataBoard.transform.FindChild("Gross_Text").GetComponent<Text>().text = m_strMyGross;
			
			m_RankingScrollBar.GetComponent<Scrollbar>().value = 1.0f;
			foreach (Transform child_ in m_RankingScrollList.transform) {
				GameObject.Destroy(child_.gameObject);
			}

			// 通信開始を表示する
			Popup.StartIndicator();

			Hashtable requestData_ = new Hashtable();
			requestData_.Add("mem_no", OwnerData.MemberID);
			requestData_.Add("device_id", Util.GetDeviceID());
			requestData_.Add("golf_course_id", HistoryRound.strLinksId);
			requestData_.Add("out_course_id", HistoryRound.OutCourseId.ToString());
			requestData_.Add("in_course_id", HistoryRound.InCourseId.ToString());

			IDictionary sendData = requestData_;
			
			API.ListAllLeaderBoard(this, sendData, ListLeaderBoardMaintenance, ListLeaderBoardNetworkDisable, ListLeaderBoardTimeout, ListLeaderBoardSuccess, ListLeaderBoardFail);
		}
	}
	
	// モード設定(ルートスタック化to[GROSS, DR, NEAR, Ranking])
	private void SetMode(int mode){
		Debug.Log("SetMode");
		if(mode == MODE_GROSS){
			m_modeNum = MODE_GROSS;

			m_panelCount = m_grossMemberCount;
			m_addPanelCount = m_panelCount;	// 作成済みのBoardを追加し直さない

			m_modePanel.SetActive(true);

			m_GrossCanbas.GetComponent<Canvas>().enabled = true;
			m_DrConCanbas.GetComponent<Canvas>().enabled = false;
			m_RankingCanbas.GetComponent<Canvas>().enabled = false;

			m_GrossBottom.SetActive(true);
		}else{
			if(mode == MODE_DR_CON){
				m_modeNum = MODE_DR_CON;
				// The first hole is selected before SetDrConList reads it, whether the data is
				// reused or newly requested.
				m_drNearHoleSelect = 0;

				m_modePanel.SetActive(true);

				m_GrossCanbas.GetComponent<Canvas>().enabled = false;
				m_DrConCanbas.GetComponent<Canvas>().enabled = true;
				m_RankingCanbas.GetComponent<Canvas>().enabled = false;

				m_GrossBottom.SetActive(false);

				if (!m_drConLoadFlag) {
					m_drConLoadFlag = true;
					m_nearPinLoadFlag = false;

					foreach (Transform child_ in m_DrConScrollList.transform) {
						GameObject.Destroy(child_.gameObject);
					}

					// 通信開始を表示する
					Popup.StartIndicator();

					Hashtable requestData_ = new Hashtable();
					requestData_.Add("mem_no", OwnerData.MemberID);
					requestData_.Add("device_id", Util.GetDeviceID());
					requestData_.Add("compe_seq", HistoryRound.strCompeSeq);
					requestData_.Add("event_seq", "0");

					IDictionary sendData = requestData_;

					// 他のクラスからでもラウンドリストを脱出ボタンで取得できるように遷移先をここで定義
					API.ListDriveContest(this, sendData, ListLeaderBoardMaintenance, ListLeaderBoardNetworkDisable, ListLeaderBoardTimeout, ListDriveContestSuccess, ListLeaderBoardFail);
				}else{
					// Data for this kind is already held, so only the list and arrows are rebuilt.
					SetDrConList();
					CheckLRButton();
				}
			}
			
			if(mode == MODE_NEAR_PIN){
				m_modeNum = MODE_NEAR_PIN;
				m_drNearHoleSelect = 0;

				m_modePanel.SetActive(true);

				m_GrossCanbas.GetComponent<Canvas>().enabled = false;
				m_DrConCanbas.GetComponent<Canvas>().enabled = true;
				m_RankingCanbas.GetComponent<Canvas>().enabled = false;

				m_GrossBottom.SetActive(false);

				if (!m_nearPinLoadFlag) {
					m_drConLoadFlag = false;
					m_nearPinLoadFlag = true;

					foreach (Transform child_ in m_DrConScrollList.transform) {
						GameObject.Destroy(child_.gameObject);
					}

					// 通信開始を表示する
					Popup.StartIndicator();

					Hashtable requestData_ = new Hashtable();
					requestData_.Add("mem_no", OwnerData.MemberID);
					requestData_.Add("device_id", Util.GetDeviceID());
					requestData_.Add("compe_seq", HistoryRound.strCompeSeq);
					requestData_.Add("event_seq", "0");

					IDictionary sendData = requestData_;

					// 他のクラスからでもラウンドリストを脱出ボタンで取得できるように遷移先をここで定義
					API.ListNearPinContest(this, sendData, ListLeaderBoardMaintenance, ListLeaderBoardNetworkDisable, ListLeaderBoardTimeout, ListDriveContestSuccess, ListLeaderBoardFail);
				}else{
					SetDrConList();
					CheckLRButton();
				}
			}
		}

		if(mode == MODE_RANKING){
			m_modeNum = MODE_RANKING;

			m_modePanel.SetActive(false);

			m_GrossCanbas.GetComponent<Canvas>().enabled = false;
			m_DrConCanbas.GetComponent<Canvas>().enabled = false;
			m_RankingCanbas.GetComponent<Canvas>().enabled = true;

			m_GrossBottom.SetActive(true);
		}
	}
	
	private void SetModeButton(int num){
		
		if(num == SORT_LEFT){
			m_sortButtonLeft.GetComponent<Image>().sprite = m_spriteData.SORT_LEFT_BUTTON_SPRITE[1];
		}else{
			m_sortButtonLeft.GetComponent<Image>().sprite = m_spriteData.SORT_LEFT_BUTTON_SPRITE[0];
		}
		
		if(num == SORT_CENTER){
			m_sortButtonCenter.GetComponent<Image>().sprite = m_spriteData.SORT_CENTER_BUTTON_SPRITE[1];
		}else{
			m_sortButtonCenter.GetComponent<Image>().sprite = m_spriteData.SORT_CENTER_BUTTON_SPRITE[0];
		}

		if(num == SORT_RIGHT){
			m_sortButtonRight.GetComponent<Image>().sprite = m_spriteData.SORT_RIGHT_BUTTON_SPRITE[1];
		}else{
			m_sortButtonRight.GetComponent<Image>().sprite = m_spriteData.SORT_RIGHT_BUTTON_SPRITE[0];
		}
	}
	
	/// <summary>
	/// Has no guard, so clicking while already in gross mode just reapplies the mode.
	/// </summary>
	public void OnClickGrossButton(){
		Debug.Log("OnClickGrossButton");
		SetModeButton(SORT_LEFT);
		SetMode(MODE_GROSS);
	}
	
	public void OnClickDrConButton(){
		Debug.Log("OnClickDrConButton");
		if(m_modeNum != MODE_DR_CON){
			// The window and selection reset before SetMode so that SetDrConList reads slot 0.
			m_holeSlide = 0;
			m_drNearHoleSelect = 0;
			SetModeButton(SORT_CENTER);
			ChangeHoleSelectButton(0);
			SetMode(MODE_DR_CON);
			CheckLRButton();
		}
	}
	
	public void OnClickNearPinButton(){
		Debug.Log("OnClickNearPinButton");
		if(m_modeNum != MODE_NEAR_PIN){
			m_holeSlide = 0;
			m_drNearHoleSelect = 0;
			SetModeButton(SORT_RIGHT);
			ChangeHoleSelectButton(0);
			SetMode(MODE_NEAR_PIN);
			CheckLRButton();
		}
	}
	
	/// <summary>
	/// Switching to My view rebuilds the list around the player and sets the scroll. When already
	/// in My view, only the scroll position is recomputed. Since &amp;&amp; binds tighter than ||,
	/// the first test reads (top 0 and rank above 49) or (unranked with more than nine panels); it
	/// uses the window top from before the rebuild.
	/// </summary>
	public void OnClickMyButton() {
		float num_;
		if(!m_DispMyRankFlag){
			m_DispMyRankFlag = true;
			m_myButton.GetComponent<Image>().color = m_buttonColorOrange;
			m_1stButton.GetComponent<Image>().color = m_buttonColorWhite;
			if(m_listTopRank == 0 && m_myRank > 49 || m_myRank < 0 && m_panelCount > WINDOW_HEIGHT_PER_BOARD) {
				ResetListPanel();
				num_ = 1.0f;
			}else{
				ResetListPanel();
				num_ = 1.0f;
				if((m_panelCount - (m_myRank - m_listTopRank)) > WINDOW_HEIGHT_PER_BOARD) {
					num_ = 1.0f - ((float)(m_myRank - m_listTopRank) / (float)(m_panelCount - WINDOW_HEIGHT_PER_BOARD));
				}else{
					num_ = 0.0f; 	
				}
			}
		}else{
			if(m_panelCount > WINDOW_HEIGHT_PER_BOARD && m_myRank >= 0) {
				if((m_panelCount - (m_myRank - m_listTopRank)) > WINDOW_HEIGHT_PER_BOARD) {
					num_ = 1.0f - ((float)(m_myRank - m_listTopRank) / (float)(m_panelCount - WINDOW_HEIGHT_PER_BOARD));
				}else{
					num_ = 0.0f;
				}
			}else{
				num_ = 0.0f;
			}
		}
		if (m_modeNum == MODE_GROSS) {
			m_GrossScrollBar.GetComponent<Scrollbar>().value = num_;
		}
		else {
			if (m_modeNum == MODE_RANKING) {
				m_RankingScrollBar.GetComponent<Scrollbar>().value = num_;
			}
		}
	}
	
	/// <summary>
	/// Leaving My view rebuilds from entry 0, because SelectListBoardTop returns 0 once the flag is
	/// false; the scrollbar then goes to the top.
	/// </summary>
	public void OnClick1stButton() {
		if(m_DispMyRankFlag){
			m_DispMyRankFlag = false;
			m_myButton.GetComponent<Image>().color = m_buttonColorWhite;
			m_1stButton.GetComponent<Image>().color = m_buttonColorBlue;
			if(m_listTopRank != 0){
				ResetListPanel();
			}else{
				ResetListPanel();
			}
		}
		if (m_modeNum == MODE_GROSS) {
			m_GrossScrollBar.GetComponent<Scrollbar>().value = 1.0f;
		}
		else {
			if (m_modeNum == MODE_RANKING) {
				m_RankingScrollBar.GetComponent<Scrollbar>().value = 1.0f;
			}
		}
	}
	
	/// <summary>
	/// num is a button index 0..3; the slot it points to is selected only if it exists, and the
	/// list is rebuilt for that hole.
	/// </summary>
	public void OnClickHoleSelectButton(int num){
		int holeCount_ = 0;
		if(m_modeNum == MODE_DR_CON){
			holeCount_ = m_drConHoleCount;
		}else{
			holeCount_ = m_nearPinHoleCount;
		}

		if(m_holeSlide + num < holeCount_){
			m_drNearHoleSelect = m_holeSlide + num;
			ChangeHoleSelectButton(m_drNearHoleSelect);
			SetDrConList();
		}
	}

	/// <summary>
	/// num is a slot index; only the button showing that slot gets the highlighted sprite, and a
	/// slot outside the window highlights none.
	/// </summary>
	private void ChangeHoleSelectButton(int num){
		for(int i = 0; i < 4; ++i){
			if(m_holeSlide + i == num){
				m_buttonObjectList[i].GetComponent<Image>().sprite = m_spriteData.MINI_BUTTON_SPRITE[1];
			}else{
				m_buttonObjectList[i].GetComponent<Image>().sprite = m_spriteData.MINI_BUTTON_SPRITE[0];
			}
		}
	}

	/// <summary>
	/// Only the arrow images are toggled, so the click handlers check the bounds themselves. For
	/// example, with 6 slots and a window starting at 2, 2 + 4 &lt; 6 fails and the right arrow is
	/// hidden.
	/// </summary>
	private void CheckLRButton(){
		if(m_holeSlide > 0){
			m_HoleLeftButton.GetComponent<Image>().enabled = true;
		}else{
			m_HoleLeftButton.GetComponent<Image>().enabled = false;
		}

		int holeCount_ = 0;
		if(m_modeNum == MODE_DR_CON){
			holeCount_ = m_drConHoleCount;
		}else{
			holeCount_ = m_nearPinHoleCount;
		}

		if(m_holeSlide + 4 < holeCount_){
			m_HoleRightButton.GetComponent<Image>().enabled = true;
		}else{
			m_HoleRightButton.GetComponent<Image>().enabled = false;
		}
	}

	/// <summary>
	/// Moves the window back one slot and selects the slot shown on the first button.
	/// </summary>
	public void OnClickLeftButton(){
		if(m_holeSlide > 0){
			--m_holeSlide;
			CheckLRButton();
			OnClickHoleSelectButton(0);
		}
	}

	public void OnClickRightButton(){
		int holeCount_ = 0;
		if(m_modeNum == MODE_DR_CON){
			holeCount_ = m_drConHoleCount;
		}else{
			holeCount_ = m_nearPinHoleCount;
		}

		// Same bound as m_holeSlide + 4 < holeCount_. With 6 slots and the window at 1, it moves
		// to 2 and selects slot 5, the newly revealed hole on the last button.
		if(m_holeSlide + 3 < holeCount_ - 1){
			++m_holeSlide;
			CheckLRButton();
			OnClickHoleSelectButton(3);
		}
	}
	
	/// <summary>
	/// Leaves for the HistoryRound scene through Shutter.
	/// </summary>
	public void OnClickReturnButton(){
		Shutter.BackPrevScene("HistoryRound");
	}
}
