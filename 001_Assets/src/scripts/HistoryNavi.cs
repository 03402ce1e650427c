/*
 * Shows one hole's recorded statistics from a past round. On start it fills the course header,
 * caches the scene's text objects and requests the round's scores from the server. The success
 * callback copies every member's per-hole scores and the owner's per-hole stats into RoundData,
 * then draws the current hole. Each frame it redraws when RoundScore.Hole differs from the last
 * drawn hole, and it turns a horizontal drag in a fixed screen band into a HoleMapChange call on
 * the MapDisp attached to the same object. Request failures go to callbacks that each show a popup
 * message.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;

public class HistoryNavi : MonoBehaviour {

	private const int	PLAYER_MAX = 4;
	private const int	HOLE_MAX = 18;
	private const int	DEFAULT_SCREEN_X = 640;
	private const int	DEFAULT_SCREEN_Y = 1136;
	/// <summary>
	/// True from a press inside the hole-select band until a swipe completes or the button is
	/// released, so each press fires at most one hole change.
	/// </summary>
	private bool		m_touchHoleSelect = false;
	/// <summary>
	/// X of the press in the 640x1136 reference space; Update subtracts it from the current X to
	/// measure the swipe distance.
	/// </summary>
	private double		m_MouseDownPointX = 0.0f;
	private MapDisp		m_map;
	private Text		m_drivingText;
	private Text		m_scoreText;
	private Text		m_puttText;
	private Text		m_teeShotText;
	private Text		m_fairwayText;
	private Text		m_parOnText;
	private Text		m_sandSaveText;
	private Text		m_penaltyText;
	private Text		m_ObText;
	private GameObject	m_scoreImage;
	/// <summary>
	/// Hole last drawn by SetData; Update compares it with RoundScore.Hole so the texts are rebuilt
	/// only when the hole changes.
	/// </summary>
	private int			m_holeNum;
	/// <summary>
	/// Score background colors; SetData picks one of them from the score's distance to par.
	/// </summary>
	private Color		m_colorW = new Color32( 255,255,255,255 );
	private Color		m_colorR = new Color32( 255,0,0,255 );
	private Color		m_colorY = new Color32( 255,192,0,255 );
	private Color		m_colorG = new Color32( 0,176,80,255 );
	private Color		m_colorC = new Color32( 0,176,240,255 );
	private Color		m_colorB = new Color32( 0,112,192,255 );
	private Color		m_colorD = new Color32( 0,32,96,255 );

	// Use this for initialization
	void Start() {
		//----- マップ表示コンポーネント取得 -----
		m_map = gameObject.GetComponent<MapDisp>();
		//----- ゴルフ場名表示 -----
		GameObject linksText = GameObject.Find( "Links_Text" );
		linksText.GetComponent<Text>().text = Util.FitString( HistoryRound.strLinksName, linksText.transform );
		//----- コース名表示 -----
		GameObject courseText = GameObject.Find( "Course_Text" );
		courseText.GetComponent<Text>().text = Util.FitString( HistoryRound.strCourseName, courseText.transform );
		//----- 表示テキストの取得 -----
		m_drivingText = GameObject.Find( "Driving_Text" ).GetComponent<Text>();
		m_scoreText = GameObject.Find( "Score_Text" ).GetComponent<Text>();
		m_puttText = GameObject.Find( "Putt_Text" ).GetComponent<Text>();
		m_teeShotText = GameObject.Find( "TeeShot_Text" ).GetComponent<Text>();
		m_fairwayText = GameObject.Find( "Fairway_Text" ).GetComponent<Text>();
		m_parOnText = GameObject.Find( "ParOn_Text" ).GetComponent<Text>();
		m_sandSaveText = GameObject.Find( "SandSave_Text" ).GetComponent<Text>();
		m_penaltyText = GameObject.Find( "Penalty_Text" ).GetComponent<Text>();
		m_ObText = GameObject.Find( "OB_Text" ).GetComponent<Text>();
		m_scoreImage = GameObject.Find( "Score_Base" );
		//----- ホール番号取得 -----
		m_holeNum = RoundScore.Hole;
		//----- サーバーからスコアを取得 -----
		IDictionary param;
		// The request carries the owner's member number, the device ID and the competition and
		// group chosen on the history screen. Results arrive later through the callbacks passed to
		// API.GetScoreJson, so Start itself draws no hole data.
		Hashtable hash = new Hashtable();
		hash.Add( "mem_no", OwnerData.MemberID );
		hash.Add( "device_id", Util.GetDeviceID() );
		hash.Add( "compe_seq", HistoryRound.strCompeSeq );
		hash.Add( "group_id", HistoryRound.strGroupId );
		hash.Add( "hole_no", "99" );
		hash.Add( "ext_flg", "1" );
		param = hash;
		API.GetScoreJson( this, param, Maintenance, NetworkDisable, Timeout, GetScoreSuccess, Fail );
	}
	
	// Update is called once per frame
	void Update() {

		//----- ホール変更判定 -----
		if( m_holeNum != RoundScore.Hole ) {
			//----- ホール番号記録 -----
			m_holeNum = RoundScore.Hole;
			//----- データ表示 -----
			SetData();
		}

		//----- マウス座標補正 -----
		float fSizeRate = (float)DEFAULT_SCREEN_Y / (float)Screen.height;
		// Maps the mouse into a 640x1136 reference space that is scaled by height and centred
		// horizontally; e.g. on a 1500x2272 screen the rate is 0.5, the scaled width is 1280, the
		// side margin is (1500-1280)/2 = 110, and a raw x of 1030 becomes (1030-110)*0.5 = 460.
		double mouseX = ( Input.mousePosition.x - ( Screen.width - ( float )DEFAULT_SCREEN_X / fSizeRate ) / 2.0f ) * fSizeRate;
		// Flips Y so that 0 is the top edge, matching the reference layout used by the hit band
		// below.
		double mouseY = ( double )DEFAULT_SCREEN_Y - ( Input.mousePosition.y * fSizeRate );
		//----- マウスクリック判定 -----
		if( NaviDisp.TouchEnable == true && !Popup.IsView ) {
			//----- クリック判定 -----
			if( Input.GetMouseButtonDown( 0 ) ) {
				// The swipe only starts inside this band: reference x above 460 and y between 150
				// and 330 from the top.
				if( mouseX > 460 && mouseY < 330 && mouseY > 150 ) {
					//----- ドラッグ開始 -----
					m_touchHoleSelect = true;
					m_MouseDownPointX = mouseX;
				}
			}
			//----- 移動判定 -----
			if( Input.GetMouseButton( 0 ) ) {
				if( m_touchHoleSelect == true ) {
					// A drag of more than 20 reference units to the right calls
					// HoleMapChange(true) and one of more than 20 to the left calls
					// HoleMapChange(false); clearing the flag afterwards stops a long drag from
					// changing several holes.
					if( mouseX - m_MouseDownPointX > 20.0f ) {
						//----- ホール番号変更 -----
						m_map.HoleMapChange( true );
						//----- ドラッグを無効化 -----
						m_touchHoleSelect = false;
					}
					else if( mouseX - m_MouseDownPointX < -20.0f ) {
						//----- ホール番号変更 -----
						m_map.HoleMapChange( false );
						//----- ドラッグを無効化 -----
						m_touchHoleSelect = false;
					}
				}
			}
		}
		//----- ドラッグ判定終了 -----
		if( Input.GetMouseButtonUp( 0 ) ) {
			// Cleared even when touch is disabled or a popup is open, so a drag cannot carry over
			// into the next press.
			m_touchHoleSelect = false;
		}
	}

	/*-------------------------------------------*/
	/* Function  : OnClickReturnButton          */
	/*-------------------------------------------*/
	/* Description : もどるボタンクリック        */
	/*-------------------------------------------*/
	public void OnClickReturnButton() {
		//----- 前のシーンに戻る -----
		Shutter.BackPrevScene( "HistoryRound" );
	}
	/*-------------------------------------------*/
	/* Function  : Maintenance                   */
	/*-------------------------------------------*/
	/* Description : メンテナンスエラー          */
	/*-------------------------------------------*/
	private void Maintenance() {
		Popup.PopupMessageBox( "ただいまサーバーメンテナンス中です。" + System.Environment.NewLine + "ご不便をおかけいたしますが再開までもうしばらくお待ちください。" , null );
	}
	/*-------------------------------------------*/
	/* Function  : NetworkDisable                */
	/*-------------------------------------------*/
	/* Description : 通信エラー                  */
	/*-------------------------------------------*/
	private void NetworkDisable() {
		Popup.PopupMessageBox( "通信エラーが発生しました。" + System.Environment.NewLine + "通信環境の良いところで再度アクセスしてください。", null );
	}
	/*-------------------------------------------*/
	/* Function  : Timeout                       */
	/*-------------------------------------------*/
	/* Description : タイムアウト                */
	/*-------------------------------------------*/
	private void Timeout() {
		Popup.PopupMessageBox( "タイムアウトエラーが発生しました。" + System.Environment.NewLine + "通信環境の良いところで再度アクセスしてください。", null );
	}
	/*-------------------------------------------*/
	/* Function  : Fail                          */
	/*-------------------------------------------*/
	/* Description : 通信失敗                    */
	/*-------------------------------------------*/
	private void Fail( WWW www ) {
		string statusCode = string.Empty;
		try {
			if( www.responseHeaders.ContainsKey( "STATUS" ) ) {
				statusCode = www.responseHeaders[ "STATUS" ];
			}
			else {
				statusCode = www.responseHeaders[ "NULL" ];
			}
		} catch( System.Exception ) {
			statusCode = www.error;
		}
		Debug.Log( "InputRoundResponseCode:" + statusCode );
		// Codes are matched as substrings in this order, so any status text containing "400" takes
		// the first branch; unmatched or empty text falls through to the generic network message.
		if( statusCode.Contains( "400" ) ) {
			Popup.PopupMessageBox( "システムエラーです。", null );
		}
		else if( statusCode.Contains( "401" ) ) {
			Popup.PopupMessageBox( "認証エラーです。", null );
		}
		else if( statusCode.Contains( "404" ) ) {
			Popup.PopupMessageBox( "通信エラーが発生しました。" + System.Environment.NewLine + "通信環境の良いところで再度アクセスしてください。", null );
		}
		else if( statusCode.Contains( "405" ) ) {
			Popup.PopupMessageBox( "NGワードです。", null );
		}
		else if( statusCode.Contains( "406" ) ) {
			Popup.PopupMessageBox( "データがありません。", null );
		}
		else {
			Popup.PopupMessageBox( "通信エラーが発生しました。" + System.Environment.NewLine + "通信環境の良いところで再度アクセスしてください。", null );
		}
	}
	/*-------------------------------------------*/
	/* Function  : GetScoreSuccess               */
	/*-------------------------------------------*/
	/* Description : GetScore成功時処理          */
	/*-------------------------------------------*/
	private void GetScoreSuccess ( WWW www ) {
		//----- すべてセンターから返ってきたものなので、一行ごとに確認してます。 -----
		Dictionary<string, object> dicJson = MiniJSON.Json.Deserialize(www.text) as Dictionary<string, object>;
		// Logs every returned key; a null value makes ToString throw NullReferenceException, which
		// is caught and logged as "null".
		foreach( string key in dicJson.Keys ) {
			try {
				Debug.Log( "[InputScore] " + key + " -> " + dicJson[ key ].ToString() );
			}
			catch( System.NullReferenceException ) {
				Debug.Log( "[InputScore] " + key + " -> " + "null" );
			}
		}
		//----- 必須添え字の確認 -----
		if( !dicJson.ContainsKey( "result" ) ) {
			Debug.LogError( "InputScoreでresultが返ってないよ！" );
			Popup.PopupMessageBox( "サーバーから正しく値を取得できませんでした。" + System.Environment.NewLine + "何度も続くようであれば開発元に連絡してください。" , null );
			return;
		}
		// result must exist and parse as an integer, otherwise the method stops after a popup and
		// RoundData is left unchanged.
		int result = -1;
		if( !Int32.TryParse( dicJson[ "result" ].ToString(), out result ) ) {
			Debug.LogError( "InputScoreでresultの変換に失敗したよ！[" + dicJson[ "result" ] + "]" );
			Popup.PopupMessageBox( "サーバーから正しく値を取得できませんでした。" + System.Environment.NewLine + "何度も続くようであれば開発元に連絡してください。" , null );
			return;
		}
		//----- 同伴時プレイヤー情報 -----
		List<object> lstMemList = dicJson.ContainsKey( "member_list" ) ? dicJson[ "member_list" ] as List<object> : null;
		if( lstMemList == null ) {
			Debug.LogError( "InputScoreでmember_listが返ってないよ！[" + result + "]" );
			Popup.PopupMessageBox( "サーバーから正しく値を取得できませんでした。" + System.Environment.NewLine + "何度も続くようであれば開発元に連絡してください。" , null );
			return;
		}
		// Member i of the list fills row i of every RoundData player array. Missing keys or
		// non-numeric values make the indexer or Int32.Parse throw, which ends the method before
		// SetData runs.
		for( int i = 0; i < lstMemList.Count; i++ ) {
			Dictionary<string, object> dicMemList = lstMemList[ i ] as Dictionary<string, object>;
			RoundData.MemberID[ i ] = dicMemList[ "mem_no" ].ToString();
			RoundData.NotMemberID[ i ] = dicMemList[ "not_mem_no" ].ToString();
			RoundData.MemberName[ i ] = dicMemList[ "mem_name" ].ToString();
			RoundData.TeeID[ i ] = dicMemList[ "tee_id" ].ToString();
			RoundData.CancelFlg[ i ] = dicMemList[ "cancel_flg" ].ToString();
			Dictionary<string, object> dicScoreList = dicMemList[ "score_list" ] as Dictionary<string, object>;
			for( int j = 0; j < HOLE_MAX; j++ ) {
				// score_list is keyed by hole number as a string, "1" to "18", stored at
				// zero-based index j.
				Dictionary<string, object> dicHoleScore = dicScoreList[ ( j + 1 ).ToString() ] as Dictionary<string, object>;
				RoundData.ScoreInputFlg[ i,j ] = dicHoleScore[ "score_flg" ].ToString();
				RoundData.Score[ i,j ] = Int32.Parse( dicHoleScore[ "score" ].ToString() );
				RoundData.Putt[ i,j ] = Int32.Parse( dicHoleScore[ "pat" ].ToString() );
				RoundData.Point[ i,j ] = Int32.Parse( dicHoleScore[ "point" ].ToString() );
				// Only the owner's entry writes the per-hole stat arrays, which have no player
				// index; the other members contribute only score, putt, point and input flag.
				if( dicMemList[ "mem_no" ].ToString() == OwnerData.MemberID ) {
					RoundData.FairClass[ j ] = dicHoleScore[ "fair_class" ].ToString();
					RoundData.TeeOffClubClass[ j ] = dicHoleScore[ "tee_off_club_class" ].ToString();
					// guard_bunker_flg and par_on_flg count as true for any value other than "0",
					// while sand_save_flg is true only for exactly "1".
					RoundData.GuardBunkerFlg[ j ] = dicHoleScore[ "guard_bunker_flg" ].ToString() != "0";
					RoundData.PenaltyCount[ j ] = Int32.Parse( dicHoleScore[ "penalty_count" ].ToString() );
					RoundData.OBCount[ j ] = Int32.Parse( dicHoleScore[ "ob_count" ].ToString() );
					RoundData.DrYds[ j ] = Int32.Parse( dicHoleScore[ "dr_yds" ].ToString() );
					RoundData.NearYds[ j ] = Int32.Parse( dicHoleScore[ "near_yds" ].ToString() );
					RoundData.ParOnFlg[ j ] = dicHoleScore[ "par_on_flg" ].ToString() != "0";
					RoundData.SandSaveFlg[ j ] = dicHoleScore[ "sand_save_flg" ].ToString() == "1";
				}
			}
		}
		//----- データ表示 -----
		SetData();
	}
	/*-------------------------------------------*/
	/* Function  : SetData                       */
	/*-------------------------------------------*/
	/* Description : ホール情報の表示            */
	/*-------------------------------------------*/
	private void SetData() {
		// RoundScore.Hole is used directly as the index into the arrays filled above. pl is fixed
		// at 0, so the score, putt and color come from the first member row.
		int holeNum = RoundScore.Hole;
		int pl = 0;
		/*----- ドライビング表示 -----*/
		if( RoundData.DrYds[ holeNum ] > 0 ) {
			// Driving distance is shown only when above zero, and as "---" on holes with par 3 or
			// less.
			if( RoundData.Par[ holeNum ] > 3 ) {
				//----- 距離表示 -----
				m_drivingText.text = RoundData.DrYds[ holeNum ].ToString();
			}
			else {
				m_drivingText.text = "---";
			}
		}
		else {
			m_drivingText.text = string.Empty;
		}
		/*----- スコア表示 -----*/
		if( RoundData.Score[ pl,holeNum ] > 0 ) {
			m_scoreText.text = RoundData.Score[ pl,holeNum ].ToString();
			// A negative putt count is shown as "---"; the putt field stays blank whenever no
			// score above zero exists.
			if( RoundData.Putt[ pl,holeNum ] >= 0 ) {
				m_puttText.text = RoundData.Putt[ pl,holeNum ].ToString();
			}
			else {
				m_puttText.text = "---";
			}
		}
		else {
			m_scoreText.text = string.Empty;
			m_puttText.text = string.Empty;
		}
		//----- スコア背景色変更 -----
		if( RoundData.Score[ pl, holeNum ] >= RoundData.Par[ holeNum ] + 3 ) {
			m_scoreImage.GetComponent<Image>().color = this.m_colorD;
		}
		else if( RoundData.Score[ pl, holeNum ] == RoundData.Par[ holeNum ] + 2 ) {
			m_scoreImage.GetComponent<Image>().color = this.m_colorB;
		}
		else if( RoundData.Score[ pl, holeNum ] == RoundData.Par[ holeNum ] + 1 ) {
			m_scoreImage.GetComponent<Image>().color = this.m_colorC;
		}
		else if( RoundData.Score[ pl, holeNum ] == RoundData.Par[ holeNum ] ) {
			m_scoreImage.GetComponent<Image>().color = this.m_colorG;
		}
		else if( RoundData.Score[ pl, holeNum ] == RoundData.Par[ holeNum ] - 1 ) {
			m_scoreImage.GetComponent<Image>().color = this.m_colorY;
		}
		else if( RoundData.Score[ pl, holeNum ] > 0 ) {
			m_scoreImage.GetComponent<Image>().color = this.m_colorR;
		}
		else {
			m_scoreImage.GetComponent<Image>().color = this.m_colorW;
		}
		/*----- ティーショット表示 -----*/
		m_teeShotText.text = ClubData.GetClubName( RoundData.TeeOffClubClass[ holeNum ] );
		/*----- フェアウェイ表示 -----*/
		if( RoundData.FairClass[ holeNum ] == "20" ) {
			m_fairwayText.text = "◎";
		}
		else if( RoundData.FairClass[ holeNum ] == "10" ) {
			m_fairwayText.text = "←";
		}
		else if( RoundData.FairClass[ holeNum ] == "30" ) {
			m_fairwayText.text = "→";
		}
		else if( RoundData.FairClass[ holeNum ] == "40" ) {
			m_fairwayText.text = "---";
		}
		else {
			m_fairwayText.text = string.Empty;
		}
		/*----- パーオン表示 -----*/
		if( RoundData.Score[ pl, holeNum ] > 0 ) {
			// The par-on mark appears only once the hole has a score above zero, so unplayed holes
			// show nothing instead of ×.
			if( RoundData.ParOnFlg[ holeNum ] ) {
				m_parOnText.text = "◎";
			}
			else {
				m_parOnText.text = "×";
			}
		}
		else {
			m_parOnText.text = string.Empty;
		}
		/*----- サンドセーブ表示 -----*/
		if( RoundData.GuardBunkerFlg[ holeNum ] ) {
			// Sand save is marked only when the guard bunker flag is set; otherwise the field
			// stays blank regardless of SandSaveFlg.
			if( RoundData.SandSaveFlg[ holeNum ] ) {
				m_sandSaveText.text = "◎";
			}
			else {
				m_sandSaveText.text = "×";
			}
		}
		else {
			m_sandSaveText.text = string.Empty;
		}
		//----- ペナルティ表示 -----
		if( RoundData.PenaltyCount[ holeNum ] > 0 ) {
			m_penaltyText.text = RoundData.PenaltyCount[ holeNum ].ToString();
		}
		else {
			m_penaltyText.text = string.Empty;
		}
		if( RoundData.OBCount[ holeNum ] > 0 ) {
			m_ObText.text = RoundData.OBCount[ holeNum ].ToString();
		}
		else {
			m_ObText.text = string.Empty;
		}
	}
}
