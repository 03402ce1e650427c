using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Text.RegularExpressions;
using UnityEngine.UI;
using MiniJSON;
using System.IO;

public class DataSuccession : MonoBehaviour {

	//イベント処理呼出元を保持する変数
	private static string strPrevScene = string.Empty;
	public static string PrevScene { set { strPrevScene = value; } }

	/* テキストボックス用 */
	TouchScreenKeyboard idKeyboard;
	TouchScreenKeyboard passKeyboard;
	string strID = string.Empty;
	string strPw = string.Empty;
	//---------------------------------------------------
	// Use this for initialization
	//---------------------------------------------------
	void Start () {
		//必要な文字列を付加して見切れないように調整
		GameObject.Find ("Text_Frame").transform.FindChild ("Text").GetComponent<Text>().text = "他の端末で設定した引継ぎIDとパスワードを入力することで、他の端末からデータを引継ぐことができます。" 
			+ System.Environment.NewLine + "また、購入情報はGoogleアカウントをもとに復元されます。";

		//Google Analytics計測
		GoogleAnalytics.PageTracking(this, "データ引継ぎ");

		//入力欄のリセット
		strID = string.Empty;
		strPw = string.Empty;
		GameObject.Find("IDText").GetComponent<Text>().text = string.Empty;
		GameObject.Find("PwText").GetComponent<Text>().text = string.Empty;
	}

	//--------------------------------------------------
	// ボタン押下処理（引継ぎ開始）
	//--------------------------------------------------
	public void OnClickSuccession() {
		//値が未入力
		if (string.IsNullOrEmpty(GameObject.Find("IDText").GetComponent<Text>().text)
			|| string.IsNullOrEmpty(GameObject.Find("PwText").GetComponent<Text>().text)) {
			Popup.PopupMessageBox("ID、パスワードが入力されていません。", null);
			return;
		}

		//確認メッセージ
		Popup.PopupYesCancelBox("データ引継ぎを行うと今のプレイヤーデータが消えます。"
			+ System.Environment.NewLine + "よろしいですか？", Auth , null);
	}

	//--------------------------------------------------
	// ユーザー認証
	//--------------------------------------------------
	void Auth() {
		//Google Analyticsイベント計測
		GoogleAnalytics.EventTracking(this, "ボタン", "データ引継ぎ");

		// インジケータ表示開始
		Popup.StartIndicator();

		//デバイス取得
		string deviceType = Util.GetDeviceType().ToString(); 
		string deviceId = Util.GetDeviceID();

		//APIリクエスト
		IDictionary request = new Hashtable() {{"device_type", deviceType}, 
											   {"device_id", deviceId}, 
											   {"succeed_no", GameObject.Find("IDText").GetComponent<Text>().text},
											   {"succeed_pw", GameObject.Find("PwText").GetComponent<Text>().text}};
		API.AutherSucceedPw(this, request, AutherMaintenance, AutherNetworkDisable, AutherTimeout, AutherSuccess, AutherFail);
	}

	//-------------------------------------------------------------------
	//・サーバメンテ時処理
	//-------------------------------------------------------------------
	void AutherMaintenance() {
		//エラーメッセージ
		Popup.PopupMessageBox("ただいまサーバーメンテナンス中です。"
						+ System.Environment.NewLine + "ご不便をおかけいたしますが再開までもうしばらくお待ちください。", null);
	}

	//-------------------------------------------------------------------
	//・通信エラー時処理
	//-------------------------------------------------------------------
	void AutherNetworkDisable() {
		//エラーメッセージ
		Popup.PopupMessageBox("通信エラーが発生しました。" 
						+ System.Environment.NewLine + "通信環境の良いところで再度アクセスしてください。", null);
	}
	
	//-------------------------------------------------------------------
	//・タイムアウトエラー時処理
	//-------------------------------------------------------------------
	void AutherTimeout() {
		//エラーメッセージ
		Popup.PopupMessageBox("タイムアウトエラーが発生しました。" 
						+ System.Environment.NewLine + "通信環境の良いところで再度アクセスしてください。", null);
	}

	//-------------------------------------------------------------------
	//・認証成功時処理
	//-------------------------------------------------------------------
	void  AutherSuccess(WWW www) {
		// JSONパース
		var dict = Json.Deserialize(www.text) as Dictionary<string, object>;

		foreach (var key in dict.Keys) {
			Debug.Log("[DataSuccession] " + key + " -> " + dict[key]);
		}

		// 処理結果を取り出す（異常）
		if(!dict.ContainsKey("result")) {
			Debug.LogError("DataSuccessionでresultが返ってないよ！");
			Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。" + System.Environment.NewLine + "何度も続くようであれば開発元に連絡してください。", null);
			return;
		}

		int result = -1;
		if(!int.TryParse(dict["result"].ToString(), out result)) {
			Debug.LogError("DataSuccessionでresultの変換に失敗したよ！["+ dict["result"] +"]");
			Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。" + System.Environment.NewLine + "何度も続くようであれば開発元に連絡してください。", null);
			return;			
		}

		if(result != 0){
			Debug.LogError("DataSuccessionでresultが0じゃなかったよ！["+ dict["result"] +"]");
			Popup.PopupMessageBox(dict["message"].ToString(), null);
			return;
		}

		var errorCode = OwnerData.SetMemberID(dict["mem_no"].ToString());
		OwnerData.OpenMemberID = dict["player_id"].ToString();
		OwnerData.Name = dict["score_card_nm"].ToString();
		OwnerData.NickName = dict["ranking_nm"].ToString();
		OwnerData.SucceedID = dict["succeed_no"].ToString();

		//メンテナンス情報
		Util.SetMaintenanceDate(dict["maint_start"].ToString(), dict["maint_end"].ToString());

		//サポート情報
		SupportData.HelpURL = dict["url_help"].ToString();
		SupportData.QuestionnaireURL = dict["url_questionnaire"].ToString();

		//サブスク 買切 情報
		OwnerData.RegistType = int.Parse(dict["regist_type"].ToString());
		//範囲外の値を返してきた場合はエラー通知
		if(OwnerData.RegistType < 0 || OwnerData.RegistType > 3){
			Debug.LogError("DataSuccessionでregist_typeが範囲外！["+ OwnerData.RegistType +"]");
			Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。", null);
			return;
		}
		//購入状態
		int num = 0;
		//買切版かどうか
		num = OwnerData.RegistType & 2;
		//購入済み
		if(num == 0){
			OwnerData.NonBillingFlg = true;
		//サブスク or 未購入
		}else{
			OwnerData.NonBillingFlg = false;
		}
		OwnerData.RegistStartDate = dict["regist_start_date"].ToString();
		OwnerData.RegistEndDate = dict["regist_end_date"].ToString();

		//開発者かどうか
		OwnerData.Developer = (dict["mem_kind"].ToString() == "1");

		// ローカルプレイヤー情報を削除
		DeleteFriendData();

		// 保持しているクラブデータを削除
		ClubData.DeleteClubData();

		// データをすべて削除
		string devId = Util.GetDeviceID();
		Util.DeleteAllData();
		Util.SetDeviceID(devId);

		//プレイヤー情報の保存失敗。
		if(errorCode != 0) {
			Popup.PopupMessageBox("プレイヤー情報の保存に失敗しました。"+ System.Environment.NewLine +"エラーコード["+ (-errorCode) +"]", GetProfile);
		} else {
			GetProfile();
		}
	}

	//--------------------------------------------------------
	//プロフィール情報取得
	//--------------------------------------------------------
	void GetProfile() {
		// インジケータ表示開始
		Popup.StartIndicator();

		//デバイス取得
		string deviceId = Util.GetDeviceID();

		//APIリクエスト
		IDictionary request = new Hashtable() {{"mem_no", OwnerData.MemberID}, {"device_id", deviceId}};
		API.GetProfile(this, request, AutherMaintenance, AutherNetworkDisable, AutherTimeout, GetProfileSuccess, AutherFail);
	}
	
	//-------------------------------------------------------------------
	//・プロフィール取得成功時処理
	//-------------------------------------------------------------------
	void  GetProfileSuccess(WWW www) {
		// JSONパース
		var dict = Json.Deserialize(www.text) as Dictionary<string, object>;

		foreach (var key in dict.Keys) {
			Debug.Log("[CheckDevice] " + key + " -> " + dict[key]);
		}
		
		// 処理結果を取り出す（異常）
		if(!dict.ContainsKey("result")) {
			Debug.LogError("CheckDeviceでresultが返ってないよ！");
			Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。" + System.Environment.NewLine + "何度も続くようであれば開発元に連絡してください。", null);
			return;
		}
		
		int result = -1;
		if(!int.TryParse(dict["result"].ToString(), out result)) {
			Debug.LogError("CheckDeviceでresultの変換に失敗したよ！["+ dict["result"] +"]");
			Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。" + System.Environment.NewLine + "何度も続くようであれば開発元に連絡してください。", null);
			return;			
		}
		
		if(result != 0){
			Debug.LogError("CheckDeviceでresultが0じゃなかったよ！["+ dict["result"] +"]");
			Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。" + System.Environment.NewLine + "何度も続くようであれば開発元に連絡してください。", null);
			return;
		}

		OwnerData.Name = dict["score_card_nm"].ToString();
		OwnerData.NickName = dict["ranking_nm"].ToString();
		OwnerData.OpenMemberID = dict["player_id"].ToString();
		OwnerData.SucceedID = dict["succeed_no"].ToString();
		
		//サブスク 買切 情報
		OwnerData.RegistType = int.Parse(dict["regist_type"].ToString());
		//範囲外の値を返してきた場合はエラー通知
		if(OwnerData.RegistType < 0 || OwnerData.RegistType > 3){
			Debug.LogError("DataSuccessionでregist_typeが範囲外！["+ OwnerData.RegistType +"]");
			Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。", null);
			return;
		}
		//購入状態
		int num = 0;
		//買切版かどうか
		num = OwnerData.RegistType & 2;
		//購入済み
		if(num == 0){
			OwnerData.NonBillingFlg = true;
		//サブスク or 未購入
		}else{
			OwnerData.NonBillingFlg = false;
		}
		OwnerData.RegistStartDate = dict["regist_start_date"].ToString();
		OwnerData.RegistEndDate = dict["regist_end_date"].ToString();
		OwnerData.Developer = (dict["mem_kind"].ToString() == "1");
		OwnerData.InputOtherPuttFlg = (dict["pat_input_class"].ToString() == "0");
		OwnerData.SimulationAutoInputFlg = (dict["auto_score_flg"].ToString() == "1");

		//おすすめクラブ選択フラグ
		ClubData.NabiClubSelectFlg = (dict["club_auto_select_class"].ToString() == "01") ? true : false;

		Popup.PopupMessageBox("データは引継がれました。", GoNextScene);
	}

	//-------------------------------------------------------------------
	// 次画面に遷移
	//-------------------------------------------------------------------
	void GoNextScene() {
		Shutter.GoNextScene("Top");
	}

	//-------------------------------------------------------------------
	//・認証失敗時処理
	//-------------------------------------------------------------------
	void AutherFail(WWW www) {

		string rc = string.Empty;
		try {
				if (www.responseHeaders.ContainsKey("STATUS")) {
						rc = www.responseHeaders ["STATUS"];
				} else {
						rc = www.responseHeaders ["NULL"];
				}
		} catch (Exception) {
				rc = www.error;
		}
		Debug.Log("DataSuccessionResponseCode:" + rc);

		//400
		if(rc.Contains("400")) {
			Popup.PopupMessageBox("システムエラーです。", null);
		}
		//401
		else if(rc.Contains("401") || rc.Contains("No authentication challenges found")) {
			Popup.PopupMessageBox("引継ぎID、またはパスワードが異なります。", null);
		}
		//404
		else if(rc.Contains("404")) {
			Popup.PopupMessageBox("通信エラーが発生しました。"
							+ System.Environment.NewLine + "通信環境の良いところで再度アクセスしてください。", null);
		}
		//405
		else if(rc.Contains("405")) {
			Popup.PopupMessageBox("NGワードです。", null);
		}
		//406
		else if(rc.Contains("406")){
			Popup.PopupMessageBox("データがありません。", null);
		}
		else {
			Popup.PopupMessageBox("通信エラーが発生しました。"
							+ System.Environment.NewLine + "通信環境の良いところで再度アクセスしてください。", null);
		}
	}

	//--------------------------------------------------
	// クリックイベント
	//--------------------------------------------------
	public void OnClickReturn() {
		Shutter.BackPrevScene(strPrevScene);
	}

	//----------------------------------------------------------
	// DBデータの削除（ローカルプレイヤー情報）
	//----------------------------------------------------------
	void DeleteFriendData() {
		string path = Application.persistentDataPath + "/FriendData.json";
		File.Delete(path);
	}

	//ID入力欄のクリック処理
	public void OnClickIdButton(){
		passKeyboard = null;
		TouchScreenKeyboardType key = TouchScreenKeyboardType.ASCIICapable;
#if UNITY_ANDROID
		key = TouchScreenKeyboardType.URL;
#endif
		idKeyboard = TouchScreenKeyboard.Open (GameObject.Find("IDInputField").GetComponent<InputField>().text, key);
	}

	//パスワード入力欄のクリック処理
	public void OnClickInputButton(){
		idKeyboard = null;
		TouchScreenKeyboardType key = TouchScreenKeyboardType.ASCIICapable;
#if UNITY_ANDROID
		key = TouchScreenKeyboardType.URL;
#endif
		passKeyboard = TouchScreenKeyboard.Open (GameObject.Find("PassInputField").GetComponent<InputField>().text, key);
	}

	/// <summary>
	/// 更新
	/// </summary>
	void Update (){
		//キーボードが非表示になるとやばいので表示しっぱなしにする
		if (idKeyboard != null && TouchScreenKeyboard.visible) {
			//入力欄の文字に常にセットする        
			GameObject.Find("IDInputField").GetComponent<InputField>().text = strID;
			//カーソルを文字の最後に移動させる
			GameObject.Find("IDInputField").GetComponent<InputField>().MoveTextEnd(true);
		}

		if (passKeyboard != null && TouchScreenKeyboard.visible) {
			//入力欄の文字に常にセットする        
			GameObject.Find("PassInputField").GetComponent<InputField>().text = strPw;
			//カーソルを文字の最後に移動させる
			GameObject.Find("PassInputField").GetComponent<InputField>().MoveTextEnd(true);
		}
	}

	//入力チェック
	void OnGUI () {
		//ID入力欄の場合
		if (idKeyboard != null) {
			strID = idKeyboard.text;
			if (!idKeyboard.done && GameObject.Find("IDInputField").GetComponent<InputField>().text != strID) {
				//半角英数以外は削除
				strID = Regex.Replace(strID, @"[^a-zA-Z0-9]", "");

				//文字数は8文字まで
				if (strID.Length > 8) {
					strID = strID.Substring(0, 8);
				}

				//文字列に変化があったらセットし直す
				if (strID != idKeyboard.text) {
					idKeyboard.text = strID;
				}
			}
			if (idKeyboard.done) idKeyboard = null;
		}

		//パスワード入力欄の場合
		if (passKeyboard != null) {
			strPw = passKeyboard.text;
			if (!passKeyboard.done && GameObject.Find("PassInputField").GetComponent<InputField>().text != strPw) {
				//半角英数以外は削除
				strPw = Regex.Replace(strPw, @"[^a-zA-Z0-9]", "");

				//文字数は12文字まで
				if (strPw.Length > 12) {
					strPw = strPw.Substring(0, 12);
				}

				//文字列に変化があったらセットし直す
				if (strPw != passKeyboard.text) {
					passKeyboard.text = strPw;
				}
			}
			if (passKeyboard.done) passKeyboard = null;
		}
	}
}
