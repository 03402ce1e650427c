/*
 * Shows the open competition list screen. On start it clears any leftover competition dates,
 * empties the scroll list and asks the server for the event list. ListOpenEventSuccess checks the
 * JSON reply, keeps the entries in eventList and builds one button per entry; each button passes
 * its row index to OnClickList. OnClickList resets round-related static state, then either looks
 * the event up with SearchEvent or hands the entry to the round search scene. SearchEventSuccess
 * copies the event into RoundShare, RoundData, MemberSetting, CourseSetting and PlayDay, then
 * opens the round setup scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Events;
using MiniJSON;

public class OpenEvent : MonoBehaviour
{
	// ボタンのサイズ
	private const float BUTTON_HEIGHT	= 120.0f;

	/// ボタンのPrefab
	public GameObject ListButtonPrefub;
	/// <summary>
	/// Alternating row backgrounds. Each row picks index listCount % 2, so the array needs at least
	/// two sprites.
	/// </summary>
	public Sprite[] LIST_IMAGE;

	/// イベント名一覧
	List<object> eventList;

	/// <summary>
	/// Event code and password of the chosen entry. They are kept here because SearchEventSuccess
	/// only receives the response and must add them back into the event data.
	/// </summary>
	string code = string.Empty;
	string pass = string.Empty;

	// Use this for initialization
	void Start ()
	{
		GoogleAnalytics.PageTracking( this, "オープンイベント" );

		RoundShare.IsRoundSetting = false;
		{
			// Both dates are set to empty, which clears start and end dates left over from an
			// earlier event in PlayDay and CourseSetting.
			string setDate = string.Empty;
			PlayDay.OpenCompeStartDate = setDate;
			CourseSetting.OpenCompeStartDate = setDate;
			setDate = string.Empty;
			PlayDay.OpenCompeEndDate = setDate;
			CourseSetting.OpenCompeEndDate = setDate;
		}

		// Removes rows left in the scene and collapses the content height to zero, so no stale
		// list shows while the request is pending.
		foreach( Transform child in GameObject.Find( "Scroll_List" ).transform ){
			Destroy( child.gameObject );
		}
		GameObject.Find( "Scroll_List" ).GetComponent<RectTransform>().sizeDelta = new Vector2( GameObject.Find( "Scroll_List" ).GetComponent<RectTransform>().sizeDelta.x, 0.0f );

        // インジゲーター開始
        Popup.StartIndicator();

		// 一覧の取得
		IDictionary hashTable = new Hashtable()
			{
				{ "mem_no", OwnerData.MemberID },
				{ "device_id", Util.GetDeviceID() },
			};
		API.ListOpenEvent( this, hashTable, Maintenance, NetworkDisable, Timeout, ListOpenEventSuccess, Fail );
	}

	/// <summary>
	/// Sends the same request as Start. ListOpenEventSuccess clears the old rows before building
	/// new ones, so repeated taps do not stack buttons.
	/// </summary>
	public void OnClickUpdate()
	{
        // インジゲーター開始
        Popup.StartIndicator();

		// 一覧の取得
		IDictionary hashTable = new Hashtable()
			{
				{ "mem_no", OwnerData.MemberID },
				{ "device_id", Util.GetDeviceID() },
			};
		API.ListOpenEvent( this, hashTable, Maintenance, NetworkDisable, Timeout, ListOpenEventSuccess, Fail );
	}

	/// 通信成功時の処理
	void ListOpenEventSuccess( WWW www )
	{
		var dic = Json.Deserialize( www.text ) as Dictionary< string, object >;
		// A null JSON value makes ToString throw. The exception is caught so that key is logged as
		// null instead of stopping the handler.
		foreach( string key in dic.Keys ){
			try{
				Debug.Log( "[ListOpenEvent] " + key + " -> " +  dic[key].ToString() );
			} catch( System.NullReferenceException ){
				Debug.Log( "[ListOpenEvent] " + key + " -> " +  "null" );
			}
		}

		// 正しいデータが返ってきている？
		if( !dic.ContainsKey( "result" ) ){
			Debug.LogError( "ListOpenEventでresultが返ってないよ！" );
			Popup.PopupMessageBox( "サーバーから正しく値を取得できませんでした。" + System.Environment.NewLine + "何度も続くようであれば開発元に連絡してください。" );
			return;
		}
		// 数値変換できる？
		int result = -1;
		// The reply must carry a result that parses as an integer and equals 0. Each failed check
		// logs, shows the same generic message and returns before any list is built.
		if( !int.TryParse( dic["result"].ToString(), out result ) ){
			Debug.LogError( "ListOpenEventでresultの変換に失敗したよ！["+ dic["result"] +"]" );
			Popup.PopupMessageBox( "サーバーから正しく値を取得できませんでした。" + System.Environment.NewLine + "何度も続くようであれば開発元に連絡してください。" );
			return;
		}
		// 該当データ有り？
		if( result != 0 ){
			Debug.LogError( "ListOpenEventでresultが0じゃなかったよ！["+ dic["result"] +"]" );
			Popup.PopupMessageBox( "サーバーから正しく値を取得できませんでした。" + System.Environment.NewLine + "何度も続くようであれば開発元に連絡してください。" );
			return;
		}

		// Each entry is read as a JSON object with event_start, event_end, event_name,
		// golf_course_id, event_code and event_pass.
		eventList = dic["event_list"] as List<object>;

		GameObject.Find( "ListTitleText" ).GetComponent<Text>().text = "オープンコンペ(" + eventList.Count + ")";

		foreach( Transform child in GameObject.Find( "Scroll_List" ).transform ){
			Destroy( child.gameObject );
		}
		// Content height fits all rows. With 5 events it is 120 * 5 = 600, and the next line
		// resets the anchored y to -300, which is half that height.
		GameObject.Find( "Scroll_List" ).GetComponent<RectTransform>().sizeDelta = new Vector2( GameObject.Find( "Scroll_List" ).GetComponent<RectTransform>().sizeDelta.x, BUTTON_HEIGHT * eventList.Count );
		GameObject.Find( "Scroll_List" ).GetComponent<RectTransform>().anchoredPosition = new Vector2( 0.0f, -BUTTON_HEIGHT * eventList.Count / 2.0f ); // リセット

		// リスト作成
		Transform parent = GameObject.Find( "Scroll_List" ).transform;
		int listCount = 0;
		foreach( object list in eventList ){
			GameObject button_obj = (GameObject)Instantiate( ListButtonPrefub );
			button_obj.transform.SetParent( parent, false );

			var rankingDic = list as Dictionary< string, object >;
			foreach( string key in rankingDic.Keys ){
				Debug.Log( "[create_list] " + key + " -> " + rankingDic[key] );
			}

            button_obj.GetComponent<Image>().sprite = LIST_IMAGE[ listCount % 2 ];
			button_obj.transform.FindChild( "DateText" ).GetComponent<Text>().font = FontChecker.ReturnMatchFont( button_obj.transform.FindChild( "DateText" ).GetComponent<Text>() );
			button_obj.transform.FindChild( "EventNameText" ).GetComponent<Text>().font = FontChecker.ReturnMatchFont( button_obj.transform.FindChild( "EventNameText" ).GetComponent<Text>() );
			button_obj.transform.FindChild( "GolfCourseText" ).GetComponent<Text>().font = FontChecker.ReturnMatchFont( button_obj.transform.FindChild( "GolfCourseText" ).GetComponent<Text>() );
			
			button_obj.transform.FindChild ("DateText").GetComponent<Text> ().text = rankingDic ["event_start"].ToString () + "～" + rankingDic ["event_end"].ToString ();
			// Name and course strings go through Util.FitString with their Text transform. The
			// course name comes from the local database, looked up by golf_course_id.
			button_obj.transform.FindChild ("EventNameText").GetComponent<Text>().text = Util.FitString( rankingDic ["event_name"].ToString (), button_obj.transform.FindChild ("EventNameText"));
			button_obj.transform.FindChild ("GolfCourseText").GetComponent<Text>().text = Util.FitString( DBUtil.GetGolfCourseName (rankingDic ["golf_course_id"].ToString ()), button_obj.transform.FindChild ("GolfCourseText") );

			// listCount is one variable changed on each pass, so a lambda capturing it would see
			// its final value. Copying it into listNum gives every button its own index into
			// eventList.
			int listNum = listCount;	// AddListenerに渡すため、ローカル変数に入れて参照を回避
			button_obj.GetComponent<Button> ().onClick.AddListener (() => { OnClickList (listNum); });

			// Rows stack downward 120 units apart: row 0 at y 0, row 1 at -120, row 2 at -240.
			button_obj.GetComponent<RectTransform>().anchoredPosition = new Vector2( 0.0f, -BUTTON_HEIGHT * listCount );
			listCount++;
		}
		Popup.StopIndicator();
	}

    /// メンテナンス用に用意した処理
	void Maintenance()
	{
        // メンテ中ですメッセージ
        Popup.PopupMessageBox( "ただいまサーバーメンテナンス中です。" + System.Environment.NewLine + "ご不便をおかけいたしますが再開までもうしばらくお待ちください。" );
    }
	
    /// ネットワークに接続していない場合
	void NetworkDisable()
	{
        // 通信エラーポップアップ
        Popup.PopupMessageBox( "通信エラーが発生しました。" + System.Environment.NewLine + "通信環境の良いところで再度アクセスしてください。" );
    }

    /// サーバーから応答がない場合
	void Timeout()
	{
        // 通信エラーポップアップ
        Popup.PopupMessageBox( "タイムアウトエラーが発生しました。" + System.Environment.NewLine + "通信環境の良いところで再度アクセスしてください。" );
	}

	/// 通信失敗時の処理
	void Fail( WWW www )
	{
		string responseCode = string.Empty;
		try{
			// The status comes from the STATUS response header when it is present. If reading the
			// headers throws, the WWW error text is used instead.
			if( www.responseHeaders.ContainsKey( "STATUS" ) ){
				responseCode = www.responseHeaders["STATUS"];
			} else {
				responseCode = www.responseHeaders["NULL"];
			}
		} catch( System.Exception ){
			responseCode = www.error;
		}

		// Codes are matched by substring, in the order 400, 401, 403, 404, 405, 406. A 401, or a
		// missing authentication challenge, passes Util.GoFirstScene as the popup callback.
		Debug.Log("ResponseCode:" + responseCode);
		
		// システムエラー
		if(responseCode.Contains("400")){
			Popup.PopupMessageBox( "システムエラーです。" );
		// 認証エラー
		} else if(responseCode.Contains("401") || responseCode.Contains("No authentication challenges found")){
			Popup.PopupMessageBox( "データは引継がれました。", Util.GoFirstScene );
		// 旧データ
		} else if (responseCode.Contains( "403" )) {
			// A 403 shows no message and only stops the indicator.
			Popup.StopIndicator();
			// 通信エラー
		} else if(responseCode.Contains("404")){
			Popup.PopupMessageBox( "通信エラーが発生しました。" + System.Environment.NewLine + "通信環境の良いところで再度アクセスしてください。" );
		// NGワード
		} else if(responseCode.Contains("405")){
			Popup.PopupMessageBox( "NGワードです。" );
		// DB未登録
		} else if(responseCode.Contains("406")) {
			Popup.PopupMessageBox( "データがありません。" );
		// その他
		} else {
			Popup.PopupMessageBox( "通信エラーが発生しました。" + System.Environment.NewLine + "通信環境の良いところで再度アクセスしてください。" );
		}
	}

	/// イベント名一覧ボタンが押されたとき
	void OnClickList( int i )
	{
        // インジゲーター開始
        Popup.StartIndicator();

		// i is the row's index into eventList. The static resets that follow clear member, round,
		// search, leaderboard, course and course-setting state before either branch sets up the
		// new event.
		Dictionary< string, object > list = eventList[i] as Dictionary< string, object >;
		foreach( string key in list.Keys ){
			Debug.Log( key + "->" + list[key] );
		}

        // 静的フィールドデータの初期化
        MemberSetting.Init();
        // ラウンドデータ管理クラスの初期化
        RoundData.Init();
        // 進行中ラウンド検索データ初期化
        RoundSearch.Init();
        // 全体管理、個人ランキングのフラグをOFFにする
        LeaderBoard.IsTopRank = false;
        LeaderBoardRanking.IsTopRank = false;
        // DN初期化
        LeaderBoardDN.Init();
        // ゴルフ場データの初期化
        GolfCourseData.GolfCourseID = string.Empty;
        // ゴルフ場データ初期化
        GolfCourseSelect.Init();
        // コンペモードのフラグ
        DrivingSet.SetOpenCompe = false;

        // コース設定前のシーン初期化
        CourseSetting.PrevScene = string.Empty;
        // コース設定クラスの初期化
        CourseSetting.Reset();

        // オープンイベントで見つけられたゴルフ場
        if (string.IsNullOrEmpty (list ["event_pass"].ToString ())) {
			// This branch handles an entry with an empty password: it is searched at once with its
			// code and the empty password. An entry with a password instead goes whole to the
			// RoundSeach scene through RoundSearch.EventData, with this scene's name kept for
			// returning.
			GolfCourseData.GolfCourseID = list ["golf_course_id"].ToString ();
			code = list ["event_code"].ToString ();
			pass = list ["event_pass"].ToString ();
			// イベント検索
			IDictionary hashTable = new Hashtable()
				{
					{ "mem_no", OwnerData.MemberID },
					{ "device_id", Util.GetDeviceID() },
					{ "event_code", code },
					{ "event_pass", pass },
				};
			API.SearchEvent( this, hashTable, Maintenance, NetworkDisable, Timeout, SearchEventSuccess, Fail );
		} else {
			// 取得したイベントエントリーの情報をサーバーへ送るようにセット
			RoundSearch.EventData = list;
			RoundSearch.PrevScene = Application.loadedLevelName;

			// 登録されているゴルフ場idをセットする
			GolfCourseData.GolfCourseID = list["golf_course_id"].ToString ();

			Shutter.GoNextScene( "RoundSeach" );
		}
	}
	/// 通信成功時の処理
	void SearchEventSuccess( WWW www )
	{
		var dic = Json.Deserialize( www.text ) as Dictionary< string, object >;
		foreach( string key in dic.Keys ){
			Debug.Log( "[] " + key + " -> " +  dic[key] );
		}
		// 正しいデータが返ってきている？
		if( !dic.ContainsKey( "result" ) ){
			Debug.LogError( "SearchEventでresultが返ってないよ！" );
			Popup.PopupMessageBox( "サーバーから正しく値を取得できませんでした。" + System.Environment.NewLine + "何度も続くようであれば開発元に連絡してください。" );
			return;
		}
		// 数値変換できる？
		int result = -1;
		if( !int.TryParse( dic["result"].ToString(), out result ) ){
			Debug.LogError( "SearchEventでresultの変換に失敗したよ！["+ dic["result"] +"]" );
			Popup.PopupMessageBox( "サーバーから正しく値を取得できませんでした。" + System.Environment.NewLine + "何度も続くようであれば開発元に連絡してください。" );
			return;
		}
		// 該当データ有り？
		if( result != 0 ){
			Debug.LogError( "SearchEventでresultが0じゃなかったよ！["+ dic["result"] +"]" );
			// A nonzero result shows the server's own message rather than the generic one.
			Popup.PopupMessageBox( dic["message"].ToString() );
			return;
		}

		// ラウンドがあるかどうかチェック
		if( dic["count"].ToString() == "0" ){
			// count is compared as text, so this is reached only when it prints as exactly 0.
			Popup.PopupMessageBox( "該当するラウンドがないもしくはイベント有効期間外です。" );
			return;
		}

		// イベント情報にイベントコード、パスワードを詰める
		dic.Add( "event_code", code );
		// Dictionary.Add throws if the reply already has event_code or event_pass, so both keys
		// must be absent from the server data.
		dic.Add( "event_pass", pass );

		// イベント情報を共通エリアへ
		RoundShare.ResponceData = dic;
		
		// ラウンドの名称はイベント名、ゴルフ場idを取り敢えずセット	
		MemberSetting.CompeName		= dic["event_name"].ToString();
		MemberSetting.GolfCourseID	= GolfCourseData.GolfCourseID;

		RoundShare.OpenEventFlg = true;
		RoundShare.PrevScene	= Application.loadedLevelName;
		
		// コースデータ取得(SQLite)
		Dictionary< string, string >[] courseList = DBUtil.GetCourseList( GolfCourseData.GolfCourseID );
		
		// イベントで設定されたドラニアリストを取得
		Dictionary< string, object > drData = dic["drnear_list"] as Dictionary< string, object >;
		// Builds one row per course of this golf course in the local database, with nine columns.
		// Column k reads key k+1, so keys 1 to 9 fill columns 0 to 8. With two courses the array
		// is 2 by 9, and a course missing from drnear_list keeps a row of nulls.
		int courceMax = courseList.Length;
		RoundData.DrNearList = new string[courceMax, 9];
		for( int j=0; j<RoundData.DrNearList.GetLength(0); j++ ){
			string courseId = courseList[j]["course_id"];
			if( drData.ContainsKey( courseId ) ){
				var drArray = drData[courseId] as Dictionary<string, object>;
				for( int k=0; k<RoundData.DrNearList.GetLength(1); k++ ){
					RoundData.DrNearList [j, k] = drArray [(k + 1).ToString ()].ToString ();
				}
			}
		}
		
		CourseSetting.Drnear = RoundData.DrNearList;
		
		// プレー開始日
		CourseSetting.PlayDate = string.Empty;
		
		// コンペ開始日
		string compeStartDate = dic["event_start"].ToString();
		// The event's dates replace the empty values set in Start, so the next scenes see this
		// competition's date range.
		PlayDay.OpenCompeStartDate = compeStartDate;
		CourseSetting.OpenCompeStartDate = compeStartDate;
		
		// コンペ終了日
		string compeEndDate = dic["event_end"].ToString();
		PlayDay.OpenCompeEndDate = compeEndDate;
		CourseSetting.OpenCompeEndDate = compeEndDate;
		
		// ラウンドセットへ
		Shutter.GoNextScene( "RoundShare" );
	}

    /// 戻るボタンが押されたとき
	public void OnClickReturn()
	{
        Shutter.BackPrevScene( "RoundSelect" );
	}
}
