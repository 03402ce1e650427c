/*
 * Edits the text memo for one round, keyed by a compe sequence. The sequence comes from
 * HistoryRound when the round status is HISTORY and from RoundData otherwise. Start either reuses
 * the memo cached in static fields, when the same sequence was loaded before, or clears the field
 * and fetches the memo with API.GetRound. Update and the InputField callbacks keep the typed text
 * sanitized and length-limited, and track whether it differs from the last saved memo. Saving
 * posts the memo with API.InputRoundMemo and, on success, updates the cache and goes back to the
 * HistoryRound scene. Download error popups are given ExitMemo as their callback, while upload
 * error popups are not.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using MiniJSON;

public class RoundMemo : MonoBehaviour {
	
	const int DEFAULT_SCREEN_X = 640;
	const int DEFAULT_SCREEN_Y = 1136;
	
	private Text m_objBillboardText;
	private InputField m_objInput;
	
	private string m_strCompeSeq;
	
	/// <summary>
	/// Last memo known to match the server. It is static so it outlives the scene, and it is
	/// compared with the input to detect changes.
	/// </summary>
	private static string s_strSaveMemo = string.Empty;
	/// <summary>
	/// Last accepted edit. Update compares the InputField against it each frame to catch new input
	/// and filter it.
	/// </summary>
	private static string s_strEditMemo = string.Empty;
	
	/// <summary>
	/// Sequence whose memo is held in s_strSaveMemo. It is set only after a successful download, so
	/// the first Start always downloads unless the sequence is "-1".
	/// </summary>
	private static string s_strMemoLoadCompeSeq = "-1"; //いつも違う値を入れておく
	
	/// <summary>
	/// True once the input differs from the saved memo. It decides between upload and exit on save,
	/// and whether the billboard label shows an asterisk.
	/// </summary>
	private bool m_changeFlag;
	
	private int m_textLength;
	
	/// <summary>
	/// Counts consecutive frames in which the field is empty while s_strEditMemo is not. It is
	/// reset to 0 whenever the two match.
	/// </summary>
	private int m_KeyboardTimer;
	
	// Use this for initialization
	void Start () {

		m_objBillboardText = GameObject.Find("Billboard_Text").GetComponent<Text>();
		m_objInput = GameObject.Find("InputField").GetComponent<InputField>();

		m_changeFlag = false;
		
		m_KeyboardTimer = 0;
		
		if(RoundData.Status == RoundData.ROUND_STATUS.HISTORY){
			m_strCompeSeq = HistoryRound.strCompeSeq;
		}else{
			m_strCompeSeq = RoundData.CompeSeq;
		}
		
		// Same sequence as last time: the cached saved memo is shown and any unsaved edit left in
		// s_strEditMemo is replaced.
		if (m_strCompeSeq == s_strMemoLoadCompeSeq) { //前回とラウンドIDが同じなら、読み込まない
			s_strEditMemo = s_strSaveMemo;
			m_objInput.text = s_strEditMemo;
			m_objBillboardText.text = GetBillBoardText();
		} else { //ラウンドIDが異なるなら読み込む
			s_strEditMemo = string.Empty;
			m_objInput.text = s_strEditMemo;
			m_objBillboardText.text = GetBillBoardText();
			
			// The field stays empty until DownLoadMemoSuccess fills it.
			DownLoadRoundMemo ();
		}
	}
	
	void Update(){
		
		if(s_strEditMemo != (m_objInput.text)){//メモが一致していないので、チェックを行う
			
			//InputFieildから文字列が渡されなけなしの時。フリック操作が混じるとおかしくなる
			if ( !string.IsNullOrEmpty (m_objInput.text)) {//メモが存在するので、チェック
				updateMemoText();
			} else {//テキストが空だが、s_strEditMemoと一致しないので、InputFieildから文字列が渡されてないかもしれない
				
				// Capped at 100 so the counter cannot grow without bound while the field stays
				// empty.
				if(m_KeyboardTimer < 100)
				{
					m_KeyboardTimer++;
				}

				// An empty field is accepted as a real deletion only from the third consecutive
				// such frame with the keyboard open. Without the keyboard, the previous text is
				// put back.
				if(TouchScreenKeyboard.visible){
					if(m_KeyboardTimer > 2){	//キーボード出現後2フレーム
						updateMemoText();
					}
				}else{
					m_objInput.text = (s_strEditMemo);	//修復できるなら、修復して、このブロックは終わり
				}
			}
			
		}else{
			m_KeyboardTimer = 0;
		}
	}
	
	/// <summary>
	/// Sanitizes the input, limits it with CheckNewLine and records the result as the accepted
	/// edit, so the next Update sees a match.
	/// </summary>
	private void updateMemoText(){
		string strMemo = m_objInput.text;
		strMemo = Util.CheckInputString(strMemo);
		strMemo = CheckNewLine(strMemo);
		m_objInput.text = strMemo;
		
		s_strEditMemo = m_objInput.text;
	}
	
	
	/// <summary>
	/// Cuts the text where a 16th line would begin. A line ends at a CR, at an LF not preceded by
	/// CR, or at every 16th character without a break. Example: with 300 plain characters, the
	/// 256th character makes linecount 16, x drops back to 255 and the first 255 characters are
	/// returned. An empty string returns empty.
	/// </summary>
	public static string CheckNewLine(string str){
		string strOut = string.Empty;
		int linecount = 0;
		int count = 0;
		int x = 0;
		
		for(int i = 0; i < str.Length; i++){
			
			x++;
			count++;
			
			if(str[i] == '\r'){
				linecount++;
				count = 0;
			}else if(str[i] == '\n'){
				if(i == 0){
					linecount++;
					count = 0;
				}else if(str[i-1] != '\r'){
					linecount++;
					count = 0;
				}
			}else if(count > 15){
				linecount++;
				count = 0;
			}
						
			if(linecount == 15 && count > 15){
				x--;
				break;
			}
			
			// Reaching the 16th line break drops the character that caused it (x--) and stops the
			// scan.
			if(linecount > 15){
				x--;
				break;
			}
		}
		
		if(x > 0){
			strOut = str.Substring(0, x);
		}
		
		return strOut;
	}
	
	private string GetBillBoardText () {
		string strBillBoardText;
		
		if (m_changeFlag) {
			strBillBoardText = "メモ *";
		} else {
			strBillBoardText = "メモ  ";
		}
		
		return strBillBoardText;
	}
	
	private void Maintenance () {
		Popup.PopupMessageBox ("ただいまサーバーメンテナンス中です。" + System.Environment.NewLine +
			"ご不便をおかけいたしますが再開までもうしばらくお待ちください。");
		}
	private void NetworkDisable () {
		Popup.PopupMessageBox ("通信エラーが発生しました。" + System.Environment.NewLine + 
			"通信環境の良いところで再度アクセスしてください。");
	}
	private void Timeout () {
		Popup.PopupMessageBox ("タイムアウトエラーが発生しました。" + System.Environment.NewLine + 
			"通信環境の良いところで再度アクセスしてください。");
	}
	
	private void DownloadFail (WWW www) {
		string strResponseCode = string.Empty;
		
		try {
			if (www.responseHeaders.ContainsKey ("STATUS")) {
				strResponseCode = www.responseHeaders ["STATUS"];
			} else {
				strResponseCode = www.responseHeaders ["NULL"];
			}
		} catch (System.Exception) {
			strResponseCode = www.error;
		}
		
		Debug.Log ("ResponseCode:" + strResponseCode);

		if (strResponseCode.Contains ("400")) {
			Popup.PopupMessageBox ("システムエラーです。");
		} else if (strResponseCode.Contains ("401")) { 	// トークンの期限切れ
			Popup.PopupMessageBox ("認証エラーです。");
		} else if (strResponseCode.Contains ("404")) {
			Popup.PopupMessageBox ("通信エラーが発生しました。" + System.Environment.NewLine + 
			"通信環境の良いところで再度アクセスしてください。");
		} else if (strResponseCode.Contains ("405")) {
			Popup.PopupMessageBox ("NGワードです。");
		} else if (strResponseCode.Contains ("406")) {
			Popup.PopupMessageBox ("データがありません。");
		} else {
			Popup.PopupMessageBox ("通信エラーが発生しました。" + System.Environment.NewLine + 
				"通信環境の良いところで再度アクセスしてください。");
		}
	}
	
	private void MaintenanceExit () {
		Popup.PopupMessageBox ("ただいまサーバーメンテナンス中です。" + System.Environment.NewLine +
			"ご不便をおかけいたしますが再開までもうしばらくお待ちください。",
			ExitMemo);
		}
	private void NetworkDisableExit () {
		Popup.PopupMessageBox ("通信エラーが発生しました。" + System.Environment.NewLine + 
			"通信環境の良いところで再度アクセスしてください。",
			ExitMemo);
	}
	private void TimeoutExit () {
		Popup.PopupMessageBox ("タイムアウトエラーが発生しました。" + System.Environment.NewLine + 
			"通信環境の良いところで再度アクセスしてください。",
			ExitMemo);
	}
	
	/// <summary>
	/// Same code-to-message mapping as DownloadFail, but each popup is given ExitMemo as its
	/// callback.
	/// </summary>
	private void DownloadFailExit (WWW www) {
		string strResponseCode = string.Empty;
		try {
			if (www.responseHeaders.ContainsKey ("STATUS")) {
				strResponseCode = www.responseHeaders ["STATUS"];
			} else {
				strResponseCode = www.responseHeaders ["NULL"];
			}
		} catch (System.Exception) {
			strResponseCode = www.error;
		}
		
		Debug.Log ("ResponseCode:" + strResponseCode);

		if (strResponseCode.Contains ("400")) {
			Popup.PopupMessageBox ("システムエラーです。",
				ExitMemo);
		} else if (strResponseCode.Contains ("401")) { 	// トークンの期限切れ
			Popup.PopupMessageBox ("認証エラーです。",
				ExitMemo);
		} else if (strResponseCode.Contains ("404")) {
			Popup.PopupMessageBox ("通信エラーが発生しました。" + System.Environment.NewLine + 
			"通信環境の良いところで再度アクセスしてください。",
				ExitMemo);
		} else if (strResponseCode.Contains ("405")) {
			Popup.PopupMessageBox ("NGワードです。",
				ExitMemo);
		} else if (strResponseCode.Contains ("406")) {
			Popup.PopupMessageBox ("データがありません。",
				ExitMemo);
		} else {
			Popup.PopupMessageBox ("通信エラーが発生しました。" + System.Environment.NewLine + 
				"通信環境の良いところで再度アクセスしてください。",
				ExitMemo);
		}
	}
	
	/// <summary>
	/// Builds the GetRound request from the member, device, compe sequence and the event and group
	/// ids, taking the ids from HistoryRound for HISTORY rounds.
	/// </summary>
	private void DownLoadRoundMemo(){
		
		Popup.StartIndicator();
		
		string strEventSeq, strGroupId;
		if(RoundData.Status == RoundData.ROUND_STATUS.HISTORY){
			Debug.Log("Status == ROUND_STATUS.HISTORY");
			strEventSeq = HistoryRound.strEventSeq;
			strGroupId = HistoryRound.strGroupId;
		}else{
			Debug.Log("Status != ROUND_STATUS.HISTORY");
			strEventSeq = RoundData.EventSeq;
			strGroupId = RoundData.GroupID;
		}
		Debug.Log("eventseq = " + strEventSeq);
		Debug.Log("group_id" + strGroupId);
		
		IDictionary param = new Hashtable() {
			{ "mem_no", OwnerData.MemberID },
			{ "device_id", Util.GetDeviceID() },
			{ "compe_seq", m_strCompeSeq },
			{ "event_seq", strEventSeq },
			{ "group_id", strGroupId }
		};
		
		API.GetRound(this, param, MaintenanceExit, NetworkDisableExit, TimeoutExit, DownLoadMemoSuccess, DownloadFailExit);
	}
	
	/// <summary>
	/// Checks in order: a JSON object, a result key, an integer result and result 0. Each failed
	/// check returns before the cache is touched.
	/// </summary>
	private void DownLoadMemoSuccess (WWW www) {

		Popup.StopIndicator();

		Debug.Log (www.text);
		
		var dic = Json.Deserialize(www.text) as Dictionary<string, object> ;
		if (dic == null) {
			Debug.LogError("GetRoundでJsonで取り出せないよ！");
			Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。" + System.Environment.NewLine +
				"何度も続くようであれば開発元に連絡してください。",
				ExitMemo);
			return;
		}
		Debug.Log("KeyCount : " + dic.Keys.Count.ToString());
		foreach (var key in dic.Keys) {
			try {
				Debug.Log("[GetRound] " + key + " -> " + dic[key].ToString());
			} catch (System.NullReferenceException) {
				Debug.Log("[GetRound] " + key + " -> null");
			}
		}
		
		if (!dic.ContainsKey("result")) {
			Debug.LogError("GetRoundでresultが返ってないよ！");

			Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。" + System.Environment.NewLine +
				"何度も続くようであれば開発元に連絡してください。",
				ExitMemo);
			return;
		}

		int result = -1;
		if (!int.TryParse(dic["result"].ToString(), out result)) {
			Debug.LogError("GetRoundでresultの変換に失敗したよ！[" + dic["result"] + "]");

			Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。" + System.Environment.NewLine +
				"何度も続くようであれば開発元に連絡してください。",
				ExitMemo);
			return;
		}
		
		if (result != 0) {
			Debug.LogError("GetRoundでresultが0じゃなかったよ！[" + dic["result"] + "]");
			// 202 marks the owner as non-billing and offers the membership entry scene. Other
			// nonzero results return with no popup.
			if (result == 202) {
				OwnerData.NonBillingFlg = true;
				Popup.PopupYesCancelBox ("この機能を使用するには有料会員登録が必要です。" + System.Environment.NewLine +
					"有料会員登録についての説明を見ますか？",
					GoToMemberEntory, ExitMemo);
			}
			return;
		}
		
		// The server memo is stored as both the saved and the edited text, so Update sees no
		// difference.
		s_strSaveMemo = dic["memo"].ToString();
		s_strEditMemo = s_strSaveMemo;
		
		m_objInput.text = s_strEditMemo;
		m_objBillboardText.text = GetBillBoardText();
		
		m_changeFlag = false;
		
		// Recorded last, so only a fully successful download lets a later Start reuse the cache.
		s_strMemoLoadCompeSeq = m_strCompeSeq;
	}
	
	/// <summary>
	/// Sanitizes with Util.CheckInputString only. The CheckNewLine limit is applied by Update while
	/// the user types.
	/// </summary>
	public void UpLoadRoundMemo(){
		string strMemo = m_objInput.text;
		strMemo = Util.CheckInputString(strMemo);
		m_objInput.text = strMemo;
		
		Popup.StartIndicator();
		
		IDictionary param = new Hashtable() {
			{ "mem_no", OwnerData.MemberID },
			{ "device_id", Util.GetDeviceID() },
			{ "compe_seq", m_strCompeSeq },
			{ "memo", m_objInput.text }
		};
		
		// Upload failures go to the handlers whose popups get no ExitMemo callback.
		API.InputRoundMemo(this, param, Maintenance, NetworkDisable, Timeout, InputRoundMemoSuccess, DownloadFail);
	}

	private void InputRoundMemoSuccess (WWW www) {
		Popup.StopIndicator();
		
		var dic = Json.Deserialize(www.text) as Dictionary<string, object> ;
		
		if (dic == null) {
			Debug.LogError("GetRoundでJsonで取り出せないよ！");

			Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。" + System.Environment.NewLine +
				"何度も続くようであれば開発元に連絡してください。");
			return;
		}
		foreach (var key in dic.Keys) {
			try {
				Debug.Log("[GetRound] " + key + " -> " + dic[key].ToString());
			} catch (System.NullReferenceException) {
				Debug.Log("[GetRound] " + key + " -> null");
			}
		}
		
		if (!dic.ContainsKey("result")) {
			Debug.LogError("GetRoundでresultが返ってないよ！");

			Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。" + System.Environment.NewLine +
				"何度も続くようであれば開発元に連絡してください。");
			return;
		}
		
		int result = -1;
		if (!int.TryParse(dic["result"].ToString(), out result)) {
			Debug.LogError("GetRoundでresultの変換に失敗したよ！[" + dic["result"] + "]");

			Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。" + System.Environment.NewLine +
				"何度も続くようであれば開発元に連絡してください。");
			return;
		}

		if (result != 0) {
			Debug.LogError("GetRoundでresultが0じゃなかったよ！[" + dic["result"] + "]");
			// 202 also marks the owner as non-billing, but unlike the download path it still shows
			// the generic send-failure message.
			if (result == 202) {
				OwnerData.NonBillingFlg = true;
				//課金オプション非契約
			}
			Popup.PopupMessageBox ("メモの送信に失敗しました。");
			return;
		}

		// The uploaded input becomes the saved memo, and the change mark is cleared before
		// leaving.
		s_strSaveMemo = m_objInput.text;
		m_changeFlag = false;
		m_objBillboardText.text = GetBillBoardText();
		
		ExitMemo();
	}
	
	/// <summary>
	/// Sets the change flag once the input differs from the saved memo. The flag is not cleared if
	/// the text later returns to the saved value.
	/// </summary>
	public void OnValueChange(){
		if ((m_changeFlag == false) && (s_strSaveMemo != m_objInput.text)) {
			
			m_changeFlag = true;
			
			Debug.Log ("RoundMemo Change");
		}
		
		m_objBillboardText.text = GetBillBoardText();
	}
	
	public void OnClickSaveButton(){
		if (m_changeFlag) {
			UpLoadRoundMemo ();
		} else {
			ExitMemo();
		}
	}
	
	public void OnClickReturnButton(){
		if (m_changeFlag) {
			// With unsaved changes, ExitMemo is passed as the confirming callback, so leaving
			// needs confirmation.
			Popup.PopupYesCancelBox ("変更を保存せずにメモを終了しますか？" + System.Environment.NewLine +
				System.Environment.NewLine + "保存されていない変更は破棄されます。", ExitMemo);
		} else {
			ExitMemo();
		}
	}
	
	/// <summary>
	/// Both the save and return paths end here, going back to the HistoryRound scene.
	/// </summary>
	private void ExitMemo () {
		Shutter.BackPrevScene ("HistoryRound");
	}
	
	void GoToMemberEntory()
	{
		Shutter.GoNextScene("MemberEntryiPhone");
	}
}
