/*
 * Shows the details of one past golf round and sends the user on to stats, map, score card, leader
 * board, edit, memo or delete. Other code fills the public static properties before this scene
 * loads. Because they are static, the values also survive the scene change and the return trip.
 * Start shows the totals and, for an edit return or a list entry, fetches the round's conditions
 * into RoundData. Each button sets the input block and records the chosen NEXT_SCENE. It then
 * either changes scene or chains server calls: score, then golf course data, then the success
 * handler that fills RoundData and opens the target scene. Update clears the block whenever a
 * popup is showing, so the buttons work again after any dialog.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using MiniJSON;

/// <summary>
/// ラウンド履歴詳細シーン.
/// </summary>
public class HistoryRound : MonoBehaviour
{
	/// <summary>自プレイヤーの位置</summary>
	private static readonly int PLAYER_1 = 0;
	/// <summary>入力ブロックフラグ</summary>
	private bool m_inputBlockFlag; // false:押せる、true:押せない
	/// <summary>
	/// Green ID used to pick yardage rows from course_detail. It starts as "1" and is replaced by
	/// the round's green_id in GetInfoColumn. Any yardage lookup that runs before that uses "1".
	/// </summary>
	private string greenID = "1";
	/// <summary>
	/// The button handlers record the chosen destination here, and Start reads it back. Only
	/// ROUND_EDIT and RETURN_LIST make Start fetch the round again; every other value skips that
	/// request.
	/// </summary>
	public enum NEXT_SCENE{
		ROUND_STATS,
		MAP_HISTORY,
		SCORE_CARD,
		LEADER_BOARD,
		ROUND_EDIT,
		ROUND_MEMO,
		DELETE_HISTORY,
		RETURN_LIST
	}

	// ホール数
	private static readonly int HOLE_MAX = 18;
	//--- 取得済みデータ ---//
	/// <summary>イベントseq</summary>
	private static string s_strEventSeq = "-1";
	/// <summary>大会seq</summary>
	private static string s_strCompeSeq = "-1";
	/// <summary>イベント名</summary>
	private static string s_strEventName = "イベント名";
	/// <summary>プレイ日</summary>
	private static string s_strPlayDate = "年月日";
	/// <summary>ゴルフ場ID</summary>
	private static string s_strLinksId = "-1";
	/// <summary>ゴルフ場名称</summary>
	private static string s_strLinksName = "-1";
	/// <summary>OUTコースID</summary>
	private static int s_outCourseId = -1;
	/// <summary>INコースID</summary>
	private static int s_inCourseId = -1;
	/// <summary>コース名称</summary>
	private static string s_strCourseName = "-1";
	/// <summary>グループID</summary>
	private static string s_strGroupId = "-1";
	/// <summary>スコア</summary>
	private static int s_score = -1;
	/// <summary>パット</summary>
	private static int s_putt = -1;
	/// <summary>スコアカウント</summary>
	private static int s_scoreCount = -1;
	/// <summary>更新日時</summary>
	private static string s_strUpDateTime = "-1";
	/// <summary>イベントモード</summary>
	private static int s_eventMode = -1;
	/// <summary>次シーン情報</summary>
	private static NEXT_SCENE s_nextSene = NEXT_SCENE.RETURN_LIST;
	/// <summary>イベントseq</summary>
	public static string strEventSeq{
		// Each of these static properties only wraps its backing field, with no checks. The "-1",
		// "イベント名" and "年月日" defaults stay in place until a caller sets a real value.
		get{ return s_strEventSeq; }
		set{ s_strEventSeq = value; }
	}
	/// <summary>大会seq</summary>
	public static string strCompeSeq{
		get{ return s_strCompeSeq; }
		set{ s_strCompeSeq = value; }
	}
	/// <summary>イベント名</summary>
	public static string strEventName {
		get{ return s_strEventName; }
		set{ s_strEventName = value; }
	}
	/// <summary>プレイ日</summary>
	public static string strPlayDate {
		get{ return s_strPlayDate; }
		set{ s_strPlayDate = value; }
	}
	/// <summary>ゴルフ場ID</summary>
	public static string strLinksId {
		get{ return s_strLinksId; }
		set{ s_strLinksId = value; }
	}
	/// <summary>ゴルフ場名称</summary>
	public static string strLinksName {
		get{ return s_strLinksName; }
		set{ s_strLinksName = value; }
	}
	/// <summary>OUTコースID</summary>
	public static int OutCourseId {
		get{ return s_outCourseId; }
		set{ s_outCourseId = value; }
	}
	/// <summary>INコースID</summary>
	public static int InCourseId {
		get{ return s_inCourseId; }
		set{ s_inCourseId = value; }
	}
	/// <summary>コース名称</summary>
	public static string strCourseName {
		get{ return s_strCourseName; }
		set{ s_strCourseName = value; }
	}
	/// <summary>グループID</summary>
	public static string strGroupId {
		get{ return s_strGroupId; }
		set{ s_strGroupId = value; }
	}
	/// <summary>スコア</summary>
	public static int Score { 
		get { return s_score; }
		set { s_score = value; } 
	}
	/// <summary>パット</summary>
	public static int Putt { 
		get { return s_putt; }
		set { s_putt = value; } 
	}
	/// <summary>スコアカウント</summary>
	public static int ScoreCount{
		get { return s_scoreCount; }
		set { s_scoreCount = value; }
	}
	/// <summary>更新日時</summary>
	public static string strUpDateTime {
		get{ return s_strUpDateTime; }
		set{ s_strUpDateTime = value; }
	}
	/// <summary>イベントモード</summary>
	public static int EventMode{
		get{ return s_eventMode; }
		set{ s_eventMode = value; }
	}
	/// <summary>次シーン情報</summary>
	public static NEXT_SCENE NextScene{
		// Only Start reads this back to decide whether to recompute totals from RoundData and
		// whether to re-fetch the round, so set it before loading this scene.
		get{ return s_nextSene; }
		set{ s_nextSene = value; }
	}
	// Use this for initialization
	private void Start ()
	{
		// Holds the parsed course IDs. When the text is not a number, TryParse leaves 0 here, so
		// that ID becomes 0.
		int ret = 0;
		//スコアの保持フラグを初期化
		ClearInputBlock();
		// The golf course ID is copied into GolfCourseData so the map request, the map download
		// and the DR/Near course list all use this round's course.
		GolfCourseData.GolfCourseID = s_strLinksId;

		//ラウンド修正遷移の場合
		if( s_nextSene == NEXT_SCENE.ROUND_EDIT ) {
			// On a return from round edit, the static score and putt values may be out of date.
			// They are summed again from player 0's 18 holes in RoundData.
			int wk_iScore = 0;		//スコア	
			int wk_iPutt = 0;		//パット

			//スコア、パットを集計
			for( int iCnt=0; iCnt<HOLE_MAX; iCnt++ ) {
				//スコア取得
				int wk_iWk = RoundData.Score[PLAYER_1,iCnt];
				// Only holes with a positive score count, and a putt is added only for such a hole
				// and only when it is also positive. For example, scores 5, 0, 4 with putts 2, 3,
				// -10 give a score of 9 and a putt total of 2.
				if( wk_iWk > 0 ) {
					wk_iScore += wk_iWk;
					
					//パット取得
					wk_iWk = RoundData.Putt[PLAYER_1,iCnt];
					if( wk_iWk > 0 ) {
						wk_iPutt += wk_iWk;
					}
				}			
			}

			//取得したスコアを代入
			s_score = wk_iScore;
			//取得したパットを代入
			s_putt = wk_iPutt;

			//プレー日取得
			s_strPlayDate = RoundData.PlayDate;
			s_strEventName = RoundData.RoundName;
			
			//コースID取得
			Int32.TryParse( RoundData.OutCourseID, out ret );
			// The edited OUT and IN IDs replace the static ones. The map button later uses them as
			// one-based course numbers.
			OutCourseId = ret;
			Int32.TryParse( RoundData.InCourseID, out ret );
			InCourseId = ret;
			// The course name is the OUT and IN course names from the local DB joined by "×". A
			// lookup with an unknown ID still goes into the string unchanged.
			s_strCourseName = DBUtil.GetCourseName( strLinksId, RoundData.OutCourseID ) + "×" + DBUtil.GetCourseName( strLinksId, RoundData.InCourseID );
		}		

		//画面表示
		GameObject.Find ("Score_Text").GetComponent<Text> ().text = s_score.ToString();


		//パット数が0より大きい場合
		if( s_putt > 0 ) {
			// A total of zero or less means no putts were recorded, so "--" is shown instead of a
			// number.
			GameObject.Find ("Putt_Text").GetComponent<Text> ().text = s_putt.ToString();	
		} else {
			GameObject.Find ("Putt_Text").GetComponent<Text> ().text = "--";			
		}
		GameObject.Find ("Date_Text").GetComponent<Text> ().text = s_strPlayDate;
		// Util.FitString is given the text's own transform, so the shown string is fitted to that
		// label's size.
		GameObject.Find ("Event_Text").GetComponent<Text> ().text = Util.FitString(s_strEventName, GameObject.Find ("Event_Text").transform);
		GameObject.Find ("Links_Text").GetComponent<Text> ().text = Util.FitString(s_strLinksName, GameObject.Find ("Links_Text").transform);
		GameObject.Find ("Course_Text").GetComponent<Text> ().text = Util.FitString(s_strCourseName, GameObject.Find ("Course_Text").transform);

		// The round request runs only for an edit return or an entry from the list. The indicator
		// stays up until GetRoundSuccess stops it; an error path leaves that to the popup.
		if (s_nextSene == NEXT_SCENE.ROUND_EDIT || s_nextSene == NEXT_SCENE.RETURN_LIST) {
			Popup.StartIndicator ();

			//ラウンドデータ取得
			IDictionary roundData = new Hashtable();
			// Member number, device ID, competition seq, event seq and group ID together identify
			// the round on the server.
			roundData.Add("mem_no", OwnerData.MemberID);
			roundData.Add("device_id", Util.GetDeviceID());
			roundData.Add("compe_seq", s_strCompeSeq);
			roundData.Add("event_seq", s_strEventSeq);
			roundData.Add("group_id", s_strGroupId);
			// The three plain callbacks show the maintenance, network and timeout popups.
			// GetRoundSuccess parses the reply into RoundData, and Fail maps an HTTP status to a
			// message.
			API.GetRoundJson( this, roundData, Maintenance, NetworkDisable, Timeout, GetRoundSuccess, Fail );
		}
	}

	// Update is called once per frame
	private void Update ()
	{
		// While any popup is visible the input block is cleared every frame. This lets a button
		// that was pressed before a dialog work again once the dialog closes.
		if(Popup.IsView){
			ClearInputBlock();
		}
	}

	/// <summary>
	/// メンテナンスポップアップ
	/// </summary>
	private void Maintenance() {
		Popup.PopupMessageBox( "ただいまサーバーメンテナンス中です。" + System.Environment.NewLine +
		                      "ご不便をおかけいたしますが再開までもうしばらくお待ちください。", null );
	}

	/// <summary>
	/// 回線が遅延のポップアップ
	/// </summary>
	private void NetworkDisable() {
		Popup.PopupMessageBox( "通信エラーが発生しました。" + System.Environment.NewLine +
		                      "通信環境の良いところで再度アクセスしてください。", null );
	}

	/// <summary>
	/// タイムアウトポップアップ
	/// </summary>
	private void Timeout() {
		Popup.PopupMessageBox( "タイムアウトエラーが発生しました。" + System.Environment.NewLine +
		                      "通信環境の良いところで再度アクセスしてください。", null );
	}

	/// <summary>
	/// マップデータ取得成功時.
	/// </summary>
	/// <param name="www">Www.</param>
	private void GetGolfDataSuccess( WWW www ) {
		// The whole reply is logged key by key. A null value makes ToString throw
		// NullReferenceException, which is caught and logged as "null".
		Dictionary<string, object> gd = Json.Deserialize( www.text ) as Dictionary<string, object>;
		// This loop only logs; nothing is checked until the "result" test below.
		foreach ( string key in gd.Keys ) {
			try{
				Debug.Log ("[GetGolfData] " + key +" -> " + gd [key].ToString ());
			} catch( NullReferenceException ) {
				Debug.Log ("[GetGolfData] " + key +" -> null");
			}
		}

		// Each error check shows a popup and returns before anything is written to RoundData or
		// MapData, so a bad reply leaves the earlier course data as it was.
		if( !gd.ContainsKey( "result" ) ) {
			Debug.LogError( "GetGolfDataでresultが返ってないよ！" );
			Popup.PopupMessageBox( "サーバーから正しく値を取得できませんでした。" + System.Environment.NewLine +
			                      "何度も続くようであれば開発元に連絡してください。", null );
			return;
		}
		var result = -1;
		if( !int.TryParse( gd[ "result" ].ToString(), out result ) ) {
			Debug.LogError( "GetGolfDataでresultの変換に失敗したよ！[" + gd[ "result" ] + "]" );
			Popup.PopupMessageBox( "サーバーから正しく値を取得できませんでした。" + System.Environment.NewLine +
			                      "何度も続くようであれば開発元に連絡してください。", null );
			return;
		} else if( result != 0 ) {
			// Result 202 marks the user as non-billing and offers the paid-membership screen
			// instead of the map. Any other non-zero result shows the server's "message" text.
			if( result == 202 ) {
				//マップデータがまだ作成されてないときは、無料会員として扱う
				OwnerData.NonBillingFlg = true;
				Popup.PopupYesCancelBox( "この機能を使用するには有料会員登録が必要です。"+ System.Environment.NewLine +
				                        "有料会員登録についての説明を見ますか？", GoToMemberEntory, null );
				return;
			} else {
				Debug.LogError( "GetGolfDataでresultが0じゃなかったよ！[" + gd[ "result" ] + "]" );
				Popup.PopupMessageBox( gd[ "message" ].ToString(), null );
				return;
			}
		}

		//マップ情報利用形態を確認
		int registType = -1;
		// regist_type must parse as an integer from 0 to 3, or the map flow stops with the generic
		// server-error popup.
		if( !int.TryParse( gd[ "regist_type" ].ToString(), out registType ) ) {
			Debug.LogError( "GetGolfDataでregist_typeの変換に失敗したよ！[" + gd[ "regist_type" ] + "]" );
			Popup.PopupMessageBox( "サーバーから正しく値を取得できませんでした。" + System.Environment.NewLine +
			                      "何度も続くようであれば開発元に連絡してください。", null );
			return;
		}
		if( registType < 0 || registType > 3 ) {
			Debug.LogError( "GetGolfDataでregist_typeが範囲外！[" + gd[ "regist_type" ] + "]" );
			Popup.PopupMessageBox( "サーバーから正しく値を取得できませんでした。" + System.Environment.NewLine +
			                      "何度も続くようであれば開発元に連絡してください。", null );
			return;
		}
		// Masking with 2 keeps only the second bit. Values 0 and 1 become 0 and are treated as
		// non-billing, while 2 and 3 become 2 and go on to load the map.
		registType &= 2;
		if( registType == 0 ){
			OwnerData.NonBillingFlg = true;
			Popup.PopupYesCancelBox( "この機能を使用するには有料会員登録が必要です。"+ System.Environment.NewLine +
			                        "有料会員登録についての説明を見ますか？", GoToMemberEntory, null );
			return;
		}

		//各コースデータの反映
		List<System.Object> Courses = gd["course"] as List<System.Object>;
		// The 9-hole arrays are filled only for a course whose course_id matches the round's OUT
		// or IN ID. An unmatched half keeps zeros for par and hcp and nulls for dnc.
		int[] parOut = new int[9];
		int[] hcpOut = new int[9];
		string[] dncOut = new string[9];
		int[] parIn = new int[9];
		int[] hcpIn = new int[9];
		string[] dncIn = new string[9];
		// Every entry in "course" is scanned, and a later match overwrites an earlier one. When
		// OUT and IN share an ID, both halves are filled from the same row.
		foreach( object co in Courses ) {
			Dictionary<string, object> course = co as Dictionary<string, object>;
			if( course[ "course_id" ].ToString() == RoundData.OutCourseID ) {
				for( int i = 0; i < 9; i++ ) {
					parOut[i] = int.Parse( course[ "par" + ( i + 1 ).ToString() ].ToString() );
					hcpOut[i] = int.Parse( course[ "hcp" + ( i + 1 ).ToString() ].ToString() );
					dncOut[i] = course[ "dnc" + ( i + 1 ).ToString() ].ToString();
				}
			}
			if( course[ "course_id" ].ToString() == RoundData.InCourseID ) {
				for( int i = 0; i < 9; i++ ) {
					parIn[i] = int.Parse( course[ "par" + ( i + 1 ).ToString() ].ToString() );
					hcpIn[i] = int.Parse( course[ "hcp" + ( i + 1 ).ToString() ].ToString() );
					dncIn[i] = course[ "dnc" + ( i + 1 ).ToString() ].ToString();
				}
			}
		}

		// The OUT and IN halves are joined into 18-entry arrays: OUT holes go to indices 0–8 and
		// IN holes to 9–17.
		int[] par = new int[ parOut.Length + parIn.Length ];
		int[] hcp = new int[ hcpOut.Length + hcpIn.Length ];
		string[] dnc = new string[ dncOut.Length + dncIn.Length ];
		Array.Copy( parOut, par, parOut.Length );
		Array.Copy( parIn, 0, par, parOut.Length, parIn.Length );
		Array.Copy( hcpOut, hcp, hcpOut.Length );
		Array.Copy( hcpIn, 0, hcp, hcpOut.Length, hcpIn.Length );
		Array.Copy( dncOut, dnc, dncOut.Length );
		Array.Copy( dncIn, 0, dnc, dncOut.Length, dncIn.Length );
		RoundData.Par = par;
		RoundData.Hcp = hcp;
		RoundData.Dnc = dnc;

		//コースデータ取得
		String Green = string.Empty;
		// The tee is taken from the owner's slot in RoundData.MemberID, and if more than one slot
		// matches, the last one wins. If the owner is not listed, the tee stays empty, no row
		// matches and the yardages stay 0.
		for( int i = 0; i < RoundData.MemberID.Length; i++ ){
			if( RoundData.MemberID[i] == OwnerData.MemberID ){
				Green = RoundData.TeeID[i];
			}
		}
		// A yardage row must match the course ID, the owner's tee and the current greenID at once.
		int[] YdsOut = new int[9];
		int[] YdsIn = new int[9];
		List<System.Object> course_detail = gd[ "course_detail" ] as List<System.Object>;

		foreach(object co in course_detail) {
			Dictionary<string, object> course = co as Dictionary<string, object>;

			// OUT
			if( course[ "course_id" ].ToString() == RoundData.OutCourseID && course[ "tee_id" ].ToString() == Green && course[ "green_id" ].ToString() == greenID ) {
				// Yardages are read from keys "yds1" to "yds9". int.Parse throws on a missing or
				// non-numeric value.
				int i;
				for( i = 0; i < 9; i++ ) {
					YdsOut[i] = int.Parse( course[ "yds" + ( i + 1 ).ToString() ].ToString() );
				}
			}

			// IN
			if( course[ "course_id" ].ToString() == RoundData.InCourseID && course[ "tee_id" ].ToString() == Green && course[ "green_id" ].ToString() == greenID ) {
				int i;
				for( i = 0; i < 9; i++ ) {
					YdsIn[i] = int.Parse( course[ "yds" + ( i + 1 ).ToString() ].ToString() );
				}
			}
		}
		// Joined the same way as par: OUT yardages at 0–8, IN at 9–17.
		int[] YdsOutIn = new int[(YdsOut.Length)+(YdsIn.Length)];
		Array.Copy( YdsOut, YdsOutIn, YdsOut.Length );
		Array.Copy( YdsIn, 0, YdsOutIn, YdsOut.Length, YdsIn.Length );
		RoundData.Yds = YdsOutIn;

		// スタートホールの格納
		RoundScore.Hole = RoundData.StartHole;

		// Map and shot data are cleared before new map data is set. Note that the coordinate_no
		// check below can return after this reset, leaving the map empty.
		MapData.dataReset();
		ShotPosition.DataReset();

		// 標高テーブルNO.
		int tableNo;
		// coordinate_no selects the elevation table passed with the location list to
		// MapData.SetMapDispData.
		if( !int.TryParse( gd["coordinate_no"].ToString(), out tableNo ) ) {
			Popup.PopupMessageBox( "サーバーから正しく値を取得できませんでした。" + System.Environment.NewLine +
			                      "何度も続くようであれば開発元に連絡してください。", null );
			return;
		}

		List<System.Object> location = gd["location"] as List<System.Object>;
		MapData.SetMapDispData( tableNo, location );

		List<System.Object> locationDetail = gd["location_detail"] as List<System.Object>;
		MapData.SetMapPointData( locationDetail  );

		List<System.Object> file = gd["file"] as List<System.Object>;
		MapData.SetMapFileName( file );

		// The download starts only when MapData reports at least one map file. Otherwise a popup
		// says this course has no map data for map history.
		if(MapData.MaxMapFileNumber > 0) {
			MapDownloader.StartMapDataCheck( s_strLinksId );
		} else {
			Popup.PopupMessageBox("このゴルフ場はマップデータがないため、マップ履歴は使用できません。", null);
		}
	}
	
	/// <summary>
	/// 失敗時.
	/// </summary>
	/// <param name="www">Www.</param>
	private void Fail( WWW www ) {
		string message = string.Empty;
		try{
			// DeleteHistoryFail forwards here, so this mapping covers the delete request as well
			// as the fetches.
			if( www.responseHeaders.ContainsKey( "STATUS" ) ) {
				message = www.responseHeaders["STATUS"];
			}else{
				message = www.responseHeaders["NULL"];
			}
		}catch( Exception ){
			message = www.error;
		}
		Debug.Log( "InputRoundResponseCode:" + message );
		// The codes are found by substring and checked in order, so the first one found wins. For
		// example, "HTTP/1.1 401 Unauthorized" gives the authentication popup, and an unlisted
		// code such as 500 gives the generic network popup.
		if( message.Contains( "400" ) ) {
			// システムエラーポップアップ
			Popup.PopupMessageBox( "システムエラーです。",null );
		} else if( message.Contains( "401" ) ) {
			// 認証エラーポップアップ
			Popup.PopupMessageBox( "認証エラーです。",null );
		} else if( message.Contains( "404" ) ) {
			Popup.PopupMessageBox( "通信エラーが発生しました。" + System.Environment.NewLine +
			                      "通信環境の良いところで再度アクセスしてください。", null );
		} else if( message.Contains( "405" ) ) {
			// ngワードポップアップ
			Popup.PopupMessageBox( "NGワードです。",null );
		} else if( message.Contains( "406" ) ) {
			// データなしポップアップ
			Popup.PopupMessageBox( "データがありません。",null );
		} else {
			// エラーポップアップ
			Popup.PopupMessageBox( "通信エラーが発生しました。" + System.Environment.NewLine +
			                      "通信環境の良いところで再度アクセスしてください。", null );
		}
	}

	/// <summary>
	/// スコアの保持フラグを初期化
	/// </summary>
	private void ClearInputBlock() {
		m_inputBlockFlag = false;
	}

	/// <summary>
	/// 戻るボタンを押した時の処理
	/// </summary>
	public void OnClickReturnButton() {
		// The block lets only the first press through until ClearInputBlock runs again, from Start
		// or from Update while a popup is visible.
		if( m_inputBlockFlag == false ) {
			m_inputBlockFlag = true;
			// RETURN_LIST is recorded so that Start fetches the round again the next time this
			// scene loads.
			s_nextSene = NEXT_SCENE.RETURN_LIST;
			// DeleteHistorySuccess also calls this method from its error popups and returns
			// through the same path.
			Shutter.BackPrevScene("HistoryList");
		}
	}

	/// <summary>
	/// 履歴削除ボタンを押した時の処理
	/// </summary>
	public void OnClickDeleteButton() {
		// The block is set before the confirm dialog opens. Update then clears it while the dialog
		// is visible, so choosing cancel does not leave the buttons locked.
		if( m_inputBlockFlag == false ) {
			m_inputBlockFlag = true;
			s_nextSene = NEXT_SCENE.DELETE_HISTORY;
			// DeleteHistoryRound runs only on the positive choice; cancel passes null, so nothing
			// else happens.
			Popup.PopupYesCancelBox( "このラウンド履歴を削除します。"
			                        + System.Environment.NewLine
			                        + "よろしいですか？", DeleteHistoryRound,null);
		}
	}

	/// <summary>
	/// ラウンド履歴の削除を行います。
	/// </summary>
	private void DeleteHistoryRound() {
		// The delete request sends the competition seq with del_flg "1" and no event seq or group
		// ID, so it targets the whole competition record.
		Popup.StartIndicator();

		Debug.Log( "Delete compeSEQ:" + s_strCompeSeq );
		IDictionary deleteData = new Hashtable();
		deleteData.Add( "mem_no", OwnerData.MemberID );
		deleteData.Add( "device_id", Util.GetDeviceID() );
		deleteData.Add( "compe_seq",  s_strCompeSeq );
		// The request sets del_flg to "1" rather than sending a separate delete endpoint
		// parameter.
		deleteData.Add( "del_flg", "1" );
		API.DeleteHistory( this, deleteData, Maintenance, NetworkDisable, Timeout, DeleteHistorySuccess, DeleteHistoryFail );
	}

	/// <summary>
	/// ラウンド履歴削除失敗時です。
	/// </summary>
	private void DeleteHistoryFail ( WWW www ) {
		Fail ( www );
	}

	/// <summary>
	/// ラウンド履歴削除成功時です。
	/// </summary>
	private void DeleteHistorySuccess( WWW www ){
		// No logging loop runs here. The reply is checked for "result" right away.
		Dictionary<string, object> dhd = Json.Deserialize( www.text ) as Dictionary<string, object>;
		
		// Every error popup here passes OnClickReturnButton as its callback, so closing it still
		// returns to HistoryList. Update has cleared the block while the popup was shown, which
		// lets that call through.
		if( !dhd.ContainsKey( "result" ) ) {
			Debug.LogError( "DeleteHistoryでresultが返ってないよ！" );
			Popup.PopupMessageBox( "サーバーから正しく値を取得できませんでした。" + System.Environment.NewLine +
			                      "何度も続くようであれば開発元に連絡してください。", OnClickReturnButton );
			return;
		}
		var result = -1;
		if( !int.TryParse( dhd[ "result" ].ToString(), out result ) ) {
			Debug.LogError( "DeleteHistoryでresultの変換に失敗したよ！[" + dhd[ "result" ] + "]" );
			Popup.PopupMessageBox( "サーバーから正しく値を取得できませんでした。" + System.Environment.NewLine +
			                      "何度も続くようであれば開発元に連絡してください。", OnClickReturnButton );
			return;
		} else if( result != 0 ) {
			Debug.LogError( "DeleteHistoryでresultが0じゃなかったよ！[" + dhd[ "result" ] + "]" );
			Popup.PopupMessageBox( dhd[ "message" ].ToString() , OnClickReturnButton);
			return;
		}
		// Only result 0 reaches here, and the scene goes straight back to the history list.
		Shutter.BackPrevScene("HistoryList");
	}

	/// <summary>
	/// Statsボタンを押された時の処理
	/// </summary>
	private void OnClickStatsButton() {
		// Stats needs no server call. A non-billing user gets the membership prompt, and any other
		// user moves straight to HistoryRoundStats.
		if( m_inputBlockFlag == false ) {
			m_inputBlockFlag = true;
			s_nextSene = NEXT_SCENE.ROUND_STATS;
			// OwnerData.NonBillingFlg may have been set by an earlier result 202 or by regist_type
			// in one of the golf-data handlers.
			if( OwnerData.NonBillingFlg ){
				Popup.PopupYesCancelBox( "この機能を使用するには有料会員登録が必要です。"+ System.Environment.NewLine +
				                        "有料会員登録についての説明を見ますか？", GoToMemberEntory, null );
			} else {
				Shutter.GoNextScene("HistoryRoundStats");
			}
		}
	}

	/// <summary>
	/// 有料会員登録画面に移動する
	/// </summary>
	private void GoToMemberEntory() {
		// This runs from a popup's yes choice. Update clears the block while that popup is up, so
		// the check normally passes.
		if( m_inputBlockFlag == false ) {
			m_inputBlockFlag = true;
			Shutter.GoNextScene("MemberEntryiPhone");
		}
	}

	/// <summary>
	/// Mapボタンを押された時の処理
	/// </summary>
	private void OnClickMapButton() {
		// The map flow asks for golf course data and continues in GetGolfDataSuccess, which starts
		// the map download when map files exist.
		if( m_inputBlockFlag == false ) {
			m_inputBlockFlag = true;
			s_nextSene = NEXT_SCENE.MAP_HISTORY;
			if( OwnerData.NonBillingFlg ){
				//無料会員はマップ見れないよ！
				Popup.PopupYesCancelBox( "この機能を使用するには有料会員登録が必要です。"+ System.Environment.NewLine +
				                        "有料会員登録についての説明を見ますか？", GoToMemberEntory, null );
			} else {
				// MapDisp receives the course IDs minus one. For example, OUT ID 1 and IN ID 2
				// become 0 and 1.
				MapDisp.OutCourseNumber = s_outCourseId - 1;
				MapDisp.InCourseNumber = s_inCourseId - 1;
				
				//ゴルフ場データ取得
				Popup.StartIndicator();
				// This request uses GolfCourseData.GolfCourseID, which Start copied from the
				// static course ID.
				IDictionary roundData = new Hashtable();
				roundData.Add("mem_no", OwnerData.MemberID);
				roundData.Add("device_id", Util.GetDeviceID());
				roundData.Add("golf_course_id", GolfCourseData.GolfCourseID);
				// Map and shot data are cleared before the request, and GetGolfDataSuccess clears
				// them again before filling them.
				MapData.dataReset();
				ShotPosition.DataReset();
				// GetGolfDataSuccess reads RoundData.OutCourseID and InCourseID as they stand.
				// Unlike the card, leader board and edit handlers, it does not first copy them
				// from the static IDs.
				API.GetGolfData( this, roundData, Maintenance, NetworkDisable, Timeout, GetGolfDataSuccess, Fail );
			}
		}
	}

	/// <summary>
	/// スコアカードボタンを押した時の処理
	/// </summary>
	private void OnClickScoreButton() {
		// The score card flow chains two requests, score data and then golf data, before
		// GetGolfDataCardSuccess opens ScoreCard.
		if( m_inputBlockFlag == false ) {
			m_inputBlockFlag = true;
			s_nextSene = NEXT_SCENE.SCORE_CARD;

			Popup.StartIndicator ();
			IDictionary getScoreData = new Hashtable ();
			getScoreData.Add ("mem_no", OwnerData.MemberID);
			getScoreData.Add ("device_id", Util.GetDeviceID ());
			getScoreData.Add( "compe_seq", s_strCompeSeq );
			getScoreData.Add( "group_id", s_strGroupId );
			// hole_no 99 and ext_flg 1 are sent as fixed values; the same pair is used by the edit
			// flow.
			getScoreData.Add ("hole_no", 99);
			getScoreData.Add ("ext_flg", 1);
			// GetScoreSuccess fills the per-member score arrays and then asks for golf data.
			API.GetScoreJson (this, getScoreData, Maintenance, NetworkDisable, Timeout, GetScoreSuccess, Fail);
		}
	}

	/// <summary>
	/// スコア取得成功時
	/// </summary>
	private void GetScoreSuccess ( WWW www ) {
		// The logging walks up to three levels. A value is treated as a list or dictionary when
		// its ToString text contains "List" or "Dictionary", which matches the .NET generic type
		// names.
		Dictionary<string, object> gds = Json.Deserialize ( www.text ) as Dictionary<string, object>;
		foreach ( string key in gds.Keys ) {
			try{
				Debug.Log ("[GetScore] " + key +" -> " + gds [key].ToString ());
				// The nested logging is inside the same try, so a null deeper down also ends up in
				// the catch. That logs "null" for the whole top-level key.
				if( gds [key].ToString ().Contains ("List")) {
					foreach (object o in gds [key] as List<System.Object>) {
						var dic = o as Dictionary<string,object>;
						foreach (string key2 in dic.Keys) {
							Debug.Log ("[GetScore]["+key+"]" + key2 +" -> " + dic [key2].ToString ());
							if (dic [key2].ToString ().Contains ("Dictionary")) {
								var dic2 = dic [key2] as Dictionary<string,object>;
								foreach (string key3 in dic2.Keys) {
									Debug.Log ("[GetScore]["+key+"]["+key2+"]" + key3 +" -> " + dic2 [key3].ToString ());
								}
							} 
						}
					}
				}
			} catch ( NullReferenceException ) {
				Debug.Log ("[GetScore] " + key +" -> null");
			}
		}

		if ( !gds.ContainsKey( "result" ) ) {
			Debug.LogError ( "GetScoreでresultが返ってないよ！" );
			Popup.PopupMessageBox ( "サーバーから正しく値を取得できませんでした。" + System.Environment.NewLine +
														      "何度も続くようであれば開発元に連絡してください。", null );
			return;
		}
		
		var result = -1;
		if ( !int.TryParse ( gds[ "result" ].ToString(), out result ) ) {
			Debug.LogError ( "GetScoreでresultの変換に失敗したよ！[" + gds [ "result" ] + "]" );
			Popup.PopupMessageBox ( "サーバーから正しく値を取得できませんでした。" + System.Environment.NewLine +
															"何度も続くようであれば開発元に連絡してください。", null );
			return;
		}

		// Unlike the golf-data handlers, a non-zero result is not rejected here. Only a missing or
		// non-numeric result or a missing member_list stops the flow.
		if ( !gds.ContainsKey( "member_list" ) ) {
			Debug.LogError ( "GetScoreでmember_listが返ってないよ！" );
			Popup.PopupMessageBox ( "サーバーから正しく値を取得できませんでした。" + System.Environment.NewLine +
														      "何度も続くようであれば開発元に連絡してください。", null );
			return;
		}
		List<System.Object> members = gds[ "member_list" ] as List<System.Object>;
		// Slot i of the RoundData arrays takes the i-th member as sent by the server. The list
		// must not be longer than the RoundData arrays.
		for( int i = 0; i < members.Count; i++ ) {
			Dictionary<string, object> member = members[i] as Dictionary<string, object>;
			RoundData.MemberID[i]				= member["mem_no"].ToString();
			RoundData.NotMemberID[i]			= member["not_mem_no"].ToString();
			RoundData.MemberName[i]				= member["mem_name"].ToString();
			RoundData.TeeID[i]					= member["tee_id"].ToString();
			RoundData.CancelFlg[i]				= member["cancel_flg"].ToString();

			Dictionary<string, object> scoreList = member["score_list"] as Dictionary<string, object>;
			for( int j = 0; j < HOLE_MAX; j++ ) {
				Dictionary<string,object> memberScore = scoreList[ ( j + 1 ).ToString() ] as Dictionary<string , object>;
				RoundData.ScoreInputFlg[i, j]	= memberScore["score_flg"].ToString();
				RoundData.Score[i, j]			= int.Parse( memberScore["score"].ToString() );
				RoundData.Putt[i, j]			= int.Parse( memberScore["pat"].ToString() );
				RoundData.Point[i, j]			= int.Parse( memberScore["point"].ToString() );
				
				// The extra per-hole stats are stored only for the owner's row, in 18-entry arrays
				// with no player index.
				if( member["mem_no"].ToString() == OwnerData.MemberID ) {
					//スコアカードその他を取得（自分IDのみ）
					RoundData.FairClass[j]		= memberScore["fair_class"].ToString();
					RoundData.TeeOffClubClass[j]= memberScore["tee_off_club_class"].ToString();
					// Guard bunker and par-on count as true for any value other than "0". Sand
					// save counts only for exactly "1".
					RoundData.GuardBunkerFlg[j]	= memberScore["guard_bunker_flg"].ToString() != "0" ? true : false ;
					RoundData.PenaltyCount[j]	= int.Parse( memberScore["penalty_count"].ToString() );
					RoundData.OBCount[j]		= int.Parse( memberScore["ob_count"].ToString() );
					RoundData.DrYds[j]			= int.Parse( memberScore["dr_yds"].ToString() );
					RoundData.NearYds[j]		= int.Parse( memberScore["near_yds"].ToString() );
					RoundData.ParOnFlg[j]		= memberScore["par_on_flg"].ToString() != "0" ? true : false ;
                    RoundData.SandSaveFlg[j]    = memberScore["sand_save_flg"].ToString() == "1" ? true : false;
				}
			}
		}
		// Slots past the member count get an empty MemberID, so owner lookups skip them. Their
		// names, tees and scores are left as they were.
		for( int i = members.Count; i < RoundData.MemberID.Length; i++ ) {
			RoundData.MemberID[i]				= string.Empty;
		}

		// ScoreCard is told to come back to this scene.
		ScoreCard.PrevScene = "HistoryRound";
		RoundData.GroupID = s_strGroupId;

		//ゴルフ場データ取得
		IDictionary roundData = new Hashtable();
		roundData.Add("mem_no", OwnerData.MemberID);
		roundData.Add("device_id", Util.GetDeviceID());
		roundData.Add("golf_course_id", s_strLinksId);
		// The golf request chains to GetGolfDataCardSuccess, which needs the member tee IDs just
		// stored.
		API.GetGolfData( this, roundData, Maintenance, NetworkDisable, Timeout, GetGolfDataCardSuccess, Fail );
	}

	/// <summary>
	/// ゴルフ場データ取得成功時
	/// </summary>
	private void GetGolfDataCardSuccess( WWW www ) {
		//履歴にはsamplerp.txtのコースデータが入っていないので無理矢理代入
		RoundData.OutCourseID = s_outCourseId.ToString();
		// The course IDs are taken from the static properties rather than from the round reply, so
		// the par and yardage matching below uses this round's OUT and IN.
		RoundData.InCourseID = s_inCourseId.ToString();

		Dictionary<string, object> gd = Json.Deserialize( www.text ) as Dictionary<string, object>;
		foreach ( string key in gd.Keys ) {
			try{
				Debug.Log ("[GetGolfData] " + key +" -> " + gd [key].ToString ());
			} catch( NullReferenceException ) {
				Debug.Log ("[GetGolfData] " + key +" -> null");
			}
		}

		if( !gd.ContainsKey( "result" ) ) {
			Debug.LogError( "GetGolfDataでresultが返ってないよ！" );
			Popup.PopupMessageBox( "サーバーから正しく値を取得できませんでした。" + System.Environment.NewLine +
			                      "何度も続くようであれば開発元に連絡してください。", null );
			return;
		}
		var result = -1;
		if( !int.TryParse( gd[ "result" ].ToString(), out result ) ) {
			Debug.LogError( "GetGolfDataでresultの変換に失敗したよ！[" + gd[ "result" ] + "]" );
			Popup.PopupMessageBox( "サーバーから正しく値を取得できませんでした。" + System.Environment.NewLine +
			                      "何度も続くようであれば開発元に連絡してください。", null );
			return;
		} else if( result != 0 ) {
			Debug.LogError( "GetGolfDataでresultが0じゃなかったよ！[" + gd[ "result" ] + "]" );
			// Here result 202 only marks the user as non-billing and goes on to build the card.
			// Any other non-zero result stops with a popup.
			if( result == 202 ) {
				//マップデータがまだ作成されてないときは、無料会員として扱う
				OwnerData.NonBillingFlg = true;
			} else {
				Popup.PopupMessageBox( "サーバーから正しく値を取得できませんでした。" + System.Environment.NewLine +
				                      "何度も続くようであれば開発元に連絡してください。", null );
				return;
			}
		}

		//各コースデータの反映
		List<System.Object> Courses = gd["course"] as List<System.Object>;
		int[] parOut = new int[9];
		int[] hcpOut = new int[9];
		string[] dncOut = new string[9];
		int[] parIn = new int[9];
		int[] hcpIn = new int[9];
		string[] dncIn = new string[9];
		foreach( object co in Courses ) {
			Dictionary<string, object> course = co as Dictionary<string, object>;
			if( course[ "course_id" ].ToString() == RoundData.OutCourseID ) {
				for( int i = 0; i < 9; i++ ) {
					parOut[i] = int.Parse( course[ "par" + ( i + 1 ).ToString() ].ToString() );
					hcpOut[i] = int.Parse( course[ "hcp" + ( i + 1 ).ToString() ].ToString() );
					dncOut[i] = course[ "dnc" + ( i + 1 ).ToString() ].ToString();
				}
			}
			if( course[ "course_id" ].ToString() == RoundData.InCourseID ) {
				for( int i = 0; i < 9; i++ ) {
					parIn[i] = int.Parse( course[ "par" + ( i + 1 ).ToString() ].ToString() );
					hcpIn[i] = int.Parse( course[ "hcp" + ( i + 1 ).ToString() ].ToString() );
					dncIn[i] = course[ "dnc" + ( i + 1 ).ToString() ].ToString();
				}
			}
		}

		int[] par = new int[ parOut.Length + parIn.Length ];
		int[] hcp = new int[ hcpOut.Length + hcpIn.Length ];
		string[] dnc = new string[ dncOut.Length + dncIn.Length ];
		Array.Copy( parOut, par, parOut.Length );
		Array.Copy( parIn, 0, par, parOut.Length, parIn.Length );
		Array.Copy( hcpOut, hcp, hcpOut.Length );
		Array.Copy( hcpIn, 0, hcp, hcpOut.Length, hcpIn.Length );
		Array.Copy( dncOut, dnc, dncOut.Length );
		Array.Copy( dncIn, 0, dnc, dncOut.Length, dncIn.Length );
		RoundData.Par = par;
		RoundData.Hcp = hcp;
		RoundData.Dnc = dnc;

		//コースデータ取得
		String Green = string.Empty;
		// Same owner-tee lookup as in the map flow. The member IDs come from GetScoreSuccess,
		// which just ran.
		for( int i = 0; i < RoundData.MemberID.Length; i++ ){
			if( RoundData.MemberID[i] == OwnerData.MemberID ){
				Green = RoundData.TeeID[i];
			}
		}
		int[] YdsOut = new int[9];
		int[] YdsIn = new int[9];
		List<System.Object> course_detail = gd[ "course_detail" ] as List<System.Object>;

		foreach(object co in course_detail) {
			Dictionary<string, object> course = co as Dictionary<string, object>;

			// OUT
			if( course[ "course_id" ].ToString() == RoundData.OutCourseID && course[ "tee_id" ].ToString() == Green && course[ "green_id" ].ToString() == greenID ) {
				int i;
				for( i = 0; i < 9; i++ ) {
					YdsOut[i] = int.Parse( course[ "yds" + ( i + 1 ).ToString() ].ToString() );
				}
			}

			// IN
			if( course[ "course_id" ].ToString() == RoundData.InCourseID && course[ "tee_id" ].ToString() == Green && course[ "green_id" ].ToString() == greenID ) {
				int i;
				for( i = 0; i < 9; i++ ) {
					YdsIn[i] = int.Parse( course[ "yds" + ( i + 1 ).ToString() ].ToString() );
				}
			}
			// Every key of every course_detail row is logged, whether or not it matched.
			foreach( string key in course.Keys ) {
				Debug.Log ("[GetGolfData][course]" + key +" -> " + course [key]);
			}
		}
		int[] YdsOutIn = new int[(YdsOut.Length)+(YdsIn.Length)];
		Array.Copy( YdsOut, YdsOutIn, YdsOut.Length );
		Array.Copy( YdsIn, 0, YdsOutIn, YdsOut.Length, YdsIn.Length );
		RoundData.Yds = YdsOutIn;

		// スタートホールの格納
		RoundScore.Hole = RoundData.StartHole;

		//シーン切り替え
		Screen.orientation = ScreenOrientation.Landscape;
		// The score card opens in landscape; the orientation is set before the scene change.
		Shutter.ChangeScene("ScoreCard");
	}

	/// <summary>
	/// リーダーボードボタンを押した時の処理
	/// </summary>
	private void OnClickLeaderBoardButton() {
		if( m_inputBlockFlag == false ) {
			m_inputBlockFlag = true;
			// The leader board needs only golf data. The member tees used for yardage are whatever
			// RoundData already holds from earlier requests.
			s_nextSene = NEXT_SCENE.LEADER_BOARD;

			//ゴルフ場データ取得
			Popup.StartIndicator();
			IDictionary roundData = new Hashtable();
			roundData.Add("mem_no", OwnerData.MemberID);
			roundData.Add("device_id", Util.GetDeviceID());
			roundData.Add("golf_course_id", s_strLinksId);
			// GetGolfDataLeaderBoardSuccess fills par, handicap and yardage, then opens
			// HistoryLeaderBoard.
			API.GetGolfData( this, roundData, Maintenance, NetworkDisable, Timeout, GetGolfDataLeaderBoardSuccess, Fail );
		}
	}

	/// <summary>
	/// ゴルフ場データ取得成功時
	/// </summary>
	private void GetGolfDataLeaderBoardSuccess( WWW www ) {
		//履歴にはsamplerp.txtのコースデータが入っていないので無理矢理代入
		RoundData.OutCourseID = s_outCourseId.ToString();
		// As in the card handler, the static course IDs replace RoundData's before course rows are
		// matched.
		RoundData.InCourseID = s_inCourseId.ToString();

		Dictionary<string, object> gd = Json.Deserialize( www.text ) as Dictionary<string, object>;
		foreach ( string key in gd.Keys ) {
			try{
				Debug.Log ("[GetGolfData] " + key +" -> " + gd [key].ToString ());
			} catch( NullReferenceException ) {
				Debug.Log ("[GetGolfData] " + key +" -> null");
			}
		}

		if( !gd.ContainsKey( "result" ) ) {
			Debug.LogError( "GetGolfDataでresultが返ってないよ！" );
			Popup.PopupMessageBox( "サーバーから正しく値を取得できませんでした。" + System.Environment.NewLine +
			                      "何度も続くようであれば開発元に連絡してください。", null );
			return;
		}
		var result = -1;
		if( !int.TryParse( gd[ "result" ].ToString(), out result ) ) {
			Debug.LogError( "GetGolfDataでresultの変換に失敗したよ！[" + gd[ "result" ] + "]" );
			Popup.PopupMessageBox( "サーバーから正しく値を取得できませんでした。" + System.Environment.NewLine +
			                      "何度も続くようであれば開発元に連絡してください。", null );
			return;
		} else if( result != 0 ) {
			Debug.LogError( "GetGolfDataでresultが0じゃなかったよ！[" + gd[ "result" ] + "]" );
			// Result 202 marks the user as non-billing and still continues to the leader board.
			if( result == 202 ) {
				//マップデータがまだ作成されてないときは、無料会員として扱う
				OwnerData.NonBillingFlg = true;
			} else {
				Popup.PopupMessageBox( "サーバーから正しく値を取得できませんでした。" + System.Environment.NewLine +
				                      "何度も続くようであれば開発元に連絡してください。", null );
				return;
			}
		}

		//各コースデータの反映
		List<System.Object> Courses = gd["course"] as List<System.Object>;
		int[] parOut = new int[9];
		int[] hcpOut = new int[9];
		string[] dncOut = new string[9];
		int[] parIn = new int[9];
		int[] hcpIn = new int[9];
		string[] dncIn = new string[9];
		foreach( object co in Courses ) {
			Dictionary<string, object> course = co as Dictionary<string, object>;
			if( course[ "course_id" ].ToString() == RoundData.OutCourseID ) {
				for( int i = 0; i < 9; i++ ) {
					parOut[i] = int.Parse( course[ "par" + ( i + 1 ).ToString() ].ToString() );
					hcpOut[i] = int.Parse( course[ "hcp" + ( i + 1 ).ToString() ].ToString() );
					dncOut[i] = course[ "dnc" + ( i + 1 ).ToString() ].ToString();
				}
			}
			if( course[ "course_id" ].ToString() == RoundData.InCourseID ) {
				for( int i = 0; i < 9; i++ ) {
					parIn[i] = int.Parse( course[ "par" + ( i + 1 ).ToString() ].ToString() );
					hcpIn[i] = int.Parse( course[ "hcp" + ( i + 1 ).ToString() ].ToString() );
					dncIn[i] = course[ "dnc" + ( i + 1 ).ToString() ].ToString();
				}
			}
		}

		int[] par = new int[ parOut.Length + parIn.Length ];
		int[] hcp = new int[ hcpOut.Length + hcpIn.Length ];
		string[] dnc = new string[ dncOut.Length + dncIn.Length ];
		Array.Copy( parOut, par, parOut.Length );
		Array.Copy( parIn, 0, par, parOut.Length, parIn.Length );
		Array.Copy( hcpOut, hcp, hcpOut.Length );
		Array.Copy( hcpIn, 0, hcp, hcpOut.Length, hcpIn.Length );
		Array.Copy( dncOut, dnc, dncOut.Length );
		Array.Copy( dncIn, 0, dnc, dncOut.Length, dncIn.Length );
		RoundData.Par = par;
		RoundData.Hcp = hcp;
		RoundData.Dnc = dnc;

		//コースデータ取得
		String Green = string.Empty;
		for( int i = 0; i < RoundData.MemberID.Length; i++ ){
			if( RoundData.MemberID[i] == OwnerData.MemberID ){
				Green = RoundData.TeeID[i];
			}
		}
		int[] YdsOut = new int[9];
		int[] YdsIn = new int[9];
		List<System.Object> course_detail = gd[ "course_detail" ] as List<System.Object>;

		foreach(object co in course_detail) {
			Dictionary<string, object> course = co as Dictionary<string, object>;

			// OUT
			if( course[ "course_id" ].ToString() == RoundData.OutCourseID && course[ "tee_id" ].ToString() == Green && course[ "green_id" ].ToString() == greenID ) {
				int i;
				for( i = 0; i < 9; i++ ) {
					YdsOut[i] = int.Parse( course[ "yds" + ( i + 1 ).ToString() ].ToString() );
				}
			}

			// IN
			if( course[ "course_id" ].ToString() == RoundData.InCourseID && course[ "tee_id" ].ToString() == Green && course[ "green_id" ].ToString() == greenID ) {
				int i;
				for( i = 0; i < 9; i++ ) {
					YdsIn[i] = int.Parse( course[ "yds" + ( i + 1 ).ToString() ].ToString() );
				}
			}
			foreach( string key in course.Keys ) {
				Debug.Log ("[GetGolfData][course]" + key +" -> " + course [key]);
			}
		}
		int[] YdsOutIn = new int[(YdsOut.Length)+(YdsIn.Length)];
		Array.Copy( YdsOut, YdsOutIn, YdsOut.Length );
		Array.Copy( YdsIn, 0, YdsOutIn, YdsOut.Length, YdsIn.Length );
		RoundData.Yds = YdsOutIn;

		// スタートホールの格納
		RoundScore.Hole = RoundData.StartHole;

		RoundData.DrNearList = RoundData.DrNearList;

		//シーン切り替え
		Shutter.GoNextScene("HistoryLeaderBoard");
	}

	/// <summary>
	/// ラウンド情報編集ボタンを押した時の処理
	/// </summary>
	private void OnClickRoundEditButton(){
		if( m_inputBlockFlag == false ) {
			m_inputBlockFlag = true;
			s_nextSene = NEXT_SCENE.ROUND_EDIT;

			//スコア情報取得
			Popup.StartIndicator ();
			// The competition, event and mode are copied into RoundData before the request so the
			// edit screen can read them.
			RoundData.CompeSeq = s_strCompeSeq;
			RoundData.EventSeq = s_strEventSeq;
			RoundData.EventMode = s_eventMode;
			IDictionary getScoreData = new Hashtable ();
			getScoreData.Add ("mem_no", OwnerData.MemberID);
			getScoreData.Add ("device_id", Util.GetDeviceID ());
			getScoreData.Add( "compe_seq", s_strCompeSeq );
			getScoreData.Add( "group_id", s_strGroupId );
			getScoreData.Add ("hole_no", 99);
			getScoreData.Add ("ext_flg", 1);
			// GetScoreEditSuccess stores all members' scores and then chains to
			// GetGolfDataEditSuccess.
			API.GetScoreJson (this, getScoreData, Maintenance, NetworkDisable, Timeout, GetScoreEditSuccess, Fail);
		}
	}
	
	/// <summary>
	/// ゴルフ場データ取得成功時
	/// </summary>
	private void GetGolfDataEditSuccess( WWW www ) {
		//履歴にはsamplerp.txtのコースデータが入っていないので無理矢理代入
		RoundData.OutCourseID = s_outCourseId.ToString();
		// The static OUT and IN IDs become RoundData's before course rows are matched, as in the
		// other golf-data handlers.
		RoundData.InCourseID = s_inCourseId.ToString();
		
		Dictionary<string, object> gd = Json.Deserialize( www.text ) as Dictionary<string, object>;
		foreach ( string key in gd.Keys ) {
			try{
				Debug.Log ("[GetGolfData] " + key +" -> " + gd [key].ToString ());
			} catch( NullReferenceException ) {
				Debug.Log ("[GetGolfData] " + key +" -> null");
			}
		}
		
		if( !gd.ContainsKey( "result" ) ) {
			Debug.LogError( "GetGolfDataでresultが返ってないよ！" );
			Popup.PopupMessageBox( "サーバーから正しく値を取得できませんでした。" + System.Environment.NewLine +
			                      "何度も続くようであれば開発元に連絡してください。", null );
			return;
		}
		var result = -1;
		if( !int.TryParse( gd[ "result" ].ToString(), out result ) ) {
			Debug.LogError( "GetGolfDataでresultの変換に失敗したよ！[" + gd[ "result" ] + "]" );
			Popup.PopupMessageBox( "サーバーから正しく値を取得できませんでした。" + System.Environment.NewLine +
			                      "何度も続くようであれば開発元に連絡してください。", null );
			return;
		} else if( result != 0 ) {
			Debug.LogError( "GetGolfDataでresultが0じゃなかったよ！[" + gd[ "result" ] + "]" );
			// Result 202 marks the user as non-billing but still goes on to load course and map
			// data for editing.
			if( result == 202 ) {
				//マップデータがまだ作成されてないときは、無料会員として扱う
				OwnerData.NonBillingFlg = true;
			} else {
				Popup.PopupMessageBox( "サーバーから正しく値を取得できませんでした。" + System.Environment.NewLine +
				                      "何度も続くようであれば開発元に連絡してください。", null );
				return;
			}
		}
		
		//各コースデータの反映
		List<System.Object> Courses = gd["course"] as List<System.Object>;
		int[] parOut = new int[9];
		int[] hcpOut = new int[9];
		string[] dncOut = new string[9];
		int[] parIn = new int[9];
		int[] hcpIn = new int[9];
		string[] dncIn = new string[9];
		foreach( object co in Courses ) {
			Dictionary<string, object> course = co as Dictionary<string, object>;
			if( course[ "course_id" ].ToString() == RoundData.OutCourseID ) {
				for( int i = 0; i < 9; i++ ) {
					parOut[i] = int.Parse( course[ "par" + ( i + 1 ).ToString() ].ToString() );
					hcpOut[i] = int.Parse( course[ "hcp" + ( i + 1 ).ToString() ].ToString() );
					dncOut[i] = course[ "dnc" + ( i + 1 ).ToString() ].ToString();
				}
			}
			if( course[ "course_id" ].ToString() == RoundData.InCourseID ) {
				for( int i = 0; i < 9; i++ ) {
					parIn[i] = int.Parse( course[ "par" + ( i + 1 ).ToString() ].ToString() );
					hcpIn[i] = int.Parse( course[ "hcp" + ( i + 1 ).ToString() ].ToString() );
					dncIn[i] = course[ "dnc" + ( i + 1 ).ToString() ].ToString();
				}
			}
		}
		
		int[] par = new int[ parOut.Length + parIn.Length ];
		int[] hcp = new int[ hcpOut.Length + hcpIn.Length ];
		string[] dnc = new string[ dncOut.Length + dncIn.Length ];
		Array.Copy( parOut, par, parOut.Length );
		Array.Copy( parIn, 0, par, parOut.Length, parIn.Length );
		Array.Copy( hcpOut, hcp, hcpOut.Length );
		Array.Copy( hcpIn, 0, hcp, hcpOut.Length, hcpIn.Length );
		Array.Copy( dncOut, dnc, dncOut.Length );
		Array.Copy( dncIn, 0, dnc, dncOut.Length, dncIn.Length );
		RoundData.Par = par;
		RoundData.Hcp = hcp;
		RoundData.Dnc = dnc;
		
		//コースデータ取得
		String Green = string.Empty;
		for( int i = 0; i < RoundData.MemberID.Length; i++ ){
			if( RoundData.MemberID[i] == OwnerData.MemberID ){
				Green = RoundData.TeeID[i];
			}
		}
		int[] YdsOut = new int[9];
		int[] YdsIn = new int[9];
		List<System.Object> course_detail = gd[ "course_detail" ] as List<System.Object>;
		
		//ラウンド修正のDR、Near表示のためにコースデータを保存
		RoundData.CourseDetail = new List<object>();

		foreach(object co in course_detail) {
			Dictionary<string, object> course = co as Dictionary<string, object>;
			
			// Every course_detail row is kept, matched or not, so the edit screen can show DR and
			// Near for any course. The list is recreated on each call, which drops rows from a
			// previous load.
			RoundData.CourseDetail.Add( course );
			
			// OUT
			if( course[ "course_id" ].ToString() == RoundData.OutCourseID && course[ "tee_id" ].ToString() == Green && course[ "green_id" ].ToString() == greenID ) {
				int i;
				for( i = 0; i < 9; i++ ) {
					YdsOut[i] = int.Parse( course[ "yds" + ( i + 1 ).ToString() ].ToString() );
				}
			}
			
			// IN
			if( course[ "course_id" ].ToString() == RoundData.InCourseID && course[ "tee_id" ].ToString() == Green && course[ "green_id" ].ToString() == greenID ) {
				int i;
				for( i = 0; i < 9; i++ ) {
					YdsIn[i] = int.Parse( course[ "yds" + ( i + 1 ).ToString() ].ToString() );
				}
			}
			foreach( string key in course.Keys ) {
				Debug.Log ("[GetGolfData][course]" + key +" -> " + course [key]);
			}
		}
		int[] YdsOutIn = new int[(YdsOut.Length)+(YdsIn.Length)];
		Array.Copy( YdsOut, YdsOutIn, YdsOut.Length );
		Array.Copy( YdsIn, 0, YdsOutIn, YdsOut.Length, YdsIn.Length );
		RoundData.Yds = YdsOutIn;
		
		// スタートホールの格納
		RoundScore.Hole = RoundData.StartHole;

		RoundData.DrNearList = RoundData.DrNearList;

		// Map and shot data are cleared here before being refilled. A failed coordinate_no parse
		// returns after the course data was stored but before any map data is set.
		MapData.dataReset();
		ShotPosition.DataReset();
		// 標高テーブルNO.
		int tableNo;
		if( !int.TryParse( gd["coordinate_no"].ToString(), out tableNo ) ) {
			Popup.PopupMessageBox( "サーバーから正しく値を取得できませんでした。" + System.Environment.NewLine +
			                      "何度も続くようであれば開発元に連絡してください。", null );
			return;
		}
		
		List<System.Object> location = gd["location"] as List<System.Object>;
		MapData.SetMapDispData( tableNo, location );
		
		List<System.Object> locationDetail = gd["location_detail"] as List<System.Object>;
		MapData.SetMapPointData( locationDetail  );
		
		List<System.Object> file = gd["file"] as List<System.Object>;
		MapData.SetMapFileName( file );

		// Unlike the map flow, this handler also stores the "advice" list. It then starts the map
		// download without checking the map file count.
		List<System.Object> advice = gd["advice"] as List<System.Object>;
		MapData.SetAdvice(advice);
		//シーン切り替え
		MapDownloader.StartMapDataCheck( GolfCourseData.GolfCourseID );
	}

	/// <summary>
	/// ラウンド進行状況取得成功時
	/// </summary>
	private void GetRoundSuccess ( WWW www ) {
		// GetRoundSuccess is reached only from Start. It loads weather, course, start hole, green
		// and DR/Near data into RoundData for the later flows.
		Dictionary<string, object> grd = Json.Deserialize ( www.text ) as Dictionary<string, object>;
		foreach ( string key in grd.Keys ) {
			try{
				Debug.Log ("[GetRound] " + key +" -> " + grd [key].ToString ());
			} catch( NullReferenceException ) {
				Debug.Log ("[GetRound] " + key +" -> null");
			}
		}
		if ( !grd.ContainsKey( "result" ) ) {
			Debug.LogError ( "DataSuccessionでresultが返ってないよ！" );
			// 通信失敗ポップアップ
			Popup.PopupMessageBox ( "サーバーから正しく値を取得できませんでした。" + System.Environment.NewLine +
			                       "何度も続くようであれば開発元に連絡してください。",null );
			return;
		}
		
		var result = -1;
		if ( !int.TryParse ( grd[ "result" ].ToString(), out result ) ) {
			Debug.LogError ( "DataSuccessionでresultの変換に失敗したよ！[" + grd [ "result" ] + "]" );
			// 通信失敗ポップアップ
			Popup.PopupMessageBox ( "サーバーから正しく値を取得できませんでした。" + System.Environment.NewLine +
			                       "何度も続くようであれば開発元に連絡してください。",null );
			return;
		} else if( result != 0 ) {
			// Result 202 marks the user as non-billing but still loads the round information. Any
			// other non-zero result stops before GetInfoColumn, and the indicator is not stopped
			// here.
			if( result == 202 ) {
				//マップデータがまだ作成されてないときは、無料会員と扱う
				OwnerData.NonBillingFlg = true;
			} else {
				Debug.LogError ( "DataSuccessionでresultが0じゃなかったよ！[" + grd [ "result" ] + "]" );
				// 通信失敗ポップアップ
				Popup.PopupMessageBox ( "サーバーから正しく値を取得できませんでした。" + System.Environment.NewLine +
				                       "何度も続くようであれば開発元に連絡してください。",null );
				return;
			}
		}
		
		// Round details are stored before the indicator is stopped.
		GetInfoColumn (grd);
		Popup.StopIndicator ();
	}

	/// <summary>
	/// お天気列取得
	/// </summary>
	/// <param name="resData">Res data.</param>
	private void GetInfoColumn( Dictionary<string, object> resData ) {

		//ゴルフ場情報から風と天気を格納
		RoundData.WeatherClass = int.Parse( resData[ "weather_class" ].ToString() ) - 1;
		// Weather and wind classes are stored one lower than the server's value; for example 1
		// becomes 0.
		RoundData.WindClass = int.Parse( resData[ "wind_class" ].ToString() ) - 1;
		
		//CompeSEQ、GroupIDを格納
		RoundData.CompeSeq = s_strCompeSeq;
		RoundData.GroupID = s_strGroupId;

		//ゴルフ場情報から枠情報を格納
		RoundData.OutCourseID = resData["out_course_id"].ToString();
		RoundData.InCourseID = resData["in_course_id"].ToString();
		// start_hole is shifted by one, so a server value of 10 is stored as 9. The golf-data
		// handlers copy that value into RoundScore.Hole.
		RoundData.StartHole = int.Parse( resData["start_hole"].ToString() )-1;
		//ゴルフ場情報からGreenIDを格納
		RoundData.PlayDate = resData["play_date"].ToString();
		// The class field greenID is updated along with RoundData. Yardage lookups in any later
		// golf-data handler then use this round's green.
		RoundData.GreenID = greenID = resData["green_id"].ToString();	//引数のリンク情報にグリーンIDはふくまれていないので
		//ゴルフ場情報からラウンド名、パス、記録ユーザの格納
		RoundData.RoundName = resData["event_name"].ToString();
		RoundData.RoundPass = resData["event_pass"].ToString();

		//ラウンド更新を追加
		RoundData.Info		= resData["info"].ToString();

		//コンペのメンバーを保持
		string[] wkArrMemberName = new string[4];

		// 一緒にプレイヤー取得
		List<System.Object> wk_Group = resData[ "group_list" ] as List<System.Object>;
		// Only the group entry whose competition seq and group ID both match is read, and the loop
		// stops at the first match.
		foreach( Dictionary<string, object> entry in wk_Group ) {
			if( entry["compe_seq"].ToString() == RoundData.CompeSeq &&
				entry["group_id"].ToString() == RoundData.GroupID ) {
				List<System.Object> wk_MemberList = entry[ "member_list" ] as List<System.Object>;
				// Names go into a fixed array of 4, one per position in the member list.
				for( int i = 0; i < wk_MemberList.Count; i++ ) {
					wkArrMemberName[i]				= ((Dictionary<string, object>)wk_MemberList[i])["mem_name"].ToString();
				}
				break;
			}
		}
		
		//DRとNear情報を取得
		Dictionary<string, string>[] Courses = DBUtil.GetCourseList(GolfCourseData.GolfCourseID);
		Dictionary<string, object> Drnears = resData["drnear_list"] as Dictionary<string, object>;
		// The DR/Near table has one row per course in the local DB list for this golf course, with
		// 9 columns per row.
		int nCourseNum = Courses.Length;
		// A new table replaces the old one, so rows for courses missing from drnear_list stay
		// null. For example, with 3 local courses and 2 entries in drnear_list, one row is all
		// null.
		RoundData.DrNearList = new string[nCourseNum,9];
		
		for (int i=0; i < RoundData.DrNearList.GetLength(0); i++) {
			string strCourseId = Courses[i]["course_id"];
			
			// Rows follow the local course order, not the server's; each column j takes the value
			// under key j+1.
			if (Drnears.ContainsKey(strCourseId)) {
				Dictionary<string, object> drNear = Drnears[strCourseId] as Dictionary<string, object>;
				for (int j = 0; j < RoundData.DrNearList.GetLength(1); j++) {
					RoundData.DrNearList[i, j] = drNear[(j + 1).ToString()].ToString();
				}
			}
		}
	}

	/// <summary>
	/// スコア取得成功時（編集用）
	/// </summary>
	private void GetScoreEditSuccess ( WWW www ) {
		
		Dictionary<string, object> gds = Json.Deserialize ( www.text ) as Dictionary<string, object>;
		foreach ( string key in gds.Keys ) {
			try{
				Debug.Log ("[GetScore] " + key +" -> " + gds [key].ToString ());
				if( gds [key].ToString ().Contains ("List")) {
					foreach (object o in gds [key] as List<System.Object>) {
						var dic = o as Dictionary<string,object>;
						foreach (string key2 in dic.Keys) {
							Debug.Log ("[GetScore]["+key+"]" + key2 +" -> " + dic [key2].ToString ());
							if (dic [key2].ToString ().Contains ("Dictionary")) {
								var dic2 = dic [key2] as Dictionary<string,object>;
								foreach (string key3 in dic2.Keys) {
									Debug.Log ("[GetScore]["+key+"]["+key2+"]" + key3 +" -> " + dic2 [key3].ToString ());
								}
							} 
						}
					}
				}
			} catch ( NullReferenceException ) {
				Debug.Log ("[GetScore] " + key +" -> null");
			}
		}
		
		if ( !gds.ContainsKey( "result" ) ) {
			Debug.LogError ( "GetScoreでresultが返ってないよ！" );
			Popup.PopupMessageBox ( "サーバーから正しく値を取得できませんでした。" + System.Environment.NewLine +
			                       "何度も続くようであれば開発元に連絡してください。", null );
			return;
		}
		
		var result = -1;
		if ( !int.TryParse ( gds[ "result" ].ToString(), out result ) ) {
			Debug.LogError ( "GetScoreでresultの変換に失敗したよ！[" + gds [ "result" ] + "]" );
			Popup.PopupMessageBox ( "サーバーから正しく値を取得できませんでした。" + System.Environment.NewLine +
			                       "何度も続くようであれば開発元に連絡してください。", null );
			return;
		}
		
		if ( !gds.ContainsKey( "member_list" ) ) {
			Debug.LogError ( "GetScoreでmember_listが返ってないよ！" );
			Popup.PopupMessageBox ( "サーバーから正しく値を取得できませんでした。" + System.Environment.NewLine +
			                       "何度も続くようであれば開発元に連絡してください。", null );
			return;
		}
		List<System.Object> members = gds[ "member_list" ] as List<System.Object>;
		// Unlike GetScoreSuccess, every slot is written. Slots past the member count are fully
		// reset, so no earlier round's players survive into the edit screen.
		for( int i = 0; i < RoundData.MemberID.Length; i++ ) {
			if( i >= members.Count ) {
				RoundData.MemberID[i]				= string.Empty;
				RoundData.NotMemberID[i]			= string.Empty;
				RoundData.MemberName[i]				= string.Empty;
				RoundData.TeeID[i]					= string.Empty;
				RoundData.CancelFlg[i]				= string.Empty;
				for( int j = 0; j < HOLE_MAX; j++ ) {
					RoundData.ScoreInputFlg[i, j]	= string.Empty;
					RoundData.Score[i, j]			= 0;
					// Unused slots get fixed fill values: score 0, putt -10 and point -1000.
					RoundData.Putt[i, j]			= -10;
					RoundData.Point[i, j]			= -1000;
				}
			} else {
				Dictionary<string, object> member = members[i] as Dictionary<string, object>;
				RoundData.MemberID[i]				= member["mem_no"].ToString();
				RoundData.NotMemberID[i]			= member["not_mem_no"].ToString();
				RoundData.MemberName[i]				= member["mem_name"].ToString();
				RoundData.TeeID[i]					= member["tee_id"].ToString();
				RoundData.CancelFlg[i]				= member["cancel_flg"].ToString();
				
				Dictionary<string, object> scoreList = member["score_list"] as Dictionary<string, object>;
				for( int j = 0; j < HOLE_MAX; j++ ) {
					Dictionary<string,object> memberScore = scoreList[ ( j + 1 ).ToString() ] as Dictionary<string , object>;
					RoundData.ScoreInputFlg[i, j]	= memberScore["score_flg"].ToString();
					RoundData.Score[i, j]			= int.Parse( memberScore["score"].ToString() );
					RoundData.Putt[i, j]			= int.Parse( memberScore["pat"].ToString() );
					RoundData.Point[i, j]			= int.Parse( memberScore["point"].ToString() );
					
					// The owner's per-hole stats are stored as in GetScoreSuccess, with the same
					// true rules for the bunker, par-on and sand-save flags.
					if( member["mem_no"].ToString() == OwnerData.MemberID ) {
						//スコアカードその他を取得（自分IDのみ）
						RoundData.FairClass[j]		= memberScore["fair_class"].ToString();
						RoundData.TeeOffClubClass[j]= memberScore["tee_off_club_class"].ToString();
						RoundData.GuardBunkerFlg[j]	= memberScore["guard_bunker_flg"].ToString() != "0" ? true : false ;
						RoundData.PenaltyCount[j]	= int.Parse( memberScore["penalty_count"].ToString() );
						RoundData.OBCount[j]		= int.Parse( memberScore["ob_count"].ToString() );
						RoundData.DrYds[j]			= int.Parse( memberScore["dr_yds"].ToString() );
						RoundData.NearYds[j]		= int.Parse( memberScore["near_yds"].ToString() );
						RoundData.ParOnFlg[j]		= memberScore["par_on_flg"].ToString() != "0" ? true : false ;
						RoundData.SandSaveFlg[j]    = memberScore["sand_save_flg"].ToString() == "1" ? true : false;
					}
				}
			}
		}
		//スコア情報取得後
		//ゴルフ場データ取得
		IDictionary roundData = new Hashtable();
		roundData.Add("mem_no", OwnerData.MemberID);
		roundData.Add("device_id", Util.GetDeviceID());
		roundData.Add("golf_course_id", s_strLinksId);
		// The golf-data request is sent only after all member slots and tee IDs are written,
		// because GetGolfDataEditSuccess looks up the owner's tee from them.
		API.GetGolfData( this, roundData, Maintenance, NetworkDisable, Timeout, GetGolfDataEditSuccess, Fail );
		
		// The group ID is stored right after the request is sent, and the edit flow relies on it.
		RoundData.GroupID = s_strGroupId; //GroupIDをSCにわたしておく
	}

	/// <summary>
	/// 記録メモボタンを押された時の処理
	/// </summary>
	private void OnClickMemoButton() {
		// The memo flow needs no request. A non-billing user gets the membership prompt, and any
		// other user goes to RoundMemo.
		if( m_inputBlockFlag == false ) {
			m_inputBlockFlag = true;
			s_nextSene = NEXT_SCENE.ROUND_MEMO;
			if( OwnerData.NonBillingFlg ){
				//無料会員は記録が見れないよ！
				Popup.PopupYesCancelBox( "この機能を使用するには有料会員登録が必要です。"+ System.Environment.NewLine +
				                        "有料会員登録についての説明を見ますか？", GoToMemberEntory, null );
			} else {
				// ROUND_MEMO has already been recorded as the next scene, so Start will not
				// re-fetch the round when this scene loads again.
				Shutter.GoNextScene("RoundMemo");
			}
		}
	}
}
