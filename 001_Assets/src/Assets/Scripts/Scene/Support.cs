/*
 * Runs the support screen. Most buttons either open a page whose address comes from SupportData or
 * a fixed string, or switch to the TextInfo scene after setting its title. The inquiry button is
 * more involved. It collects app version, OS, device model, member ID and a timestamp, and hashes
 * them into an inquiry number. It posts that number to the server along with both device IDs and
 * the course history. API.ContactLog then calls one of the five callbacks given to it, and only a
 * success response with result 0 goes on to open a mail draft carrying the same inquiry number.
 */
using System;
using System.IO;
using System.Collections;
using System.Security.Cryptography;
using System.Text;
using System.Collections.Generic;
using UnityEngine;
using MiniJSON;

/// <summary>
/// サポートページ制御
/// </summary>
public class Support : MonoBehaviour
{
	/// <summary>
	/// Set in OnClickInquiry and read again in SendContactMail, so both MD5 computations hash the
	/// same timestamp and the number in the mail equals the one sent to the server.
	/// </summary>
	string sendTime = string.Empty;

	// Use this for initialization
	void Start ()
	{
		GoogleAnalytics.PageTracking(this, "サポート");
	}

	//更新情報
	public void OnClickUpdateInfo()
	{
		TextInfo.SceneTitle = "更新情報";

		Shutter.GoNextScene("TextInfo");
	}

	//利用規約
	public void OnClickAgreement()
	{
		Application.OpenURL(SupportData.TermsofserviceURL);
	}

	//プライバシーポリシー
	public void OnClickPolicy()
	{
		Application.OpenURL("http://www.golfapp-maker.example/privacypolicy/");
	}

	//権利表記
	public void OnClickCopyright()
	{
		TextInfo.SceneTitle = "権利表記";

		Shutter.GoNextScene("TextInfo");
	}

	//問い合わせ
	public void OnClickInquiry()
	{
		Popup.StartIndicator();

		//問い合わせ番号を送る
		string strVersion		= MobilePlugins.GetAppVersion();
		string strOSversion		= SystemInfo.operatingSystem;
		string strTerminalModel	= SystemInfo.deviceModel;
		string strPlayerID		= OwnerData.OpenMemberID;
		// Timestamp has one-second resolution, so two inquiries within the same second on the same
		// device hash identical input.
		sendTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

		// The parts are joined with no separator and hashed; the 32-character hex digest becomes
		// the inquiry number.
		string md5 = CreateMD5Hash( strVersion + strOSversion + strTerminalModel + strPlayerID + sendTime + Util.GetDeviceID());

		string oldDeviceID = "";
		// If the file is missing or unreadable, the exception is only logged, oldDeviceID stays
		// empty and the inquiry still goes out.
		string filePath = Application.persistentDataPath + "/DeviceID/ID.txt";

		FileInfo fi = new FileInfo(filePath);
		System.IO.StreamReader st = null;
		try
		{
			st = new System.IO.StreamReader(fi.OpenRead());
			oldDeviceID = st.ReadToEnd();
		}
		catch (System.SystemException e)
		{
			Debug.LogWarning(e.Message);
		}
		finally
		{
			// Runs even when ReadToEnd throws; st is still null when OpenRead itself failed, so
			// nothing is closed then.
			if (st != null)
				st.Close();
		}

		//現在の端末IDを取得する
		string	newDeviceID	= string.Empty;
		// The saved "deviceID" preference wins; SystemInfo.deviceUniqueIdentifier is used only
		// when that preference is missing or empty.
		newDeviceID = PlayerPrefs.GetString( "deviceID", string.Empty );
		if( string.IsNullOrEmpty( newDeviceID ) ) {
			newDeviceID = SystemInfo.deviceUniqueIdentifier;
		}
		string golfCourseHistory = string.Empty;
		List<string> golfCourseHistoryList = Util.GetOldGolfSelectHistory();
		for( int i = 0; i < golfCourseHistoryList.Count; i++ ) {
			// Each entry gets a 1-based bracket tag with no other separator, e.g. history entries
			// A and B give "[1]A[2]B".
			golfCourseHistory += "[" + (i+1) + "]" + golfCourseHistoryList[i];
		}

		string mailBody = "問い合わせ番号=" + md5 + Environment.NewLine +
						  "new_device_id=" + newDeviceID + Environment.NewLine +
						  "old_device_id=" + oldDeviceID + Environment.NewLine +
						  "CompeSEQ =" + FirstScene.getCompeSeqInShotPos() + Environment.NewLine +
						  "FileIDErrorCode=" + PlayerPrefs.GetInt( "FileIDErrorCode", 0 );
		// The GolfCourseHistory line is added only when the history produced text, so an empty
		// list leaves the body at five lines.
		if( !string.IsNullOrEmpty( golfCourseHistory ) ) {
			mailBody += Environment.NewLine + "GolfCourseHistory=" + golfCourseHistory;
		}
		Debug.Log( "contactLog:"+mailBody );

		// The server "code" is MemberID, while the hashed player ID is OpenMemberID.
		var hParameter = new Hashtable() {
			{"code", OwnerData.MemberID},
			{"message", mailBody},
		};

		//問い合わせ番号を送る
		API.ContactLog(this, hParameter,
			()=>{
				Maintenance();
			},
			()=>{
				NetworkDisable();
			},
			()=>{
				Timeout();
			},
			(www)=>{
				SendContactMail(www);
			},
			(www)=>{
				Fail(www);
			}
		);

	}

	private void Maintenance() {
		//通信処理に失敗
		Popup.PopupMessageBox( "ただいまサーバーメンテナンス中です。" + Environment.NewLine +
							"ご不便をおかけいたしますが再開までもうしばらくお待ちください。", null );
	}

	private void NetworkDisable() {
		//通信処理に失敗
		Popup.PopupMessageBox( "通信エラーが発生しました。" + Environment.NewLine +
							"通信環境の良いところで再度アクセスしてください。", null );
	}

	private void Timeout() {
		//通信処理に失敗
		Popup.PopupMessageBox( "タイムアウトエラーが発生しました。" + Environment.NewLine +
							"通信環境の良いところで再度アクセスしてください。", null );
	}

	/// <summary>
	/// Handles a successful HTTP response. The mail draft is built only after the JSON "result"
	/// value passes three checks.
	/// </summary>
	private void SendContactMail( WWW www ) {
		//JSONをパースする
		Dictionary<string, object> dict = Json.Deserialize( www.text ) as Dictionary<string, object>;

		//デバッグ用　取得内容の確認
		foreach ( string key in dict.Keys ) {
			// A null value makes ToString throw NullReferenceException; catching it per key logs
			// "null" and keeps the loop going.
			try {
				Debug.Log( "[ContactLog] " + key + " -> " + dict[ key ].ToString() );
			} catch( NullReferenceException ) {
				Debug.Log( "[ContactLog] " + key + " -> null" );
			}
		}

		// The checks run in order: key missing, value not an integer, value not 0. Each shows the
		// same popup and returns. For example, "1" parses but fails the last check.
		if( !dict.ContainsKey( "result" ) ) {
			Debug.LogError( "ContactLogでresultが返ってないよ！" );
			Popup.PopupMessageBox( "サーバーから正しく値を取得できませんでした。" + Environment.NewLine +
								"何度も続くようであれば開発元に連絡してください。", null );
			return;
		}

		int	result = -1;
		if( !int.TryParse( dict["result"].ToString(), out result ) ) {
			Debug.LogError( "ContactLogでresultの変換に失敗したよ！[" + dict["result"] + "]" );
			Popup.PopupMessageBox( "サーバーから正しく値を取得できませんでした。" + Environment.NewLine +
								"何度も続くようであれば開発元に連絡してください。", null );
			return;
		}

		if( result != 0 ) {
			Debug.LogError( "ContactLogでresultが0じゃなかったよ！[" + dict["result"] + "]" );
			Popup.PopupMessageBox( "サーバーから正しく値を取得できませんでした。" + Environment.NewLine +
								"何度も続くようであれば開発元に連絡してください。", null );
			return;
		}

		//送信先メールアドレス
		string AddressTo = "mobilesupport@golfapp-maker.example";

		//件名
		string Title = "GOLFGEARについて";
		// Subject and body are escaped separately so that spaces, newlines, '&' and '?' inside
		// them do not break the mailto query string.
		Title = Uri.EscapeDataString( Title );

		//送信するバージョン情報
		string strVersion     = MobilePlugins.GetAppVersion();
		string strOSversion   = SystemInfo.operatingSystem;
		string strTerminalModel = SystemInfo.deviceModel;
		string strPlayerID = OwnerData.OpenMemberID;
		// The fields are read again but use the stored sendTime, so the hash matches the earlier
		// one as long as none of them changed in between.
		string md5 = CreateMD5Hash( strVersion + strOSversion + strTerminalModel + strPlayerID + sendTime + Util.GetDeviceID());

		string strText = "App Version:"     + strVersion   + Environment.NewLine +
						 "OS Version:"      + strOSversion + Environment.NewLine +
						 "使用端末:"         + strTerminalModel + Environment.NewLine +
						 "プレイヤーID:"     + strPlayerID + Environment.NewLine + Environment.NewLine +
						 "問い合わせ番号:" + md5 + Environment.NewLine + Environment.NewLine + Environment.NewLine +
						 "問い合わせ内容" + Environment.NewLine;

		strText = Uri.EscapeDataString( strText );

		//メール作成用URL
    	string url = "mailto:" + AddressTo + "?subject=" + Title + "&body=" + strText;

        //ロード表示をOFF
		Popup.StopIndicator();

		Application.OpenURL(url);
	}

	private void Fail(WWW www) {
		string err = string.Empty;

		try {
			if(www.responseHeaders.ContainsKey("STATUS") ) {
				err = www.responseHeaders["STATUS"];
			}
			else {
				err = www.responseHeaders["NULL"];
			}

		} catch( Exception ) {
			err = www.error;
		}

		Debug.Log("ContactLogResponseCode:"+err);
		// Codes are tested as substrings in the order 400, 401, 404, 405, 406, and the first match
		// wins. For example, "HTTP/1.1 401 Unauthorized" skips the first test and hits the second.
		if(err.Contains("400")) {
			Popup.PopupMessageBox("システムエラーです。", null);
			return;
		}

		if(err.Contains("401") || err.Contains("No authentication challenges found")) {
			// This branch alone passes a close callback, Util.GoFirstScene, instead of null.
			Popup.PopupMessageBox("データは引継がれました。", Util.GoFirstScene );
			return;
		}

		if(err.Contains("404")) {
			Popup.PopupMessageBox("通信エラーが発生しました。" + System.Environment.NewLine +
								"通信環境の良いところで再度アクセスしてください。", null);
			return;
		}

		if(err.Contains("405")) {
			Popup.PopupMessageBox("NGワードです。", null);
			return;
		}

		if(err.Contains("406")) {
			Popup.PopupMessageBox("データがありません。", null);
			return;
		}

		Popup.PopupMessageBox("通信エラーが発生しました。" + System.Environment.NewLine +
							"通信環境の良いところで再度アクセスしてください。", null);
	}

	//アンケートに回答
	public void OnClickQuestionnaire()
	{
		Application.OpenURL(SupportData.QuestionnaireURL);
	}

	//ヘルプ
	public void OnClickHelp()
	{
		string url = SupportData.HelpURL;

		Debug.Log("ヘルプ:" + url);
		Application.OpenURL(url);
	}

	//md5ハッシュ
	private string CreateMD5Hash(string baseStr)
	{
		//指定された文字列をbyte配列に変換
		byte[] baseBytes = Encoding.UTF8.GetBytes(baseStr);

		//ハッシュ値を算出
		MD5CryptoServiceProvider md5 =
			new MD5CryptoServiceProvider();
		byte[] bytes = md5.ComputeHash(baseBytes);
		md5.Clear();

		//byte型配列を16進数の文字列に変換
		StringBuilder result = new StringBuilder();
		// Each byte becomes two lowercase hex digits, so the 16-byte MD5 yields a 32-character
		// string.
		foreach (byte b in bytes)
			result.Append(b.ToString("x2"));

		return result.ToString();
	}
}
