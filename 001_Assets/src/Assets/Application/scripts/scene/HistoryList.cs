/*
 * Scene controller for a paged list of past rounds, with a second tab for statistics. Start builds
 * a pool of ten row buttons and, after a short delay, requests up to LOAD_SIZE rounds from the
 * server, filtered by the static period and course settings and ordered by date or score.
 * ListHistorySuccess appends each round to a set of parallel lists indexed by absolute row number
 * and sizes the scroll content. Update then recycles the ten buttons as the content scrolls,
 * filling each one from those lists or turning it into a "next page" row whose click raises
 * m_loadOffset and requests the following page. Tapping a data row copies that row into
 * HistoryRound and RoundData and changes scene; the stats tab fetches its figures once and fills
 * two columns of labels.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;

public class HistoryList : MonoBehaviour
{
	/// <summary>
	/// SW_OFF and SW_ON index the two-entry sort button sprite arrays in SetModeButton.
	/// </summary>
	private const int SW_OFF = 0;
	private const int SW_ON = 1;

	/// <summary>
	/// These are only compared with SetModeButton's argument; any other value turns both sort
	/// buttons off.
	/// </summary>
	private const int SORT_LEFT = 0;
	private const int SORT_RIGHT = 2;

	/// <summary>
	/// Row pitch in content units. Row r sits at y = -120*r, so the ten pooled buttons span 1200
	/// units and each recycle moves a button by exactly that distance.
	/// </summary>
	private const int BUTTON_HEIGHT = 120;
	/// <summary>
	/// Rounds requested per page. The server may return one more item than this; that item is not
	/// stored, but it tells ListHistorySuccess to leave room for a "next" row.
	/// </summary>
	private const int LOAD_SIZE = 100;
	/// <summary>
	/// OnClickList stops paging once m_loadOffset + LOAD_SIZE reaches this value, so the last
	/// requested offset is 900 and at most 1000 rows are listed.
	/// </summary>
	private const int MAX_LIST_SIZE = 1000;

	public GameObject ListButtonPrefub;

	/// <summary>
	/// Open only while ListHistorySuccess builds rows; the name lookups use it without opening
	/// their own connection.
	/// </summary>
	private SQLiteDatabase m_sqlDB;

	/// <summary>
	/// false sends sort_type "0", true sends "1".
	/// </summary>
	private bool m_sortScoreMode;
	private GameObject m_sortButtonLeft;
	private GameObject m_sortButtonRight;

	private SpriteData m_spriteData;

	private GameObject m_scorePanel;
	private GameObject m_statsPanel;

	private GameObject m_periodButton;

	private GameObject m_scoreScrollBar;	// スコアリストのスクロールバー

	/// <summary>
	/// Holds the raw items of the latest page only. Update reads its Count together with
	/// m_loadOffset to know how many rows exist, and treats null as "nothing loaded yet", so no
	/// recycling happens before the first successful load.
	/// </summary>
	private List<object> m_newHistoryList;

	private RectTransform m_roundListRect;
	private Transform m_roundListTransform;
	/// <summary>
	/// x keeps the panel's original width. y is rewritten by ListHistorySuccess to the content
	/// height and also bounds downward recycling in Update.
	/// </summary>
	private Vector2 m_roundListSizeVector;

	/// <summary>
	/// Pool of ten buttons. Button k always shows a row r with r % 10 == k, which is why
	/// SetListPanelData and SetNextPanelData index the pool with ii%10.
	/// </summary>
	private List<GameObject> m_buttonList;
	
	/// <summary>
	/// One entry per row: the parsed score, or 999 when the round's event_mode is not 18.
	/// </summary>
	private List<int> m_listScore;

	/// <summary>
	/// Parallel lists indexed by absolute row number across all pages loaded since the last reset.
	/// Pages are appended, so item i of the page at offset o is element o+i. RenewDataList replaces
	/// all of these lists at once.
	/// </summary>
	private List<string> m_strListEventSeq;
	private List<string> m_strListCompeSeq;
	private List<string> m_strListEventName;
	private List<string> m_strListPlayDate;
	private List<string> m_strListLinksId;
	private List<string> m_strListLinksName;
	private List<string> m_strListOutCourseId;
	private List<string> m_strListInCourseId;
	private List<string> m_strListCourseName;
	private List<string> m_strListGroupId;
	private List<string> m_strListScore;
	private List<string> m_strListPutt;
	private List<int>	m_listScoreCount;
	private List<string> m_strListUpDateTime;
	private List<int> m_listEventMode;

	/// <summary>
	/// Set after the first successful stats fetch; later taps on the stats tab only switch panels.
	/// </summary>
	private bool m_statsLoadFlag;
	private Transform m_statsListTransform;

	/// <summary>
	/// Index given to the next button that SetListPanel creates; Start sets it to 0 before building
	/// the pool.
	/// </summary>
	private int m_addPanelCount;
	/// <summary>
	/// Absolute row index of the first item of the most recently requested page, sent as "offset".
	/// It moves in steps of LOAD_SIZE and is reset to 0 when the sort order changes.
	/// </summary>
	private int m_loadOffset;

	/// <summary>
	/// Row number shown by the topmost pooled button; rows m_topPanelNum to m_topPanelNum+9 are the
	/// ones currently bound.
	/// </summary>
	private int m_topPanelNum;

	/// <summary>
	/// These are static, so they keep their values across scene loads and are sent with both the
	/// history request and the stats request.
	/// </summary>
	private static string s_strLinksId = "0";		// "0"はすべてのゴルフ場。指定コースのIDを指定したらそのIDのIDだけ列挙
	private static string s_strLinksName = "ゴルフ場全コース";
	private static string s_strPeriodCode = "6M";	// 初期値は"6M"を使用

	/// <summary>
	/// Caches for name lookups. The first is keyed by golf course id; the second by golf course id
	/// and course id joined with "_", e.g. "12_3".
	/// </summary>
	private Dictionary<string, string> m_dictLinksName;
	private Dictionary<string, string> m_dictCourseName;
	
	public static string strLinksId
	{
		get{ return s_strLinksId; }
		set{ s_strLinksId = value; }
	}
	
	public static string strLinksName
	{
		get{ return s_strLinksName; }
		set{ s_strLinksName = value; }
	}
	
	public static string strPeriodCode
	{
		get{ return s_strPeriodCode; }
		set{ s_strPeriodCode = value; }
	}

	private float m_startTime;
	private string m_strDebug;
	
	/// <summary>
	/// Order matters here. The lists are created before the pool is built, and the pool exists
	/// before the first load arrives, because ListHistorySuccess positions m_buttonList[0..9]
	/// directly.
	/// </summary>
	void Start()
	{
		GoogleAnalytics.PageTracking(this, "履歴一覧");

		RoundData.Status = RoundData.ROUND_STATUS.HISTORY_LIST;
		
		FontChecker.TextFontChange();

		RoundData.Init ();
		
		m_sortScoreMode = false;
		m_sortButtonLeft = GameObject.Find("SortDate_Button");
		m_sortButtonRight = GameObject.Find("SortScore_Button");
		
		m_spriteData = GameObject.Find("SpriteData").GetComponent<SpriteData>();
		
		m_statsListTransform = GameObject.Find("Scroll_List").transform;
		
		m_roundListRect = GameObject.Find("ListPanel").GetComponent<RectTransform>();
		m_roundListTransform = GameObject.Find("ListPanel").transform;
		// Height starts at 0 until ListHistorySuccess knows how many rows exist.
		m_roundListSizeVector = new Vector2(m_roundListRect.sizeDelta.x, 0f);
		
		TabControl.SetUpTub2("Tab2", "Left_Tab", "Right_Tab", 0);
		
		m_scorePanel = GameObject.Find("Score_Panel");
		m_statsPanel = GameObject.Find("Stats_Panel");
		
		m_scorePanel.SetActive(true);
		m_statsPanel.SetActive(false);

		GameObject linksButton = GameObject.Find("GolfCourse_Button");
		( linksButton.transform.FindChild("Text").GetComponent<Text>() ).text = Util.FitString(s_strLinksName, linksButton.transform.FindChild("Text"));
		
		m_periodButton = GameObject.Find("Edit_Button");
		(m_periodButton.transform.FindChild("EditText").GetComponent<Text>( )).text = getPeriodButtonString(s_strPeriodCode);
		
		m_scoreScrollBar = GameObject.Find("RoundList_Scrollbar");
		
		m_addPanelCount = -1;
		m_loadOffset = 0;
		
		m_topPanelNum = 0;
		
		RenewDataList();
		
		m_buttonList = new List<GameObject>();

		m_listScore = new List<int>();
		
		m_dictLinksName = new Dictionary<string, string>();
		m_dictCourseName = new Dictionary<string, string>();

		m_startTime = Time.realtimeSinceStartup;
		m_strDebug = "debug";

		m_addPanelCount = 0;
		// Builds ten buttons on rows 0-9 with alternating frame sprites. They start hidden, and
		// Update shows only as many as there are rows.
		for (int i = 0; i < 10; i++)
		{
			SetListPanel();
		}
		
		for (int i = 0; i < m_buttonList.Count; i++)
		{
			m_buttonList[i].SetActive(false);
		}

		StartCoroutine(WaitAndRequest());
	}
	
	/// <summary>
	/// Replaces every parallel row list except m_listScore, which callers reset themselves. It must
	/// run before any load at offset 0; otherwise new rows would be appended behind the old ones
	/// and list indices would no longer match row numbers.
	/// </summary>
	void RenewDataList()
	{
		m_strListEventSeq = new List<string>();
		m_strListCompeSeq = new List<string>();
		m_strListEventName = new List<string>();
		m_strListPlayDate = new List<string>();
		m_strListLinksId = new List<string>();
		m_strListLinksName = new List<string>();
		m_strListOutCourseId = new List<string>();
		m_strListInCourseId = new List<string>();
		m_strListCourseName = new List<string>();
		m_strListGroupId = new List<string>();
		m_strListScore = new List<string>();
		m_strListPutt = new List<string>();
		m_listScoreCount = new List<int>();
		m_strListUpDateTime = new List<string>();
		m_listEventMode = new List<int>();
	}
	
	IEnumerator WaitAndRequest()
	{
		yield return new WaitForSeconds(0.2f);

		LoadHistryList();

	}

	/// <summary>
	/// Sends one page request for the current sort, period, course filter and m_loadOffset, with
	/// "update" always set to a fixed value. The reply arrives in one of the five callbacks; the
	/// success path is ListHistorySuccess.
	/// </summary>
	void LoadHistryList()
	{
		Popup.StartIndicator();

		string strSortType;
		
		if(m_sortScoreMode){
			strSortType = "1";
		}else{
			strSortType = "0";
		}
		
		Debug.Log("sortmode = " + strSortType);
		
		var request = new Hashtable() {
			{ "mem_no", OwnerData.MemberID },
			{ "device_id", Util.GetDeviceID() },
			{ "kikan_class", s_strPeriodCode },
			{ "update", "0000-00-00 00:00:00" },
			{ "golf_course_id", s_strLinksId },
			{ "offset", m_loadOffset.ToString() },
			{ "sort_type", strSortType },
		};

		API.ListHistory(this, request, ListHistoryMaintenance, ListHistoryNetworkDisable, ListHistoryTimeout, ListHistorySuccess, ListHistoryFail);

	}
	
	/// <summary>
	/// Any unrecognised code falls through to the one-month label, e.g. "1M" or a typo.
	/// </summary>
	string getPeriodButtonString(string strCode)
	{
		string strText;
		
		if(strCode == "0"){
			strText = "全期間";
		}else if(strCode == "0Y"){
			strText = "今年";
		}else if(strCode == "6M"){
			strText = "6ヶ月";
		}else if(strCode == "3M"){
			strText = "3ヶ月";
		}else{
			strText = "1ヶ月";
		}
		
		return strText;
	}
	
	// Update is called once per frame
	void Update () {
		{
			m_strDebug = Time.realtimeSinceStartup.ToString();
			// Recycles the ten pooled buttons while the list scrolls. topY + buttonY is each
			// button's position relative to the panel's current offset. Past -840 below or 360
			// above, the button jumps 1200 units (ten rows) to the other end of the pool and is
			// rebound to its new row. Example: with topY = 400, the row-0 button at 0 gives 400 >
			// 360, so it moves to -1200 (row 10), m_topPanelNum becomes 1, and row 1+9 = 10 is
			// filled.
			if(m_newHistoryList != null)
			{
				m_strDebug += "\n m_newHistoryList.Count = " + m_newHistoryList.Count.ToString();

				if(m_buttonList.Count > 0)
				{
					float topY = m_roundListRect.localPosition.y;

					m_strDebug += "\n m_buttonList.Count = " + m_buttonList.Count.ToString();
				
					for(int i=0; i<m_buttonList.Count; i++)
					{
						GameObject buttonObject = m_buttonList[i];
						float buttonY = buttonObject.GetComponent<RectTransform>().localPosition.y;
					
						if( (topY + buttonY) < -840)
						{
							m_strDebug += "\n UNDER topY + buttonY = " + (topY + buttonY).ToString();
							// Only buttons below row 9 (y < -1080) move up, so the pool never goes
							// above row 0. A button moved up by ten rows becomes the new top row,
							// hence the decrement before row m_topPanelNum is refilled. Example:
							// the row-10 button at -1200, with topY below 360, returns to y 0 and
							// row 0 is rebound.
							if(buttonY < -1080)
							{
								buttonObject.GetComponent<RectTransform>().localPosition = new Vector3(0f, buttonY+1200f, 0f);
							
								m_topPanelNum--;
								SetListPanelData(m_topPanelNum);
							}
						}
						else if( (topY + buttonY) > 360)
						{
							m_strDebug += "\n OVER  topY + buttonY = " + (topY + buttonY).ToString();
							// A button moves down only if its new row still lies inside the
							// content height set by ListHistorySuccess, so the pool stops at the
							// last row, including the extra "next" row.
							if((buttonY-1200) > -m_roundListSizeVector.y)
							{
								buttonObject.GetComponent<RectTransform>().localPosition = new Vector3(0f, buttonY-1200f, 0f);
								m_topPanelNum++;

								// The newly exposed bottom row is m_topPanelNum+9. Rows below
								// m_loadOffset+LOAD_SIZE hold data; the first row past them
								// becomes the "next" button. Example: at offset 0 with top 91, row
								// 100 goes to SetNextPanelData(100).
								if((m_topPanelNum + 9) < (m_loadOffset + LOAD_SIZE))
								{
									SetListPanelData(m_topPanelNum + 9);
								}
								else
								{
									SetNextPanelData(m_topPanelNum + 9);
								}
							
							}
						}
					
						// i here is the pool index, not a row. With fewer than ten rows loaded,
						// e.g. three, buttons 3 to 9 stay hidden.
						if( (m_loadOffset + m_newHistoryList.Count) > i)
						{
							buttonObject.SetActive(true);
						}
						else
						{
							buttonObject.SetActive(false);
						}
					
					}
				}
			}
		}
	}

	/// <summary>
	/// Each of the three transport-error handlers shows a message whose OK action returns to the
	/// Top scene.
	/// </summary>
	void ListHistoryMaintenance()
	{
        Popup.PopupMessageBox("ただいまサーバーメンテナンス中です。" + System.Environment.NewLine + "ご不便をおかけいたしますが再開までもうしばらくお待ちください。", OnClickReturnButton);
	}
	
	void ListHistoryNetworkDisable()
	{
        Popup.PopupMessageBox("通信エラーが発生しました。" + System.Environment.NewLine + "通信環境の良いところで再度アクセスしてください。", OnClickReturnButton);
	}

	void ListHistoryTimeout()
	{
        Popup.PopupMessageBox("タイムアウトエラーが発生しました。" + System.Environment.NewLine + "通信環境の良いところで再度アクセスしてください。", OnClickReturnButton);
	}
	
	/// <summary>
	/// Any malformed reply or non-zero result shows a message that returns to Top when dismissed,
	/// and leaves the row lists unchanged. Otherwise the page is appended to the row lists, the
	/// content is resized, and the pooled buttons are rebound.
	/// </summary>
	void ListHistorySuccess(WWW www)
	{
		Debug.Log("End Data load : " + (Time.realtimeSinceStartup - m_startTime).ToString() );
		
		Popup.StopIndicator();
		
		Dictionary<string, object> data = Json.Deserialize(www.text) as Dictionary<string, object>;
		if (data == null)
		{
			Debug.LogError("ListHistorySuccessでJsonで取り出せないよ！");
            Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。" + System.Environment.NewLine + "何度も続くようであれば開発元に連絡してください。", OnClickReturnButton);

			return;
		}
		
		foreach (string key in data.Keys)
		{
			Debug.Log("[HistoryList] " + key + " -> " + data[key] );
		}
		
		//result:('0') 正常
		//result:('406') 指定されたページにデータがありません
		
		if ( !data.ContainsKey("result") ){
			Debug.LogError("ListHistorySuccessでresultが返ってないよ！");
            Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。" + System.Environment.NewLine + "何度も続くようであれば開発元に連絡してください。", OnClickReturnButton);

			return;
		}
		
		int iResult = -1;
		
		if( int.TryParse(data["result"].ToString(), out iResult) == false ){
			Debug.LogError("ListHistorySuccessでresultの変換に失敗したよ！[" + data["result"] + "]");
            Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。" + System.Environment.NewLine + "何度も続くようであれば開発元に連絡してください。", OnClickReturnButton);

			return;
		}
		
		// Non-zero results, such as 406 (no data on the requested page, per the note above), show
		// the server's own "message" text.
		if(iResult != 0)
		{
			Debug.LogError("ListHistorySuccessでresultが0じゃなかったよ！[" + data["result"] + "]");

			// APIからもらったメッセージをダイアログに出力してほしい
            Popup.PopupMessageBox(data["message"].ToString(), OnClickReturnButton);

			return;
		}
		
		m_newHistoryList = data["history_list"] as List<object>;
		
		// One connection serves all name lookups in the loop and is closed right after it.
		// GetGolfCourseName and GetCourseName must therefore only run between these two calls.
		m_sqlDB = DBUtil.OpenDatabase();

		// At most LOAD_SIZE items are stored, even if the server sends more; each one becomes row
		// m_loadOffset+i in every parallel list.
		for(int i=0; i<LOAD_SIZE; i++)
		{
			if(i < m_newHistoryList.Count)
			{
				int iList = m_loadOffset + i;
				
				object item = m_newHistoryList[i];
				Dictionary<string, object> itemData = item as Dictionary<string, object>;
				
				m_strListEventSeq.Add(itemData["event_seq"].ToString());
				m_strListCompeSeq.Add(itemData["compe_seq"].ToString());
				m_strListEventName.Add(itemData["event_name"].ToString());
				m_strListPlayDate.Add(itemData["play_date"].ToString());
				
				string strLId = itemData["golf_course_id"].ToString();
				string strOCId = itemData["out_course_id"].ToString();
				string strICId = itemData["in_course_id"].ToString();

				m_strListLinksId.Add(strLId);
				m_strListLinksName.Add(GetGolfCourseName(strLId));
				
				m_strListOutCourseId.Add(strOCId);
				m_strListInCourseId.Add(strICId);
				// The course label joins the out and in course names with "×"; both names come
				// from the cache keyed by golf course and course id.
				string strCName = GetCourseName(strLId, strOCId)+ "×" + GetCourseName(strLId, strICId);			
				m_strListCourseName.Add(strCName);
				
				m_strListGroupId.Add(itemData["group_id"].ToString());
				m_strListScore.Add(itemData["score"].ToString());
				
				string strPutten = itemData["pat"].ToString();
				// A putt count of "-1" is shown as "--"; OnClickList's TryParse later turns that
				// into 0.
				if(strPutten == "-1") strPutten = "--";
				
				m_strListPutt.Add(strPutten);

				
				int iScore = 0;
				// Reads back the score just appended. m_strListScore also holds every earlier
				// page, so the index is m_loadOffset+i, not i. A non-numeric score leaves iScore
				// at 0.
				int.TryParse(m_strListScore[iList], out iScore);

				int iScoreCount;
				
				int.TryParse(itemData["score_count"].ToString(), out iScoreCount);
				m_listScoreCount.Add(iScoreCount);
				
				m_strListUpDateTime.Add(itemData["update"].ToString());
				
				// iScoreCount is reused here to hold event_mode; the score count was already
				// stored above. Only an event_mode of 18 keeps the real score; any other value
				// stores 999 in m_listScore.
				int.TryParse(itemData["event_mode"].ToString(), out iScoreCount);
				m_listEventMode.Add(iScoreCount);
				if(iScoreCount != 18)
				{
					iScore = 999;
				}

				m_listScore.Add(iScore);
			}
		}

		DBUtil.CloseDatabase(m_sqlDB);
		
		// Content height is the row count times BUTTON_HEIGHT. A page of LOAD_SIZE items or fewer
		// is the last, so the height covers exactly the rows loaded: offset 100 with 40 items
		// gives 120 × 140 = 16800. A longer reply means more rows exist, so one extra row is
		// reserved for the "next" button: offset 0 with 101 items gives 120 × 101 = 12120.
		if(m_newHistoryList.Count <= LOAD_SIZE)
		{
			// 最終行。最終行は取得してない
			m_roundListSizeVector.y = BUTTON_HEIGHT * (m_loadOffset + m_newHistoryList.Count);
		}
		else
		{
			m_roundListSizeVector.y = BUTTON_HEIGHT * (m_loadOffset + LOAD_SIZE+1);
		}
		
		m_roundListRect.sizeDelta = m_roundListSizeVector;
		
		// A first page (new screen or new sort) resets the scrollbar to 1 and lays the ten buttons
		// back on rows 0-9, binding only the rows that have data.
		if(m_loadOffset == 0)
		{
			m_scoreScrollBar.GetComponent<Scrollbar>().value = 1f;
			
			m_topPanelNum = 0;
			
			for (int i = 0; i < 10; i++)
			{
				m_buttonList[i].transform.localPosition = new Vector3(0f, -BUTTON_HEIGHT * i, 0f);
				
				if(i < m_newHistoryList.Count) SetListPanelData(i);
			}
		}
		else
		{
			// スクロールで読み込んだ時
			for (int i = 0; i < 10; i++)
			{
				// After paging, the view is near the old "next" row, so rows m_loadOffset-5 to
				// m_loadOffset+4 are rebound. With offset 100, that is rows 95-104 on buttons 5-9
				// and then 0-4; rows beyond the new page are skipped.
				if(m_loadOffset-5+i < (m_loadOffset + m_newHistoryList.Count))
				{
					SetListPanelData(m_loadOffset-5 + i);
				}
			}
		}

	}
	
	/// <summary>
	/// Returns the cached name for a golf course id. Otherwise it asks the database through the
	/// already open m_sqlDB and caches whatever comes back, so an id repeated across rows and pages
	/// costs one query. The "不明" default is overwritten by the lookup result.
	/// </summary>
	private string GetGolfCourseName(string strlinksId)
	{
		if(m_dictLinksName.ContainsKey(strlinksId))
		{
			return m_dictLinksName[strlinksId];
		}

		string strLinksName = "不明";

		strLinksName = DBUtil.GetGolfCourseNameNotOpen( m_sqlDB, strlinksId );
		
		m_dictLinksName.Add(strlinksId, strLinksName);
		
		return strLinksName;
	}
	
	/// <summary>
	/// Same caching as GetGolfCourseName, but keyed by both ids, since the lookup takes both.
	/// </summary>
	private string GetCourseName(string strlinksId, string strCourseId)
	{
		string strKey = strlinksId + "_" + strCourseId;
		
		if(m_dictCourseName.ContainsKey(strKey))
		{
			return m_dictCourseName[strKey];
		}
		
		string strCourseName = "不明";
		
		strCourseName = DBUtil.GetCourseNameNotOpen( m_sqlDB,  strlinksId,  strCourseId);

		m_dictCourseName.Add(strKey, strCourseName);
		
		return strCourseName;
	}
	
	/// <summary>
	/// Creates one pooled button at row m_addPanelCount and advances the counter. The frame sprite
	/// alternates by row parity; recycling always shifts a button by ten rows, an even number, so
	/// the stripe still matches the row it shows. This first click handler is replaced whenever the
	/// button is rebound.
	/// </summary>
	void SetListPanel()
	{
		int iData = m_addPanelCount;
		
		GameObject targetObject = (GameObject)Instantiate(ListButtonPrefub);
		// Passing false keeps the local layout values when parenting under the list panel, instead
		// of preserving world position.
		targetObject.transform.SetParent(m_roundListTransform, false);
		targetObject.transform.localPosition = new Vector3(0f, -BUTTON_HEIGHT * iData, 0f);
		
		targetObject.GetComponent<Image>().sprite = m_spriteData.SLIDE_FRAME_HISTORY_LIST[iData % 2];
		
		// ボタンのアクション処理をつけよう
		int iNum = iData;
		targetObject.GetComponent<Button>().onClick.AddListener(() =>
		                                                        {
			OnClickList(iNum);
		});

		targetObject.SetActive(false);
		
		m_buttonList.Add(targetObject);
		
		m_addPanelCount++;
	}
	
	/// <summary>
	/// Turns the pooled button for row ii into a "next page" row. Every label is blank except the
	/// golf course label, and the click goes to OnClickList(ii), which loads the next page because
	/// ii ≥ m_loadOffset+LOAD_SIZE.
	/// </summary>
	void SetNextPanelData(int ii)
	{
		
		GameObject targetButton = m_buttonList[ii%10];
		
		(targetButton.transform.FindChild("ScoreText").GetComponent<Text>()).text = string.Empty;
		(targetButton.transform.FindChild("PuttText").GetComponent<Text>()).text = string.Empty;
		(targetButton.transform.FindChild("DateText").GetComponent<Text>()).text = string.Empty;
		(targetButton.transform.FindChild("TitleText").GetComponent<Text>()).text = string.Empty;
		(targetButton.transform.FindChild("GolfCourseText").GetComponent<Text>()).text = "次の" + LOAD_SIZE.ToString() + "件";
		(targetButton.transform.FindChild("CourseText").GetComponent<Text>()).text = string.Empty;
		
		
		int iNum = ii;
		targetButton.GetComponent<Button>().onClick.RemoveAllListeners();
		targetButton.GetComponent<Button>().onClick.AddListener(() =>
		                                                        {
			OnClickList(iNum);
		});
		
		targetButton.SetActive(true);
		
	}

	/// <summary>
	/// Binds row ii's data to its pooled button. ii must be below the stored row count, since it
	/// indexes every parallel list directly. Listeners are cleared first, so a recycled button only
	/// reports its current row.
	/// </summary>
	void SetListPanelData(int ii)
	{
		
		GameObject targetButton = m_buttonList[ii%10];

		(targetButton.transform.FindChild("ScoreText").GetComponent<Text>()).font = FontChecker.ReturnMatchFont((targetButton.transform.FindChild("ScoreText").GetComponent<Text>()));
		(targetButton.transform.FindChild("PuttText").GetComponent<Text>()).font = FontChecker.ReturnMatchFont((targetButton.transform.FindChild("PuttText").GetComponent<Text>()));
		(targetButton.transform.FindChild("DateText").GetComponent<Text>()).font = FontChecker.ReturnMatchFont((targetButton.transform.FindChild("DateText").GetComponent<Text>()));
		(targetButton.transform.FindChild("TitleText").GetComponent<Text>()).font = FontChecker.ReturnMatchFont((targetButton.transform.FindChild("TitleText").GetComponent<Text>()));
		(targetButton.transform.FindChild("GolfCourseText").GetComponent<Text>()).font = FontChecker.ReturnMatchFont((targetButton.transform.FindChild("GolfCourseText").GetComponent<Text>()));
		(targetButton.transform.FindChild("CourseText").GetComponent<Text>()).font = FontChecker.ReturnMatchFont((targetButton.transform.FindChild("CourseText").GetComponent<Text>()));
		
		(targetButton.transform.FindChild("ScoreText").GetComponent<Text>()).text = m_strListScore[ii];
		(targetButton.transform.FindChild("PuttText").GetComponent<Text>()).text = m_strListPutt[ii];
		(targetButton.transform.FindChild("DateText").GetComponent<Text>()).text = m_strListPlayDate[ii];
		(targetButton.transform.FindChild("TitleText").GetComponent<Text>()).text = Util.FitString(m_strListEventName[ii],targetButton.transform.FindChild("TitleText"));
		(targetButton.transform.FindChild("GolfCourseText").GetComponent<Text>()).text = Util.FitString(m_strListLinksName[ii],targetButton.transform.FindChild("GolfCourseText"));
		(targetButton.transform.FindChild("CourseText").GetComponent<Text>()).text = Util.FitString(m_strListCourseName[ii],targetButton.transform.FindChild("CourseText"));
		
		int iNum = ii;
		targetButton.GetComponent<Button>().onClick.RemoveAllListeners();
		targetButton.GetComponent<Button>().onClick.AddListener(() =>
		                                                        {
			OnClickList(iNum);
		});
		
		targetButton.SetActive(true);
		
	}
	
	void ListHistoryFail(WWW www)
	{
		string strCode = string.Empty;
		
		try{
			if(www.responseHeaders.ContainsKey("STATUS")){
				strCode = www.responseHeaders["STATUS"];
			}else{
				strCode = www.responseHeaders["NULL"];
			}
		}catch(System.Exception){
			strCode = www.error;
		}
		
		Debug.Log("ListHistoryResponseCode:" + strCode );
		
		if(strCode.Contains("400"))
		{
            Popup.PopupMessageBox("システムエラーです。", OnClickReturnButton);
		}
		else if(strCode.Contains("401"))
		{
            Popup.PopupMessageBox("認証エラーです。", OnClickReturnButton);
		}
		else if(strCode.Contains("404"))
		{
            Popup.PopupMessageBox("通信エラーが発生しました。" + System.Environment.NewLine + "通信環境の良いところで再度アクセスしてください。", OnClickReturnButton);
		}
		else if(strCode.Contains("405"))
		{
            Popup.PopupMessageBox("NGワードです。", OnClickReturnButton);
		}
		else if(strCode.Contains("406"))
		{
            Popup.PopupMessageBox("データがありません。", OnClickReturnButton);
        }
        else
        {
            Popup.PopupMessageBox("通信エラーが発生しました。" + System.Environment.NewLine + "通信環境の良いところで再度アクセスしてください。", OnClickReturnButton);
        }
	}
	
	/// <summary>
	/// A row at or past m_loadOffset+LOAD_SIZE is the "next" row; it requests the following page
	/// unless that would reach MAX_LIST_SIZE. Any other row copies its data into HistoryRound and
	/// RoundData and opens the HistoryRound scene, set to return here.
	/// </summary>
	void OnClickList(int ii)
	{
		int iCourseId;
		
		if(ii >= (m_loadOffset+LOAD_SIZE))
		{
			Debug.Log("OnClickList(Next):" + ii.ToString() );

			// 追加読み込み開始しても一度で全件追加読み込み出来るわけではない。
			if(m_loadOffset + LOAD_SIZE < MAX_LIST_SIZE)
			{
				// From offset 800, the next page starts at 900. From 900, 900+100 is not below
				// 1000, so the else branch shows the limit message and nothing loads.
				m_loadOffset += LOAD_SIZE;
				
				m_addPanelCount = -1;
				LoadHistryList();
			}
			else
			{
            	Popup.PopupMessageBox(MAX_LIST_SIZE.ToString() + "件以上の履歴表示は" + System.Environment.NewLine + "出来ません。", null);
			}
		}
		else
		{
			Debug.Log("OnClickList:" + ii.ToString() );

			HistoryRound.strEventSeq = m_strListEventSeq[ii];
			HistoryRound.strCompeSeq = m_strListCompeSeq[ii];
			RoundData.CompeSeq = HistoryRound.strCompeSeq;
			HistoryRound.strEventName = m_strListEventName[ii];
			HistoryRound.strPlayDate = m_strListPlayDate[ii];
			string strLinksId = m_strListLinksId[ii];
			HistoryRound.strLinksId = strLinksId;
			// Names here come from DBUtil's own lookups, not from the row caches.
			HistoryRound.strLinksName = DBUtil.GetGolfCourseName(strLinksId);
			RoundData.OutCourseID = m_strListOutCourseId[ii];
			RoundData.InCourseID = m_strListInCourseId[ii];
			// iCourseId is reused as the parse target for both course ids, the score and the
			// putts. A failed parse stores 0, so a "--" putt becomes 0.
			int.TryParse(RoundData.OutCourseID, out iCourseId);
			HistoryRound.OutCourseId = iCourseId;
			int.TryParse(RoundData.InCourseID, out iCourseId);
			HistoryRound.InCourseId = iCourseId;
			HistoryRound.strCourseName = DBUtil.GetCourseName(strLinksId, RoundData.OutCourseID) + "×" + DBUtil.GetCourseName(strLinksId, RoundData.InCourseID);
			HistoryRound.strGroupId = m_strListGroupId[ii];
			
			int.TryParse(m_strListScore[ii], out iCourseId);
			HistoryRound.Score = iCourseId;
			int.TryParse(m_strListPutt[ii], out iCourseId);
			HistoryRound.Putt = iCourseId;
			
			HistoryRound.ScoreCount = m_listScoreCount[ii];
			
			HistoryRound.strUpDateTime = m_strListUpDateTime[ii];
			
			HistoryRound.EventMode = m_listEventMode[ii];
			
			HistoryRound.NextScene = HistoryRound.NEXT_SCENE.RETURN_LIST;
			RoundData.Status = RoundData.ROUND_STATUS.HISTORY;
            Shutter.GoNextScene("HistoryRound");
		}
	}
	
	/// <summary>
	/// Lights the left button for SORT_LEFT or the right button for SORT_RIGHT, and switches the
	/// other button off.
	/// </summary>
	private void SetModeButton(int num)
	{
		if(num == SORT_LEFT)
		{
			m_sortButtonLeft.GetComponent<Image>().sprite = m_spriteData.SORT_LEFT_BUTTON_SPRITE[SW_ON];
		}
		else
		{
			m_sortButtonLeft.GetComponent<Image>().sprite = m_spriteData.SORT_LEFT_BUTTON_SPRITE[SW_OFF];
		}
		
		if(num == SORT_RIGHT)
		{
			m_sortButtonRight.GetComponent<Image>().sprite = m_spriteData.SORT_RIGHT_BUTTON_SPRITE[SW_ON];
		}
		else
		{
			m_sortButtonRight.GetComponent<Image>().sprite = m_spriteData.SORT_RIGHT_BUTTON_SPRITE[SW_OFF];
		}
	}
	
	/// <summary>
	/// Both sort handlers act only when the mode actually changes. They reset paging to offset 0
	/// and clear every row list, including m_listScore, before reloading. Row indices therefore
	/// restart at 0, and ListHistorySuccess takes the first-page path.
	/// </summary>
	public void OnClickSortDateButton()
	{
		if(m_sortScoreMode)
		{
			m_startTime = Time.realtimeSinceStartup;

			Debug.Log("OnClickSortDate");
			m_sortScoreMode = false;
			
			SetModeButton(SORT_LEFT);
			
			m_loadOffset = 0;
			RenewDataList();
			
			m_listScore = new List<int>();
			
			LoadHistryList();
		}
	}
	
	public void OnClickSortScoreButton()
	{
		if(!m_sortScoreMode)
		{
			m_startTime = Time.realtimeSinceStartup;

			Debug.Log("OnClickSortScore");
			m_sortScoreMode = true;
			
			SetModeButton(SORT_RIGHT);

			m_loadOffset = 0;
			RenewDataList();
			
			m_listScore = new List<int>();

			LoadHistryList();			
		}
	}
	
	public void OnClickScoreTab()
	{
		m_scorePanel.SetActive(true);
		m_statsPanel.SetActive(false);
		
		TabControl.ChangeTab2(0);
	}

    public void OnClickStatsTab()
    {
        // A stored non-billing flag, set by a 202 reply in GetStatsSuccess, prompts for membership
        // without contacting the server.
        if (OwnerData.NonBillingFlg == true)
        {
            Popup.PopupYesCancelBox("この機能を使用するには有料会員登録が必要です。" + System.Environment.NewLine + "有料会員登録についての説明を見ますか？", GoToMemberEntory, null);
            return;
        }

        if (m_statsLoadFlag)
        {
            TabControl.ChangeTab2(1);

            m_scorePanel.SetActive(false);
            m_statsPanel.SetActive(true);
        }
        else
        {
            // サーバー通信の開始
            var request = new Hashtable() {
				{ "mem_no", OwnerData.MemberID },
				{ "device_id", Util.GetDeviceID() },
				{ "kikan_class", s_strPeriodCode },
				{ "golf_course_id", s_strLinksId },
			};

            API.GetStats(this, request, GetStatsMaintenance, GetStatsNetworkDisable, GetStatsTimeout, GetStatsSuccess, GetStatsFail);

            Popup.StartIndicator();
        }
    }
	
	/// <summary>
	/// These stats error handlers only show a message; unlike the history ones, they stay on this
	/// scene.
	/// </summary>
	void GetStatsMaintenance()
	{
        Popup.PopupMessageBox("ただいまサーバーメンテナンス中です。" + System.Environment.NewLine + "ご不便をおかけいたしますが再開までもうしばらくお待ちください。", null);
	}
	
	void GetStatsNetworkDisable()
	{
        Popup.PopupMessageBox("通信エラーが発生しました。" + System.Environment.NewLine + "通信環境の良いところで再度アクセスしてください。", null);
	}

	void GetStatsTimeout()
	{
		Popup.PopupMessageBox("タイムアウトエラーが発生しました。" + System.Environment.NewLine + "通信環境の良いところで再度アクセスしてください。", null);
	}
	
	/// <summary>
	/// Same status extraction and ordered substring matching as ListHistoryFail, but the messages
	/// are dismissed without leaving the scene.
	/// </summary>
	void GetStatsFail(WWW www)
	{
		string strCode = string.Empty;
		
		try{
			if(www.responseHeaders.ContainsKey("STATUS")){
				strCode = www.responseHeaders["STATUS"];
			}else{
				strCode = www.responseHeaders["NULL"];
			}
		}catch(System.Exception){
			strCode = www.error;
		}
		
		Debug.Log("GetRoundStatsResponseCode:" + strCode );
		
		if(strCode.Contains("400"))
		{
			Popup.PopupMessageBox("システムエラーです。", null);
		}
		else if(strCode.Contains("401"))
		{
			Popup.PopupMessageBox("認証エラーです。", null);
		}
		else if(strCode.Contains("404"))
		{
			Popup.PopupMessageBox("通信エラーが発生しました。" + System.Environment.NewLine + "通信環境の良いところで再度アクセスしてください。", null);
		}
		else if(strCode.Contains("405"))
		{
			Popup.PopupMessageBox("NGワードです。", null);
		}
		else if(strCode.Contains("406"))
		{
			Popup.PopupMessageBox("データがありません。", null);
        }
        else
        {
            Popup.PopupMessageBox("通信エラーが発生しました。" + System.Environment.NewLine + "通信環境の良いところで再度アクセスしてください。", null);
        }
	}
	
	/// <summary>
	/// Parse failures and unexpected results return to the score tab when dismissed. Result 202
	/// marks the member as non-billing for later taps and offers the membership screen; cancel
	/// returns to the score tab.
	/// </summary>
	void GetStatsSuccess(WWW www)
	{
		Popup.StopIndicator();
		
		Dictionary<string, object> data = Json.Deserialize(www.text) as Dictionary<string, object>;
		if (data == null)
		{
			Debug.LogError("GetStatsSuccessでJsonで取り出せないよ！");
			Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。" + System.Environment.NewLine + "何度も続くようであれば開発元に連絡してください。", OnClickScoreTab);

			return;
		}

		//result:('0') 正常
		//result:('202') 無課金
		if ( !data.ContainsKey("result") ){
			Debug.LogError("GetStatsSuccessでresultが返ってないよ！");
			Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。" + System.Environment.NewLine + "何度も続くようであれば開発元に連絡してください。", OnClickScoreTab);
			return;
		}
		
		int iResult = -1;
		
		if( int.TryParse(data["result"].ToString(), out iResult) == false ){
			Debug.LogError("GetStatsSuccessでresultの変換に失敗したよ！[" + data["result"] + "]");
			Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。" + System.Environment.NewLine + "何度も続くようであれば開発元に連絡してください。", OnClickScoreTab);
			return;
		}

		if(iResult != 0){
			if(iResult == 202){
				OwnerData.NonBillingFlg = true;

				Debug.Log("GetStatsSuccessでresultが202は無課金だからこの機能は使えません。[" + data["result"] + "]");
                Popup.PopupYesCancelBox("この機能を使用するには有料会員登録が必要です。" + System.Environment.NewLine + "有料会員登録についての説明を見ますか？", GoToMemberEntory, OnClickScoreTab);
			}else{

				Debug.LogError("GetStatsSuccessでresultが0じゃなかったよ！[" + data["result"] + "]");
				Popup.PopupMessageBox(data["message"].ToString(), OnClickScoreTab);
			}

			return;
		}
		
		// "average" fills the Player column of each stat row. Driving gets a "y" suffix and most
		// rates a "%" suffix; round count, best score, average, handicap, putts and driving
		// fairway are shown as sent.
		object roundResult = data["average"];
		Dictionary<string, object> roundData = roundResult as Dictionary<string, object>;
		
		(m_statsListTransform.FindChild("Round").FindChild("Player").GetComponent<Text>()).text = roundData["round_count"].ToString();
		(m_statsListTransform.FindChild("BestScore").FindChild("Player").GetComponent<Text>()).text = roundData["best_gross"].ToString();
		(m_statsListTransform.FindChild("Average").FindChild("Player").GetComponent<Text>()).text = roundData["avg_gross"].ToString();
		(m_statsListTransform.FindChild("Handi").FindChild("Player").GetComponent<Text>()).text = roundData["hdcp_index"].ToString();
		(m_statsListTransform.FindChild("Driving").FindChild("Player").GetComponent<Text>()).text = roundData["driving_rate"].ToString() + "y";
		(m_statsListTransform.FindChild("Par_On").FindChild("Player").GetComponent<Text>()).text = roundData["par_on_rate"].ToString() + "%";
		(m_statsListTransform.FindChild("Par_Keep").FindChild("Player").GetComponent<Text>()).text = roundData["par_keep_rate"].ToString() + "%";
		(m_statsListTransform.FindChild("Birdy").FindChild("Player").GetComponent<Text>()).text = roundData["birdy_rate"].ToString() + "%";
		(m_statsListTransform.FindChild("Eagle").FindChild("Player").GetComponent<Text>()).text = roundData["eagle_rate"].ToString() + "%";
		(m_statsListTransform.FindChild("Pat").FindChild("Player").GetComponent<Text>()).text = roundData["pat_rate"].ToString();
		(m_statsListTransform.FindChild("FW_Keep").FindChild("Player").GetComponent<Text>()).text = roundData["fair_rate"].ToString() + "%";
		(m_statsListTransform.FindChild("Sand_Save").FindChild("Player").GetComponent<Text>()).text = roundData["sand_save_rate"].ToString() + "%";
		(m_statsListTransform.FindChild("D_FW_Keep").FindChild("Player").GetComponent<Text>()).text = roundData["drv_fair_rate"].ToString();
		(m_statsListTransform.FindChild("Recover").FindChild("Player").GetComponent<Text>()).text = roundData["recover_rate"].ToString() + "%";
		(m_statsListTransform.FindChild("Right_Miss").FindChild("Player").GetComponent<Text>()).text = roundData["right_rate"].ToString() + "%";
		(m_statsListTransform.FindChild("Left_Miss").FindChild("Player").GetComponent<Text>()).text = roundData["left_rate"].ToString() + "%";
		
		// "average_all" fills the Course column of the same rows; it has no round count or
		// handicap entry.
		object courseResult = data["average_all"];
		Dictionary<string, object> courseData = courseResult as Dictionary<string, object>;
		
		(m_statsListTransform.FindChild("BestScore").FindChild("Course").GetComponent<Text>()).text = courseData["best_gross"].ToString();
		(m_statsListTransform.FindChild("Average").FindChild("Course").GetComponent<Text>()).text = courseData["avg_gross"].ToString();
		(m_statsListTransform.FindChild("Driving").FindChild("Course").GetComponent<Text>()).text = courseData["driving_rate"].ToString() + "y";
		(m_statsListTransform.FindChild("Par_On").FindChild("Course").GetComponent<Text>()).text = courseData["par_on_rate"].ToString() + "%";
		(m_statsListTransform.FindChild("Par_Keep").FindChild("Course").GetComponent<Text>()).text = courseData["par_keep_rate"].ToString() + "%";
		(m_statsListTransform.FindChild("Birdy").FindChild("Course").GetComponent<Text>()).text = courseData["birdy_rate"].ToString() + "%";
		(m_statsListTransform.FindChild("Eagle").FindChild("Course").GetComponent<Text>()).text = courseData["eagle_rate"].ToString() + "%";
		(m_statsListTransform.FindChild("Pat").FindChild("Course").GetComponent<Text>()).text = courseData["pat_rate"].ToString();
		(m_statsListTransform.FindChild("FW_Keep").FindChild("Course").GetComponent<Text>()).text = courseData["fair_rate"].ToString() + "%";
		(m_statsListTransform.FindChild("Sand_Save").FindChild("Course").GetComponent<Text>()).text = courseData["sand_save_rate"].ToString() + "%";
		(m_statsListTransform.FindChild("D_FW_Keep").FindChild("Course").GetComponent<Text>()).text = courseData["drv_fair_rate"].ToString();
		(m_statsListTransform.FindChild("Recover").FindChild("Course").GetComponent<Text>()).text = courseData["recover_rate"].ToString() + "%";
		(m_statsListTransform.FindChild("Right_Miss").FindChild("Course").GetComponent<Text>()).text = courseData["right_rate"].ToString() + "%";
		(m_statsListTransform.FindChild("Left_Miss").FindChild("Course").GetComponent<Text>()).text = courseData["left_rate"].ToString() + "%";
		
		TabControl.ChangeTab2(1);
		
		m_scorePanel.SetActive(false);
		m_statsPanel.SetActive(true);
		
		// Set only after both columns are filled, so a failed fetch is tried again on the next
		// tap.
		m_statsLoadFlag = true;
	}

    private void GoToMemberEntory()
    {
        Shutter.GoNextScene("MemberEntryiPhone");
    }
	
	/// <summary>
	/// Also the dismiss action for every history-load error message.
	/// </summary>
	public void OnClickReturnButton()
	{
        Shutter.BackPrevScene("Top");
	}
	
	public void OnClickPeriodButton()
	{
        Shutter.GoNextScene("PeriodSetting");
	}
	
	public void OnClickGolfCourse()
	{
		GolfCourseSelect.HistoryMode = true;			// true で履歴からの遷移であることを示す
        Shutter.GoNextScene("GolfCourseSelect");
	}
}
