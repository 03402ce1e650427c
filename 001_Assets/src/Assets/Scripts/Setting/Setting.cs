/*
 * Settings screen that opens the club, data-transfer and password scenes, chooses who enters
 * putts, and resets the app. A putt choice flips OwnerData.InputOtherPuttFlg, recolors the two
 * buttons and sends a profile update. UpdateSuccess and the shared Maintenance, NetworkDisable,
 * Timeout and Fail callbacks report the reply. Reset asks for confirmation twice, with a
 * one-second pause between the two boxes, then calls ResetDevice. Local data is wiped only when
 * the reply's result is 0.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using MiniJSON;

public class Setting : MonoBehaviour {

	// Use this for initialization
	void Start () {
		GoogleAnalytics.PageTracking(this, "設定");
		// The highlighted button follows the stored flag: other-putt mode tints OtherPuttButton,
		// otherwise MyPuttButton.
		if (OwnerData.InputOtherPuttFlg)
		{
			GameObject.Find("MyPuttButton").GetComponent<Image>().color = new Color(255f, 255f, 255f, 255f);
			GameObject.Find("OtherPuttButton").GetComponent<Image>().color = new Color(255f, 224f, 0f, 255f);
		}else{
			GameObject.Find("MyPuttButton").GetComponent<Image>().color = new Color(255f, 224f, 0f, 255f);
			GameObject.Find("OtherPuttButton").GetComponent<Image>().color = new Color(255f, 255f, 255f, 255f);
		}
	}
	
#region ボタン入力処理

	
	public void OnClickClubSelect(){
		Shutter.GoNextScene("ClubSetting");
	}

	public void OnClickDataSuccession(){
		// PrevScene is set before leaving, so DataSuccession sees Setting as where it came from.
		DataSuccession.PrevScene = "Setting";
		Shutter.GoNextScene("DataSuccession");
	}

	public void OnClickSuccessionPassword(){
		Shutter.GoNextScene("SuccessionPassword");
	}

	public void OnClickMyPutt(){
		// This only acts while other-putt mode is on, so tapping the button that is already
		// selected sends nothing.
		if (OwnerData.InputOtherPuttFlg)
		{
			// The flag and the colors change before the request, and a failed request does not put
			// them back.
			OwnerData.InputOtherPuttFlg = false;
			GameObject.Find("MyPuttButton").GetComponent<Image>().color = new Color(255f, 224f, 0f, 255f);
			GameObject.Find("OtherPuttButton").GetComponent<Image>().color = new Color(255f, 255f, 255f, 255f);
			
			Popup.StartIndicator();
			// pat_input_class "1" is sent for own-putt entry here, and OnClickOtherPutt sends "0".
			IDictionary data = new Hashtable(){
				{"mem_no", OwnerData.MemberID},
				{"device_id", Util.GetDeviceID()},
				{"pat_input_class", "1"}
			};

			API.UpdateProfile(this, data, Maintenance, NetworkDisable, Timeout, UpdateSuccess, Fail);
		}
	}
	
	public void OnClickOtherPutt()
	{
		if (!OwnerData.InputOtherPuttFlg)
		{
			OwnerData.InputOtherPuttFlg = true;
			GameObject.Find("MyPuttButton").GetComponent<Image>().color = new Color(255f, 255f, 255f, 255f);
			GameObject.Find("OtherPuttButton").GetComponent<Image>().color = new Color(255f, 224f, 0f, 255f);
			
			Popup.StartIndicator();
			IDictionary data = new Hashtable(){
				{"mem_no", OwnerData.MemberID},
				{"device_id", Util.GetDeviceID()},
				{"pat_input_class", "0"}
			};
			
			API.UpdateProfile(this, data, Maintenance, NetworkDisable, Timeout, UpdateSuccess, Fail);
		}
	}

	private void UpdateSuccess(WWW www){
		var dict = Json.Deserialize (www.text) as Dictionary<string, object>;
		// A reply with no result, or a result that is not an integer, shows the error box and
		// returns before StopIndicator is reached.
		if (!dict.ContainsKey ("result")) {
			Debug.LogError ("UpdateFriendでresultが返ってないよ！");
			Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。"+System.Environment.NewLine+"何度も続くようであれば開発元に連絡してください。");
			return;
		}
		var result = -1;
		if (!int.TryParse (dict["result"].ToString (), out result)) {
			Debug.LogError ("UpdateFriendでresultの変換に失敗したよ！[" + dict["result"] + "]");
			Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。"+System.Environment.NewLine+"何度も続くようであれば開発元に連絡してください。");
			return;
		}
		Popup.StopIndicator ();
	}
	
	private void Maintenance()
	{
		Popup.PopupMessageBox("ただいまサーバーメンテナンス中です。"+System.Environment.NewLine+"ご不便をおかけいたしますが再開までもうしばらくお待ちください。");
	}
	
	private void NetworkDisable()
	{
		Popup.PopupMessageBox("通信エラーが発生しました。"+System.Environment.NewLine+"通信環境の良いところで再度アクセスしてください。");
	}
	
	private void Timeout()
	{
		Popup.PopupMessageBox("タイムアウトエラーが発生しました。"+System.Environment.NewLine+"通信環境の良いところで再度アクセスしてください。");
	}
	
	private void Fail(WWW www)
	{
		string errStatus = string.Empty;
		try
		{
			if (www.responseHeaders.ContainsKey("STATUS"))
				errStatus = www.responseHeaders["STATUS"];
			else
				errStatus = www.responseHeaders["NULL"];
		}
		catch(System.Exception)
		{
			errStatus = www.error;
		}
		
		Debug.Log("FriendEntryResponseCode:"+errStatus);
		// Codes are matched as substrings in this order, so a status such as "HTTP/1.1 401
		// Unauthorized" reaches the 401 branch. Anything unmatched gets the generic network
		// message.
		if (errStatus.Contains("400"))
		{
			Popup.PopupMessageBox("システムエラーです。");
		}else if (errStatus.Contains("401") || errStatus.Contains("No authentication challenges found"))
		{
			// A 401, or the auth-challenge error text, shows the data-transferred message with
			// Util.GoFirstScene as the box's callback.
			Popup.PopupMessageBox("データは引継がれました。", Util.GoFirstScene);
		}else if (errStatus.Contains("404"))
		{
			Popup.PopupMessageBox("通信エラーが発生しました。"+System.Environment.NewLine+"通信環境の良いところで再度アクセスしてください。");
		}else if (errStatus.Contains("405"))
		{
			Popup.PopupMessageBox("NGワードです。");
		}else if (errStatus.Contains("406"))
		{
			Popup.PopupMessageBox("データがありません。");
		}else{
			Popup.PopupMessageBox("通信エラーが発生しました。"+System.Environment.NewLine+"通信環境の良いところで再度アクセスしてください。");
		}
	}

	public void OnClickDelete()
	{
		Popup.PopupYesCancelBox("アプリを初期化しますか？", DeleteYesClick);
	}
	
	private void DeleteYesClick()
	{
		Popup.StartIndicator();
		// The coroutine waits one second before showing the second confirmation, with the
		// indicator started just before.
		StartCoroutine(DeleteYesWait());
	}

	IEnumerator DeleteYesWait()
	{
		yield return new WaitForSeconds(1.0f);
		Popup.PopupYesCancelBox("アプリを初期化するとインストール時の状態に戻ります。"+System.Environment.NewLine+"<color=red>購入情報はGoogleアカウントに紐付いています。</color>"+System.Environment.NewLine+"アプリを初期化しますか？", DeleteConfirmation);
	}

	private void DeleteConfirmation()
	{
		Popup.StartIndicator();
		IDictionary data = new Hashtable(){
			{"device_type", Util.GetDeviceType().ToString()},
			{"device_id", Util.GetDeviceID()},
			{"mem_no", OwnerData.MemberID},
		};
		API.ResetDevice(this, data, Maintenance, NetworkDisable, Timeout, ResetDeviceSuccess, Fail);
	}

	private void ResetDeviceSuccess(WWW www){
		var dict = Json.Deserialize (www.text) as Dictionary<string, object>;
		foreach (var key in dict.Keys) {
			Debug.Log(key + " -> " + dict[key]);
		}
		// isError collects three failures: no result key, a result that is not an integer, or a
		// result other than 0. For example, a result of "1" parses but still fails.
		var isError = false;
		if (!dict.ContainsKey ("result")) {
			Debug.LogError ("ResetDeviceのレスポンスデータにresult無いけどどうなってんの？");
			isError = true;
		}
		if (!isError) {
			var result = -1;
			if(!int.TryParse(dict["result"].ToString (), out result)) {
				Debug.LogError ("ResetDeviceのレスポンスデータ変換失敗！[" + dict ["result"] + "]");
				isError = true;
			}
			if(!isError && result != 0) {
				Debug.Log("ResetDeviceシステムエラーやって。");
				isError = true;
			}
		}

		if (isError) {
			Popup.PopupMessageBox ("端末データの初期化に失敗しました。");
		}else{
			// Local data is deleted only after the server confirms the reset, and then the app
			// changes to FirstScene through the shutter.
			Util.DeleteAllData();
			Shutter.GoNextScene("FirstScene");
		}
	}
#endregion

}
