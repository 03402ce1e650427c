/*
 * Drives the first-launch screen: it routes taps to the new-user, data-transfer and inquiry flows,
 * and shows a version-up button only when a legacy device-ID file exists. The version-up path
 * sends a diagnostic contact log and then opens a prefilled mail. SendContactData gathers device
 * IDs, the course history and the first line of the shot-position file, and posts them through
 * API.ContactLog. Its success callback, SendContactMail, checks the server's result and opens the
 * mail; other outcomes show popups. The sendTime field links the two steps so that both hash the
 * same timestamp.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine.UI;
using System.Collections.Generic;
using System.IO;

public class FirstScene : MonoBehaviour
{

	/// <summary>
	/// Set in SendContactData and read again in SendContactMail, so the inquiry number in the mail
	/// matches the one posted in the log; it stays empty until a version-up send begins.
	/// </summary>
	private string sendTime = String.Empty;

	void Start ()
	{
		GoogleAnalytics.PageTracking(this, "初回起動画面");

		bool flg = false;

		// The same legacy path is read again in SendContactData; the button only makes sense when
		// this file exists.
		string dirPath = Application.persistentDataPath + "/DeviceID/ID.txt";
		
		FileInfo fInfo = new FileInfo(dirPath);

		//	ファイルの存在確認
		if (fInfo.Exists) {
			flg = true;
		} 

		// GameObject.Find only returns active objects, so VerUpButton must be active in the scene
		// when Start runs, or this call returns null.
		GameObject.Find ("VerUpButton").SetActive (flg);
	}

	public void OnClickFirstUse ()
	{
		Shutter.GoNextScene ("NameEntry");
	}

	public void OnClickDataTransfer ()
	{
		// Assigned before the transition starts.
		DataSuccession.PrevScene = "FirstScene";
		Shutter.GoNextScene ("DataSuccession");
	}

	public void OnClickInquiry ()
	{
		string to = "mobilesupport@golfgear.example";
		string subject = "GOLFGEARについて";
		// Percent-encoding keeps the Japanese text and line breaks intact inside the mailto URL.
		subject = Uri.EscapeDataString (subject);

		string appVer = MobilePlugins.GetAppVersion ();
		string osVer = SystemInfo.operatingSystem;
		string model = SystemInfo.deviceModel;
		string openMemberID = OwnerData.OpenMemberID;

		// Because the time to the second and the device ID are hashed, repeated taps usually give
		// a new 32-character inquiry number.
		string inquiryNumber = CreateMD5Hash (appVer + osVer + model + openMemberID + DateTime.Now.ToString ("yyyy-MM-dd HH:mm:ss") + Util.GetDeviceID ());

		string body = "" +
			"App Version:" + appVer + System.Environment.NewLine +
			"OS Version:" + osVer + System.Environment.NewLine +
			"使用端末:" + model + System.Environment.NewLine +
			"プレイヤーID:" + openMemberID + System.Environment.NewLine +
			System.Environment.NewLine +
			"問い合わせ番号:" + inquiryNumber + System.Environment.NewLine +
			System.Environment.NewLine + System.Environment.NewLine +
			"問い合わせ内容" + System.Environment.NewLine;
		body = Uri.EscapeDataString (body);
		string url = "mailto:" + to + "?subject=" + subject + "&body=" + body;
		Application.OpenURL (url);
	}

	public void OnClickVersionUp ()
	{
		// The popup's YesButton is shared, so its label is set on every use; OnClickBackKey sets
		// it to a different text.
		GameObject.Find ("YesButton").transform.FindChild ("Text").GetComponent<Text> ().text = "問い合わせ";
		Popup.PopupYesCancelBox("旧バージョンからのデータ引継ぎがうまくいきませんでした。" + System.Environment.NewLine + "データ復旧の調査を致しますので、下記よりお問い合わせください。", () => {
			SendContactData ();
		}, null);
	}
	
	private void SendContactData() {
		
		//	通信中のインジケーター表示
		Popup.StartIndicator ();
		
		string appVer = MobilePlugins.GetAppVersion ();
		string osVer = SystemInfo.operatingSystem;
		string model = SystemInfo.deviceModel;
		string openMemberID = OwnerData.OpenMemberID;
		// Kept in the field rather than a local, so the later mail can rebuild the identical hash.
		this.sendTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
		string inquiryNumber = CreateMD5Hash (appVer + osVer + model + openMemberID + sendTime + Util.GetDeviceID ());

		// Deviceの読み込み
		string oldDeviceId = string.Empty;
		string dirPath = Application.persistentDataPath + "/DeviceID/ID.txt";
		FileInfo fInfo = new FileInfo(dirPath);

		StreamReader sr = null;
		try
		{
			// Any SystemException here, such as a missing file, is only logged, and oldDeviceId
			// stays empty in the message.
			sr = new StreamReader(fInfo.OpenRead());
			oldDeviceId = sr.ReadToEnd();
		} catch(SystemException e){
			Debug.LogWarning (e.Message);
		}finally
		{
			if(sr != null) { sr.Close(); }
		}

		string newDeviceId = String.Empty;

		// 新しいIDの取得
		newDeviceId = PlayerPrefs.GetString("deviceID", String.Empty);
		// Falls back to the system identifier when the stored ID is absent or empty.
		if (string.IsNullOrEmpty (newDeviceId)) {
			newDeviceId = SystemInfo.deviceUniqueIdentifier;
		}

		// コース個別選択情報読み込み
		string golfCourseList = String.Empty;
		List<string> courseTxtList = Util.GetOldGolfSelectHistory ();
		// Numbers entries from 1 with no separator, e.g. ["A","B"] gives "[1]A[2]B".
		for(int i = 0; i < courseTxtList.Count; i++)
			golfCourseList += "[" + (i + 1) + "]" + courseTxtList[i];
		
		string message = "問い合わせ番号=" + inquiryNumber +
														   System.Environment.NewLine +
														   "new_device_id=" + newDeviceId +
														   System.Environment.NewLine +
														   "old_device_id=" + oldDeviceId +
														   System.Environment.NewLine +
														   "CompeSEQ =" + getCompeSeqInShotPos () +
														   System.Environment.NewLine +
														   "FileIDErrorCode=" + PlayerPrefs.GetInt("FileIDErrorCode", 0);
		// The history line is added only when at least one entry exists.
		if (!String.IsNullOrEmpty (golfCourseList)) {
			message += System.Environment.NewLine + "GolfCourseHistory=" + golfCourseList;
		}
		
		Debug.Log ("contactLog:" + message);

		Hashtable postdata = new Hashtable ();
		postdata.Add ("code", OwnerData.MemberID);
		postdata.Add ("message", message);

		// The callbacks, in order, handle maintenance, no network, timeout, success and failure;
		// only success leads on to the mail.
		API.ContactLog(this, postdata, () => {
			Maintenance();
		}, () => {
			NetworkDisable();
		}, () => {
			Timeout();
		}, www =>{
			SendContactMail(www );
		}, www => {
			Fail( www );
		} );
	}
	
	/// <summary>
	/// Returns the first line of shotPos.txt, or "---" when the file is missing or reading throws.
	/// An empty file makes ReadLine return null, which string concatenation then treats as empty.
	/// </summary>
	public static string getCompeSeqInShotPos(){
		string dirPath = Application.persistentDataPath + "/";
		string filename = "shotPos.txt";
		FileInfo fInfo = new FileInfo(dirPath  + filename);

		string contents;
		if (fInfo.Exists) {
			try{
				using(StreamReader sr = new StreamReader(fInfo.OpenRead())){
					contents = sr.ReadLine();
				}
			}catch (Exception e){
				Debug.LogWarning("Read ShotPos error:" + e);
				contents = "---";
			}
		} else {
			contents = "---";
		}
		return contents;
	}
	
	private void Maintenance(){
		Popup.PopupMessageBox ("ただいまサーバーメンテナンス中です。" + System.Environment.NewLine + "ご不便をおかけいたしますが再開までもうしばらくお待ちください。", null);
	}
	
	private void NetworkDisable(){
		Popup.PopupMessageBox ("通信エラーが発生しました。" + System.Environment.NewLine + "通信環境の良いところで再度アクセスしてください。", null);
	}
	
	private void Timeout(){
		Popup.PopupMessageBox ("タイムアウトエラーが発生しました。" + System.Environment.NewLine + "通信環境の良いところで再度アクセスしてください。", null);
	}
	
	/// <summary>
	/// Each key is logged. A null value makes ToString throw NullReferenceException, which is
	/// caught and logged as "null".
	/// </summary>
	private void SendContactMail (WWW www) {
		var serverResponse = MiniJSON.Json.Deserialize(www.text) as Dictionary<string, object>;
		foreach( string s in serverResponse.Keys) {
			try {
				Debug.Log("[ContactLog] " + s + " -> " + serverResponse[s].ToString());
			}
			catch(NullReferenceException) {
				Debug.Log("[ContactLog] " + s + " -> " + "null");
			}
		}  
		
		// resultチェック
		if(!serverResponse.ContainsKey("result")) {
			Debug.LogError("ContactLogでresultが返ってないよ！");
			Popup.PopupMessageBox ("サーバーから正しく値を取得できませんでした。" + System.Environment.NewLine + "何度も続くようであれば開発元に連絡してください。", null);
			return;
		}
		
		int result = -1;
		if(!int.TryParse(serverResponse["result"].ToString(), out result)) {
			Debug.LogError("ContactLogでresultの変換に失敗したよ！[" +serverResponse["result"]+ "]");
			Popup.PopupMessageBox ("サーバーから正しく値を取得できませんでした。" + System.Environment.NewLine + "何度も続くようであれば開発元に連絡してください。", null);
			return;
		}
		
		if(result != 0) {
			Debug.LogError("ContactLogでresultが0じゃなかったよ！[" +serverResponse["result"]+ "]");
			Popup.PopupMessageBox ("サーバーから正しく値を取得できませんでした。" + System.Environment.NewLine + "何度も続くようであれば開発元に連絡してください。", null);
			return;
		}
		
		string to = "mobilesupport@golfgear.example";
		string subject = "GOLFGEARバージョンアップについて";
		subject = Uri.EscapeDataString (subject);

		string appVer = MobilePlugins.GetAppVersion ();
		string osVer = SystemInfo.operatingSystem;
		string model = SystemInfo.deviceModel;
		string openMemberID = OwnerData.OpenMemberID;
		// Uses the stored sendTime, not the current time, so this hash equals the one posted
		// earlier.
		string inquiryNumber = CreateMD5Hash (appVer + osVer + model + openMemberID + sendTime + Util.GetDeviceID ());
		
		string body = "" +
			"App Version:" + appVer + System.Environment.NewLine +
				"OS Version:" + osVer + System.Environment.NewLine +
				"使用端末:" + model + System.Environment.NewLine +
				"プレイヤーID:" + openMemberID + System.Environment.NewLine +
				System.Environment.NewLine +
				"問い合わせ番号:" + inquiryNumber + System.Environment.NewLine +
				System.Environment.NewLine + System.Environment.NewLine +
				"問い合わせ内容(バージョンアップに関して)" + System.Environment.NewLine;
		body = Uri.EscapeDataString (body);
		string url = "mailto:" + to + "?subject=" + subject + "&body=" + body;
		
		// The indicator started in SendContactData is stopped here, just before the mail client
		// opens.
		Popup.StopIndicator ();
		Application.OpenURL (url);
	}
	
	private void Fail(WWW www){
		
		string responseCode = String.Empty;
		try {
			if( www.responseHeaders.ContainsKey("STATUS")){
				responseCode = www.responseHeaders["STATUS"];
			}
			else{
				responseCode = www.responseHeaders["NULL"];
			}
		}
		catch (Exception) {
			responseCode = www.error;
		}
		
		Debug.Log ("ContactLogResponseCode:" + responseCode);
		
		// The checks are substring tests made in order, so the first match wins. For example,
		// "HTTP/1.1 401 Unauthorized" takes the 401 branch and returns to the first scene after
		// the popup.
		if( responseCode.Contains("400") )
			Popup.PopupMessageBox("システムエラーです。", null);
		else if( (responseCode.Contains("401") || responseCode.Contains("No authentication challenges found")) )
			Popup.PopupMessageBox("データは引継がれました。", Util.GoFirstScene);
		else if( responseCode.Contains("404") )
			Popup.PopupMessageBox("通信エラーが発生しました。" + System.Environment.NewLine + "通信環境の良いところで再度アクセスしてください。", null);
		else if( responseCode.Contains("405") )
			Popup.PopupMessageBox("NGワードです。", null);
		else if( responseCode.Contains("406") )
			Popup.PopupMessageBox("データがありません。", null);
		else
			Popup.PopupMessageBox("通信エラーが発生しました。" + System.Environment.NewLine + "通信環境の良いところで再度アクセスしてください。", null);
	}

	/// <summary> 
	/// MD5ハッシュを生成します 
	/// </summary> 
	/// <param name="baseStr">文字列</param> 
	/// <returns>生成したMD5ハッシュ</returns> 
	private string CreateMD5Hash(string baseStr) {  
		// 文字列をbyte型配列に変換する 
		byte[] data = System.Text.Encoding.UTF8.GetBytes(baseStr);  
		
		// MD5CryptoServiceProviderオブジェクトを作成する 
		MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();  
		
		// byte型配列からMD5ハッシュ値（byte型配列）を取得する 
		byte[] bs = md5.ComputeHash(data);  
		
		// Releases the provider's resources once the 16-byte digest is computed.
		md5.Clear(); 
		
		// byte型配列からString型にする 
		System.Text.StringBuilder result = new System.Text.StringBuilder();  
		foreach (byte b in bs) {   
			// "x2" gives two lowercase hex digits per byte, padding small values (10 becomes
			// "0a"), so the result is always 32 characters.
			result.Append(b.ToString("x2"));  
		}  
		return result.ToString();
	}

	public void OnClickBackKey ()
	{
		// Resets the shared YesButton's label before the quit confirmation.
		GameObject.Find ("YesButton").transform.FindChild ("Text").GetComponent<Text> ().text = "はい";
		Popup.PopupYesCancelBox("アプリケーションを終了します。よろしいですか？", () => {
			Application.Quit ();
		}, null);
	}
}
