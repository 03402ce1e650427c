/*
 * Drives the top screen. Start resets shared round, leaderboard and course state, hides the
 * interrupt and invite markers, and starts a coroutine that chains the server calls. The chain
 * runs as version check, then round list, then an optional resend of a stored receipt, then club
 * data. A failed version check skips straight to the round list, and an older app version sends
 * the user to the store instead. The receptStr field is shared by the list, resend and failure
 * callbacks. The menu handlers change scene only while RoundData.Status is still TOP.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;

/// <summary>
/// memberIcon needs at least two sprites: index 0 is shown when OwnerData.NonBillingFlg is true and
/// index 1 when it is false.
/// </summary>
public class Top: MonoBehaviour {
	//アイコン
	public Sprite[] memberIcon;

	/// <summary>
	/// Holds the raw stored receipt string taken from the "recept" PlayerPrefs key in
	/// ListRoundSuccess. The resends read it from here, and Fail and the negative-result branch
	/// write it back. It is emptied only in ReceiptSuccess and OnRestore.
	/// </summary>
	private string receptStr = string.Empty;
	void Start(){
		//フルスクリーンじゃなくする
		Screen.fullScreen = false;
		GoogleAnalytics.PageTracking(this, "トップ");

		//初期化
		MemberSetting.Init();
		// TOP is the status every scene-changing OnClick handler checks, so menu presses work from
		// here until one handler switches it.
		RoundData.Status = RoundData.ROUND_STATUS.TOP;
		RoundData.Init();
		RoundSearch.Init();
		LeaderBoard.IsTopRank = false;
		LeaderBoardRanking.IsTopRank = false;
		LeaderBoardDN.Init();

		GolfCourseData.GolfCourseID = string.Empty;
		GolfCourseSelect.Init();	//ドラコンに使用
		DrivingSet.SetOpenCompe = false;
		CourseSetting.PrevScene = string.Empty;

		// Both markers start hidden. InterruptImage is shown again only at the check below, and
		// InviteImage only in ListRoundSuccess when no interrupted round is shown.
		GameObject.Find("InviteImage").GetComponent<Image>().enabled = false;	//招待ラウンドの表示状態

		GameObject.Find("InterruptImage").GetComponent<Image>().enabled = false;	//中断ラウンドの表示状態

		//バージョン情報
		GameObject.Find("VersionText").GetComponent<Text>().text = "Ver:" + MobilePlugins.GetAppVersion();	//プラグインからバージョンを取得

		//スクロールリストをクリアしておく
		GameObject.Find("Scroll_List").transform.FindChild("Text").GetComponent<Text>().text = string.Empty;
		// Height 0 keeps the notice panel empty until ListRoundSuccess resizes it to the new text.
		GameObject.Find("Scroll_List").GetComponent<RectTransform>().sizeDelta = new Vector2(GameObject.Find("Scroll_List").GetComponent<RectTransform>().sizeDelta.x, 0);


		// Saved interrupt JSON counts as usable only if it parses to a dictionary with non-empty
		// compeSeq and groupID. A missing key or a failed parse (null dictionary) throws into the
		// catch, and an empty value also clears score data. SaveScoreData(false) may run twice
		// when both values are empty.
		string interruptData = PlayerPrefs.GetString("interruptData", string.Empty);
		if(string.IsNullOrEmpty(interruptData)){
			//中断データがなかったらスコアデータを削除する
			Util.SaveScoreData(false);
		}else{
			Dictionary<string,object> saveInterruptData = Json.Deserialize(interruptData) as Dictionary<string, object>;
			try{
				if(string.IsNullOrEmpty(saveInterruptData["compeSeq"].ToString()) ){
					//中断データがなかったらスコアデータを削除する
					Util.SaveScoreData(false);
				}
				if(string.IsNullOrEmpty(saveInterruptData["groupID"].ToString()) ){
					//中断データがなかったらスコアデータを削除する
					Util.SaveScoreData(false);
				}
			}catch(System.Exception e){
				//中断データがなかったらスコアデータを削除する
				Util.SaveScoreData(false);
			}
		}

		// Re-reads the raw PlayerPrefs string rather than the checks above. The marker shows
		// whenever the stored string is non-empty, because those checks clear score data but leave
		// interruptData itself in place.
		if (!string.IsNullOrEmpty(PlayerPrefs.GetString("interruptData", string.Empty))) {
			GameObject.Find("InterruptImage").GetComponent<Image>().enabled = true;
		}

		// Nothing in this class turns the remind button or text back on.
		GameObject.Find("RemindButton").GetComponent<Button>().interactable = false;
		GameObject.Find ("RemindText").GetComponent<Text>().enabled = false;

		//アイコン切り替え
		if (OwnerData.NonBillingFlg) {
			GameObject.Find("MemberIconImage").GetComponent<Image>().sprite = memberIcon[0];
		} else {
			GameObject.Find("MemberIconImage").GetComponent<Image>().sprite = memberIcon[1];
		}

		//トップだけど、送信指示されたレシートがある場合は再送信を行う
		StartCoroutine( WaitAndRequest() );

	}

	//通信を間引くためにちょっと待ってから通信
	private IEnumerator WaitAndRequest(){
		// Waits 0.2 seconds before the first request. In this class the indicator started here is
		// stopped only in ListRoundSuccess when no receipt is pending and in GetClubSetSuccess.
		yield return new WaitForSeconds(0.2f);
		Popup.StartIndicator();
		//バージョンチェック
		Hashtable sendDataHash = new Hashtable();
		sendDataHash.Add("mem_no", OwnerData.MemberID);
		sendDataHash.Add("device_id", Util.GetDeviceID());
		sendDataHash.Add("tag", "version");
		// sendData is the same Hashtable seen as IDictionary, so the "name" entry goes into the
		// same request as the three keys above.
		IDictionary sendData = sendDataHash;
		sendData.Add("name", 2);
		// Success goes to the version comparison and failure to GetValueFail. The ListRound*
		// handlers only show a message, with no retry.
		API.GetValue(this,sendData,ListRoundMaintenance,ListRoundNetworkDisable,ListRoundTimeout,GetValueSuccess,GetValueFail);
	}
	//通信失敗
	private void GetValueFail(WWW www){
		//データ引き継ぎ
		Hashtable succesionDataHash = new Hashtable();
		// A failed version check does not stop startup. The same list_type 1 round list request as
		// in GetValueSuccess is sent.
		succesionDataHash.Add("mem_no", OwnerData.MemberID);
		succesionDataHash.Add("device_id", Util.GetDeviceID());
		succesionDataHash.Add("list_type", 1);
		IDictionary sendData = succesionDataHash;
		API.ListRound(this,sendData,ListRoundMaintenance,ListRoundNetworkDisable,ListRoundTimeout,ListRoundSuccess,ListRoundFail);
	}
	//通信成功
	private void GetValueSuccess(WWW www){
		Dictionary<string, object> packet = Json.Deserialize(www.text) as Dictionary<string, object>;

		//中身確認
		Debug.Log("[GetValue]" + System.Environment.NewLine + packet["value"].ToString());

		// Both versions split on dots and compare numerically, segment by segment, and the first
		// differing segment decides. Server "1.2.10" against app "1.2.9" gives 10 > 9, so an
		// update is offered. Server "1.2" against app "1.2.1" sets nothing in the loop, and the
		// server is not longer, so no update. int.Parse throws on a non-numeric segment.
		string[] serverVersion = packet["value"].ToString().Split('.');
		string[] appVersion = MobilePlugins.GetAppVersion().Split('.');
		bool isUpdate = false;
		bool isAppNewer = false;
		for(int i = 0 ; i < Mathf.Min(serverVersion.Length, appVersion.Length) ; i++){
			int serverVer = int.Parse(serverVersion[i]);
			int apVer = int.Parse(appVersion[i]);
			if(serverVer > apVer){
				isUpdate = true;
				break;
			}else{
				if(serverVer < apVer){
					isAppNewer = true;
					break;
				}
			}
		}
		// With an equal common prefix, only a longer server version counts as newer. Server
		// "1.2.1" against app "1.2" sets isUpdate.
		if(!isUpdate && !isAppNewer){
			//バージョンが上回っていた時の処理
			if(serverVersion.Length > appVersion.Length){
				isUpdate = true;
			}
		}

		// On update the popup's callback opens the store and quits, and the round list is never
		// requested.
		if(isUpdate){
			Popup.PopupMessageBox("ストアに最新バージョンがあります。", GoStore);
		}else{
			//データ引き継ぎ
			Hashtable succesionDataHash = new Hashtable();
			succesionDataHash.Add("mem_no", OwnerData.MemberID);
			succesionDataHash.Add("device_id", Util.GetDeviceID());
			succesionDataHash.Add("list_type", 1);
			IDictionary sendData = succesionDataHash;
			API.ListRound(this,sendData,ListRoundMaintenance,ListRoundNetworkDisable,ListRoundTimeout,ListRoundSuccess,ListRoundFail);
		}
	}

	//ストアページに飛ばす処理
	private void GoStore(){
		string uri = string.Empty;
		uri = "market://details?id=com.dorbetor.golfgear";
		Application.OpenURL(uri);
		Application.Quit();//終わる
	}
	//メンテナンス中
	private void ListRoundMaintenance(){
		// These three handlers also serve the version check. They pass no callback, unlike
		// Maintenance, NetworkDisable and Timeout, which retry the receipt.
		Popup.PopupMessageBox( "ただいまサーバーメンテナンス中です。" + System.Environment.NewLine + "ご不便をおかけいたしますが再開までもうしばらくお待ちください。" );
	}
	//通信エラーが発生
	private void ListRoundNetworkDisable(){
		Popup.PopupMessageBox( "通信エラーが発生しました。" + System.Environment.NewLine + "通信環境の良いところで再度アクセスしてください。" );
	}
	//タイムアウトエラー
	private void ListRoundTimeout(){
		Popup.PopupMessageBox( "タイムアウトエラーが発生しました。" + System.Environment.NewLine + "通信環境の良いところで再度アクセスしてください。" );
	}
	//通信成功
	private void ListRoundSuccess(WWW www){
		// The checks run in order: "result" present, result parses as an int, result equals 0. A
		// non-zero result shows the server's "message" text as is.
		Dictionary<string, object> packet = Json.Deserialize(www.text) as Dictionary<string, object>;
		//中身の確認だよ
		foreach(string key in packet.Keys) {
			Debug.Log("[DataSuccession] " + key + " -> " + packet[key]);
		}

		if(!packet.ContainsKey("result")){
			Debug.LogError("DataSuccessionでresultが返ってないよ！");
			Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。" + System.Environment.NewLine + "何度も続くようであれば開発元に連絡してください。");
			return;
		}else{
			int result = -1;
			if(!int.TryParse(packet["result"].ToString(),out result)){
				Debug.LogError("DataSuccessionでresultの変換に失敗したよ！[" + packet["result"] + "]");
				Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。" + System.Environment.NewLine + "何度も続くようであれば開発元に連絡してください。");
				return;
			}else{
				if(result != 0){
					Debug.LogError("DataSuccessionでresultが0じゃなかったよ！[" + packet["result"] + "]");
					Popup.PopupMessageBox(packet["message"].ToString());
					return;
				}else{

					// The text is set first so that preferredHeight, read just below, measures the
					// new notice.
					GameObject.Find("Scroll_List").transform.FindChild("Text").GetComponent<Text>().text = packet["newinfo"].ToString();	//いったん全文指定

					//テキストの高さに合わせてもう一度高さ調整
					RectTransform tex = GameObject.Find("Scroll_List").GetComponent<RectTransform>();
					tex.sizeDelta = new Vector2(GameObject.Find("Scroll_List").GetComponent<RectTransform>().sizeDelta.x, GameObject.Find("Scroll_List").transform.FindChild("Text").GetComponent<Text>().preferredHeight);



					//ラウンドリストがあれば招待ラウンドを表示
					List<object> intList = packet["round_list"] as List<object>;
					
					// An interrupted round takes priority. The invite marker needs a non-empty
					// round_list and a hidden InterruptImage, matching the branch order in
					// OnClickRound.
					if(intList.Count > 0 && !GameObject.Find("InterruptImage").GetComponent<Image>().enabled){
						GameObject.Find("InviteImage").GetComponent<Image>().enabled = true;
					}

					OwnerData.RegistType = int.Parse(packet["regist_type"].ToString());
					
					// regist_type must be 0 to 3. Bit value 2 decides billing: 0 or 1 gives
					// NonBillingFlg true, and 2 or 3 gives false. Example: 3 & 2 = 2, so premium.
					if(OwnerData.RegistType < 0 || OwnerData.RegistType > 3){
						Debug.LogError("DataSuccessionでregist_typeが範囲外！[" + OwnerData.RegistType +"]");
						Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。");
						return;
					}
					
					//OwnerData.NonBillingFlgの設定
					int tmpFlag = 0;
					tmpFlag = OwnerData.RegistType & 2;
					if(tmpFlag == 0){
						OwnerData.NonBillingFlg = true;		//無料会員
					}else{
						OwnerData.NonBillingFlg = false;	//プレミアム会員
					}

					//送信指示されたレシートがある場合は再送信を行う
					string tmpRecept = PlayerPrefs.GetString("recept", string.Empty);
					// Kept in the field so Fail, SendReceptData and ReceiptSuccess work on the
					// same string.
					receptStr = tmpRecept;
					// With no pending receipt, club data loads now. Otherwise it loads only from
					// ReceiptSuccess when result is 0 or 1.
					if(string.IsNullOrEmpty(tmpRecept)){
						Popup.StopIndicator();
						LoadClubData();
					}else{

						Debug.Log("receptStr length:" + tmpRecept.Length);
						
						//|で区切ったデータを保存してるはずなので、分解する
						string[] receptData = tmpRecept.Split("|".ToCharArray());
						//purchaseDataはBASE64エンコードする
						string purchaseDataPlain = receptData[0];
						string signatureText = receptData[1];
						byte[] ustr = System.Text.Encoding.UTF8.GetBytes(purchaseDataPlain);
						string purchaseData = System.Convert.ToBase64String(ustr);
						
						Hashtable sendDataHash = new Hashtable();
						sendDataHash.Add("mem_no", OwnerData.MemberID);
						sendDataHash.Add("device_id", Util.GetDeviceID());
						// The product code is always "monthly" for this resend.
						sendDataHash.Add("product_code", "monthly");
						sendDataHash.Add("purchaseData", purchaseData);
						sendDataHash.Add("signature", signatureText);
						IDictionary sendData = sendDataHash;
						// Maintenance, NetworkDisable, Timeout and Fail each reopen SendReceptData
						// when their popup closes, so the resend repeats until a server answer
						// reaches ReceiptSuccess.
						API.AndroidPurchaseJson(this,sendData,Maintenance,NetworkDisable,Timeout,ReceiptSuccess,Fail);
					}
				}
			}
		}

	}

	//メンテナンス中
	private void Maintenance(){
		// Unlike the ListRound* handlers, closing this popup resends the receipt.
		Popup.PopupMessageBox( "ただいまサーバーメンテナンス中です。" + System.Environment.NewLine + "ご不便をおかけいたしますが再開までもうしばらくお待ちください。", SendReceptData );
	}
	//通信エラーが発生
	private void NetworkDisable(){
		Popup.PopupMessageBox( "通信エラーが発生しました。" + System.Environment.NewLine + "通信環境の良いところで再度アクセスしてください。", SendReceptData );
	}
	//タイムアウトエラー
	private void Timeout(){
		Popup.PopupMessageBox( "タイムアウトエラーが発生しました。" + System.Environment.NewLine + "通信環境の良いところで再度アクセスしてください。", SendReceptData );
	}
	//通信失敗
	private void Fail(WWW www){
		//失敗時
		PlayerPrefs.SetString("recept", receptStr);	//保存しておく
		// Puts receptStr back under "recept" and saves it, so the next Top start retries too. The
		// popup also offers an immediate resend.
		PlayerPrefs.Save();
		Popup.PopupMessageBox( "レシートデータの送信に失敗しました。" + System.Environment.NewLine + "通信状態の良い所で送信しなおして下さい。", SendReceptData );
	}
	//データを送る
	private void SendReceptData(){
		// Repeats the request from ListRoundSuccess but reads receptStr instead of PlayerPrefs, so
		// it relies on that field having been set there.
		Popup.StartIndicator();

		Debug.Log("receptStr length:" + receptStr.Length);
		
		//|で区切ったデータを保存してるはずなので、分解する
		string[] receptData = receptStr.Split("|".ToCharArray());
		//purchaseDataはBASE64エンコードする
		string purchaseDataPlain = receptData[0];
		string signatureText = receptData[1];
		byte[] ustr = System.Text.Encoding.UTF8.GetBytes(purchaseDataPlain);
		string purchaseData = System.Convert.ToBase64String(ustr);
		
		Hashtable sendDataHash = new Hashtable();
		sendDataHash.Add("mem_no", OwnerData.MemberID);
		sendDataHash.Add("device_id", Util.GetDeviceID());
		sendDataHash.Add("product_code", "monthly");
		sendDataHash.Add("purchaseData", purchaseData);
		sendDataHash.Add("signature", signatureText);
		IDictionary sendData = sendDataHash;
		API.AndroidPurchaseJson(this,sendData,Maintenance,NetworkDisable,Timeout,ReceiptSuccess,Fail);
	}

	
	//通信成功
	private void ReceiptSuccess(WWW www){
		// A negative result keeps the receipt. A result above 1 applies member data and clears the
		// receipt without loading clubs. A result of 0 or 1 does the same and then calls
		// LoadClubData. Example: result 2 takes the first of these two branches.
		Dictionary<string, object> packet = Json.Deserialize(www.text) as Dictionary<string, object>;
		//中身の確認だよ
		foreach(string key in packet.Keys) {
			try{
				// JSON null values make ToString throw, and the catch logs them as "null".
				Debug.Log("[Receipt] " + key + " -> " + packet[key].ToString());
			}catch(System.NullReferenceException){
				Debug.Log("[Receipt] " + key + " -> null");
			}
		}
		
		if(!packet.ContainsKey("result")){
			Debug.LogError("Receiptでresultが返ってないよ！");
			Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。" + System.Environment.NewLine + "何度も続くようであれば開発元に連絡してください。");
			return;
		}else{
			int result = -1;
			if(!int.TryParse(packet["result"].ToString(),out result)){
				Debug.LogError("Receiptでresultの変換に失敗したよ！[" + packet["result"] + "]");
				Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。" + System.Environment.NewLine + "何度も続くようであれば開発元に連絡してください。");
				return;
			}else{
				// A negative result saves the receipt for the next start but, unlike Fail, offers
				// no immediate retry.
				if(result < 0){
					//失敗時
					PlayerPrefs.SetString("recept", receptStr);	//保存しておく
					PlayerPrefs.Save();
					Popup.PopupMessageBox("システムエラーです。");
					return;
				}else{
					if(result > 1){
						//再送成功時（会員データを反映させるだけ）
						Dictionary<string, object> mem_data = packet["mem_data"] as Dictionary<string, object>;
						
						// The membership type comes from the nested mem_data object, with the same
						// 0 to 3 range and bit-2 rule as in ListRoundSuccess.
						OwnerData.RegistType = int.Parse(mem_data["regist_type"].ToString());
						
						if(OwnerData.RegistType < 0 || OwnerData.RegistType > 3){
							Debug.LogError("DataSuccessionでregist_typeが範囲外！[" + OwnerData.RegistType +"]");
							Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。");
							return;
						}
						
						//OwnerData.NonBillingFlgの設定
						int tmpFlag = 0;
						tmpFlag = OwnerData.RegistType & 2;
						if(tmpFlag == 0){
							OwnerData.NonBillingFlg = true;		//無料会員
						}else{
							OwnerData.NonBillingFlg = false;	//プレミアム会員
						}
						
						// The start and end dates are copied as strings, with no parsing.
						OwnerData.RegistStartDate = mem_data["regist_start_date"].ToString();
						OwnerData.RegistEndDate = mem_data["regist_end_date"].ToString();

						// アイコン切り替え
						if (OwnerData.NonBillingFlg) {
							GameObject.Find("MemberIconImage").GetComponent<Image>().sprite = memberIcon[0];
						} else {
							GameObject.Find("MemberIconImage").GetComponent<Image>().sprite = memberIcon[1];
						}

						//再送成功にしたレシートをログに保存
						Util.SaveReceiptLog(receptStr, "ReSend");
						
						// The receipt is logged with the "ReSend" tag first. Then the field and
						// the PlayerPrefs key are both cleared so it is not sent again.
						receptStr = string.Empty;
						PlayerPrefs.DeleteKey("recept");
						PlayerPrefs.Save();

					}else{
						//トップで再送したものの場合は会員データを反映させてからクラブデータを読み込む
						Dictionary<string, object> mem_data = packet["mem_data"] as Dictionary<string, object>;
						
						OwnerData.RegistType = int.Parse(mem_data["regist_type"].ToString());
						
						if(OwnerData.RegistType < 0 || OwnerData.RegistType > 3){
							Debug.LogError("DataSuccessionでregist_typeが範囲外！[" + OwnerData.RegistType +"]");
							Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。");
							return;
						}
						
						//OwnerData.NonBillingFlgの設定
						int tmpFlag = 0;
						tmpFlag = OwnerData.RegistType & 2;
						if(tmpFlag == 0){
							OwnerData.NonBillingFlg = true;		//無料会員
						}else{
							OwnerData.NonBillingFlg = false;	//プレミアム会員
						}
						
						OwnerData.RegistStartDate = mem_data["regist_start_date"].ToString();
						OwnerData.RegistEndDate = mem_data["regist_end_date"].ToString();

						// アイコン切り替え
						if (OwnerData.NonBillingFlg) {
							GameObject.Find("MemberIconImage").GetComponent<Image>().sprite = memberIcon[0];
						} else {
							GameObject.Find("MemberIconImage").GetComponent<Image>().sprite = memberIcon[1];
						}

						//再送成功にしたレシートをログに保存
						Util.SaveReceiptLog(receptStr, "ReSend");
						
						receptStr = string.Empty;
						PlayerPrefs.DeleteKey("recept");
						PlayerPrefs.Save();

						// Only this branch goes on to club data.
						LoadClubData();
					}
				}
			}
		}
	}
	
	//通信失敗
	private void ListRoundFail(WWW www){
		string resCode = string.Empty;
		try{
			if(www.responseHeaders.ContainsKey("STATUS")){
				resCode = www.responseHeaders["STATUS"];
			}else{
				resCode = www.responseHeaders["NULL"];
			}
		}catch(System.Exception e){
			resCode = www.error;
		}
		Debug.Log("ListRoundResponseCode:" + resCode);
		//これで精査できることが分かったので、この分類に従って処理をさせる
		//400:プラットフォーム：Android、またはdevice_id取得方法に誤りがあります。
		//401:不正なmem_noです。
		//404:通信エラーが発生しました。通信環境の良いところで再度アクセスしてください。
		//405:自主規制文言が登録されています。
		//406:該当するデータが見つかりませんでした。
		
		if(resCode.Contains("400")){
			Popup.PopupMessageBox("システムエラーです。");
		}else if(resCode.Contains("401") || resCode.Contains("No authentication challenges found")){//unitytvのbug回避用
			// In this branch the popup then goes back through Util.GoFirstScene.
			Popup.PopupMessageBox("データは引継がれました。", Util.GoFirstScene );
		}else if(resCode.Contains("404")){
			Popup.PopupMessageBox("通信エラーが発生しました。" + System.Environment.NewLine + "通信環境の良いところで再度アクセスしてください。");
		}else if(resCode.Contains("405")){
			Popup.PopupMessageBox("NGワードです。");
		}else if(resCode.Contains("406")){
			Popup.PopupMessageBox("データがありません。");
		}else{
			Popup.PopupMessageBox("通信エラーが発生しました。" + System.Environment.NewLine + "通信環境の良いところで再度アクセスしてください。");
		}
	}

	//クラブデータ読み込み
	private void LoadClubData(){

		// A "clubDist1W" key loads clubs from PlayerPrefs only. With only "clubDist0", local data
		// loads and the server is also asked. With neither key, only the server is asked.
		if(PlayerPrefs.HasKey("clubDist1W")){
			Debug.Log("ローカルからクラブデータ読み込み");
			ClubData.LoadClubData();
		}else{
			if(PlayerPrefs.HasKey("clubDist0")){//古いデータのみあるか
				Debug.Log("ローカルからクラブデータ読み込み");
				ClubData.LoadClubData();

				//ローカルのクラブデータを読み込みつつサーバーのクラブデータも要求
				Debug.Log("サーバーからクラブデータ読み込み");
				Popup.StartIndicator();
				IDictionary sendData;
				Hashtable sendDataHash = new Hashtable();
				sendDataHash.Add("mem_no", OwnerData.MemberID);
				sendDataHash.Add("device_id", Util.GetDeviceID());
				sendData = sendDataHash;
				// GetClubSetSuccess overwrites the locally loaded arrays with the server values
				// and saves them.
				API.GetClubSet(this,sendData,Maintenance2,NetworkDisable2,Timeout2,GetClubSetSuccess,GetClubSetFail);
			}else{
				//サーバーからクラブデータを要求
				Debug.Log("サーバーからクラブデータ読み込み");
				Popup.StartIndicator();
				IDictionary sendData;
				Hashtable sendDataHash = new Hashtable();
				sendDataHash.Add("mem_no", OwnerData.MemberID);
				sendDataHash.Add("device_id", Util.GetDeviceID());
				sendData = sendDataHash;
				API.GetClubSet(this,sendData,Maintenance2,NetworkDisable2,Timeout2,GetClubSetSuccess,GetClubSetFail);
			}
		}
	}
	//メンテナンス中
	private void Maintenance2(){
		// The club request's handlers show a message only, with no retry.
		Popup.PopupMessageBox( "ただいまサーバーメンテナンス中です。" + System.Environment.NewLine + "ご不便をおかけいたしますが再開までもうしばらくお待ちください。");
	}
	//通信エラーが発生
	private void NetworkDisable2(){
		Popup.PopupMessageBox( "通信エラーが発生しました。" + System.Environment.NewLine + "通信環境の良いところで再度アクセスしてください。");
	}
	//タイムアウトエラー
	private void Timeout2(){
		Popup.PopupMessageBox( "タイムアウトエラーが発生しました。" + System.Environment.NewLine + "通信環境の良いところで再度アクセスしてください。");
	}
	//通信失敗時の処理
	private void GetClubSetFail(WWW www){
		// Maps failure codes to the same messages as ListRoundFail.
		string resCode = string.Empty;
		try{
			if(www.responseHeaders.ContainsKey("STATUS")){
				resCode = www.responseHeaders["STATUS"];
			}else{
				resCode = www.responseHeaders["NULL"];
			}
		}catch(System.Exception){
			resCode = www.error;
		}
		Debug.Log("ResponseCode:" + resCode);
		//これで精査できることが分かったので、この分類に従って処理をさせる
		//400:プラットフォーム：Android、またはdevice_id取得方法に誤りがあります。
		//401:不正なmem_noです。
		//404:通信エラーが発生しました。通信環境の良いところで再度アクセスしてください。
		//405:自主規制文言が登録されています。
		//406:該当するデータが見つかりませんでした。
		
		if(resCode.Contains("400")){
			Popup.PopupMessageBox("システムエラーです。");
		}else if(resCode.Contains("401") || resCode.Contains("No authentication challenges found")){//unitytvのbug回避用
			Popup.PopupMessageBox("データは引継がれました。", Util.GoFirstScene );
		}else if(resCode.Contains("404")){
			Popup.PopupMessageBox("通信エラーが発生しました。" + System.Environment.NewLine + "通信環境の良いところで再度アクセスしてください。");
		}else if(resCode.Contains("405")){
			Popup.PopupMessageBox("NGワードです。");
		}else if(resCode.Contains("406")){
			Popup.PopupMessageBox("データがありません。");
		}else{
			Popup.PopupMessageBox("通信エラーが発生しました。" + System.Environment.NewLine + "通信環境の良いところで再度アクセスしてください。");
		}
	}
	//通信成功
	private void GetClubSetSuccess(WWW www){
		// The indicator stops before parsing, so every early return below leaves it stopped.
		Popup.StopIndicator();
		//成功
		Dictionary<string, object> packet = Json.Deserialize(www.text) as Dictionary<string, object>;
		
		if(packet == null){
			Debug.LogError("GetClubSetでJsonで取り出せないよ！");
			Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。" + System.Environment.NewLine + "何度も続くようであれば開発元に連絡してください。");
			return;
		}
		//中身の確認だよ
		foreach(string key in packet.Keys) {
			try{
				Debug.Log("[GetClubSet] " + key + " -> " + packet[key].ToString());
			}catch(System.NullReferenceException){
				Debug.Log("[GetClubSet] " + key + " -> null");
			}
		}
		
		if(!packet.ContainsKey("result")){
			Debug.LogError("GetClubSetでresultが返ってないよ！");
			Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。" + System.Environment.NewLine + "何度も続くようであれば開発元に連絡してください。");
			return;
		}else{
			int result = -1;
			if(!int.TryParse(packet["result"].ToString(),out result)){
				Debug.LogError("GetClubSetでresultの変換に失敗したよ！[" + packet["result"] + "]");
				Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。" + System.Environment.NewLine + "何度も続くようであれば開発元に連絡してください。");
				return;
			}else{
				if(result != 0){
					Debug.LogError("GetClubSetでresultが0じゃなかったよ！[" + packet["result"] + "]");
					Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。" + System.Environment.NewLine + "何度も続くようであれば開発元に連絡してください。");
					return;
				}
				// Each club_list key is a club ID turned into an array index, and IDs 5, 7, 14,
				// below 1 or above 25 are skipped. IDs 1 to 4 map to 0 to 3, 6 to 4, 8 to 13 to 5
				// to 10, and 15 to 25 to 11 to 21. Example: "10" becomes 7 and "20" becomes 16.
				// The arrays therefore need at least 22 entries.
				Dictionary<string, object> club_list = packet["club_list"] as Dictionary<string, object>;
					foreach(string key in club_list.Keys) {
						Dictionary<string, object> clubData = club_list[key] as Dictionary<string, object>;
						int keyint = 0;
						// A key that does not parse stays 0 and is skipped.
						int.TryParse(key,out keyint);//keyintにはdata_key(クラブID)が入ってくるのでこれを元にclubset_listに詰めてやる
						
						bool clubSelect = false;
						// Only the exact string "1" marks the club as selected.
						if(clubData["set_flg"].ToString() == "1"){
							clubSelect = true;
						}
						int clubDistance;
						// A distance that does not parse becomes 0.
						int.TryParse(clubData["distance"].ToString(),out clubDistance);

						//この変数には配列に突っ込む添え字が入る。
						int insertnum = -1;
						if(keyint < 1){
							//使用しないクラブID
						}else if(keyint < 5){
							insertnum = keyint - 1;
						}else if(keyint == 5){
							//使用しないクラブID
						}else if(keyint < 7){
							insertnum = keyint - 2;
						}else if(keyint == 7){
							//使用しないクラブID
						}else if(keyint < 14){
							insertnum = keyint - 3;
						}else if(keyint == 14){
							//使用しないクラブID
						}else if(keyint <= 25){
							insertnum = keyint - 4;
						}
						if(insertnum >= 0){
							ClubData.ClubSelectFlag[insertnum] = clubSelect;
							ClubData.ClubDataDist[insertnum] = clubDistance;
							Debug.Log ("club_List [" + key + "] -> " + ClubData.ClubName[insertnum] + " UseFlag = " +  clubData["set_flg"].ToString() + " Distance = " + clubDistance.ToString() );
						}else{
							Debug.Log ("club_List [" + key + "] -> No Use" );
						}
					}

					// Reset first, so the flag is true only when club_auto_select_class is present
					// and equals 1.
					ClubData.NabiClubSelectFlg = false;
					if(packet.ContainsKey("club_auto_select_class")){
						int select_class = 0;
						int.TryParse(packet["club_auto_select_class"].ToString(),out select_class);
						if(select_class == 1){
							ClubData.NabiClubSelectFlg = true;
						}
						Debug.Log("club_auto_select_class = 0" + select_class.ToString());
					}
				// Saves the merged arrays whatever the result of the lookup.
				ClubData.SaveClubData();	//一応ここで保存する
			}
		}
	}

	//メニューのラウンドを押した時に呼ばれる
	public void OnClickRound(){
		// Switching the status before the scene change makes repeat presses do nothing.
		if(RoundData.Status == RoundData.ROUND_STATUS.TOP){
			RoundData.Status = RoundData.ROUND_STATUS.ROUND;
			if(GameObject.Find("InterruptImage").GetComponent<Image>().enabled){
				//中断ラウンド
				Dictionary<string, object> interruptData = Json.Deserialize(PlayerPrefs.GetString("interruptData", string.Empty)) as Dictionary<string, object>;
				Hashtable sendDataHash = new Hashtable();
				sendDataHash.Add("mem_no", OwnerData.MemberID);
				sendDataHash.Add("device_id", Util.GetDeviceID());
				sendDataHash.Add("compe_seq", interruptData["compeSeq"].ToString());
				sendDataHash.Add("event_seq", interruptData["eventSeq"].ToString());
				sendDataHash.Add("group_id", interruptData["groupID"].ToString());
				IDictionary sendData = sendDataHash;
				//ここには次のシーンで必要な引数を入れとけばよし
				RoundInfo.SendData = sendData;
				Shutter.GoNextScene("RoundInfo");
			}else{
				// The invite marker's state is handed to RoundSelect as a static flag.
				RoundSelect.ShowInvitationIcon = GameObject.Find("InviteImage").GetComponent<Image>().enabled;
				Shutter.GoNextScene("RoundSelect");
			}
		}
	}
	
	//メニューのラウンド履歴を押した時に呼ばれる
	public void OnClickRoundHistory(){
		if(RoundData.Status == RoundData.ROUND_STATUS.TOP){
			RoundData.Status = RoundData.ROUND_STATUS.HISTORY_LIST;
			// HistoryList starts filtered with links ID "0" and the all-courses label.
			HistoryList.strLinksId = "0";
			HistoryList.strLinksName = "ゴルフ場全コース";
			Shutter.GoNextScene("HistoryList");
		}
	}
	
	//シミュレーションボタンが押されたときの処理
	public void OnClickSimulation(){
		if(RoundData.Status == RoundData.ROUND_STATUS.TOP){
			RoundData.Status = RoundData.ROUND_STATUS.SIMULATION;
			
			// The simulation starts at hole 1 with the owner's auto-input setting, which is copied
			// before Init runs.
			SimulationStart.AutoInputFlg = OwnerData.SimulationAutoInputFlg;
			SimulationStart.StartHole = "1ホール";
			SimulationStart.Init();
			Shutter.GoNextScene("SimulationStart");
		}
	}
	
	//カレンダーボタンが押されたときの処理
	public void OnClickCalendar(){
		Shutter.GoNextScene("???");
	}

	//お知らせボタンが押されたときの処理
	public void OnClickInfo(){
		// TextInfo takes its title from this static field before the scene loads.
		TextInfo.SceneTitle = "お知らせ";
		Shutter.GoNextScene("TextInfo");
	}

	//バックキーが押されたときの処理
	public void OnClickBackKey(){
		//ゲームを終了します
		Popup.PopupYesCancelBox("アプリケーションを終了します。よろしいですか？", Application.Quit, null);
	}

	//未設定の方はこちらが押されたときの処理
	public void OnClickRemind(){
		Shutter.GoNextScene("MemberEntryiPhone");
	}

	//復元したときのコールバック
	public void OnRestore(){
		//アイコン切り替え
		if (OwnerData.NonBillingFlg) {
			// Refreshes the icon from NonBillingFlg as it stands at call time.
			GameObject.Find("MemberIconImage").GetComponent<Image>().sprite = memberIcon[0];
		} else {
			GameObject.Find("MemberIconImage").GetComponent<Image>().sprite = memberIcon[1];
		}

		//再送したレシートをログに保存
		Util.SaveReceiptLog(receptStr, "ReSend");
		
		// Clears the receipt the same way ReceiptSuccess does, after logging it with the "ReSend"
		// tag, but does not load club data.
		receptStr = string.Empty;
		PlayerPrefs.DeleteKey("recept");
		PlayerPrefs.Save();
	}
}
