/*
 * Shows a round's leaderboard as a scrollable list and moves on to the scorecard, drawing on the
 * shared static RoundData, OwnerData and GolfCourseData. Start clears the list, enables the
 * long-drive and nearest-pin sort buttons from the course's per-hole codes, and then either asks
 * the server for the leaderboard or, in simulation, builds a single local row. Both paths store
 * rows in the static leaderBoardList and render them through SetLeaderBoard, which the My/Top
 * buttons also call again. Server callbacks share the Maintenance, NetworkDisable, Timeout and
 * Fail error handlers, and the score callbacks write server data back into RoundData before they
 * change scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// MonoBehaviour for the leaderboard scene; it expects Scroll_List, PlayerCountText, AverageText,
/// the sort buttons, MyButton and TopButton to exist by those names, because it finds each one with
/// GameObject.Find.
/// </summary>
public class LeaderBoard : MonoBehaviour
{
	/// <summary>
	/// Pixel height of one list row: row i sits at y = -56 * i, the content height is 56 times the
	/// row count, and scrolling to row i uses the offset 56 * i.
	/// </summary>
	private const int CONTENT_HEIGHT = 56;

	/// <summary>
	/// Upper bound on the player slots walked when score uploads are built; the walk stops earlier
	/// at the first empty MemberID.
	/// </summary>
	private const int PLAYER_MAX = 4;
	/// <summary>
	/// Number of holes walked for the local total, the current-hole scan and the per-player score
	/// arrays.
	/// </summary>
	private const int HOLE_MAX = 18;
	/// <summary>
	/// Static so that the Top/My choice outlives a scene reload; other scenes set it through
	/// IsTopRank, and the click handlers flip it.
	/// </summary>
	private static bool isTopRank = false;
	/// <summary>
	/// Static row cache shared by Start, ListLeaderBoardSuccess and SetLeaderBoard; each element is
	/// a Dictionary&lt;string, object&gt; with keys such as ranking_rate, mem_name, score, hole_no,
	/// tee_id, mem_no and compe_seq. A null value renders as an empty board.
	/// </summary>
	private static List<object> leaderBoardList = null;
	public GameObject listBoardPrefub;
	/// <summary>
	/// Indexed by a tee's icon_class / 10 - 1 (see SetLeaderBoard), so the sprite order must follow
	/// icon_class order.
	/// </summary>
	public Sprite[] TEE_IMAGE;
	/// <summary>
	/// Row backgrounds: 0 marks a rank-1 row in Top mode, 1 the owner's row in this competition, 4
	/// the owner's row in another competition, and 2 and 3 alternate for everyone else.
	/// </summary>
	public Sprite[] LIST_IMAGE;

	/// <summary>
	/// Write-only, so other scenes can choose Top or My mode before this scene loads; Start reads
	/// the value to colour the buttons.
	/// </summary>
	public static bool IsTopRank
	{
		set
		{
			isTopRank = value;
		}
	}

	/// <summary>
	/// Drops the cached rows, so SetLeaderBoard shows the empty state until a new list arrives.
	/// </summary>
	public static void Init()
	{
		leaderBoardList = null;
	}

	// Use this for initialization
	private void Start()
	{
		// ダミーコンテンツを削除
		foreach( Transform child in GameObject.Find("Scroll_List").transform )
			Destroy( child.gameObject );

		// 新規情報取得前に一時的に0クリアしておく
		GameObject.Find( "PlayerCountText" ).GetComponent<Text>().text = string.Empty;
		// The counters are blanked rather than zeroed while the request is pending; SetLeaderBoard
		// fills them once rows arrive.
		GameObject.Find( "AverageText" ).GetComponent<Text>().text = string.Empty;

		// The defaults 0 and 1 remain if either round course ID is absent from the course list.
		int nOutCourseIndex = 0;
		int nInCourseIndex = 1;

		RoundData.DrNearList = RoundData.DrNearList;

		// Finds the row in the course list whose course_id matches the round's out and in courses;
		// these rows are also the first index into DrNearList.
		Dictionary<string, string>[] courseList = DBUtil.GetCourseList( GolfCourseData.GolfCourseID );
		for( int i = 0; i < courseList.Length; ++i ) {
			if( courseList[i]["course_id"] == RoundData.OutCourseID ) {
				nOutCourseIndex = i;
			}
			if( courseList[i]["course_id"] == RoundData.InCourseID ) {
				nInCourseIndex = i;
			}
		}

		// A sort button is enabled if any hole on either course carries that code: "02" enables
		// SortCenter_Button and "03" enables SortRight_Button.
		bool DActive = false;
		bool NActive = false;
		// GetLength(1) is the per-course hole count of DrNearList, which GetEventSuccess fills as
		// 9.
		for( int i = 0; i < RoundData.DrNearList.GetLength( 1 ); ++i ) {
			if (RoundData.DrNearList[nOutCourseIndex, i] == "02" || RoundData.DrNearList[nInCourseIndex, i] == "02" ) {
				DActive = true;
			}
			if (RoundData.DrNearList[nOutCourseIndex, i] == "03" || RoundData.DrNearList[nInCourseIndex, i] == "03" ) {
				NActive = true;
			}
		}
		GameObject.Find( "SortCenter_Button" ).GetComponent<Button>().interactable = DActive;
		GameObject.Find( "SortRight_Button" ).GetComponent<Button>().interactable = NActive;

		// The active mode button is tinted (orange for My, blue for Top) and the other is white;
		// OnClickTopRank and OnClickMyRank repeat the same colours.
		if( !isTopRank ) {
			GameObject.Find( "MyButton" ).GetComponent<Image>().color = new Color32( 255, 100, 0, 255 );
			GameObject.Find( "TopButton" ).GetComponent<Image>().color = new Color32( 255, 255, 255, 255 );
		} else {
			GameObject.Find( "MyButton" ).GetComponent<Image>().color = new Color32( 255, 255, 255, 255 );
			GameObject.Find( "TopButton" ).GetComponent<Image>().color = new Color32( 0, 191, 255, 255 );
		}

		// ランキング情報取得
		if( RoundData.Status != RoundData.ROUND_STATUS.SIMULATION ) {
			// API通信用のパラメータ作成
			Hashtable parameterHash = new Hashtable();
			// Request parameters identify the member, the device, the competition and the event;
			// the loop below only logs them.
			parameterHash.Add( "mem_no", OwnerData.MemberID );
			parameterHash.Add( "device_id", Util.GetDeviceID() );
			parameterHash.Add( "compe_seq", RoundData.CompeSeq );
			parameterHash.Add( "event_seq", RoundData.EventSeq );
			IDictionary parameter = parameterHash;
			foreach( string key in parameter.Keys ) {
				Debug.Log( key + " -> " + parameter[key] );
			}

			// Asynchronous call; exactly one of the callbacks is expected to run, and on success
			// ListLeaderBoardSuccess fills the cache and renders it.
			API.ListLeaderBoard( this, parameter
							, new System.Action( this.Maintenance )
							, new System.Action( this.NetworkDisable )
							, new System.Action( this.Timeout )
							, new System.Action<WWW>( this.ListLeaderBoardSuccess )
							, new System.Action<WWW>( this.Fail ) );
			// The network path ends here, so the local single-row build below runs only in
			// simulation.
			return;
		}

		// Simulation builds a one-row board for the owner alone, using the same keys
		// SetLeaderBoard reads from server rows.
		leaderBoardList = new List<object>();

		Dictionary<string, object> member1Dic = new Dictionary<string, object>();
		member1Dic["ranking"]			= 1;
		member1Dic["ranking_rate"]		= 1;
		member1Dic["mem_no"]			= OwnerData.MemberID;
		// not_mem_no, compe_seq and group_id are filled so the row has every key; compe_seq is
		// empty, so the owner's-row test in SetLeaderBoard can match only if RoundData.CompeSeq is
		// empty too.
		member1Dic["not_mem_no"]		= -1;
		member1Dic["mem_name"]			= OwnerData.Name;
		member1Dic["tee_id"]			= RoundData.TeeID[0];

		// Total strokes and the par of only the holes scored so far (Score > 0), so the to-par
		// value is partial; for example, scores 5 and 4 on par-4 holes give gross 9 and score +1.
		int inCount = 0;
		int parCount = 0;
		for ( int i = 0; i < HOLE_MAX; i++ )
		{
			if ( RoundData.Score[ 0, i ] > 0 )
			{
				inCount += RoundData.Score[ 0, i ];
				parCount += RoundData.Par[ i ];
			}
		}
		member1Dic["score"]				= inCount - parCount;
		member1Dic["gross"]				= inCount;

		// Finds how far play has run by scanning holes in play order and stopping at the first
		// unscored one; holeNo ends as the number shown for the last scored hole in the run, or 0
		// if none is scored.
		int holeNo	= 0;
		for ( int i = 0; i < HOLE_MAX; ++i )
		{
			// A start at the first hole walks indices 0..17, so scoring holes 1 to 5 leaves holeNo
			// = 5.
			if ( RoundData.StartHole == 0 )
			{
				if( RoundData.Score[ 0, i ] > 0 )
				{
					holeNo =  i + 1;
					continue;
				}
			}
			else
			{
				// Otherwise play order starts at index 9 and wraps: i = 0..8 covers indices 9..17
				// and i = 9..17 covers 0..8. If indices 9, 10 and 11 are scored, the last hit is i
				// = 2, giving holeNo = (11 + 1) % 18 = 12.
				int tmpNo = (i + 9) % HOLE_MAX;
				if( RoundData.Score[ 0, tmpNo ] > 0 )
				{
					holeNo = ((i + 9) + 1) % HOLE_MAX;
					continue;
				}
			}
			// Reached only when the current hole is unscored, which ends the scan at the first gap
			// in play order.
			break;
		}

		// Labels: "S" when nothing is scored, "F" or "F*" for the finish values tested below,
		// otherwise the hole number; a trailing "*" marks a round that did not start at the first
		// hole. SetLeaderBoard treats any label containing "S" as not yet started.
		if ( holeNo == 0 )
		{
			member1Dic["hole_no"]		= "S";
			if ( RoundData.StartHole != 0 )
				member1Dic["hole_no"]	= "S*";
		}
		else if ( RoundData.StartHole == 0 && holeNo == 19 )
			member1Dic["hole_no"]		= "F";
		else if ( RoundData.StartHole != 0 && holeNo == 10 )
			member1Dic["hole_no"]		= "F*";
		else
		{
			member1Dic["hole_no"]		= holeNo.ToString();
			if ( RoundData.StartHole != 0 )
				member1Dic["hole_no"]	= holeNo.ToString() + "*";
		}

		// Empty strings keep these keys present, so later ToString calls on them do not throw.
		member1Dic["compe_seq"]			= string.Empty;
		member1Dic["group_id"]			= string.Empty;

		leaderBoardList.Add( member1Dic );

		SetLeaderBoard();
	}

	/// <summary>
	/// Success handler for the leaderboard request: after checking that result exists and parses as
	/// an integer, it caches the leaderboard array and renders it. The parsed result value itself
	/// is not compared with anything.
	/// </summary>
	private void ListLeaderBoardSuccess( WWW www )
	{
		// The response is expected to be a JSON object; values are read with ToString, so a null
		// value would throw, and the logging loop catches that case.
		Dictionary<string, object> json = MiniJSON.Json.Deserialize( www.text ) as Dictionary<string, object>;

		foreach ( string key in json.Keys ) {
			try {
				Debug.Log( "[ListLeaderBoard] " + key + " -> " + json[key].ToString() );
			}
			catch (NullReferenceException) {
				Debug.Log( "[ListLeaderBoard] " + key + " -> " + "null" );
			}
		}

		// 普通はありえないが、resultの項目がなかったら・・・。
		if ( !json.ContainsKey( "result" ) ) {
			// A missing result key shows an error popup and leaves the previous cache and display
			// untouched.
			Debug.LogError( "ListLeaderBoardでresultが返ってないよ！" );
			Popup.PopupMessageBox( "サーバーから正しく値を取得できませんでした。" + Environment.NewLine + "何度も続くようであれば開発元に連絡してください。" );
			return;
		}

		// なんか無いはずのresultの変換に失敗したらemergency
		int result = -1;
		if ( !Int32.TryParse( json["result"].ToString(), out result ) ) {
			Debug.LogError( "ListLeaderBoardでresultの変換に失敗したよ！[" + json["result"] + "]" );
			Popup.PopupMessageBox( "サーバーから正しく値を取得できませんでした。" + Environment.NewLine + "何度も続くようであれば開発元に連絡してください。" );
			return;
		}

		// api通信重いからここでRoundDataに取得してきてる情報を保存しておきます
		leaderBoardList = json["leaderboard"] as List<object>;

		SetLeaderBoard();
	}

	// メンテってんだよ！
	private void Maintenance()
	{
		// Shared by every API call here for the server-maintenance outcome; it only shows a popup
		// and does not retry.
		Popup.PopupMessageBox( "ただいまサーバーメンテナンス中です。" + Environment.NewLine + "ご不便をおかけいたしますが再開までもうしばらくお待ちください。" );
	}

	// 電波悪いってんだよ！
	private void NetworkDisable()
	{
		// Shared handler for the no-network outcome.
		Popup.PopupMessageBox( "通信エラーが発生しました。" + Environment.NewLine + "通信環境の良いところで再度アクセスしてください。" );
	}

	// 通信タイムアウトっぽい
	private void Timeout()
	{
		// Shared handler for the request-timeout outcome.
		Popup.PopupMessageBox( "タイムアウトエラーが発生しました。" + Environment.NewLine + "通信環境の良いところで再度アクセスしてください。" );
	}

	// 失敗したときは入力に戻す
	private void Fail( WWW www )
	{
		// Reads the HTTP status line from the STATUS response header and matches status codes as
		// substrings, so a value such as "HTTP/1.1 404 Not Found" selects the 404 branch.
		string responseCode = string.Empty;
		try {
			if( www.responseHeaders.ContainsKey( "STATUS" ) ) {
				responseCode = www.responseHeaders["STATUS"];
			}
			else {
				responseCode = www.responseHeaders["NULL"];
			}
		}
		catch( System.Exception ) {
			responseCode = www.error;
		}
		Debug.Log( "FriendEntryResponseCode:" + responseCode );

		// API側で定義のエラーは無いが、その他通信エラー
		if( responseCode.Contains( "400" ) ) {
			Popup.PopupMessageBox( "システムエラーです。" );
		}
		else if( responseCode.Contains( "401" ) || responseCode.Contains( "No authentication challenges found" ) ) {
			// 401, or the platform's "No authentication challenges found" error text, shows a
			// popup and then returns to the first scene through Util.GoFirstScene.
			Popup.PopupMessageBox( "データは引継がれました。", Util.GoFirstScene );
		}
		else if( responseCode.Contains( "404" ) ) {
			Popup.PopupMessageBox( "通信エラーが発生しました。" + Environment.NewLine + "通信環境の良いところで再度アクセスしてください。" );
		}
		else if( responseCode.Contains( "405" ) ) {
			Popup.PopupMessageBox( "NGワードです。" );
		}
		else if( responseCode.Contains( "406" ) ) {
			Popup.PopupMessageBox( "データがありません。" );
		}
		else {
			Popup.PopupMessageBox( "通信エラーが発生しました。" + Environment.NewLine + "通信環境の良いところで再度アクセスしてください。" );
		}
	}

	/// <summary>
	/// Rebuilds the visible list from leaderBoardList: it creates one row per entry up to 99, fills
	/// rank, name, to-par score, hole label and tee icon, picks each row's background, scrolls to
	/// the owner's row or to the top, and shows the row count and the average to-par. It is safe to
	/// call repeatedly because it first destroys the existing rows.
	/// </summary>
	private void SetLeaderBoard()
	{
		// ダミーコンテンツを削除
		foreach( Transform child in GameObject.Find("Scroll_List").transform )
			Destroy( child.gameObject );

		// With no cached list, the content is collapsed to zero height and the counters read 0 and
		// ±0.
		if( leaderBoardList == null ) {
			GameObject.Find("Scroll_List").GetComponent<RectTransform>().anchoredPosition = new Vector2( 0f, 0f );
			GameObject.Find("Scroll_List").GetComponent<RectTransform>().sizeDelta = new Vector2( GameObject.Find("Scroll_List").GetComponent<RectTransform>().sizeDelta.x, 0f );	// contentの大きさ(要素個数分)を設定
			GameObject.Find( "PlayerCountText" ).GetComponent<Text>().text = "0";
			GameObject.Find( "AverageText" ).GetComponent<Text>().text = "±0";
			return ;
		}

		// Stays 0 (scroll to the top) unless a row matching the owner and this competition is
		// found.
		int ownerIndex = 0;
		Transform content = GameObject.Find( "Scroll_List" ).transform;
		Dictionary<string, string>[] teeList = DBUtil.GetTeeList( GolfCourseData.GolfCourseID );

		int TotalScore = 0;
		// Counts shown rows whose hole label contains "S"; these are removed from the divisor of
		// the average.
		int before999ExcludeCount = 0;	// 反映前のスコアは除外しつつ、「S」（プレー中のデータ）を除いたカウントが必要

		// At most 99 rows are built; the same cap is applied to the content height, the player
		// count and the average.
		int rankingMax = Mathf.Min( 99, leaderBoardList.Count );
		for( int i = 0; i < rankingMax; i++ ) {

			Dictionary<string, object> boardInfo = leaderBoardList[i] as Dictionary<string, object>;

			GameObject item = (GameObject)Instantiate( listBoardPrefub );
			item.transform.SetParent( content, false );	// 要素の追加
			// Rows are laid out by hand at 56-pixel steps, so the prefab's height has to fit
			// CONTENT_HEIGHT.
			item.GetComponent<RectTransform>().anchoredPosition = new Vector2( item.GetComponent<RectTransform>().anchoredPosition.x, -CONTENT_HEIGHT * i );	// 要素の位置変更(要素の高さ回追加、要素の間隔を調整する場合は56じゃなく、要素の高さちょっと足したやつ等）

			item.transform.FindChild( "Rank_Text" ).GetComponent<Text>().font = FontChecker.ReturnMatchFont( item.transform.FindChild( "Rank_Text" ).GetComponent<Text>() );
			// Players who have not started show "---" instead of their rank.
			if ( boardInfo["hole_no"].ToString().Contains("S") )
			{
				before999ExcludeCount++;
				item.transform.FindChild( "Rank_Text" ).GetComponent<Text>().text = "---";
			}
			else
				item.transform.FindChild( "Rank_Text" ).GetComponent<Text>().text = boardInfo["ranking_rate"].ToString();

			item.transform.FindChild( "Name_Text" ).GetComponent<Text>().text = Util.FitString( boardInfo["mem_name"].ToString(), item.transform.FindChild( "Name_Text" ).transform );
			item.transform.FindChild( "Name_Text" ).GetComponent<Text>().font = FontChecker.ReturnMatchFont( item.transform.FindChild( "Name_Text" ).GetComponent<Text>() );
			item.transform.FindChild( "Score_Text" ).GetComponent<Text>().font = FontChecker.ReturnMatchFont( item.transform.FindChild( "Score_Text" ).GetComponent<Text>() );
			// A score that is missing or cannot be parsed counts as 0, both in its cell and in the
			// total.
			int currScore = 0;
			try {
				currScore = Int32.Parse( boardInfo["score"].ToString() );
			}
			catch (Exception)	// 無いとは思うがscoreが変換不能な場合は0を入れる
			{
				currScore = 0;
			}

			// Zero is shown as ±0 and positive values get a leading "+"; negative values already
			// carry their sign.
			if( currScore == 0 ) {
				item.transform.FindChild( "Score_Text" ).GetComponent<Text>().text = "±" + currScore.ToString();
			}
			else if( currScore > 0 ) {
				item.transform.FindChild( "Score_Text" ).GetComponent<Text>().text = "+" + currScore.ToString();
			}
			else {
				item.transform.FindChild( "Score_Text" ).GetComponent<Text>().text = currScore.ToString();
			}

			// The sum includes every shown row, including "S" rows, while the divisor below
			// excludes the "S" rows.
			TotalScore += currScore;

			item.transform.FindChild( "Gross_Text" ).GetComponent<Text>().text = boardInfo["hole_no"].ToString();
			item.transform.FindChild( "Gross_Text" ).GetComponent<Text>().font = FontChecker.ReturnMatchFont( item.transform.FindChild( "Gross_Text" ).GetComponent<Text>() );

			// The tee icon index comes from the matching tee's icon_class: "30" gives 30 / 10 - 1
			// = 2. If no tee matches, index 0 is used.
			int teeNo = 0;
			foreach( Dictionary<string, string> tee in teeList ) {
				if( tee["tee_id"] == boardInfo["tee_id"].ToString() ) {
					teeNo = int.Parse( tee["icon_class"] ) / 10 - 1;
					break;
				}
			}
			item.transform.FindChild( "Tee_Image" ).GetComponent<Image>().sprite = TEE_IMAGE[teeNo];

			// In Top mode every row ranked 1 gets LIST_IMAGE[0]; ownerIndex is still recorded if
			// that row is the owner's, although Top mode then scrolls to the top anyway.
			if( isTopRank && boardInfo["ranking_rate"].ToString() == "1" ) {
				item.GetComponent<Image>().sprite = LIST_IMAGE[0];
				// 自分のスコアカードであれば常に記録しておかないと、前ページに戻ったときの行き先で困るかも
				if( boardInfo["mem_no"].ToString() == OwnerData.MemberID
					&& boardInfo["compe_seq"].ToString() == RoundData.CompeSeq )
					ownerIndex = i;
			}
			else if( boardInfo["mem_no"].ToString() == OwnerData.MemberID ) {
				// The owner can appear more than once; only the row for the current competition is
				// highlighted and scrolled to, and other rows get the alternate owner background.
				if( boardInfo["compe_seq"].ToString() == RoundData.CompeSeq ) {
					item.GetComponent<Image>().sprite = LIST_IMAGE[1];
					ownerIndex = i;
				}
				else {
					item.GetComponent<Image>().sprite = LIST_IMAGE[4];
				}
			}
			else {
				// Rows that belong to other players alternate backgrounds by row parity.
				if( i % 2 == 0 ) {
					item.GetComponent<Image>().sprite = LIST_IMAGE[2];
				}
				else {
					item.GetComponent<Image>().sprite = LIST_IMAGE[3];
				}
			}
		}

		// 上位直接アクセスの場合はオーナーIDを無視（常に上位を表示）
		if( isTopRank ) {
			GameObject.Find( "Scroll_List" ).GetComponent<RectTransform>().anchoredPosition = new Vector2( 0f, 0f );
		}
		else {
			// Moving the content up by 56 * ownerIndex brings the owner's row to the top of the
			// viewport; for example, owner index 3 gives an offset of 168.
			GameObject.Find( "Scroll_List" ).GetComponent<RectTransform>().anchoredPosition = new Vector2( 0f, CONTENT_HEIGHT * ownerIndex );
		}

		GameObject.Find( "Scroll_List" ).GetComponent<RectTransform>().sizeDelta = new Vector2( GameObject.Find("Scroll_List").GetComponent<RectTransform>().sizeDelta.x, CONTENT_HEIGHT * Mathf.Min( 99, leaderBoardList.Count ) );	// contentの大きさ(要素個数分)を設定
		GameObject.Find( "PlayerCountText" ).GetComponent<Text>().text = Mathf.Min( 99, leaderBoardList.Count ).ToString();

		// The average is a float division rounded to the nearest integer, and 0 if every shown row
		// is unstarted. For example, scores -4, +1 and -4 with no "S" rows give -7 / 3 = -2.33,
		// shown as -2.
		if( Mathf.Min( 99f, (float)leaderBoardList.Count ) - before999ExcludeCount <= 0f )
			TotalScore = 0;
		else
			TotalScore = Mathf.RoundToInt( TotalScore / (Mathf.Min( 99f, (float)leaderBoardList.Count ) - before999ExcludeCount) );

		string TotalScoreStr = string.Empty;

		if( TotalScore == 0 ) {
			TotalScoreStr = "±0";
		}
		else if( TotalScore > 0 ) {
			TotalScoreStr = "+" + TotalScore.ToString();
		}
		else {
			TotalScoreStr = TotalScore.ToString();
		}

		GameObject.Find( "AverageText" ).GetComponent<Text>().text = TotalScoreStr;
	}

	/// <summary>
	/// Switches to Top mode and re-renders the cached rows without a new request.
	/// </summary>
	public void OnClickTopRank()
	{
		isTopRank = true;
		GameObject.Find( "MyButton" ).GetComponent<Image>().color = new Color32( 255, 255, 255, 255 );
		GameObject.Find( "TopButton" ).GetComponent<Image>().color = new Color32( 0, 191, 255, 255 );

		SetLeaderBoard();
	}

	/// <summary>
	/// Switches to My mode, which scrolls to the owner's row on the next render.
	/// </summary>
	public void OnClickMyRank()
	{
		isTopRank = false;
		GameObject.Find( "MyButton" ).GetComponent<Image>().color = new Color32( 255, 100, 0, 255 );
		GameObject.Find( "TopButton" ).GetComponent<Image>().color = new Color32( 255, 255, 255, 255 );

		SetLeaderBoard();
	}

	/// <summary>
	/// WasInputPlayerData is cleared so the ranking scene reloads player data from local storage;
	/// the current mode is passed on.
	/// </summary>
	public void OnClickMonthlyRanking()
 	{
		// 月別ランキングに飛ぶ時はCurrentPlayerDataを再度ローカルから取得しないといけない
		// （端末引継などをやられると、ここで扱ってるのは別のOwnerDataになってしまうので再度取得し直す）
		LeaderBoardRanking.WasInputPlayerData = false;
		LeaderBoardRanking.IsTopRank = isTopRank;
		Shutter.ChangeScene( "LeaderBoardRanking" );
	}

	public void OnClickDracon()
	{
		// The long-drive and nearest-pin boards share one scene; these two statics choose the
		// non-monthly view and the board type before the scene change.
		LeaderBoardDN.IsMonthly = false;
		LeaderBoardDN.IsNearpin = false;
		Shutter.ChangeScene( "LeaderBoardDN" );
	}

	public void OnClickNearPin()
	{
		LeaderBoardDN.IsMonthly = false;
		LeaderBoardDN.IsNearpin = true;
		Shutter.ChangeScene( "LeaderBoardDN" );
	}

	public void OnClickScoreCard()
	{
		// Simulation rounds go straight to the scorecard; other rounds first sync RoundData with
		// the server, and GoScoreCard runs once the sync finishes.
		if( RoundData.Status == RoundData.ROUND_STATUS.SIMULATION ) {
			// PrevScene records this scene so the scorecard can return here, and the scorecard is
			// shown in landscape.
			ScoreCard.PrevScene = Application.loadedLevelName;
			Screen.orientation = ScreenOrientation.LandscapeLeft;
			Shutter.ChangeScene( "ScoreCard" );
			return ;
		}
		// サーバーの値を取得嫌ながらRoundDataを初期化
		Popup.StartIndicator();
		RoundData.ServerSync( this, GoScoreCard );
	}

	private void GoScoreCard()
	{
		ScoreCard.PrevScene = Application.loadedLevelName;
		Screen.orientation = ScreenOrientation.LandscapeLeft;
		Shutter.ChangeScene( "ScoreCard" );
	}

	/// <summary>
	/// Handles an event-info response: it rebuilds RoundData.DrNearList and the event fields, then
	/// either uploads the locally changed holes or downloads the full score set, both of which end
	/// in the scorecard.
	/// </summary>
	private void GetEventSuccess( WWW www )
	{
		Dictionary<string, object> json = MiniJSON.Json.Deserialize( www.text ) as Dictionary<string, object>;

		foreach( string key in json.Keys ) {
			try {
				Debug.Log( "[GetEvent] " + key + " -> " + json[key].ToString() );
			}
			catch( NullReferenceException ) {
				Debug.Log( "[GetEvent] " + key + " -> " + "null" );
			}
		}

		// 普通はありえないが、resultの項目がなかったら・・・。
		if( !json.ContainsKey( "result" ) ) {
			Debug.LogError( "GetEventでresultが返ってないよ！" );
			Popup.PopupMessageBox( "サーバーから正しく値を取得できませんでした。" + Environment.NewLine + "何度も続くようであれば開発元に連絡してください。" );
			return ;
		}

		// なんか無いはずのresultの変換に失敗したらemergency
		int result = -1;
		if( !Int32.TryParse( json["result"].ToString(), out result ) ) {
			Debug.LogError( "GetEventでresultの変換に失敗したよ！[" + json["result"] + "]" );
			Popup.PopupMessageBox( "サーバーから正しく値を取得できませんでした。" + Environment.NewLine + "何度も続くようであれば開発元に連絡してください。" );
			return ;
		}

		// ドラコンとニアピンのレス受け取り
		Dictionary<string, string>[] courseList = DBUtil.GetCourseList( GolfCourseData.GolfCourseID );
		// drnear_list maps course_id to an object keyed by hole number "1" to "9"; the array gets
		// one row per course in the course list.
		Dictionary<string, object> drNearList = json["drnear_list"] as Dictionary<string, object>;
		int courseNo = courseList.Length;
		RoundData.DrNearList = new string[courseNo,9];
		for( int courseRow = 0; courseRow < RoundData.DrNearList.GetLength( 0 ); ++courseRow ) {
			string courseId = courseList[courseRow]["course_id"];
			// ドラコンナーピン実装前のコースデータ（レス受け取りができない仕様）ならこの処理は行わない
			if( drNearList.ContainsKey( courseId ) ) {
				// Courses with no entry are skipped, so their DrNearList rows keep null strings.
				Dictionary<string, object> holeList = drNearList[courseId] as Dictionary<string, object>;
				for( int holeNo = 0; holeNo < RoundData.DrNearList.GetLength( 1 ); ++holeNo ) {
					RoundData.DrNearList[courseRow, holeNo] = holeList[( holeNo + 1 ).ToString()].ToString();
				}
			}
		}
		// event_mode must be an integer string and the event keys must be present, otherwise
		// parsing throws and no request follows.
		RoundData.EventMode = int.Parse( json["event_mode"].ToString() );
		RoundData.EventStartTime = json["event_start"].ToString();
		RoundData.EventEndTime = json["event_end"].ToString();

		// A true entry in UpdateFlg means local holes have changed and must be sent; otherwise the
		// server copy is fetched.
		if ( Array.IndexOf( RoundData.UpdateFlg, true ) >= 0 ) {
			// 暗転開始
			Popup.StartIndicator();

			// スコアのアップデートがあるので正式送信
			List<object> resultList = new List<object>();
			// Player slots are filled from the front, so the first empty MemberID ends the list.
			for ( int i = 0; i < PLAYER_MAX; ++i ) {
				if ( string.IsNullOrEmpty( RoundData.MemberID[i] ) )
					break;

				Dictionary<string, object> resultDict = new Dictionary<string, object>();
				// Only changed holes go into score_list, keyed "1" to "18", so an unchanged hole
				// is simply absent from the upload.
				for ( int j = 0; j < RoundData.UpdateFlg.Length; ++j ) {
					if ( RoundData.UpdateFlg[j] ) {
						Hashtable scoreListHash = new Hashtable();
						scoreListHash.Add( "point", RoundData.Point[i, j] );
						IDictionary scoreList = scoreListHash;

						// A hole the owner entered but left at -1 is sent as score 0.
						if( RoundData.ScoreInputFlg[i, j] == OwnerData.MemberID && RoundData.Score[i, j] == -1 ) {
							scoreList.Add( "score", 0 );
						}
						else {
							scoreList.Add( "score", RoundData.Score[i, j] );
						}

						// When other players' putts can be entered, putts are sent only for holes
						// the owner entered; otherwise pat is sent as -1, and only when the stored
						// putt count is negative.
						if( RoundData.InputOtherPuttFlg == true ) {
							if( RoundData.ScoreInputFlg[i, j] == OwnerData.MemberID ) {
								scoreList.Add( "pat", RoundData.Putt[i, j] );
							}
						}
						else if( RoundData.Putt[i, j] < 0 ) {
							scoreList.Add( "pat", -1 );
						}

						// Per-hole statistics are attached only to the first player slot.
						if( i == 0 ) {
							if( string.IsNullOrEmpty( RoundData.FairClass[j] ) == false ) {
								scoreList.Add( "fair_class", RoundData.FairClass[j] );
							}
							if( string.IsNullOrEmpty( RoundData.TeeOffClubClass[j] ) == false ) {
								scoreList.Add( "tee_off_club_class", RoundData.TeeOffClubClass[j] );
							}
							scoreList.Add( "guard_bunker_flg", RoundData.GuardBunkerFlg[j] ? "1" : "0" );
							scoreList.Add( "penalty_count", RoundData.PenaltyCount[j].ToString() );
							scoreList.Add( "ob_count", RoundData.OBCount[j].ToString() );
							scoreList.Add( "dr_yds", RoundData.DrYds[j].ToString() );
							scoreList.Add( "near_yds", RoundData.NearYds[j].ToString() );

							string parOnFlg = "0";
							// Strokes to reach the green are score minus putts; par minus that is
							// at least 2 for a par-on. For example, par 4, score 4, 2 putts gives
							// 4 - 2 = 2, so "1"; with score 5 it gives 1, so "0".
							if( RoundData.Par[j] - (RoundData.Score[i, j] - RoundData.Putt[i, j]) >= 2 ) {	// 3オン以上でパーオン
								parOnFlg = "1";
							}
							scoreList.Add( "par_on_flg", parOnFlg );

							// "0" means no greenside bunker; otherwise "1" for at most one putt
							// and "2" for more.
							string sandSaveFlg = "0";
							if( RoundData.GuardBunkerFlg[j] == true ) {
								if( RoundData.Putt[i, j] <= 1 ) {
									sandSaveFlg = "1";
								}
								else {
									sandSaveFlg = "2";
								}
							}
							scoreList.Add( "sand_save_flg", sandSaveFlg );
						}

						resultDict[( j + 1 ).ToString()] = scoreList;
					}
				}

				// One entry per player, with member and non-member IDs and the changed holes.
				Hashtable memberListHash = new Hashtable();
				memberListHash.Add( "mem_no", RoundData.MemberID[i] );
				memberListHash.Add( "not_mem_no", RoundData.NotMemberID[i] );
				memberListHash.Add( "score_list", resultDict );
				IDictionary memberList = memberListHash;

				resultList.Add( memberList );
			}
			Hashtable apiParameterHash = new Hashtable();
			apiParameterHash.Add( "mem_no", OwnerData.MemberID );
			apiParameterHash.Add( "device_id", Util.GetDeviceID() );
			apiParameterHash.Add( "compe_seq", RoundData.CompeSeq );
			apiParameterHash.Add( "group_id", RoundData.GroupID );
			apiParameterHash.Add( "member_list", resultList );
			IDictionary API_PARAMETER = apiParameterHash;

			API.InputScoreJson( this, API_PARAMETER
							, new System.Action( this.Maintenance )
							, new System.Action( this.NetworkDisable )
							, new System.Action( this.Timeout )
							, new System.Action<WWW>( this.InputScoreSuccess )
							, new System.Action<WWW>( this.Fail ) );
		}
		else {
			// 暗転開始
			Popup.StartIndicator();

			// パラメータ作成
			Hashtable apiParameterHash = new Hashtable();
			apiParameterHash.Add( "mem_no", OwnerData.MemberID );
			apiParameterHash.Add( "device_id", Util.GetDeviceID() );
			apiParameterHash.Add( "compe_seq", RoundData.CompeSeq );
			apiParameterHash.Add( "group_id", RoundData.GroupID );
			// hole_no "99" and ext_flg "1" ask for the score list; GetScoreSuccess reads all 18
			// holes plus the owner's extra per-hole fields.
			apiParameterHash.Add( "hole_no", "99" );
			apiParameterHash.Add( "ext_flg", "1" );
			IDictionary API_PARAMETER = apiParameterHash;

			API.GetScoreJson( this, API_PARAMETER
							, new System.Action( this.Maintenance )
							, new System.Action( this.NetworkDisable )
							, new System.Action( this.Timeout )
							, new System.Action<WWW>( this.GetScoreSuccess )
							, new System.Action<WWW>( this.Fail ) );
		}
	}

	/// <summary>
	/// Runs the same upload-or-download choice as GetEventSuccess without touching DrNearList or
	/// the event fields.
	/// </summary>
	private void GetEventFail( WWW www )
	{
		if ( Array.IndexOf( RoundData.UpdateFlg, true ) >= 0 ) {
			// 暗転開始
			Popup.StartIndicator();

			// スコアのアップデートがあるので正式送信
			List<object> resultList = new List<object>();
			for ( int i = 0; i < PLAYER_MAX; ++i ) {
				if ( string.IsNullOrEmpty( RoundData.MemberID[i] ) )
					break;

				Dictionary<string, object> resultDict = new Dictionary<string, object>();
				for ( int j = 0; j < RoundData.UpdateFlg.Length; ++j ) {
					if ( RoundData.UpdateFlg[j] ) {
						Hashtable scoreListHash = new Hashtable();
						scoreListHash.Add( "point", RoundData.Point[i, j] );
						IDictionary scoreList = scoreListHash;

						if( RoundData.ScoreInputFlg[i, j] == OwnerData.MemberID && RoundData.Score[i, j] == -1 ) {
							scoreList.Add( "score", 0 );
						}
						else {
							scoreList.Add( "score", RoundData.Score[i, j] );
						}

						if( RoundData.InputOtherPuttFlg == true ) {
							if( RoundData.ScoreInputFlg[i, j] == OwnerData.MemberID ) {
								scoreList.Add( "pat", RoundData.Putt[i, j] );
							}
						}
						else if( string.IsNullOrEmpty( RoundData.ScoreInputFlg[i, j] ) || RoundData.ScoreInputFlg[i, j] == OwnerData.MemberID || RoundData.ScoreInputFlg[i, j] == "0" ) {
							// Here, when other players' putts cannot be entered, pat -1 depends on
							// who entered the hole (nobody, the owner, or "0") rather than on the
							// stored putt value.
							scoreList.Add( "pat", -1 );
						}

						if( i == 0 ) {
							if( string.IsNullOrEmpty( RoundData.FairClass[j] ) == false ) {
								scoreList.Add( "fair_class", RoundData.FairClass[j] );
							}
							if( string.IsNullOrEmpty( RoundData.TeeOffClubClass[j] ) == false ) {
								scoreList.Add( "tee_off_club_class", RoundData.TeeOffClubClass[j] );
							}
							scoreList.Add( "guard_bunker_flg", RoundData.GuardBunkerFlg[j] ? "1" : "0" );
							scoreList.Add( "penalty_count", RoundData.PenaltyCount[j].ToString() );
							scoreList.Add( "ob_count", RoundData.OBCount[j].ToString() );
							scoreList.Add( "dr_yds", RoundData.DrYds[j].ToString() );
							scoreList.Add( "near_yds", RoundData.NearYds[j].ToString() );

							string parOnFlg = "0";
							if( RoundData.Par[j] - (RoundData.Score[i, j] - RoundData.Putt[i, j]) >= 2 ) {	// 3オン以上でパーオン
								parOnFlg = "1";
							}
							scoreList.Add( "par_on_flg", parOnFlg );

							string sandSaveFlg = "0";
							if( RoundData.GuardBunkerFlg[j] == true ) {
								if( RoundData.Putt[i, j] <= 1 ) {
									sandSaveFlg = "1";
								}
								else {
									sandSaveFlg = "2";
								}
							}
							scoreList.Add( "sand_save_flg", sandSaveFlg );
						}

						resultDict[( j + 1 ).ToString()] = scoreList;
					}
				}

				Hashtable memberListHash = new Hashtable();
				memberListHash.Add( "mem_no", RoundData.MemberID[i] );
				memberListHash.Add( "not_mem_no", RoundData.NotMemberID[i] );
				memberListHash.Add( "score_list", resultDict );
				IDictionary memberList = memberListHash;

				resultList.Add( memberList );
			}
			Hashtable apiParameterHash = new Hashtable();
			apiParameterHash.Add( "mem_no", OwnerData.MemberID );
			apiParameterHash.Add( "device_id", Util.GetDeviceID() );
			apiParameterHash.Add( "compe_seq", RoundData.CompeSeq );
			apiParameterHash.Add( "group_id", RoundData.GroupID );
			apiParameterHash.Add( "member_list", resultList );
			IDictionary API_PARAMETER = apiParameterHash;

			API.InputScoreJson( this, API_PARAMETER
							, new System.Action( this.Maintenance )
							, new System.Action( this.NetworkDisable )
							, new System.Action( this.Timeout )
							, new System.Action<WWW>( this.InputScoreSuccess )
							, new System.Action<WWW>( this.Fail ) );
		}
		else {
			// 暗転開始
			Popup.StartIndicator();

			// パラメータ作成
			Hashtable apiParameterHash = new Hashtable();
			apiParameterHash.Add( "mem_no", OwnerData.MemberID );
			apiParameterHash.Add( "device_id", Util.GetDeviceID() );
			apiParameterHash.Add( "compe_seq", RoundData.CompeSeq );
			apiParameterHash.Add( "group_id", RoundData.GroupID );
			apiParameterHash.Add( "hole_no", "99" );
			apiParameterHash.Add( "ext_flg", "1" );
			IDictionary API_PARAMETER = apiParameterHash;

			API.GetScoreJson( this, API_PARAMETER
							, new System.Action( this.Maintenance )
							, new System.Action( this.NetworkDisable )
							, new System.Action( this.Timeout )
							, new System.Action<WWW>( this.GetScoreSuccess )
							, new System.Action<WWW>( this.Fail ) );
		}
	}

	/// <summary>
	/// Upload response handler: it replaces the round's player slots and per-hole values with the
	/// server's member_list, clears the change flags, saves locally and opens the scorecard.
	/// </summary>
	private void InputScoreSuccess( WWW www )
	{
		Dictionary<string, object> json = MiniJSON.Json.Deserialize( www.text ) as Dictionary<string, object>;

		foreach( string key in json.Keys ) {
			try {
				Debug.Log( "[InputScore] " + key + " -> " + json[key].ToString() );
			}
			catch( NullReferenceException ) {
				Debug.Log( "[InputScore] " + key + " -> " + "null" );
			}
		}

		// 普通はありえないが、resultの項目がなかったら・・・。
		if( !json.ContainsKey( "result" ) ) {
			Debug.LogError( "InputScoreでresultが返ってないよ！" );
			Popup.PopupMessageBox( "サーバーから正しく値を取得できませんでした。" + Environment.NewLine + "何度も続くようであれば開発元に連絡してください。" );
			return ;
		}

		// なんか無いはずのresultの変換に失敗したらemergency
		int result = -1;
		if( !Int32.TryParse( json["result"].ToString(), out result ) ) {
			Debug.LogError( "InputScoreでresultの変換に失敗したよ！[" + json["result"] + "]" );
			Popup.PopupMessageBox( "サーバーから正しく値を取得できませんでした。" + Environment.NewLine + "何度も続くようであれば開発元に連絡してください。" );
			return ;
		}

		// The result and member_list checks each stop with a popup before any RoundData write.
		if( !json.ContainsKey( "member_list" ) ) {
			Debug.LogError( "InputScoreでmember_listが返ってないよ！" );
			Popup.PopupMessageBox( "サーバーから正しく値を取得できませんでした。" + Environment.NewLine + "何度も続くようであれば開発元に連絡してください。" );
			return ;
		}
		List<object> memberList = json["member_list"] as List<object>;
		// Slots past the returned member count are reset: empty IDs, score -1, putts 2 and point
		// -1000.
		for( int i = 0; i < RoundData.MemberID.Length; ++i ) {
			if( i >= memberList.Count ) {
				RoundData.MemberID[i] = string.Empty;
				RoundData.NotMemberID[i] = string.Empty;
				RoundData.MemberName[i] = string.Empty;
				RoundData.TeeID[i] = string.Empty;
				RoundData.CancelFlg[i] = string.Empty;
				RoundData.FriendID[i] = string.Empty;
				for( int j = 0; j < HOLE_MAX; ++j ) {
					RoundData.ScoreInputFlg[i, j] = string.Empty;
					RoundData.Score[i, j] = -1;
					RoundData.Putt[i, j] = 2;
					RoundData.Point[i, j] = -1000;
				}
			}
			else {
				// Each member entry needs every key read below and score_list entries "1" up to
				// the score array width, otherwise the lookup throws partway through the update.
				Dictionary<string, object> memberListTmp = memberList[i] as Dictionary<string, object>;
				RoundData.MemberID[i] = memberListTmp["mem_no"].ToString();
				RoundData.NotMemberID[i] = memberListTmp["not_mem_no"].ToString();
				RoundData.MemberName[i] = memberListTmp["mem_name"].ToString();
				RoundData.TeeID[i] = memberListTmp["tee_id"].ToString();
				RoundData.CancelFlg[i] = memberListTmp["cancel_flg"].ToString();
				RoundData.FriendID[i] = memberListTmp["friend_no"].ToString();

				Dictionary<string, object> scoreList = memberListTmp["score_list"] as Dictionary<string, object>;
				for ( int j = 0; j < RoundData.Score.GetLength( 1 ); ++j ) {
					Dictionary<string, object> scoreListTmp = scoreList[( j + 1 ).ToString()] as Dictionary<string, object>;
					RoundData.ScoreInputFlg[i, j] = scoreListTmp["score_flg"].ToString();
					// A server score of 0 is stored locally as -1, the reverse of the upload's -1
					// to 0 mapping.
					RoundData.Score[i, j] = int.Parse( scoreListTmp["score"].ToString() );
					if ( RoundData.Score[i, j] == 0 )
						RoundData.Score[i, j] = -1;
					RoundData.Putt[i, j] = int.Parse( scoreListTmp["pat"].ToString() );
					RoundData.Point[i, j] = int.Parse( scoreListTmp["point"].ToString() );
				}
			}
		}

		// A fresh all-false array marks every hole as synced, so the next event response takes the
		// download path.
		RoundData.UpdateFlg = new bool[HOLE_MAX];
		Util.SaveScoreData( true );

		ScoreCard.PrevScene = Application.loadedLevelName;
		Screen.orientation = ScreenOrientation.LandscapeLeft;
		Shutter.ChangeScene( "ScoreCard" );
	}

	/// <summary>
	/// Download response handler: it fills RoundData from member_list as the upload handler does,
	/// and also restores the owner's per-hole statistics, then saves and opens the scorecard
	/// without resetting UpdateFlg.
	/// </summary>
	private void GetScoreSuccess( WWW www )
	{
		Dictionary<string, object> json = MiniJSON.Json.Deserialize( www.text ) as Dictionary<string, object>;

		foreach( string key in json.Keys ) {
			try {
				Debug.Log( "[InputScore] " + key + " -> " + json[key].ToString() );
			}
			catch( NullReferenceException ) {
				Debug.Log( "[InputScore] " + key + " -> " + "null" );
			}
		}

		// 普通はありえないが、resultの項目がなかったら・・・。
		if( !json.ContainsKey( "result" ) ) {
			Debug.LogError( "InputScoreでresultが返ってないよ！" );
			Popup.PopupMessageBox( "サーバーから正しく値を取得できませんでした。" + Environment.NewLine + "何度も続くようであれば開発元に連絡してください。" );
			return ;
		}

		// なんか無いはずのresultの変換に失敗したらemergency
		int result = -1;
		if( !Int32.TryParse( json["result"].ToString(), out result ) ) {
			Debug.LogError( "InputScoreでresultの変換に失敗したよ！[" + json["result"] + "]" );
			Popup.PopupMessageBox( "サーバーから正しく値を取得できませんでした。" + Environment.NewLine + "何度も続くようであれば開発元に連絡してください。" );
			return ;
		}

		if( !json.ContainsKey( "member_list" ) ) {
			Debug.LogError( "InputScoreでmember_listが返ってないよ！" );
			Popup.PopupMessageBox( "サーバーから正しく値を取得できませんでした。" + Environment.NewLine + "何度も続くようであれば開発元に連絡してください。" );
			return ;
		}
		List<object> memberList = json["member_list"] as List<object>;
		for( int i = 0; i < RoundData.MemberID.Length; ++i ) {
			if( i >= memberList.Count ) {
				RoundData.MemberID[i] = string.Empty;
				RoundData.NotMemberID[i] = string.Empty;
				RoundData.MemberName[i] = string.Empty;
				RoundData.TeeID[i] = string.Empty;
				RoundData.CancelFlg[i] = string.Empty;
				RoundData.FriendID[i] = string.Empty;
				for( int j = 0; j < HOLE_MAX; ++j ) {
					RoundData.ScoreInputFlg[i, j] = string.Empty;
					RoundData.Score[i, j] = -1;
					RoundData.Putt[i, j] = 2;
					RoundData.Point[i, j] = -1000;
				}
			}
			else {
				Dictionary<string, object> memberListTmp = memberList[i] as Dictionary<string, object>;
				RoundData.MemberID[i] = memberListTmp["mem_no"].ToString();
				RoundData.NotMemberID[i] = memberListTmp["not_mem_no"].ToString();
				RoundData.MemberName[i] = memberListTmp["mem_name"].ToString();
				RoundData.TeeID[i] = memberListTmp["tee_id"].ToString();
				RoundData.CancelFlg[i] = memberListTmp["cancel_flg"].ToString();
				RoundData.FriendID[i] = memberListTmp["friend_no"].ToString();

				Dictionary<string, object> scoreList = memberListTmp["score_list"] as Dictionary<string, object>;
				for ( int j = 0; j < HOLE_MAX; ++j ) {
					Dictionary<string, object> scoreListTmp = scoreList[( j + 1 ).ToString()] as Dictionary<string, object>;
					RoundData.ScoreInputFlg[i, j] = scoreListTmp["score_flg"].ToString();
					RoundData.Score[i, j] = int.Parse( scoreListTmp["score"].ToString() );
					if ( RoundData.Score[i, j] == 0 )
						RoundData.Score[i, j] = -1;
					RoundData.Putt[i, j] = int.Parse( scoreListTmp["pat"].ToString() );
					RoundData.Point[i, j] = int.Parse( scoreListTmp["point"].ToString() );

					// オーナーのスコアのみ補完する
					if ( memberListTmp["mem_no"].ToString() == OwnerData.MemberID ) {
						// Only the owner's entry refreshes the shared per-hole statistic arrays;
						// guard_bunker_flg and par_on_flg are true for anything but "0", and
						// sand_save_flg only for "1".
						RoundData.FairClass[j] = scoreListTmp["fair_class"].ToString();
						RoundData.TeeOffClubClass[j] = scoreListTmp["tee_off_club_class"].ToString();
						RoundData.GuardBunkerFlg[j] = scoreListTmp["guard_bunker_flg"].ToString() != "0";
						RoundData.PenaltyCount[j] = int.Parse( scoreListTmp["penalty_count"].ToString() );
						RoundData.OBCount[j] = int.Parse( scoreListTmp["ob_count"].ToString() );
						RoundData.DrYds[j] = int.Parse( scoreListTmp["dr_yds"].ToString() );
						RoundData.NearYds[j] = int.Parse( scoreListTmp["near_yds"].ToString() );
						RoundData.ParOnFlg[j] = scoreListTmp["par_on_flg"].ToString() != "0";
						RoundData.SandSaveFlg[j] = scoreListTmp["sand_save_flg"].ToString() == "1";
					}
				}
			}
		}
		// Saving happens before the scene change, so the scorecard loads the synced data.
		Util.SaveScoreData( true );

		ScoreCard.PrevScene = Application.loadedLevelName;
		Screen.orientation = ScreenOrientation.LandscapeLeft;
		Shutter.ChangeScene( "ScoreCard" );
	}
}
