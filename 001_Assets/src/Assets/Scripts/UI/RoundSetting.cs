/*
 * Drives the round settings menu screen. Start highlights the current putt-input mode and shows
 * the loading indicator, then syncs round data from the server; SwitchCheckEventMode runs as that
 * sync's callback, enables or disables the event buttons and hides the indicator. Most click
 * handlers set static PrevScene fields on the destination screen and switch scenes. The round-join
 * and member handlers first call the API, and their success callbacks parse the JSON and fill
 * static state before moving on. The putt-mode handlers reset unentered putt values and send the
 * choice to the server, which UpdateSuccess then commits. All API calls share the same error
 * callbacks.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class RoundSetting : MonoBehaviour {

	/// <summary>
	/// Written into the PrevScene statics of the screens opened from here.
	/// </summary>
	private const string	PREV_SCENE	= "RoundSetting";


	/// <summary>
	/// The five buffers are filled together by GetMemberSuccess, each with four index-aligned slots
	/// (one per server member after sorting), and are then read by SetScoreData.
	/// </summary>
	private string[]					memberIDBuf;
	private string[]					notMemberIDBuf;
	private string[]					memberNameBuf;
	private string[]					teeIDBuf;
	private string[]					friendIDBuf;

	/// <summary>
	/// Putt mode chosen by the latest click, held until UpdateSuccess copies it into
	/// OwnerData.InputOtherPuttFlg; SetScoreData declares a local of the same name that hides this
	/// field.
	/// </summary>
	private bool		inputFlg;


	/// <summary>
	/// 初期化
	/// </summary>
	void Start () {
		GoogleAnalytics.PageTracking( this, "スコアメニュー設定" );

		// Yellow (255,224,0) marks the active putt mode and white marks the other; both click
		// handlers repaint with the same pair of colors.
		if( OwnerData.InputOtherPuttFlg == true ) {
			GameObject.Find("OtherPuttButton").GetComponent<Image>().color = new Color32(255, 224, 0, 255);
			GameObject.Find("MyPuttButton").GetComponent<Image>().color = new Color32(255, 255, 255, 255);
		} else {
			GameObject.Find("OtherPuttButton").GetComponent<Image>().color = new Color32(255, 255, 255, 255);
			GameObject.Find("MyPuttButton").GetComponent<Image>().color = new Color32(255, 224, 0, 255);
		}

		// ローディングを静的に呼び出して表示
		Popup.StartIndicator();

		// サーバーから取得・同期
		RoundData.ServerSync( this, SwitchCheckEventMode );
	}
	
	/// <summary>
	/// イベント限定切り替わり処理
	/// </summary>
	private void SwitchCheckEventMode() {
		// モードチェック、設定
		if( RoundData.EventMode == 2 || RoundData.EventMode == 3 ) {	// 2 or 3のときはイベント限定モード
			// Runs only after ServerSync calls back, so these buttons reflect the synced
			// EventMode; any other value, such as 0 or 1, enables both.
			GameObject.Find("Event_Button").GetComponent<Button>().interactable			= false;
			GameObject.Find("RoundShare_Button").GetComponent<Button>().interactable		= false;
		} else {
			GameObject.Find("Event_Button").GetComponent<Button>().interactable			= true;
			GameObject.Find("RoundShare_Button").GetComponent<Button>().interactable		= true;
		}
		
		// ローディングを静的に呼び出して終了
		Popup.StopIndicator();
	}


	/// <summary>
	/// クラブ設定
	/// </summary>
	public void OnClickClubSetting() {
		// Plain scene switch; no statics are prepared for the club screen.
		Shutter.GoNextScene("ClubSetting");
	}


	/// <summary>
	/// イベント設定
	/// </summary>
	public void OnClickEventSetting() {
		// Must be assigned before GoNextScene so the RoundCreate screen sees this scene as its
		// origin.
		RoundCreate.PrevScene = PREV_SCENE;

		Shutter.GoNextScene("RoundCreate");
	}


	/// <summary>
	/// コース設定
	/// </summary>
	public void OnClickCourseSetting() {
		// Origin and course data are prepared statically before the scene switch, in the same way
		// as the event setting.
		CourseSetting.PrevScene = PREV_SCENE;
		
		// 定義配列を取得
		string array = CourseSetting.SetCourseData();
		
		Shutter.GoNextScene("CourseSetting");
	}


	/// <summary>
	/// ラウンド参加設定
	/// </summary>
	public void OnClickRoundJointSetting() {
		// 通信開始
		IDictionary parameters = new Hashtable(){
			{"mem_no",    OwnerData.MemberID},
			{"device_id", Util.GetDeviceID()},
			{"list_type", RoundData.ListType}
		};
		
		// Callbacks are passed in a fixed order: maintenance, network failure, timeout, success
		// with the response, failure with the response; unlike the member handler, no indicator is
		// started here.
		API.ListRound( this, parameters, Maintenance, NetworkDisable, Timeout, GetListSuccess, Fail );
	}

	/// <summary>
	/// Finds the listed round whose compe_seq equals RoundData.CompeSeq and copies its event_seq,
	/// then chooses the next screen. Any integer result passes; only a missing or non-numeric
	/// result stops it. If no entry matches, EventSeq keeps its earlier value.
	/// </summary>
	void GetListSuccess( WWW www ) {
		// JSONPを取得
		Dictionary<string, object> data = MiniJSON.Json.Deserialize(www.text) as Dictionary<string, object>;

		// resultが存在するかの判定 ※サーバーから"result"が返ってきていないとき
		if(data.ContainsKey("result") == false) {
			Debug.LogError("UpdateMemberでresultが返ってないよ！");
			// Returning here keeps the current screen open with only the message shown.
			Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。" + System.Environment.NewLine +
			                      "何度も続くようであれば開発元に連絡してください。");
			return;
		}
		
		// resultを数値に変換
		int result = -1;
		
		// ToString is used because MiniJSON may hand back the number as a boxed numeric type or as
		// a string, and both parse here.
		if(int.TryParse(data["result"].ToString(), out result) == false) {
			Debug.LogError("UpdateMemberでresultの変換に失敗したよ！[" + data["result"] + "]");
			Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。" + System.Environment.NewLine +
			                      "何度も続くようであれば開発元に連絡してください。");
			return;
		}

		// The first match ends the search, so later entries with the same compe_seq are ignored.
		List<object>	resultList = data["round_list"] as List<object>;
		
		foreach( object innerObj in resultList ) {
			// ROUNDListのオブジェクトを辞書型に変換
			Dictionary<string, object> innerData = innerObj as Dictionary<string, object>;
			if(innerData["compe_seq"].ToString() == RoundData.CompeSeq) {
				RoundData.EventSeq = innerData["event_seq"].ToString();
				break;
			}
		}
		
		// 初期化しておく
		MemberSetting.EventSeq = string.Empty;
		// These statics are set for the next screens before the scene changes.
		RoundSearch.PrevScene = PREV_SCENE;
		RoundShare.IsRoundSetting = true;

		// 遷移
		if( RoundData.EventSeq != RoundData.CompeSeq ) {
			// Example: compe_seq "12" with event_seq "7" goes to RoundShare; if event_seq is also
			// "12" the round search scene is opened instead.
			Shutter.GoNextScene("RoundShare");
		} else {
			Shutter.GoNextScene("RoundSeach");
		}
	}


	/// <summary>
	/// メンバー設定
	/// </summary>
	public void OnClickMemberSetting() {
		// ローディングを静的に呼び出して表示
		Popup.StartIndicator();

		// 通信開始
		IDictionary parameters = new Hashtable(){
			{"mem_no",    OwnerData.MemberID},
			{"device_id", Util.GetDeviceID()},
			{"compe_seq", RoundData.CompeSeq},
			{"group_id",  RoundData.GroupID}
		};
		
		// The indicator started above stays visible through the request; this class does not stop
		// it on the member path.
		API.GetMember( this, parameters, Maintenance, NetworkDisable, Timeout, GetMemberSuccess, Fail );
	}

	/// <summary>
	/// Filters deleted members, sorts the rest with the owner first and then by sort_seq, and
	/// copies them into the four slot buffers. It then realigns local scores with SetScoreData
	/// before handing play-start flags to MemberSetting.
	/// </summary>
	void GetMemberSuccess( WWW www ) {
		// JSONをパース
		Dictionary<string, object> data = MiniJSON.Json.Deserialize(www.text) as Dictionary<string, object>;
		
		// resultが存在するかの判定 ※サーバーから"result"が返ってきていないとき
		if(data.ContainsKey("result") == false) {
			Debug.LogError("UpdateMemberでresultが返ってないよ！");
			Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。" + System.Environment.NewLine +
			                      "何度も続くようであれば開発元に連絡してください。");
			return;
		}
		
		// resultを数値に変換
		int result = -1;
		
		if(int.TryParse(data["result"].ToString(), out result) == false) {
			Debug.LogError("UpdateMemberでresultの変換に失敗したよ！[" + data["result"] + "]");
			Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。" + System.Environment.NewLine +
			                      "何度も続くようであれば開発元に連絡してください。");
			return;
		}
		
		// ティーの名前一覧を取得
		var teeList = DBUtil.GetTeeList( GolfCourseData.GolfCourseID );
		
		// 保存済みの値を取得
		List<object>	resultList = data["member_list"] as List<object>;

		// 削除フラグの立っているものを除く
		for( int idx = resultList.Count - 1; idx >= 0; idx-- ) {
			// 辞書型に変換
			Dictionary<string, object> keyValueList = resultList[idx] as Dictionary<string, object>;

			// The loop walks backward so that RemoveAt does not shift entries that have not been
			// visited yet.
			if( keyValueList["del_flg"].ToString() == "1" ) {
				resultList.RemoveAt( idx );
			}
		}
		
		// 表示順に並び替え
		resultList.Sort (delegate(object x, object y) {
			// 辞書型に変換
			Dictionary<string, object> innerX = x as Dictionary<string, object>;
			Dictionary<string, object> innerY = y as Dictionary<string, object>;
			
			// 自分は先に
			if(innerX["mem_no"].ToString() == OwnerData.MemberID) {
				// Whenever x is the owner it sorts first; the y check only applies when x is not
				// the owner.
				return -1;
			} else if(innerY["mem_no"].ToString() == OwnerData.MemberID) {
				return 1;
			}
			
			// Ascending sort_seq: for x=3 and y=1 the comparer returns 2, so x goes after y.
			int resultX = int.Parse(innerX["sort_seq"].ToString());
			int resultY = int.Parse(innerY["sort_seq"].ToString());
			
			return resultX - resultY;
		});

		// メンバー数分の領域作成
		memberIDBuf		= new string[4];
		// Fixed at four slots whatever the server list length.
		notMemberIDBuf	= new string[4];
		memberNameBuf	= new string[4];
		teeIDBuf		= new string[4];
		friendIDBuf		= new string[4];

		// プレイ開始フラグ
		bool[] playStartFlgs = new bool[4];
		
		// 保持しているメンバー分だけシートを用意する
		for( int roundMemberIndex = 0; roundMemberIndex < RoundData.MemberID.Length; roundMemberIndex++ ) {
			// One pass per entry of RoundData.MemberID; with 2 server members and 4 entries, slots
			// 2 and 3 are blanked and marked not started.
			if (roundMemberIndex >= resultList.Count) {
				memberIDBuf		[roundMemberIndex] = string.Empty;
				notMemberIDBuf	[roundMemberIndex] = string.Empty;
				memberNameBuf	[roundMemberIndex] = string.Empty;
				teeIDBuf		[roundMemberIndex] = string.Empty;
				friendIDBuf		[roundMemberIndex] = string.Empty;
				playStartFlgs	[roundMemberIndex] = false;

			} else {
				// 辞書型に変換
				Dictionary<string, object> keyValueList = resultList[roundMemberIndex] as Dictionary<string, object>;

				memberIDBuf		[roundMemberIndex] = keyValueList["mem_no"].ToString();
				notMemberIDBuf	[roundMemberIndex] = keyValueList["not_mem_no"].ToString();
				memberNameBuf	[roundMemberIndex] = keyValueList["mem_name"].ToString();
				teeIDBuf		[roundMemberIndex] = keyValueList["tee_id"].ToString();
				friendIDBuf		[roundMemberIndex] = keyValueList["friend_no"].ToString();
				// Only the string "1" counts as started; any other value is false.
				playStartFlgs	[roundMemberIndex] = (keyValueList["play_start"].ToString() == "1")? true : false;
			}
		}
		
		// スコアメニュー設定の初期化
		SetScoreData();
		
		// SetScoreData must run after the buffers above are filled, because it matches them
		// against RoundData's current rows.
		MemberSetting.PrevScene = PREV_SCENE;

		// プレイ開始フラグを反映
		MemberSetting.ChangeMemberSet( playStartFlgs );

		// メンバー設定に遷移
		Shutter.GoNextScene("MemberSetting");
	}


	/// <summary>
	/// スコアメニュー設定の初期化
	/// </summary>
	private void SetScoreData() {
		// メンバー用領域作成
		var bufScore			= new int[4,18];
		// Builds new 4x18 score tables in server member order from the rows already held in
		// RoundData.
		var bufPutt				= new int[4,18];
		var bufPoint			= new int[4,18];
		var bufScoreInputFlg	= new string[4,18];
		
		for( int memberIndex = 0; memberIndex < 4; memberIndex++ ) {
			// SP、FB、HCのメンバーフラグ
			bool inputFlg = false;
			
			for( int roundMemberIndex = 0; roundMemberIndex < 4; roundMemberIndex++ ) {
				// Example: if server slot 0 holds member "5" and RoundData row 2 has MemberID "5",
				// all 18 holes of row 2 are copied into slot 0, provided the non-member IDs match
				// or the member ID is positive.
				if( memberIDBuf[memberIndex] == RoundData.MemberID[roundMemberIndex] ) {
					// SP、FB、またはHCが対象者の場合はメンバー情報の上書きを行う
					if( notMemberIDBuf[memberIndex] == RoundData.NotMemberID[roundMemberIndex]
					 || 0 < int.Parse(memberIDBuf[memberIndex]) ) {
						for( int holeIndex = 0; holeIndex < 18; holeIndex++ ) {
							bufScore[memberIndex,holeIndex]			= RoundData.Score[roundMemberIndex,holeIndex];
							bufPutt[memberIndex,holeIndex]			= RoundData.Putt[roundMemberIndex,holeIndex];
							bufPoint[memberIndex,holeIndex]			= RoundData.Point[roundMemberIndex,holeIndex];
							bufScoreInputFlg[memberIndex,holeIndex]	= RoundData.ScoreInputFlg[roundMemberIndex,holeIndex];
						}
						inputFlg = true;
					}
				}
			}
			
			// A slot with no matching row gets defaults: score -1, 2 putts, point -1000 and an
			// empty input flag.
			if( inputFlg == false ) {
				// メンバー情報の初期化
				for( int holeIndex = 0; holeIndex < 18; holeIndex++ ) {
					bufScore[memberIndex,holeIndex]			= -1;
					bufPutt[memberIndex,holeIndex]			= 2;
					bufPoint[memberIndex,holeIndex]			= -1000;
					bufScoreInputFlg[memberIndex,holeIndex]	= string.Empty;
				}
			}
		}
		
		// Whole arrays are replaced, so RoundData rows now follow the order of the server list.
		RoundData.Score				= bufScore;
		RoundData.Putt				= bufPutt;
		RoundData.Point				= bufPoint;
		RoundData.ScoreInputFlg		= bufScoreInputFlg;
		
		// スコアの記録
		Util.SaveScoreData(true);
	}


	/// <summary>
	/// クリック時：自分のPT
	/// </summary>
	public void OnClickMyPutt() {
		// 処理重複防止
		if( OwnerData.InputOtherPuttFlg == true ) {
			// Acts at once as the double-click guard; UpdateSuccess later rewrites it from the
			// inputFlg field.
			OwnerData.InputOtherPuttFlg			= false;			// 初回通信でだけ使用、通信完了時に確定
			
			// Only holes whose input flag is empty or "0" are reset: row 0 gets 2 putts and every
			// other row gets -10, while entered holes keep their values.
			for( int memberIndex = 0; memberIndex < RoundData.Putt.GetLength(0); memberIndex++ ) {
				for( int holeIndex = 0; holeIndex < RoundData.Putt.GetLength(1); holeIndex++ ) {					
					if( string.IsNullOrEmpty(RoundData.ScoreInputFlg[memberIndex,holeIndex]) == true
					 || RoundData.ScoreInputFlg[memberIndex,holeIndex] == "0" ) {						// 未入力はデフォルトに戻す
						if( memberIndex == 0 ) {
							RoundData.Putt[memberIndex,holeIndex] = 2;
						} else {
							RoundData.Putt[memberIndex,holeIndex] = -10;
						}
					}
				}
			}
			
			// The buttons are repainted before the request, so they show the new mode even while
			// the server call is still pending.
			GameObject.Find("OtherPuttButton").GetComponent<Image>().color	= new Color32(255, 255, 255, 255);
			GameObject.Find("MyPuttButton").GetComponent<Image>().color		= new Color32(255, 224, 0, 255);
			
			// ローディング
			Popup.StartIndicator();
			
			// API通信準備
			IDictionary parameters = new Hashtable(){
				{"mem_no",          OwnerData.MemberID},
				{"device_id",       Util.GetDeviceID()},
				{"pat_input_class", "1"}
			};
			
			// 通信中に更新されないように一時保存
			inputFlg = false;
			
			// 通信開始
			API.UpdateProfile( this, parameters, Maintenance, NetworkDisable, Timeout, UpdateSuccess, Fail );
		}
	}


	/// <summary>
	/// クリック時：他の人のPT
	/// </summary>
	public void OnClickOtherPutt() {
		// 処理重複防止
		if( OwnerData.InputOtherPuttFlg == false ) {
			// Same guard as OnClickMyPutt, but in the opposite direction.
			OwnerData.InputOtherPuttFlg			= true;		// 初回通信でだけ使用、通信完了時に確定
			
			// In this mode every row's unentered holes reset to 2 putts, row 0 included.
			for( int memberIndex = 0; memberIndex < RoundData.Putt.GetLength(0); memberIndex++ ) {
				for( int holeIndex = 0; holeIndex < RoundData.Putt.GetLength(1); holeIndex++ ) {
					if( string.IsNullOrEmpty(RoundData.ScoreInputFlg[memberIndex,holeIndex]) == true
					 || RoundData.ScoreInputFlg[memberIndex,holeIndex] == "0" ) {						// 未入力はデフォルトに戻す
						RoundData.Putt[memberIndex,holeIndex] = 2;
					}
				}
			}
			
			GameObject.Find("OtherPuttButton").GetComponent<Image>().color	= new Color32(255, 224, 0, 255);
			GameObject.Find("MyPuttButton").GetComponent<Image>().color		= new Color32(255, 255, 255, 255);
			
			// ローディング
			Popup.StartIndicator();
			
			// API通信準備
			IDictionary parameters = new Hashtable(){
				{"mem_no",          OwnerData.MemberID},
				{"device_id",       Util.GetDeviceID()},
				{"pat_input_class", "0"}
			};
			
			// 通信中に更新されないように一時保存
			inputFlg = true;
			
			// 通信開始
			API.UpdateProfile( this, parameters, Maintenance, NetworkDisable, Timeout, UpdateSuccess, Fail );
		}
	}

	/// <summary>
	/// Commits the mode stored in inputFlg once the server has accepted it. The two early returns
	/// leave the flag set by the click as it is and leave the indicator showing.
	/// </summary>
	void UpdateSuccess( WWW www ) {
		// JSONをパース
		Dictionary<string, object> dataOwner = MiniJSON.Json.Deserialize(www.text) as Dictionary<string, object>;
		
		// resultが存在するかの判定 ※サーバーから"result"が返ってきていないとき
		if(dataOwner.ContainsKey("result") == false) {
			Debug.LogError("UpdateFriendでresultが返ってないよ！");
			Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。" + System.Environment.NewLine +
			                      "何度も続くようであれば開発元に連絡してください。");
			return;
		}
		
		// resultを数値に変換
		int result = -1;
		
		if(int.TryParse(dataOwner["result"].ToString(), out result) == false) {
			Debug.LogError("UpdateFriendでresultの変換に失敗したよ！[" + dataOwner["result"] + "]");
			Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。" + System.Environment.NewLine +
			                      "何度も続くようであれば開発元に連絡してください。");
			return;
		}
		
		// 受け取ったタイミングで入力情報を反映
		OwnerData.InputOtherPuttFlg = inputFlg;
		
		// ローディングを静的に呼び出して終了
		Popup.StopIndicator();
	}


	/// <summary>
	/// サーバーメンテナンス中
	/// </summary>
	private void Maintenance() {
		// Used as the maintenance callback for every API call in this class.
		Popup.PopupMessageBox("ただいまサーバーメンテナンス中です。" + System.Environment.NewLine +
		                      "ご不便をおかけいたしますが再開までもうしばらくお待ちください。");
	}


	/// <summary>
	/// 通信環境エラー
	/// </summary>
	private void NetworkDisable() {
		Popup.PopupMessageBox("通信エラーが発生しました。" + System.Environment.NewLine +
												"通信環境の良いところで再度アクセスしてください。");
	}


	/// <summary>
	/// タイムアウト
	/// </summary>
	private void Timeout() {
		Popup.PopupMessageBox("タイムアウトエラーが発生しました。" + System.Environment.NewLine +
		                      "通信環境の良いところで再度アクセスしてください。");
	}


	/// <summary>
	/// 通信失敗
	/// </summary>
	/// <param name="www"></param>
	private void Fail(WWW www) {
		string responseCode = string.Empty;
		
		try {
			if(www.responseHeaders.ContainsKey("STATUS")) {
				responseCode = www.responseHeaders["STATUS"];
			} else {
				responseCode = www.responseHeaders["NULL"];
			}
		} catch( System.Exception ) {
			responseCode = www.error;
		}
		
		Debug.Log("FriendEntryResponseCode:" + responseCode);
		
		if(responseCode.Contains("400")) {
			Popup.PopupMessageBox("システムエラーです。");
		} else if(responseCode.Contains("401") || 
		          responseCode.Contains("No authentication challenges found")) {
			// On 401, or the matching authentication error text, the popup's callback sends the
			// app back to its first scene.
			Popup.PopupMessageBox("データは引継がれました。", Util.GoFirstScene);
		} else if(responseCode.Contains("404")) {
			Popup.PopupMessageBox("通信エラーが発生しました。" + System.Environment.NewLine +
			                      "通信環境の良いところで再度アクセスしてください。");
		} else if(responseCode.Contains("405")) {
			Popup.PopupMessageBox("NGワードです。");
		} else if(responseCode.Contains("406")) {
			Popup.PopupMessageBox("データがありません。");
		} else {
			// Any status not matched above falls back to the same network-error message as 404.
			Popup.PopupMessageBox("通信エラーが発生しました。" + System.Environment.NewLine +
			                      "通信環境の良いところで再度アクセスしてください。");
		}
	}


}
