/*
 * Shows the owner's profile (name, nickname, player ID), lets the user switch between viewing and
 * editing the name and nickname, and sends edits to the server. Start fills the texts from
 * OwnerData, locks both input fields and sends a member request whose success handler stores the
 * registration type, billing flag and end date on OwnerData. The EditText label is the only mode
 * state: OnClickEdit and the keyboard-open handlers compare it with EDIT and DONE. While a
 * TouchScreenKeyboard is open, OnGUI filters and truncates its text and Update copies that text
 * into the matching field. UpdateProfileSuccess then commits the field texts to OwnerData and
 * returns to view mode.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;

/// <summary>
/// Myページ
/// </summary>
public class MyPage : MonoBehaviour
{
	// 編集モード名定義
	private const string EDIT = "編集";         // 編集モード
	/// <summary>
	/// The EditText label doubles as the mode flag: it reads EDIT in view mode and DONE while
	/// editing, and every mode check compares the label text with these strings.
	/// </summary>
	private const string DONE = "完了";         // 初期モード

	/// <summary>
	/// Index 0 is the input box sprite for view mode and index 1 the sprite for edit mode.
	/// </summary>
	public Sprite[] INPUT_IMAGE;	// 入力ボックスのイメージ
	public Sprite[] RANK_ICON_IMAGE;// 会員ランクのイメージ

	// 名前入力用キーボード
	private TouchScreenKeyboard nameKeyboard;

	// ニックネーム入力用キーボード
	private TouchScreenKeyboard nickKeyboard;

	// 名前入力バッファ
	private string nameBuf = string.Empty;

	// ニックネーム入力バッファ
	private string nickBuf = string.Empty;

	// 名前一時保管
	private string nameStr = string.Empty;

	// ニックネーム一時保管
	private string nickStr = string.Empty;

	// Use this for initialization
	void Start () {
		GoogleAnalytics.PageTracking (this, "Myページ");

		// プロフィールの初期化
		// 初期値を設定
		GameObject.Find ("NameText").GetComponent<Text> ().text = OwnerData.Name;
		GameObject.Find ("NickNameText").GetComponent<Text> ().text = OwnerData.NickName;
		GameObject.Find ("PlayerIDText").GetComponent<Text> ().text = OwnerData.SpaceOpenMemberID ();

		// 入力禁止
		GameObject.Find ("NameInputField").GetComponent<InputField> ().enabled = false;
		// Both fields start locked in view mode and are unlocked only by OnClickEdit.
		GameObject.Find ("NickNameInputField").GetComponent<InputField> ().enabled = false;

		//編集
		GameObject.Find ("EditText").GetComponent<Text> ().text = EDIT;

		// Nameバッファ初期化
		nameBuf = OwnerData.Name;

		// Nickバッファ初期化
		nickBuf = OwnerData.NickName;

		// グルグルスタート
		Popup.StartIndicator ();

		// プレイヤー情報取得リクエスト送信
		IDictionary parameters = new Hashtable();
		// The request identifies the member and device; its maintenance, network, timeout and fail
		// callbacks are the same ones the profile update uses, and only the success handler
		// differs.
		parameters.Add("mem_no", OwnerData.MemberID);
		parameters.Add("device_id", Util.GetDeviceID());

		API.AndroidReceiptCheck(
			this,
			parameters,
			UpdateProfileMaintenance,
			UpdateProfileNetworkDisable,
			UpdateProfileTimeout,
			ReceiptSuccess,
			UpdateProfileFail);
	}

	/// <summary>
	/// プロフィール取得成功処理
	/// </summary>
	/// <param name="www">WebResponse</param>
	void ReceiptSuccess(WWW www)
	{
		var dict = MiniJSON.Json.Deserialize(www.text) as Dictionary<string, object>;
		
		// 全部ログ表示
		foreach (var key in dict.Keys)
		{
			Debug.Log(key + " -> " + dict[key].ToString());
		}
		
		// データが取れてない
		if (!dict.ContainsKey("result"))
		{
			Debug.LogError("MyPageのレスポンスデータにresult無いけどどうなってんの？");
			return;
		}
		
		// A result of -1 from the server is treated as a system error, so nothing on OwnerData is
		// changed.
		int result = -1;
		if (!int.TryParse(dict["result"].ToString(), out result))
		{
			Debug.LogError("MyPageのレスポンスデータ変換失敗！[" + dict["result"] + "]");
			return;
		}
		
		// nullの可能性もあるので-1のチェック
		if (result == -1)
		{
			Debug.Log("ReceiptCheckシステムエラーやって。");
			return;
		}

		// regist_type
		OwnerData.RegistType = int.Parse (dict ["regist_type"].ToString ());

		//範囲チェック
		if (OwnerData.RegistType < 0 || 3 < OwnerData.RegistType) {
			// regist_type is accepted only in the range 0 to 3.
			Debug.LogError ("DataSuccessionでregist_typeが範囲外！[" + OwnerData.RegistType + "]");
			//データが取れてない
			Popup.PopupMessageBox ("サーバーから正しく値を取得できませんでした。",null);
			return;
		}

		// 非買い切りチェック
		int flg = 0;
		// Only bit 1 (value 2) of regist_type decides billing: types 0 and 1 leave it clear and
		// set NonBillingFlg true, while types 2 and 3 set it false; for example 3 & 0x2 = 2 gives
		// false.
		flg = OwnerData.RegistType & 0x2;

		if (flg == 0) {
			OwnerData.NonBillingFlg = true;
		} else {
			OwnerData.NonBillingFlg = false;
		}
			
		// regist_end_date
		OwnerData.RegistEndDate = dict ["regist_end_date"].ToString ();
		// The indicator started in Start is stopped here once the success path finishes.
		Popup.StopIndicator ();
	}

	/// <summary>
	/// 編集ボタンクリック時の処理
	/// </summary>
	public void OnClickEdit()
	{
		// The label text picks the branch: EDIT means enter edit mode, DONE means try to save.
		if (GameObject.Find ("EditText").GetComponent<Text> ().text == EDIT) {

			// 編集モードにする
			GameObject.Find ("NameInputField").GetComponent<InputField> ().enabled = true;
			GameObject.Find ("NickNameInputField").GetComponent<InputField> ().enabled = true;
			GameObject.Find ("NameInputField").GetComponent<Image> ().sprite = INPUT_IMAGE [1];
			GameObject.Find ("NickNameInputField").GetComponent<Image> ().sprite = INPUT_IMAGE [1];
			// Both fields are reloaded from OwnerData, so text left over from an earlier edit
			// session is dropped.
			GameObject.Find ("NameInputField").GetComponent<InputField> ().text = OwnerData.Name;
			GameObject.Find ("NameText").GetComponent<Text> ().color = Color.black;
			GameObject.Find ("NickNameInputField").GetComponent<InputField> ().text = OwnerData.NickName;
			GameObject.Find ("NickNameText").GetComponent<Text> ().color = Color.black;
			GameObject.Find ("EditText").GetComponent<Text> ().text = DONE;

			// Nameバッファ初期化
			nameBuf = OwnerData.Name;

			// Nickバッファ初期化
			nickBuf = OwnerData.NickName;
			
		} else {

			// 入力キーボードが開いているときは処理しない
			if (nameKeyboard != null || nickKeyboard != null) {
				// Saving waits until both keyboard references are null; OnGUI clears one when its
				// keyboard reports done, and tapping a field clears the other field's reference.
				return;
			}

			// 名前更新
			string modName = GameObject.Find ("NameInputField").GetComponent<InputField> ().text;

			// ニックネーム更新
			string modNickName = GameObject.Find ("NickNameInputField").GetComponent<InputField> ().text;

			if(string.IsNullOrEmpty(modNickName) || !Regex.IsMatch(modNickName, @"[^\s　]"))
			{
				//全角半角空白のみならNoNameにする
				modNickName = "No Name";
				GameObject.Find ("NickNameInputField").GetComponent<InputField> ().text = "No Name";
			}

			// 名前が変更されていない場合
			if(modName == OwnerData.Name && modNickName == OwnerData.NickName) {

				// 入力禁止
				GameObject.Find ("NameInputField").GetComponent<InputField> ().enabled = false;
				// Nothing changed, so the screen just returns to view mode without a server
				// request.
				GameObject.Find ("NickNameInputField").GetComponent<InputField> ().enabled = false;
				GameObject.Find ("NameInputField").GetComponent<Image> ().sprite = INPUT_IMAGE [0];
				GameObject.Find ("NickNameInputField").GetComponent<Image> ().sprite = INPUT_IMAGE [0];
				GameObject.Find ("NameText").GetComponent<Text> ().color = Color.white;
				GameObject.Find ("NickNameText").GetComponent<Text> ().color = Color.white;
				GameObject.Find ("EditText").GetComponent<Text> ().text = EDIT;
				return;
			}
			else if(!string.IsNullOrEmpty(modName) && Regex.IsMatch(modName, @"[^\s　]"))
			{
				if(string.IsNullOrEmpty(modNickName) || !Regex.IsMatch(modNickName, @"[^\s　]"))
				{
					//全角半角空白のみならNoNameにする
					modNickName = "No Name";
					GameObject.Find ("NickNameInputField").GetComponent<InputField> ().text = "No Name";
				}

				Popup.StartIndicator ();

				// The new name is sent as score_card_nm and the nickname as ranking_nm, along with
				// the member and device IDs.
				IDictionary parameters = new Hashtable();
				parameters.Add("mem_no", OwnerData.MemberID);
				parameters.Add("device_id", Util.GetDeviceID());
				parameters.Add("score_card_nm", modName);
				parameters.Add("ranking_nm", modNickName);

				API.UpdateProfile(
					this, 
					parameters,
					UpdateProfileMaintenance,
					UpdateProfileNetworkDisable,
					UpdateProfileTimeout,
					UpdateProfileSuccess,
					UpdateProfileFail);
				GoogleAnalytics.EventTracking (this, "ボタン", "名前変更");
			}
			else if(string.IsNullOrEmpty(modName))
			{
				// Reached when the name is empty.
				Popup.PopupMessageBox ("名前を入力してください。", null);
			}
			else
			{
				// Reached when the name holds only half-width or full-width spaces.
				Popup.PopupMessageBox ("名前に空白文字だけを登録することはできません", null);
			}
		}
	}

	/// <summary>
	/// プロフィール変更成功処理
	/// </summary>
	/// <param name="www">WebResponse</param>
	void UpdateProfileSuccess(WWW www)
	{
		var dict = MiniJSON.Json.Deserialize(www.text) as Dictionary<string, object>;

		// 全部ログ表示
		foreach (var key in dict.Keys)
		{
			Debug.Log(key + " -> " + dict[key]);
		}

		// データが取れてない
		if (!dict.ContainsKey("result"))
		{
			Debug.LogError("MyPageのレスポンスデータにresult無いけどどうなってんの？");
			Popup.StopIndicator ();
			return;
		}

		int result = -1;
		// Appending "" turns the value into a string before parsing.
		if (!int.TryParse(dict["result"] + "", out result))
		{
			Debug.LogError("MyPageのレスポンスデータ変換失敗！[" + dict["result"] + "]");
			Popup.StopIndicator ();
			return;
		}

		// 結果が0以外ならサーバーからのメッセージを表示
		if (result != 0)
		{
			// A nonzero result shows the server's message and leaves the screen in edit mode, so
			// the user can correct the input and press done again.
			Debug.LogError("MyPageのレスポンスデータが0じゃないんやけど[" + dict["result"] + "]");
			Popup.PopupMessageBox (dict["message"].ToString (), null);
			return;
		}
		
		// 変更前名前と変更後名前を比較
		bool isNameModChange = false;
		// The change flags compare OwnerData with the field texts, so they must be set before
		// OwnerData is overwritten below.
		bool isNickModChange = false;

		// 名前が変更された場合
		if(OwnerData.Name != GameObject.Find ("NameInputField").GetComponent<InputField> ().text) {
			isNameModChange=true;
		}

		// ニックネームが変更された場合
		if(OwnerData.NickName != GameObject.Find ("NickNameInputField").GetComponent<InputField> ().text) {
			isNickModChange=true;
		}

		// 名前更新
		OwnerData.Name = GameObject.Find ("NameInputField").GetComponent<InputField> ().text;

		// ニックネーム更新
		if(string.IsNullOrEmpty(GameObject.Find ("NickNameInputField").GetComponent<InputField> ().text))
		{
			//空ならNoNameにする
			OwnerData.NickName  = "No Name";
		}
		else{
			OwnerData.NickName = GameObject.Find ("NickNameInputField").GetComponent<InputField> ().text;
		}

		// If both values changed, the popup shows the two notices on separate lines; if only one
		// changed, it shows just that notice.
		string message = string.Empty;

		if (isNameModChange) {
			message = "名前を変更しました";
		}

		if(isNickModChange)
		{
			if(!string.IsNullOrEmpty(message))
			{
				message += System.Environment.NewLine;
			}
			message += "ニックネームを変更しました";

		}
		Popup.PopupMessageBox (message,null);

		// 入力禁止
		GameObject.Find ("NameInputField").GetComponent<InputField> ().enabled = false;
		GameObject.Find ("NickNameInputField").GetComponent<InputField> ().enabled = false;
		GameObject.Find ("NameInputField").GetComponent<Image> ().sprite = INPUT_IMAGE [0];
		GameObject.Find ("NickNameInputField").GetComponent<Image> ().sprite = INPUT_IMAGE [0];
		GameObject.Find ("NameText").GetComponent<Text> ().color = Color.white;
		GameObject.Find ("NickNameText").GetComponent<Text> ().color = Color.white;
		GameObject.Find ("EditText").GetComponent<Text> ().text = EDIT;
	}

	/// <summary>
	/// プロフィール変更失敗処理
	/// </summary>
	/// <param name="www">WebResponse</param>
	void UpdateProfileFail(WWW www)
	{
		string status = string.Empty;

		try{

			if( www.responseHeaders.ContainsKey("STATUS") ){

				status = www.responseHeaders["STATUS"];

			}else{
				
				status = www.responseHeaders["NULL"];
			}

		}
		catch( System.Exception )
		{
			status = www.error;
		}
		
		// The checks below match substrings in order (400, 401, 403, 404, 405, 406) and the first
		// match wins; for example a status containing "405" shows the NG-word message.
		Debug.Log("MyPageResponseCode:" + status);

		// システムエラー
		if(status.Contains("400"))
		{
			Popup.PopupMessageBox ("システムエラーです。", null);
		}

		// DB登録内容無し
		else if (status.Contains("401") || status.Contains("No authentication challenges found")) {
			// 登録データなしのためタイトルへ
			Popup.PopupMessageBox ("データは引継がれました。", Util.GoFirstScene);
		}

		// DB抽出失敗
		else if(status.Contains("403"))
		{
			// 何もしない
			Popup.StopIndicator ();
		}
		
		// 404
		else if(status.Contains("404"))
		{
			// A 404 shows the same communication-error message as the fallback branch.
			Popup.PopupMessageBox ("通信エラーが発生しました。" + System.Environment.NewLine + "通信環境の良いところで再度アクセスしてください。", null);
		}

		// NGワードチェックエラー
		else if(status.Contains("405"))
		{
			Popup.PopupMessageBox ("NGワードです。", null);
		}

		// データが無い
		else if(status.Contains("406"))
		{
			Popup.PopupMessageBox ("データがありません。", null);
		}

		// その他
		else
		{
			Popup.PopupMessageBox ("通信エラーが発生しました。" + System.Environment.NewLine + "通信環境の良いところで再度アクセスしてください。", null);
		}
	}

	/// <summary>
	/// メンテチェック失敗イベント
	/// </summary>
	void UpdateProfileMaintenance()
	{
		// メンテ画面に
			Popup.PopupMessageBox ("ただいまサーバーメンテナンス中です。" + System.Environment.NewLine 
				+ "ご不便をおかけいたしますが再開までもうしばらくお待ちください。", null);
	}

	/// <summary>
	/// ネットワークエラーイベント
	/// </summary>
	void UpdateProfileNetworkDisable()
	{
		// Shown when the API reports that the network is unavailable.
		Popup.PopupMessageBox("通信エラーが発生しました。" + System.Environment.NewLine 
		          + "通信環境の良いところで再度アクセスしてください。", null);

	}

	/// <summary>
	/// タイムアウトイベント
	/// </summary>
	void UpdateProfileTimeout()
	{
		// Shown when the API reports that the request timed out.
		Popup.PopupMessageBox ("タイムアウトエラーが発生しました。" + System.Environment.NewLine + "通信環境の良いところで再度アクセスしてください。", null);
	}

	/// <summary>
	/// プレイヤーID送信ボタンクリック処理
	/// </summary>
	public void OnClickSendPlayerID()
	{
		string subject = "GOLFGEAR「フレンド登録依頼」";
		// Angle brackets in the name are replaced with their full-width forms before the name goes
		// into the mail body.
		string buff = OwnerData.Name.Replace("<","＜").Replace(">","＞");
		string body = 
			buff + "からプレイヤーIDが送られました。" + System.Environment.NewLine 
			+ "以下のIDを使ってフレンド登録してください。" + System.Environment.NewLine 
			+ "プレイヤーID:" + OwnerData.OpenMemberID + System.Environment.NewLine
			+ "by GOLFGEAR" + System.Environment.NewLine 
			+ "iPhone:https://itunes.apple.com/jp/app/id908196562" + System.Environment.NewLine 
			+ "Android:https://play.google.com/store/apps/details?id=com.dorbetor.golfgear" + System.Environment.NewLine;
		// EscapeDataString also encodes &, ? and =, so the body cannot break the mailto query
		// string; the subject uses the looser EscapeUriString.
		subject = System.Uri.EscapeUriString(subject);
		body = System.Uri.EscapeDataString(body);
		// The mailto link has no recipient, so the user picks one in the mail app.
		Application.OpenURL("mailto:?subject=" + subject + "&body=" + body);
	}

	/// <summary>
	/// フレンドボタンクリック処理
	/// </summary>
	public void OnClickFriend()
	{
		// Recording the origin scene lets the friend list return to this page.
		Friend.PrevScene = "MyPage";
		Shutter.GoNextScene ("FriendList");
	}

	/// <summary>
	/// 会員情報表示
	/// </summary>
	public void OnClickMemberInfo()
	{
		Shutter.GoNextScene ("MemberEntryiPhone");
	}


	/// <summary>
	/// 名前入力確定時の処理
	/// </summary>
	public void OnEndInputName()
	{
		// 名前InputFieldのオブジェクト取得
		GameObject nameInput = GameObject.Find ("NameInputField");

		// 名前を取得
		string str = nameInput.GetComponent<InputField>().text;

		// 名前設置
		str = Util.CheckInputString(str);
		// The filtered text is written back to the field and kept in nameBuf.
		nameInput.GetComponent<InputField>().text = str;

		// 入力確定時のバッファ更新
		nameBuf = str;

		// 不要なメモリ開放
		Resources.UnloadUnusedAssets();

	}

	/// <summary>
	/// ニックネーム入力確定時の処理
	/// </summary>
	public void OnEndInputNickName()
	{
		// ニックネームInputFieldのオブジェクト取得
		GameObject nickInput = GameObject.Find ("NickNameInputField");
		
		// ニックネームを取得
		string str = nickInput.GetComponent<InputField>().text;
		
		// ニックネーム設置
		str = Util.CheckInputString(str);
		// The filtered text is written back to the field and kept in nickBuf.
		nickInput.GetComponent<InputField>().text = str;
		
		// 入力確定時のバッファ更新
		nickBuf = str;
		
		// 不要なメモリ開放
		Resources.UnloadUnusedAssets();
	}

	/// <summary>
	/// Inputに変更があった時の処理
	/// </summary>
	public void OnValueChange()
	{
		// 名前InputFieldのオブジェクト取得
		GameObject nameInput = GameObject.Find ("NameInputField");
		
		// 名前表示の再描画
		nameInput.GetComponent<InputField>().Rebuild (UnityEngine.UI.CanvasUpdate.PreRender);

		// ニックネームInputFieldのオブジェクト取得
		GameObject nickInput = GameObject.Find ("NickNameInputField");

		// ニックネーム表示の再描画
		nickInput.GetComponent<InputField>().Rebuild (UnityEngine.UI.CanvasUpdate.PreRender);
	}

	/// <summary>
	/// 名前ボタンを押した時の処理(スプラッシュが出ないことがあるので名前入力欄を押したときにもOpenするようにした)
	/// </summary>
	public void OnClickNameInputButton()
	{
		// ニックネームキーボードを破棄する
		nickKeyboard = null;

		// 編集モードの時だけキーボード出す
		if(GameObject.Find ("EditText").GetComponent<Text> ().text == DONE)
		{
			// キーボード呼び出し
			nameKeyboard = TouchScreenKeyboard.Open (GameObject.Find ("NameInputField").GetComponent<InputField> ().text);
		}
	}

	/// <summary>
	/// ニックネームボタンを押した時の処理
	/// </summary>
	public void OnClickNickNameInputButton()
	{
		// 名前キーボードを破棄する
		nameKeyboard = null;

		// 編集モードの時だけキーボード出す
		if(GameObject.Find ("EditText").GetComponent<Text> ().text == DONE)
		{
			// キーボード呼び出し
			nickKeyboard = TouchScreenKeyboard.Open (GameObject.Find ("NickNameInputField").GetComponent<InputField> ().text);
		}
	}

	/// <summary>
	/// 毎フレームの処理
	/// </summary>
	void OnGUI()
	{
		// Nameキーボード
		if (nameKeyboard != null) 
		{
			// キーボードからの文字をバッファに入れとく
			nameStr = nameKeyboard.text;

			// 確定ボタンを押してない，かつ，Name入力欄に変更があったとき
			if (!nameKeyboard.done && GameObject.Find ("NameInputField").GetComponent<InputField> ().text != nameStr) 
			{
				// NG文字を除外する
				nameStr = Util.CheckInputString(nameStr);
				
				// 10文字を超えたらとめる
				if(nameStr.Length > 10)
				{
					// Input is capped at 10 characters, so a 12-character entry keeps its first
					// 10.
					nameStr = nameStr.Substring(0, 10);
				}
				
				// The keyboard text is rewritten only when filtering or truncation changed it.
				if(nameStr != nameKeyboard.text)
				{
					nameKeyboard.text = nameStr;
				}
			}

			// 確定ボタンが押されたらキーボード閉じる
			if (nameKeyboard.done) 
			{
				// Clearing the reference stops Update from copying text into the field and lets
				// OnClickEdit save.
				nameKeyboard = null;
			}
		}
		
		// ニックネームキーボード
		if (nickKeyboard != null)
		{
			// キーボードからの文字をバッファに入れとく
			nickStr = nickKeyboard.text;
			
			// 確定ボタンを押してない，かつ，NickName入力欄に変更があったとき
			if (!nickKeyboard.done && GameObject.Find ("NickNameInputField").GetComponent<InputField> ().text != nickStr) 
			{
				// NG文字を除外する
				nickStr = Util.CheckInputString(nickStr);
				
				// 10文字を超えたらとめる
				if(nickStr.Length > 10)
				{
					// The same 10-character cap applies to the nickname.
					nickStr = nickStr.Substring(0, 10);
				}
				
				// The keyboard text is rewritten only when filtering or truncation changed it.
				if(nickStr != nickKeyboard.text)
				{
					nickKeyboard.text = nickStr;
				}
			}
			
			// 確定ボタンが押されたらキーボード閉じる
			if (nickKeyboard.done) 
			{
				// Clearing the reference stops Update from copying text into the field and lets
				// OnClickEdit save.
				nickKeyboard = null;
			}
		}
	}

	/// <summary>
	/// 毎フレームの処理
	/// </summary>
	void Update()
	{
		// Nameキーボード
		if (nameKeyboard != null && TouchScreenKeyboard.visible) 
		{
			// While the keyboard is visible, the text filtered in OnGUI is copied into the field
			// every frame.
			GameObject.Find ("NameInputField").GetComponent<InputField>().text = nameStr;
			// The caret is moved to the end of the copied text.
			GameObject.Find ("NameInputField").GetComponent<InputField>().MoveTextEnd(true);
		}

		// Nickキーボード
		if(nickKeyboard != null && TouchScreenKeyboard.visible)
		{
			// The nickname field follows the same per-frame copy as the name field.
			GameObject.Find ("NickNameInputField").GetComponent<InputField>().text = nickStr;
			GameObject.Find ("NickNameInputField").GetComponent<InputField>().MoveTextEnd(true);
		}
	}
}
