/*
 * Shows the player's friend list in a scrolling UI, keeps a local JSON copy in the persistent data
 * folder, and lets rows be picked for a team slot, edited or deleted. Start reads the local file
 * and calls API.ListFriend, sending the saved fetch time when there is one. ListFriendSuccess
 * merges the reply into the file with SaveFriendList, then SetFriendList sorts margeFriendList and
 * FriendListViewUpdate rebuilds the rows. The sort, view and edit buttons change sortPattern,
 * viewPattern, isEdit and isLock, which the row builders and lock handlers share. A delete goes
 * through API.UpdateFriendJson and DeleteSuccess, which merges and redraws the same way, while the
 * static prevScene and memberIndex carry the caller's context in and are handed on or cleared when
 * leaving.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;


public class Friend : MonoBehaviour {

	// ボタンの高さ
	private const float BUTTON_HEIGHT = 100f;
	/// <summary>
	/// Cap on friend count. At 300 or more, AddFriend refuses and no add button is drawn, which
	/// also moves every row up one slot and swaps the row colour order.
	/// </summary>
	private const int FRIEND_MAX = 300;


	// ソートパターン
	private int sortPattern;
	// 表示パターン
	private int viewPattern;


	/// <summary>
	/// The add prefab is the top "add friend" row; the gray and light-gray prefabs are friend rows,
	/// alternated by position. Each friend row must hold NameText, IDText, MemberImage,
	/// Lock_Button, ListDelet_Button and ListEdit_Button children, with a Text under the two list
	/// buttons, because they are looked up by name.
	/// </summary>
	public GameObject addButtonPrefub;
	public GameObject lightGrayButtonPrefub;
	public GameObject grayButtonPrefub;

	// 編集可能フラグ
	private bool isEdit;

	// ロックマーク
	public Sprite[] LOCK_IMAGE;

	// ロック用フラグ
	private bool[] isLock = new bool[0];

	// 現在の表示位置
	private int viewIndex;

	private bool viewFlg;

	private int jBuf;

	// Listに追加する項目があるのでそのキャッシュ
	private List<object> margeFriendList = new List<object>();

	// 遷移先から受け取る値
	private static string prevScene = string.Empty;
	/// <summary>
	/// Write-only entry point: another scene sets PrevScene before loading this one, and as a
	/// static it survives the scene change. "MemberSetting" switches the list into pick mode, and
	/// OnClickReturn uses the value as the scene to go back to.
	/// </summary>
	public static string PrevScene{
		set{ prevScene = value; }
	}
	/// <summary>
	/// -1 means no slot. OnClickFriend only calls MemberSetting.SetMember when this is above 0, and
	/// AddFriend resets it to -1 after passing it to FriendEntry.
	/// </summary>
	private static int memberIndex = -1;
	public static int MemberIndex{
		set{ memberIndex = value; }
	}

	/// <summary>
	/// Runs once on scene load. It clears leftover rows, shows 0/300 until the reply arrives and
	/// starts the request; rows are only drawn once ListFriendSuccess runs.
	/// </summary>
	void Start () {
		// 下位互換で子階層のオブジェクトがあれば削除
		foreach( Transform child in GameObject.Find("Scroll_List").transform ){
			Destroy( child.gameObject );
		}

		// フレンド数をリセット
		GameObject.Find("ListTitleText").GetComponent<Text>().text = "フレンド(0/" + FRIEND_MAX + ")";

		// FriendListViewUpdate stops the indicator at the end of a successful redraw.
		Popup.StartIndicator();
		// JSON送信用
		IDictionary param;
		// mem_no and device_id identify the caller. param refers to this same Hashtable, so the
		// optional update key added below goes into the request.
		Hashtable header = new Hashtable();
		header.Add( "mem_no", OwnerData.MemberID );
		header.Add( "device_id", Util.GetDeviceID() );
		param = header;

		// 手元にあるフレンドリスト
		margeFriendList = this.LoadFriendList();

		// 最終プレイ時点のフレンドリスト
		string strGetTime = this.LoadFriendListGetTime();

		// 取得できていてフレンドリストがあるなら
		if( !string.IsNullOrEmpty(strGetTime) && margeFriendList.Count != 0 ){
			// 送信データに付加
			param.Add( "update", strGetTime );
		}

		// update is sent only when both a saved fetch time and at least one saved friend exist;
		// otherwise the request goes without it. Each outcome has its own callback: maintenance,
		// no network, timeout, success with the response, or failure with the response.
		API.ListFriend(
			this,
			param,
			new System.Action(this.Maintenance),
			new System.Action(this.NetworkDisable),
			new System.Action(this.Timeout),
			new System.Action<WWW>(this.ListFriendSuccess),
			new System.Action<WWW>(this.Fail)
		);
	}

	//ListFriendの結果のサーバーからの帰り待ち状態
	private void ListFriendSuccess(WWW www) {
		// MiniJSON returns JSON objects as Dictionary<string, object> and arrays as List<object>.
		// All friend code below casts to that shape.
		Dictionary<string, object> data = MiniJSON.Json.Deserialize(www.text) as Dictionary<string, object>;
		// -- ディバック用 --
		foreach (string key in data.Keys) {
			try{
				// ToString on a null value throws. The catch turns that into a "-> null" log line
				// so one empty field does not stop the dump.
				Debug.Log("[ListFriend] " + key + " -> " + data [key].ToString ());
			}catch( System.NullReferenceException ){
				Debug.Log ("[ListFriend] " + key + " -> null");
			}
		}
		// -----------------------------

		// 正しく帰ってきていない場合
		if( !data.ContainsKey("result") ){
			Debug.LogError("ListFriendでresultが返ってないよ！");
			// メッセージを出す
			Popup.PopupMessageBox(
				"サーバーから正しく値を取得できませんでした。" + Environment.NewLine +
				"何度も続くようであれば開発元に連絡してください。",
				null
			);
			return;
		}

		// エラーコードのパース
		int result = -1;

		// The code checks only that result parses as an integer. Its value is not compared, so any
		// numeric result goes on to the merge and redraw.
		if( !int.TryParse(data["result"].ToString(), out result) ){
			Debug.LogError("ListFriendでresultの変換に失敗したよ！[" + data["result"] + "]");
			Popup.PopupMessageBox(
				"サーバーから正しく値を取得できませんでした。" + Environment.NewLine +
				"何度も続くようであれば開発元に連絡してください。",
				null
			);
			return;
		}

		// サーバーから返ってきたフレンドリスト
		margeFriendList = this.SaveFriendList( data["friend_list"] as List<object> );
	
		// マージしたリストを表示
		this.SetFriendList();

	}

	// サーバーから取得した差分を内であるリストに追加して、保存もする
	private List<object> SaveFriendList( List<object> newFriendList ){

		// 増減がないなら処理を終える
		if( newFriendList.Count <= 0 ){
			// An empty reply is taken as no change since the saved time. The file is left
			// untouched and its list is reloaded as is.
			Debug.Log("新規に保存する必要はない");
			return LoadFriendList();
		}

		// 手元にあるフレンドリスト
		List<object> oldFriendList = LoadFriendList();

		// 新しく取得したリストを順番に見ていく
		for (int newI = 0; newI < newFriendList.Count; newI++) {

			// For each incoming entry, findUserFlg stays true until a local entry with the same
			// friend_no is replaced, and deleteFlg marks one that was removed. Example: local [no
			// 1, no 2] and incoming [no 1 del_flg 0, no 2 del_flg 1, no 3 del_flg 0] give [updated
			// no 1, no 3]. An incoming del_flg 1 for an unknown number adds nothing.
			bool findUserFlg = true;
			bool deleteFlg = false;
			Dictionary<string, object> newData = newFriendList [newI] as Dictionary<string, object>;

			// なんかデータがないなら処理を中断
			if (string.IsNullOrEmpty (newData ["friend_name"].ToString ())) {
				// Incoming entries with an empty friend_name are ignored entirely: they are
				// neither added nor used to update or delete.
				continue;
			}

			// 手元にマッチする項目があるか調べる
			for (int oldI = 0; oldI < oldFriendList.Count; oldI++) {
				Dictionary<string, object> oldData = oldFriendList [oldI] as Dictionary<string, object>;

				// 何故か中身がスカスカなやつは消す
				if( string.IsNullOrEmpty (oldData ["friend_name"].ToString ()) ){
					// A local entry with an empty friend_name is dropped when the scan reaches it.
					// Removing then breaking keeps the index from skipping an element, but it ends
					// this scan, so the incoming entry is then handled as not found and appended
					// unless it carries del_flg 1.
					oldFriendList.RemoveAt (oldI);
					break;
				}

				// フレンド番号が一緒ならば
				if (newData ["friend_no"].ToString () == oldData ["friend_no"].ToString ()) {
				
					// 削除フラグが立っていないなら
					if (newData ["del_flg"].ToString () != "1") {
						// 手元のデータを差し替える
						oldFriendList [oldI] = newData;
						// Marks the entry as handled so it is not appended below. The replacement
						// swaps in the whole incoming dictionary, so fields that exist only in the
						// local copy are dropped.
						findUserFlg = false;
					} else {
						// 削除フラグがたったら削除する
						oldFriendList.RemoveAt (oldI);
						deleteFlg = true;
					}
					// Only the first local entry with this friend_no is touched; later duplicates
					// stay as they are.
					break;
				}
			}

			// 存在しない場合で削除フラグが立っていないならリストに追加
			if (findUserFlg && !deleteFlg && newData ["del_flg"].ToString() != "1") {
				// New numbers go to the end. Order does not matter here because SetFriendList
				// sorts before drawing.
				oldFriendList.Add (newData);
			}
		}

	
		/*
		 * 
		 * 保存処理
		 * 
		 */

		// 保存用データを作る
		Dictionary<string, object> dataMarge = new Dictionary<string, object> ();
		// The fetch time is the device's local clock at merge time, stored as text. Start sends it
		// back as update next time.
		dataMarge ["friend_list_get_time"] = DateTime.Now.ToString ("yyyy-MM-dd HH:mm:ss");
		// The file holds exactly these two keys, which LoadFriendList and LoadFriendListGetTime
		// read back.
		dataMarge ["friend_list"] = oldFriendList;
		// jsonに
		string strSrc = MiniJSON.Json.Serialize (dataMarge);

		// ファイルパスを生成
		string strPath = Application.persistentDataPath + "/FriendData.json";
		try{
			// false overwrites the whole file on each save instead of appending.
			using( StreamWriter writer = new StreamWriter(strPath, false, Encoding.UTF8) ){
				writer.Write ( strSrc );
			}
		} catch (Exception) {
			// 失敗したメッセージを出す
			Popup.PopupMessageBox (
				"フレンドファイルの書き込みに失敗しました。",
				null
			);
			// The merged list is returned even when the write fails. The screen then shows the
			// merge while the file keeps the older list and the older fetch time.
			return oldFriendList;
		}

		return oldFriendList;
	}

	// ファイルからフレンドリストを取得
	private List<object> LoadFriendList(){
		// ファイルパスを生成
		string strPath = Application.persistentDataPath + "/FriendData.json";

		// With no file, the result is an empty list, which also keeps Start from sending update.
		if( !File.Exists (strPath) ){
			return new List<object> ();
		}

		string strBuf = string.Empty;

		try {
			using( StreamReader reader = new StreamReader(strPath, Encoding.UTF8) ){
				strBuf = reader.ReadToEnd ();
			}
		} catch (Exception) {
			Debug.Log("friendList失敗");
			// 失敗したメッセージを出す
			Popup.PopupMessageBox (
				"フレンドファイルの読み込みに失敗しました。",
				null
				);
			// A read error is reported and then treated like an empty list.
			return new List<object> ();
		}

		Dictionary<string, object> jsonSaveData = MiniJSON.Json.Deserialize (strBuf) as Dictionary<string, object>;

		// The as cast yields null when friend_list is present but is not a JSON array.
		return jsonSaveData ["friend_list"] as List<object>;
	}

	// ファイルからフレンドリストの取得時刻を取得
	private string LoadFriendListGetTime(){
		// ファイルパスを生成
		string strPath = Application.persistentDataPath + "/FriendData.json";

		// Reads the same file independently of LoadFriendList. An absent file gives the empty
		// string, which Start treats as no saved time.
		if( !File.Exists (strPath) ){
			return string.Empty;
		}

		string strBuf = string.Empty;

		try {
			// GetEncoding("UTF-8") gives the same UTF-8 encoding the other reader and the writer
			// use.
			using( StreamReader reader = new StreamReader(strPath, Encoding.GetEncoding("UTF-8")) ){
				strBuf = reader.ReadToEnd ();
			}
		} catch (Exception) {
			Debug.Log("getTime失敗");
			// 失敗したメッセージを出す
			Popup.PopupMessageBox (
				"フレンドファイルの読み込みに失敗しました。",
				null
			);
			return string.Empty;
		}

		Dictionary<string, object> jsonSaveData = MiniJSON.Json.Deserialize (strBuf) as Dictionary<string, object>;

		// The value comes back in the yyyy-MM-dd HH:mm:ss text that SaveFriendList wrote.
		return jsonSaveData ["friend_list_get_time"].ToString();
	}

	// フレンドリストをビューに反映
	private void SetFriendList(){

		// 表示位置をリセット
		viewIndex = 0;
		// viewIndex is the first list index the row builders start from. Because it is 0 here,
		// FriendListViewUpdate can treat its loop index minus skipped rows as the on-screen
		// position.
		jBuf = 0;

		// 下位互換で子階層のオブジェクトがあれば削除
		foreach( Transform child in GameObject.Find("Scroll_List").transform ){
			// Unity destroys these at the end of the frame, so for the rest of this frame they
			// still sit under Scroll_List beside the new rows.
			Destroy( child.gameObject );
		}

		// フレンド数をリセット
		GameObject.Find("ListTitleText").GetComponent<Text>().text = "フレンド(" + margeFriendList.Count.ToString() + "/" + FRIEND_MAX + ")";

		// ロック用配列についていい感じに初期化を
		isLock = new bool[margeFriendList.Count];

		// isLock holds one flag per row, and true means locked: the delete and edit buttons are
		// hidden. It is sized to the whole list here so FriendListViewUpdate can index it by list
		// position while drawing. The member and non-member views then shrink it to the drawn row
		// count.
		for( int i = 0; i < isLock.Length; i++ ){
			isLock [i] = true;
		}

		// Sorting is done in place on margeFriendList, so every index captured by a row button
		// afterwards refers to this sorted order. Pattern 0 sorts by name, 1 by play count from
		// high to low, and any other value by last play date, newest first.
		switch (sortPattern) {
		case 0:
			// 50音順
			margeFriendList.Sort( new NameComparer() );
			break;
		case 1:
			// プレイ回数順
			margeFriendList.Sort( new PlayCountComparer() );
			break;
		default:
			// 最終プレイ日
			margeFriendList.Sort (new PlayDateComparer ());
			break;
		}

		this.FriendListViewUpdate();
	}

	//メンバーエントリー画面へ
	private void AddFriend() {
		// At the cap, a message is shown and the scene stays. Below the cap, FriendEntry opens in
		// create mode (UpdateFlg false, FriendNo 0) and inherits this scene's caller context.
		if (margeFriendList.Count >= FRIEND_MAX) {
			Popup.PopupMessageBox(
				"登録人数が上限に達しています。" + Environment.NewLine +
				"これ以上登録することはできません。",
				null
			);
		}else {
			FriendEntry.UpdateFlg = false;
			FriendEntry.PrevScene = prevScene;
			FriendEntry.MemberIndex = memberIndex;
			FriendEntry.FriendNo = 0;
			// The context now lives in FriendEntry, so both statics go back to their empty values.
			prevScene = string.Empty;
			memberIndex = -1;
			Shutter.GoNextScene ("FriendEntry");
		}
	}

	#region 通信アクセス時のエラー発生時処理
	// Maintenance
	void Maintenance() {
		Popup.PopupMessageBox(
			"ただいまサーバーメンテナンス中です。" + Environment.NewLine +
			"ご不便をおかけいたしますが再開までもうしばらくお待ちください。",
			null
		);
	}
	// NetworkDisable
	void NetworkDisable() {
		Popup.PopupMessageBox(
			"通信エラーが発生しました。" + Environment.NewLine +
			"通信環境の良いところで再度アクセスしてください。",
			null
		);
	}
	// Timeout
	void Timeout() {
		Popup.PopupMessageBox(
			"タイムアウトエラーが発生しました。" + Environment.NewLine +
			"通信環境の良いところで再度アクセスしてください。",
			null
		);
	}
	void Fail(WWW www) {
		string headerResponse = string.Empty;
		// ヘッダの取得
		try{
			if( www.responseHeaders.ContainsKey("STATUS") ){
				headerResponse = www.responseHeaders["STATUS"];
			}else{
				headerResponse = www.responseHeaders["NULL"];
			}
		}catch( System.Exception ){
			headerResponse = www.error;
		}

		// エラーコードのデバック
		Debug.Log("FriendEntryResponseCode:" + headerResponse);

		// ヘッダからエラーを返す
		if (headerResponse.Contains ("400")) {
			Popup.PopupMessageBox (
				"システムエラーです。",
				null
			);

		} else if (headerResponse.Contains ("401") || headerResponse.Contains("No authentication challenges found")) {
			// 401, or that phrase in the text, shows a message whose close callback is
			// Util.GoFirstScene.
			Popup.PopupMessageBox (
				"データは引継がれました。",
				Util.GoFirstScene
			);

		} else if (headerResponse.Contains ("404")) {
			Popup.PopupMessageBox (
				"通信エラーが発生しました。" + Environment.NewLine +
				"通信環境の良いところで再度アクセスしてください。",
				null
			);

		} else if (headerResponse.Contains ("405")) {
			Popup.PopupMessageBox (
				"NGワードです。",
				null
			);

		} else if (headerResponse.Contains ("406")) {
			Popup.PopupMessageBox (
				"データがありません。",
				null
			);

		} else {
			Popup.PopupMessageBox (
				"通信エラーが発生しました。" + Environment.NewLine +
				"通信環境の良いところで再度アクセスしてください。",
				null
			);

		}
	}
	#endregion

	/// <summary>
	/// Row tap handler. Rows are interactable only in MemberSetting mode, and index is the position
	/// in the sorted margeFriendList. The chosen dictionary goes to the slot in memberIndex, where
	/// a value of 0 or less counts as unset. In either case prevScene is cleared before going back.
	/// </summary>
	private void OnClickFriend( int index ){
		// 遷移先が長押しの編集欄なら
		if (prevScene == "MemberSetting") {
			Dictionary<string, object> data = margeFriendList[index] as Dictionary<string, object>;

			if (memberIndex > 0) {
				MemberSetting.SetMember (data, memberIndex);
				string prevS = prevScene;
				prevScene = string.Empty;
				Shutter.BackPrevScene (prevS);
			}else {
				Debug.LogError ("MemberIndexが設定されていません。");
				string prevS = prevScene;
				prevScene = string.Empty;
				Shutter.BackPrevScene (prevS);
			}

		}
	}

	// 戻るボタン用
	public void OnClickReturn () {
		Debug.Log ("prevScene:" + prevScene);
		// The target is copied out before prevScene is cleared. An empty prevScene is passed on as
		// is.
		string prevS = prevScene;
		prevScene = string.Empty;
		Shutter.BackPrevScene (prevS);
	}

	/// <summary>
	/// Edit mode and its label are reset even when the same pattern is pressed again; that case
	/// then returns without a redraw. A new pattern highlights its button in yellow and the others
	/// in white, and SetFriendList re-sorts and rebuilds every row.
	/// </summary>
	public void OnClickSort( int pattern ) {
		// 編集モードを解除
		isEdit = false;

		// 表示位置をリセット
		viewIndex = 0;
		jBuf = 0;
	
		GameObject.Find ("EditText").GetComponent<Text> ().text = "編集";


		if (sortPattern == pattern) {
			return;
		}


		sortPattern = pattern;
		switch (pattern) {
		case 0:
			// 50音順
			GameObject.Find ("SortLeft_Button").GetComponent<Image> ().color = new Color32 (255, 224, 0, 255);
			GameObject.Find ("SortCenter_Button").GetComponent<Image> ().color = new Color32 (255, 255, 255, 255);
			GameObject.Find ("SortRight_Button").GetComponent<Image> ().color = new Color32 (255, 255, 255, 255);

			break;
		case 1:
			// プレイ回数順
			GameObject.Find ("SortLeft_Button").GetComponent<Image> ().color = new Color32 (255, 255, 255, 255);
			GameObject.Find ("SortCenter_Button").GetComponent<Image> ().color = new Color32 (255, 224, 0, 255);
			GameObject.Find ("SortRight_Button").GetComponent<Image> ().color = new Color32 (255, 255, 255, 255);

			break;
		default:
			// 最終プレイ日
			GameObject.Find ("SortLeft_Button").GetComponent<Image> ().color = new Color32 (255, 255, 255, 255);
			GameObject.Find ("SortCenter_Button").GetComponent<Image> ().color = new Color32 (255, 255, 255, 255);
			GameObject.Find ("SortRight_Button").GetComponent<Image> ().color = new Color32 (255, 224, 0, 255);
			break;
		}

		// サーバー接続はここにあってはならない

		this.SetFriendList();
	}

	/// <summary>
	/// Same flow as OnClickSort but for the filter: 0 shows all, 1 members only, 2 non-members
	/// only. The filtering itself happens in FriendListViewUpdate.
	/// </summary>
	public void OnClickView( int pattern ) {
		// 編集モードを解除
		isEdit = false;

		// 表示位置をリセット
		viewIndex = 0;
		jBuf = 0;

		GameObject.Find("EditText").GetComponent<Text>().text = "編集";

		if (viewPattern == pattern) {
			return;
		}

		viewPattern = pattern;
		switch (pattern) {
		case 0:
			// 全員表示
			GameObject.Find ("ViewLeft_Button").GetComponent<Image> ().color = new Color32 (255, 224, 0, 255);
			GameObject.Find ("ViewCenter_Button").GetComponent<Image> ().color = new Color32 (255, 255, 255, 255);
			GameObject.Find ("ViewRight_Button").GetComponent<Image> ().color = new Color32 (255, 255, 255, 255);

			break;
		case 1:
			// 会員のみ表示
			GameObject.Find ("ViewLeft_Button").GetComponent<Image> ().color = new Color32 (255, 255, 255, 255);
			GameObject.Find ("ViewCenter_Button").GetComponent<Image> ().color = new Color32 (255, 224, 0, 255);
			GameObject.Find ("ViewRight_Button").GetComponent<Image> ().color = new Color32 (255, 255, 255, 255);
			break;
		default:
			// 非会員のみ表示
			GameObject.Find ("ViewLeft_Button").GetComponent<Image> ().color = new Color32 (255, 255, 255, 255);
			GameObject.Find ("ViewCenter_Button").GetComponent<Image> ().color = new Color32 (255, 255, 255, 255);
			GameObject.Find ("ViewRight_Button").GetComponent<Image> ().color = new Color32 (255, 224, 0, 255);
			break;
		}

		// サーバー接続はここにあってはならない

		this.SetFriendList();
	}

	/// <summary>
	/// Toggles edit mode over the rows already on screen instead of rebuilding them. Every isLock
	/// flag goes back to locked, so delete buttons are hidden in both directions.
	/// </summary>
	public void OnClickEdit(){
		isEdit = !isEdit;
		if (isEdit) {
			GameObject.Find ("EditText").GetComponent<Text> ().text = "完了";
		} else {
			GameObject.Find ("EditText").GetComponent<Text> ().text = "編集";
		}

		// 編集モードにしたら全部ロックをいじる
		// ロックover初期化
		for( int i = 0; i < isLock.Length; i++ ){
			isLock [i] = true;
		}

		Transform parent = GameObject.Find("Scroll_List").transform;

		int childCnt = 0;
		foreach( Transform child in parent ){

			GameObject obj = child.gameObject;

			// The add row has none of these children, so FindChild returns null, the chained call
			// throws and the empty catch skips that row.
			try {


				if (!isEdit) {

					obj.transform.FindChild ("ListDelet_Button").FindChild("Text").GetComponent<Text> ().font = FontChecker.ReturnMatchFont (obj.transform.FindChild ("ListDelet_Button").FindChild("Text").GetComponent<Text> ());
					obj.transform.FindChild ("ListEdit_Button").FindChild("Text").GetComponent<Text> ().font = FontChecker.ReturnMatchFont (obj.transform.FindChild ("ListEdit_Button").FindChild("Text").GetComponent<Text> ());

					obj.transform.FindChild ("ListDelet_Button").gameObject.SetActive (false);
					obj.transform.FindChild ("Lock_Button").gameObject.SetActive (false);
					obj.transform.FindChild ("ListEdit_Button").gameObject.SetActive (false);

				} else {

					obj.transform.FindChild ("ListDelet_Button").FindChild("Text").GetComponent<Text> ().font = FontChecker.ReturnMatchFont (obj.transform.FindChild ("ListDelet_Button").FindChild("Text").GetComponent<Text> ());
					obj.transform.FindChild ("ListEdit_Button").FindChild("Text").GetComponent<Text> ().font = FontChecker.ReturnMatchFont (obj.transform.FindChild ("ListEdit_Button").FindChild("Text").GetComponent<Text> ());

					obj.transform.FindChild ("ListDelet_Button").gameObject.SetActive (false);
					obj.transform.FindChild ("Lock_Button").gameObject.SetActive (true);

					obj.transform.FindChild ("Lock_Button").GetComponent<Image> ().sprite = LOCK_IMAGE [0];

					// Membership is read back from the displayed ID text. Rows showing 非会員 get an
					// edit button while locked, and member rows do not.
					if( obj.transform.FindChild("IDText").GetComponent<Text>().text.Contains("非会員") ){
						obj.transform.FindChild ("ListEdit_Button").gameObject.SetActive (true);
					}else{
						obj.transform.FindChild ("ListEdit_Button").gameObject.SetActive (false);
					}
				}

				// In edit mode the name and ID move to x 80, and on leaving they return to 0. Only
				// x changes, so each row keeps its vertical position.
				if (isEdit) {
					RectTransform localRct = obj.transform.FindChild ("NameText").GetComponent<RectTransform> ();
					RectTransform idRct = obj.transform.FindChild ("IDText").GetComponent<RectTransform> ();
					Vector2 localPos = localRct.anchoredPosition;
					Vector2 idPos = idRct.anchoredPosition;
					localPos.x = 80f;
					idPos.x = 80f;
					localRct.anchoredPosition = localPos;
					idRct.anchoredPosition = idPos;
				} else {
					RectTransform localRct = obj.transform.FindChild ("NameText").GetComponent<RectTransform> ();
					RectTransform idRct = obj.transform.FindChild ("IDText").GetComponent<RectTransform> ();
					Vector2 localPos = localRct.anchoredPosition;
					Vector2 idPos = idRct.anchoredPosition;
					localPos.x = 0;
					idPos.x = 0;
					localRct.anchoredPosition = localPos;
					idRct.anchoredPosition = idPos;
				}

				childCnt++;

			} catch (Exception) {
			}
		}
	}

	/// <summary>
	/// i is the row's on-screen position among data rows, not its list index. After that flag
	/// flips, every row is refreshed from isLock. childCnt advances only for rows that get through
	/// the try, and the add row throws before reaching it, so childCnt counts data rows in drawn
	/// order.
	/// </summary>
	private void OnClickLock( int i ){
		// 押された場所が処理が必要ならば
		isLock[i] = !isLock[i];
		Transform parent = GameObject.Find ("Scroll_List").transform;
		int childCnt = 0;



		foreach (Transform child in parent) {
			GameObject obj = child.gameObject;

			try {

				// A locked row hides delete and uses sprite 0. The edit button depends on the
				// view: the all view follows the ID text, members-only hides it, and
				// non-members-only shows it.
				if (isLock [childCnt]) {
					obj.transform.FindChild ("ListDelet_Button").gameObject.SetActive (false);
					Dictionary<string,object> buf = null;

					switch( viewPattern ){
					case 0:
						// 全員表示だと判断がややこしいのでデータを参照する
						buf = margeFriendList [childCnt] as Dictionary<string,object>;

						obj.transform.FindChild ("ListDelet_Button").FindChild("Text").GetComponent<Text> ().font = FontChecker.ReturnMatchFont (obj.transform.FindChild ("ListDelet_Button").FindChild("Text").GetComponent<Text> ());
						obj.transform.FindChild ("ListEdit_Button").FindChild("Text").GetComponent<Text> ().font = FontChecker.ReturnMatchFont (obj.transform.FindChild ("ListEdit_Button").FindChild("Text").GetComponent<Text> ());


						// 0より大きければ会員
						if( !obj.transform.FindChild ("IDText").GetComponent<Text> ().text.Contains ("非会員") ){
							obj.transform.FindChild ("ListEdit_Button").gameObject.SetActive (false);
						}else {
							obj.transform.FindChild ("ListEdit_Button").gameObject.SetActive (true);
						}
						break;
					case 1:
						// 会員のみ表示
						obj.transform.FindChild ("ListDelet_Button").FindChild("Text").GetComponent<Text> ().font = FontChecker.ReturnMatchFont (obj.transform.FindChild ("ListDelet_Button").FindChild("Text").GetComponent<Text> ());
						obj.transform.FindChild ("ListEdit_Button").FindChild("Text").GetComponent<Text> ().font = FontChecker.ReturnMatchFont (obj.transform.FindChild ("ListEdit_Button").FindChild("Text").GetComponent<Text> ());

						obj.transform.FindChild ("ListEdit_Button").gameObject.SetActive (false);
						break;
					case 2:
						// 非会員のみ表示
						obj.transform.FindChild ("ListDelet_Button").FindChild("Text").GetComponent<Text> ().font = FontChecker.ReturnMatchFont (obj.transform.FindChild ("ListDelet_Button").FindChild("Text").GetComponent<Text> ());
						obj.transform.FindChild ("ListEdit_Button").FindChild("Text").GetComponent<Text> ().font = FontChecker.ReturnMatchFont (obj.transform.FindChild ("ListEdit_Button").FindChild("Text").GetComponent<Text> ());

						obj.transform.FindChild ("ListEdit_Button").gameObject.SetActive (true);
						break;
					default:
						break;
					}
					obj.transform.FindChild ("Lock_Button").GetComponent<Image> ().sprite = LOCK_IMAGE [0];

				} else {

					// An unlocked row shows delete, hides edit and uses sprite 1.
					obj.transform.FindChild ("ListDelet_Button").FindChild("Text").GetComponent<Text> ().font = FontChecker.ReturnMatchFont (obj.transform.FindChild ("ListDelet_Button").FindChild("Text").GetComponent<Text> ());
					obj.transform.FindChild ("ListEdit_Button").FindChild("Text").GetComponent<Text> ().font = FontChecker.ReturnMatchFont (obj.transform.FindChild ("ListEdit_Button").FindChild("Text").GetComponent<Text> ());

					obj.transform.FindChild ("ListDelet_Button").gameObject.SetActive (true);
					obj.transform.FindChild ("ListEdit_Button").gameObject.SetActive (false);

					obj.transform.FindChild ("Lock_Button").GetComponent<Image> ().sprite = LOCK_IMAGE [1];
				}

				childCnt++;

			} catch (Exception) {
			}
		}
	}

	/// <summary>
	/// Deletion is a server update, not a local edit. One entry with the friend's number, owner and
	/// name plus del_flg 1 and star 0 is sent, and DeleteSuccess applies the reply. i is the sorted
	/// list index captured when the row was drawn.
	/// </summary>
	private void OnClickDelete( int i ){

		Popup.StartIndicator();
		Debug.Log ("OnClickList:" + i);

		Dictionary<string, object> data = margeFriendList [i] as Dictionary<string, object>;

		foreach (string key in data.Keys) {
			Debug.Log (key + " -> " + data[key]);
		}

		// api接続で削除 フラグでやる

		// サーバー送信用データを作る
		List<object> sendDataList = new List<object> ();
		Dictionary<string, object> sendData = new Dictionary<string, object> ();
		// Every value goes as a string, which matches the text comparisons SaveFriendList makes on
		// friend_no and del_flg.
		sendData ["friend_no"] = data["friend_no"].ToString();
		sendData ["mem_no"] = data["mem_no"].ToString();
		sendData ["friend_name"] = data["friend_name"].ToString();
		sendData ["star"] = "0";
		sendData ["del_flg"] = "1";
		// 0番目に追加
		sendDataList.Add (sendData);

		// 削除処理を作る
		IDictionary param;
		Hashtable header = new Hashtable();
		header.Add ("mem_no", OwnerData.MemberID);
		header.Add ("device_id", Util.GetDeviceID());
		header.Add ("friend_list", sendDataList);
		param = header;

		API.UpdateFriendJson(
			this,
			param,
			new System.Action(this.Maintenance),
			new System.Action(this.NetworkDisable),
			new System.Action(this.Timeout),
			new System.Action<WWW>(this.DeleteSuccess),
			new System.Action<WWW>(this.Fail)
		);
	}

	/// <summary>
	/// Opens FriendEntry in update mode for the friend at list index i. Unlike AddFriend, this
	/// leaves prevScene and memberIndex set. int.Parse throws if friend_no is not a whole number.
	/// </summary>
	void OnClickFriendEdit(int i){
		FriendEntry.UpdateFlg = true;
		FriendEntry.PrevScene = prevScene;
		FriendEntry.MemberIndex = memberIndex;
		Dictionary<string, object> data = margeFriendList [i] as Dictionary<string, object>;
		FriendEntry.FriendNo = int.Parse (data ["friend_no"].ToString ());
		FriendEntry.FriendName = data ["friend_name"].ToString ();
		Shutter.GoNextScene ("FriendEntry");
	}

	//UpdateFriendJsonの結果のサーバーからの帰り待ち状態
	private void DeleteSuccess(WWW www) {
		Dictionary<string, object> data = MiniJSON.Json.Deserialize(www.text) as Dictionary<string, object>;
		// -- ディバック用 --
		foreach (string key in data.Keys) {
			try{
				// A List<object> prints its type name through ToString, so values containing
				// "List" are walked entry by entry. A non-list value or a non-dictionary entry
				// throws NullReferenceException, which the catch logs as null.
				if( data[key].ToString().Contains("List") ){
					List<object> list = data [key] as List<object>;
					foreach (object item in list) {
						Dictionary<string, object> buf = item as Dictionary<string, object>;

						foreach (string key2 in buf.Keys) {
							Debug.Log("[UpdateFriend][" + key + "]" + key2 + " -> " + buf [key2].ToString ());
						}
					}
				}
				Debug.Log("[UpdateFriend] " + key + " -> " + data [key].ToString ());
			}catch( System.NullReferenceException ){
				Debug.Log ("[UpdateFriend] " + key + " -> null");
			}
		}
		// -----------------------------

		// 正しく帰ってきていない場合
		if( !data.ContainsKey("result") ){
			Debug.LogError("UpdateFriendでresultが返ってないよ！");
			// メッセージを出す
			Popup.PopupMessageBox(
				"サーバーから正しく値を取得できませんでした。" + Environment.NewLine +
				"何度も続くようであれば開発元に連絡してください。",
				null
			);
			return;
		}

		// エラーコードのパース
		int result = -1;

		if( !int.TryParse(data["result"].ToString(), out result) ){
			Debug.LogError("UpdateFriendでresultの変換に失敗したよ！[" + data["result"] + "]");
			Popup.PopupMessageBox(
				"サーバーから正しく値を取得できませんでした。" + Environment.NewLine +
				"何度も続くようであれば開発元に連絡してください。",
				null
			);
			return;
		}

		// **************
		// マージした物を返してくれるので再度格納し直し保存
		// **************
		margeFriendList = this.SaveFriendList( data["friend_list"] as List<object> );

		// and更新する

		isEdit = false;
		// After the merge the screen leaves edit mode, and SetFriendList redraws with all rows
		// locked.
		GameObject.Find("EditText").GetComponent<Text>().text = "編集";

		this.SetFriendList();

		Popup.StopIndicator();
	}



	/// <summary>
	/// Builds the rows under Scroll_List from margeFriendList for the current viewPattern.
	/// viewIndex is 0 here because SetFriendList resets it before calling.
	/// </summary>
	private void FriendListViewUpdate(){
		Popup.StartIndicator();

		viewFlg = true;
		float contentHeight = 0;

		// 表示領域取得
		Transform parent = GameObject.Find ("Scroll_List").transform;

		// アドボタン追加
		if (margeFriendList.Count < FRIEND_MAX) {
			// The add row is created first and keeps its prefab position. Data rows are placed one
			// BUTTON_HEIGHT lower per slot, starting one slot down when the add row exists.
			GameObject obje = (GameObject)UnityEngine.Object.Instantiate (addButtonPrefub);
			obje.transform.Find ("Text").GetComponent<Text> ().font = FontChecker.ReturnMatchFont (obje.transform.Find ("Text").GetComponent<Text> ());
			obje.transform.SetParent (parent, false);
			obje.transform.GetComponent<Button> ().onClick.AddListener (() => AddFriend ());
		}

		int childCnt = 0;

		switch (viewPattern) {
		case 0:
			// 全員表示

			int viewCnt2 = 0; // 何かしらの理由で描かなかった物をカウント
			/*
			 * 
			 * ここから
			 * 
			 */
			for (int i = viewIndex; i < margeFriendList.Count; i++) {

				// データ
				Dictionary<string, object> data = margeFriendList [i] as Dictionary<string, object>;
				Debug.Log ("最終プレイ:" + data ["play_date"].ToString ());

				// 表示するか
				bool viewFlg = true;

				// prevSceneがチーム編集なら条件を更に追加
				if (prevScene == "MemberSetting") {

					// In MemberSetting mode, friends whose friend_no appears in
					// MemberSetting.FriendID are hidden. FriendID is read with the same index as
					// MemberID, and the scan stops at the first empty MemberID.
					for (int cnt = 0; cnt < MemberSetting.MemberID.Length; cnt++) {

						// 空に行き着いたらとそこでbreak;
						if (string.IsNullOrEmpty (MemberSetting.MemberID [cnt])) {
							break;
						}
						// 追加しようとしたIDと差分があるか確認する
						if (data ["friend_no"].ToString () == MemberSetting.FriendID [cnt]) {
							// 入っていた場合は表示しない
							viewFlg = false;
						}
					}
				}
				// 表示しない場合は次のループへ
				if (!viewFlg) {
					// 毎回表示してないのでカウント
					viewCnt2++;
					// viewCnt2 counts rows skipped so far, so i - viewCnt2 is the on-screen
					// position of the next drawn row.
					continue;
				}

				/*
				 * ここまで
				 */

				// 奇数偶数で色を変える
				GameObject obje = null;
				// ＋ボタンの有無で色の順番を入れ替える
				if (margeFriendList.Count < FRIEND_MAX) {
					// Colours alternate by on-screen position: position 0 is gray when the add row
					// exists and light gray otherwise. Example: five friends with the second one
					// hidden draw positions 0 to 3 as gray, light, gray, light.
					if ((i - viewCnt2) % 2 == 0) {
						obje = (GameObject)UnityEngine.Object.Instantiate (grayButtonPrefub);
					} else {
						obje = (GameObject)UnityEngine.Object.Instantiate (lightGrayButtonPrefub);
					}
				} else {
					if ((i - viewCnt2) % 2 == 0) {
						obje = (GameObject)UnityEngine.Object.Instantiate (lightGrayButtonPrefub);
					} else {
						obje = (GameObject)UnityEngine.Object.Instantiate (grayButtonPrefub);
					}
				}

				obje.transform.SetParent (parent, false);
				if (margeFriendList.Count < FRIEND_MAX) {
					RectTransform rect = obje.transform.GetComponent<RectTransform> ();
					// y = -100 × (position + 1), so position 2 sits at -300. In a full list there
					// is no offset and position 0 sits at 0.
					rect.anchoredPosition = new Vector2 (0f, -BUTTON_HEIGHT * (i + 1 - viewCnt2));
				} else {
					RectTransform rect = obje.transform.GetComponent<RectTransform> ();
					rect.anchoredPosition = new Vector2 (0f, -BUTTON_HEIGHT * (i - viewCnt2));
				}
				obje.transform.FindChild ("NameText").GetComponent<Text> ().text = data ["friend_name"].ToString ();
				obje.transform.FindChild ("NameText").GetComponent<Text> ().font = FontChecker.ReturnMatchFont (obje.transform.FindChild ("NameText").GetComponent<Text> ());
				// プレイヤー番号がない場合は非会員と記述
				string playerNo = data ["player_id"].ToString ();

				// A player_id shorter than 9 characters marks a non-member. Longer IDs get the
				// member badge and are shown in groups of three, so 123456789 becomes 123 456 789.
				if( playerNo.Length < 9 ){
					obje.transform.FindChild ("IDText").GetComponent<Text> ().text = "[ID:非会員]";
					obje.transform.FindChild ("MemberImage").GetComponent<Image> ().enabled = false;
				} else {
					string spacedPlayerNo = string.Empty;
					for( int cnt = 0; cnt < playerNo.Length; cnt++ ){
						if( cnt % 3 == 0 && cnt != 0 ){
							spacedPlayerNo += " ";
						}
						spacedPlayerNo += playerNo [cnt];
					}
					obje.transform.FindChild ("IDText").GetComponent<Text> ().text = "[ID:" + spacedPlayerNo + "]";
					obje.transform.FindChild ("MemberImage").GetComponent<Image> ().enabled = true;
				}
				obje.transform.FindChild ("IDText").GetComponent<Text> ().font = FontChecker.ReturnMatchFont (obje.transform.FindChild ("IDText").GetComponent<Text> ());

				// ボタンにイベントを追加
				int num = i;
				// num is the list index used for select, delete and edit. num2, below, is the
				// on-screen position that OnClickLock and isLock's later meaning need. A for loop
				// shares one i across passes, so each lambda must capture its own copy.
				obje.transform.GetComponent<Button> ().onClick.AddListener (() => OnClickFriend (num));

				// ラムダに渡すためローカルにコピー
				int num2 = i - viewCnt2;
				obje.transform.FindChild ("Lock_Button").GetComponent<Button> ().onClick.AddListener (() => OnClickLock (num2));

				obje.transform.FindChild ("ListDelet_Button").GetComponent<Button> ().onClick.AddListener (() => OnClickDelete (num));

				// リストは編集できるように
				obje.transform.FindChild ("ListEdit_Button").GetComponent<Button> ().onClick.AddListener (() => OnClickFriendEdit (num));

				// 初期化を
				obje.transform.FindChild ("Lock_Button").gameObject.SetActive (isEdit);
				obje.transform.FindChild ("ListDelet_Button").FindChild("Text").GetComponent<Text> ().font = FontChecker.ReturnMatchFont (obje.transform.FindChild ("ListDelet_Button").FindChild("Text").GetComponent<Text> ());
				obje.transform.FindChild ("ListEdit_Button").FindChild("Text").GetComponent<Text> ().font = FontChecker.ReturnMatchFont (obje.transform.FindChild ("ListEdit_Button").FindChild("Text").GetComponent<Text> ());

				// isLock still has one flag per list item here, so it is indexed by i. After
				// SetFriendList every flag is true, so both buttons start hidden, and the lock
				// button shows only in edit mode.
				obje.transform.FindChild ("ListDelet_Button").gameObject.SetActive (!isLock[i]);
				obje.transform.FindChild ("ListEdit_Button").gameObject.SetActive (!isLock[i]);

				// 選択ボタンの有効を
				obje.GetComponent<Button> ().interactable = prevScene == "MemberSetting";

			}

			// Height counts drawn rows only. Five friends with two hidden give 300, and the add
			// row adds 100 more below.
			contentHeight = (margeFriendList.Count - viewCnt2) * BUTTON_HEIGHT;
			break;
		case 1:
			// 会員のみ表示
			/*
			 * 
			 * ここから
			 * 
			*/
			childCnt = 0;
			// 現在の表示位置を確認
			int viewCnt = viewIndex;
			// 表示するフレンドもかぞえる
			int viewFriendCnt = 0;

			// Members-only view. Rows are skipped for team membership in MemberSetting mode and
			// for non-member IDs; viewCnt is the list index and viewFriendCnt the on-screen
			// position of the next drawn row.
			for (; viewCnt < margeFriendList.Count; viewCnt++) {

				// 表示するか
				bool viewFlg = true;
				Dictionary<string, object> buff2 = margeFriendList [viewCnt] as Dictionary<string, object>;
				// prevSceneがチーム編集なら条件を更に追加
				if (prevScene == "MemberSetting") {
					for (int cnt = 0; cnt < MemberSetting.MemberID.Length; cnt++) {

						// 空に行き着いたらとそこでbreak;
						if (string.IsNullOrEmpty (MemberSetting.MemberID [cnt])) {
							break;
						}
						// 追加しようとしたIDと差分があるか確認する
						if (buff2 ["friend_no"].ToString () == MemberSetting.FriendID [cnt]) {
							// 入っていた場合は表示しない
							viewFlg = false;
						}
					}
				}
				// 表示しない場合は次のループへ
				if (!viewFlg) {
					continue;
				}

				string id = buff2["player_id"].ToString();
				// 非会員は表示しない
				if( id.Length < 9 ){
					continue;
				}

				/*
				 * 
				 * ここまで
				 * 
				*/

				// 奇数偶数で色を変える
				GameObject obje = null;
				if (margeFriendList.Count < FRIEND_MAX) {
					if (viewFriendCnt % 2 == 0) {
						obje = (GameObject)UnityEngine.Object.Instantiate (grayButtonPrefub);
					} else {
						obje = (GameObject)UnityEngine.Object.Instantiate (lightGrayButtonPrefub);
					}
				} else {
					if (viewFriendCnt % 2 == 0) {
						obje = (GameObject)UnityEngine.Object.Instantiate (lightGrayButtonPrefub);
					} else {
						obje = (GameObject)UnityEngine.Object.Instantiate (grayButtonPrefub);
					}
				}

				obje.transform.SetParent (parent, false);
				if (margeFriendList.Count < FRIEND_MAX) {
					RectTransform rect = obje.transform.GetComponent<RectTransform> ();
					rect.anchoredPosition = new Vector2 (0f, -BUTTON_HEIGHT * (viewFriendCnt + 1));
				} else {
					RectTransform rect = obje.transform.GetComponent<RectTransform> ();
					rect.anchoredPosition = new Vector2 (0f, -BUTTON_HEIGHT * (viewFriendCnt));
				}

				obje.transform.FindChild ("NameText").GetComponent<Text> ().text = buff2 ["friend_name"].ToString ();
				obje.transform.FindChild ("NameText").GetComponent<Text> ().font = FontChecker.ReturnMatchFont (obje.transform.FindChild ("NameText").GetComponent<Text> ());

				// 会員番号表記前半を"3 1 6"とう感じにする
				string mem_no = string.Empty;
				for( int cnt = 0; cnt < id.Length; cnt++ ){
					if( cnt % 3 == 0 && cnt != 0 ){
						mem_no += " ";
					}
					mem_no += id [cnt];
				}
				obje.transform.FindChild ("IDText").GetComponent<Text> ().text = "[ID:" + mem_no + "]";
				obje.transform.FindChild ("IDText").GetComponent<Text> ().font = FontChecker.ReturnMatchFont (obje.transform.FindChild ("IDText").GetComponent<Text> ());
				obje.transform.FindChild ("MemberImage").GetComponent<Image> ().enabled = true;

				// ボタンにイベントを追加
				int num = viewCnt;
				obje.transform.GetComponent<Button> ().onClick.AddListener (() => OnClickFriend (num));

				// ラムダに渡すためローカルにコピー
				int num2 = viewFriendCnt;
				obje.transform.FindChild ("Lock_Button").GetComponent<Button> ().onClick.AddListener (() => OnClickLock (num2));

				obje.transform.FindChild ("ListDelet_Button").GetComponent<Button> ().onClick.AddListener (() => OnClickDelete (num));

				// リストは編集できるように
				obje.transform.FindChild ("ListEdit_Button").GetComponent<Button> ().onClick.AddListener (() => OnClickFriendEdit (num));

				// 初期化を
				obje.transform.FindChild ("Lock_Button").gameObject.SetActive (isEdit);
				obje.transform.FindChild ("ListDelet_Button").FindChild("Text").GetComponent<Text> ().font = FontChecker.ReturnMatchFont (obje.transform.FindChild ("ListDelet_Button").FindChild("Text").GetComponent<Text> ());
				obje.transform.FindChild ("ListEdit_Button").FindChild("Text").GetComponent<Text> ().font = FontChecker.ReturnMatchFont (obje.transform.FindChild ("ListEdit_Button").FindChild("Text").GetComponent<Text> ());

				// This is indexed by list position while isLock still covers the whole list. Right
				// after the loop it is replaced by one flag per drawn row, which matches
				// OnClickLock's on-screen index.
				obje.transform.FindChild ("ListDelet_Button").gameObject.SetActive (!isLock [viewCnt]);
				obje.transform.FindChild ("ListEdit_Button").gameObject.SetActive (!isLock [viewCnt]);

				// 選択ボタンの有効を
				obje.GetComponent<Button> ().interactable = prevScene == "MemberSetting";

				viewFriendCnt++;
				// Height is recomputed after each drawn row. If no member is drawn it stays 0, and
				// only the add row's height is added later.
				contentHeight = viewFriendCnt * BUTTON_HEIGHT;

				childCnt = viewFriendCnt;

			}
			// ロックover初期化
			isLock = new bool[childCnt];

			for( int i = 0; i < isLock.Length; i++ ){
				isLock [i] = true;
			}
			break;
		case 2:
			// 非会員のみ表示
			childCnt = 0;
			// 現在の表示位置を確認
			int viewCnt3 = viewIndex;
			// 表示するフレンドもかぞえる
			int viewFriendCnt2 = 0;

			// Non-members-only view mirrors the members view with the ID test reversed. Only
			// player_ids shorter than 9 characters are drawn, always labelled as non-member with
			// the badge off.
			for (; viewCnt3 < margeFriendList.Count; viewCnt3++) {

				// データを作って確認
				Dictionary<string, object> data = margeFriendList[viewCnt3] as Dictionary<string, object>;

				// data and buff2 refer to the same dictionary. play_count is read here only for
				// the log.
				Debug.Log ("プレイ回数:" + data["play_count"].ToString ());

				// 表示するか
				bool viewFlg = true;
				Dictionary<string, object> buff2 = margeFriendList [viewCnt3] as Dictionary<string, object>;
				// prevSceneがチーム編集なら条件を更に追加
				if (prevScene == "MemberSetting") {
					for (int cnt = 0; cnt < MemberSetting.MemberID.Length; cnt++) {

						// 空に行き着いたらとそこでbreak;
						if (string.IsNullOrEmpty (MemberSetting.MemberID [cnt])) {
							break;
						}
						// 追加しようとしたIDと差分があるか確認する
						if (buff2 ["friend_no"].ToString () == MemberSetting.FriendID [cnt]) {
							// 入っていた場合は表示しない
							viewFlg = false;
						}
					}
				}
				// 表示しない場合は次のループへ
				if (!viewFlg) {
					continue;
				}

				string id = buff2["player_id"].ToString();
				// 会員は表示しない
				if( id.Length >= 9 ){
					continue;
				}

				/*
				 * 
				 * ここまで
				 * 
				*/

				// 奇数偶数で色を変える
				GameObject obje = null;
				if (margeFriendList.Count < FRIEND_MAX) {
					if (viewFriendCnt2 % 2 == 0) {
						obje = (GameObject)UnityEngine.Object.Instantiate (grayButtonPrefub);
					} else {
						obje = (GameObject)UnityEngine.Object.Instantiate (lightGrayButtonPrefub);
					}
				} else {
					if (viewFriendCnt2 % 2 == 0) {
						obje = (GameObject)UnityEngine.Object.Instantiate (lightGrayButtonPrefub);
					} else {
						obje = (GameObject)UnityEngine.Object.Instantiate (grayButtonPrefub);
					}
				}

				obje.transform.SetParent (parent, false);
				if (margeFriendList.Count < FRIEND_MAX) {
					RectTransform rect = obje.transform.GetComponent<RectTransform> ();
					rect.anchoredPosition = new Vector2 (0f, -BUTTON_HEIGHT * (viewFriendCnt2 + 1));
				} else {
					RectTransform rect = obje.transform.GetComponent<RectTransform> ();
					rect.anchoredPosition = new Vector2 (0f, -BUTTON_HEIGHT * (viewFriendCnt2));
				}

				obje.transform.FindChild ("NameText").GetComponent<Text> ().text = buff2 ["friend_name"].ToString ();
				obje.transform.FindChild ("NameText").GetComponent<Text> ().font = FontChecker.ReturnMatchFont (obje.transform.FindChild ("NameText").GetComponent<Text> ());

				obje.transform.FindChild ("IDText").GetComponent<Text> ().text = "[ID:非会員]";
				obje.transform.FindChild ("IDText").GetComponent<Text> ().font = FontChecker.ReturnMatchFont (obje.transform.FindChild ("IDText").GetComponent<Text> ());
				obje.transform.FindChild ("MemberImage").GetComponent<Image> ().enabled = false;

				// ボタンにイベントを追加
				int num = viewCnt3;
				obje.transform.GetComponent<Button> ().onClick.AddListener (() => OnClickFriend (num));

				// ラムダに渡すためローカルにコピー
				int num2 = viewFriendCnt2;
				obje.transform.FindChild ("Lock_Button").GetComponent<Button> ().onClick.AddListener (() => OnClickLock (num2));

				obje.transform.FindChild ("ListDelet_Button").GetComponent<Button> ().onClick.AddListener (() => OnClickDelete (num));

				// リストは編集できるように
				obje.transform.FindChild ("ListEdit_Button").GetComponent<Button> ().onClick.AddListener (() => OnClickFriendEdit (num));

				// 初期化を
				obje.transform.FindChild ("Lock_Button").gameObject.SetActive (isEdit);
				obje.transform.FindChild ("ListDelet_Button").FindChild("Text").GetComponent<Text> ().font = FontChecker.ReturnMatchFont (obje.transform.FindChild ("ListDelet_Button").FindChild("Text").GetComponent<Text> ());
				obje.transform.FindChild ("ListEdit_Button").FindChild("Text").GetComponent<Text> ().font = FontChecker.ReturnMatchFont (obje.transform.FindChild ("ListEdit_Button").FindChild("Text").GetComponent<Text> ());

				obje.transform.FindChild ("ListDelet_Button").gameObject.SetActive (!isLock [viewCnt3]);
				obje.transform.FindChild ("ListEdit_Button").gameObject.SetActive (!isLock [viewCnt3]);

				// 選択ボタンの有効を
				obje.GetComponent<Button> ().interactable = prevScene == "MemberSetting";

				viewFriendCnt2++;
				contentHeight = viewFriendCnt2 * BUTTON_HEIGHT;

				childCnt = viewFriendCnt2;

			}
			// ロックover初期化
			isLock = new bool[childCnt];

			for( int i = 0; i < isLock.Length; i++ ){
				isLock [i] = true;
			}
			break;
		
		}

		// 追加ボタン
		if (margeFriendList.Count < FRIEND_MAX) {
			// ボタンの高さ分を追加
			contentHeight += BUTTON_HEIGHT;
		}

		// The scroll content goes back to the top, and its height is set to the total of drawn
		// rows while the current width is kept.
		GameObject.Find("Scroll_List").GetComponent<RectTransform>().anchoredPosition = new Vector2( 0, 0 );
		GameObject.Find("Scroll_List").GetComponent<RectTransform>().sizeDelta = new Vector2( GameObject.Find("Scroll_List").GetComponent<RectTransform>().sizeDelta.x, contentHeight );

		Popup.StopIndicator();
	}

	//一つ目のクラスで比較処理を定義する
	// 名前で比べる
	private class NameComparer : IComparer<object>
	{
		public NameComparer()
		{
		}

		public int Compare(object data1, object data2)
		{
			// 比較内容
			// data1とdata2を比較して
			Dictionary<string, object> data1D = data1 as Dictionary<string, object>;
			Dictionary<string, object> data2D = data2 as Dictionary<string, object>;

			string name1 = data1D ["friend_name"].ToString();
			string name2 = data2D ["friend_name"].ToString();

			// CompareTo orders names in ascending order using the current culture's rules.
			return name1.CompareTo (name2);
		}
	}

	// プレイ回数で比べる
	private class PlayCountComparer : IComparer<object>
	{
		public PlayCountComparer()
		{
		}

		public int Compare(object data1, object data2)
		{
			// 比較内容
			// data1とdata2を比較して
			Dictionary<string, object> data1D = data1 as Dictionary<string, object>;
			Dictionary<string, object> data2D = data2 as Dictionary<string, object>;

			// play_count must parse as an int, or the sort fails with the exception from Parse.
			int play1 = int.Parse (data1D ["play_count"].ToString ());
			int play2 = int.Parse (data2D ["play_count"].ToString ());

			// Higher counts come first, and equal counts fall back to ascending name. For counts
			// 5, 9, 9, the two 9s come first in name order, then the 5.
			if (play1 == play2) {
				// もし同じだったら名前で比較
				string name1 = data1D ["friend_name"].ToString ();
				string name2 = data2D ["friend_name"].ToString ();
				return name1.CompareTo (name2);
			} else {
				// 逆順
				return play2.CompareTo (play1);
			}
		}
	}

	// プレイ日で比べる
	private class PlayDateComparer : IComparer<object>
	{
		public PlayDateComparer()
		{
		}

		public int Compare(object data1, object data2)
		{
			// 比較内容
			// data1とdata2を比較して
			Dictionary<string, object> data1D = data1 as Dictionary<string, object>;
			Dictionary<string, object> data2D = data2 as Dictionary<string, object>;

			string play1 = data1D ["play_date"].ToString ();
			string play2 = data2D ["play_date"].ToString ();

			// Dates are compared as text, so newest-first holds only when every play_date uses the
			// same fixed-width, year-first layout. Equal dates fall back to ascending name.
			if (play1 == play2) {
				// もし同じだったら名前で比較
				string name1 = data1D ["friend_name"].ToString ();
				string name2 = data2D ["friend_name"].ToString ();
				return name1.CompareTo (name2);
			} else {
				// 逆順
				return play2.CompareTo (play1);
			}
		}
	}
}
