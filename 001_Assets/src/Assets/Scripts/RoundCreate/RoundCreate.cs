using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Text.RegularExpressions;
using MiniJSON;

public class RoundCreate : MonoBehaviour {
	private const string DEFAULT_GOLF_COURSE = "ゴルフ場選択";
	private const string DEFAULT_TITLE = "ラウンド作成";
	private const string SETTING_TITLE = "イベント設定";
	public Sprite[] BUTTON_IMAGE;

	private static string strGolfName = string.Empty;
	private static string strInfo = string.Empty;
	private static string strEventName = string.Empty;
	private static string strEventPass = string.Empty;

	private TouchScreenKeyboard infoKeyboard = null;
	private TouchScreenKeyboard nameKeyboard = null;
	private TouchScreenKeyboard passKeyboard = null;
	private string infoStr = string.Empty;
	private string nameStr = string.Empty;
	private string passStr = string.Empty;

	private static string prevScene = string.Empty;

	public static string GolfName {
		set {
			strGolfName = value;
		}
	}

	public static string PrevScene {
		set {
			prevScene = value;
		}
	}

	void Start() {
		GoogleAnalytics.PageTracking(this, DEFAULT_TITLE);

		if (prevScene == "RoundSetting") {
			GameObject.Find("Title_Text").GetComponent<Text>().text = SETTING_TITLE;
			GameObject.Find("GolfCourse_Button").GetComponent<Button>().interactable = false;
			GameObject.Find("GolfCourse_Button").GetComponent<Image>().sprite = BUTTON_IMAGE[1];
			GameObject.Find("GolfCourseText").GetComponent<Text>().color = new Color32(255, 255, 255, 255);
			GameObject.Find("Background_Panel").transform.FindChild("Next_Button").gameObject.SetActive(false);
			strGolfName = DBUtil.GetGolfCourseName(GolfCourseData.GolfCourseID);
			strInfo = RoundData.Info;
			strEventName = RoundData.RoundName;
			strEventPass = RoundData.RoundPass;
		}
		else {
			GameObject.Find("Title_Text").GetComponent<Text>().text = DEFAULT_TITLE;
			GameObject.Find("GolfCourse_Button").GetComponent<Button>().interactable = true;
			GameObject.Find("GolfCourse_Button").GetComponent<Image>().sprite = BUTTON_IMAGE[0];
			GameObject.Find("GolfCourseText").GetComponent<Text>().color = new Color32(0, 0, 0, 255);
			GameObject.Find("Background_Panel").transform.FindChild("Next_Button").gameObject.SetActive(true);
		}

		if (string.IsNullOrEmpty(strGolfName)) {
			GameObject.Find("Next_Button").GetComponent<Button>().interactable = false;
			GameObject.Find("GolfCourseText").GetComponent<Text>().text = DEFAULT_GOLF_COURSE;
			GameObject.Find("GolfCourseText").GetComponent<Text>().color = new Color(1, 0, 0);
		}
		else {
			if (prevScene != "RoundSetting") {
				GameObject.Find("Next_Button").GetComponent<Button>().interactable = true;
				GameObject.Find("GolfCourseText").GetComponent<Text>().text = Util.FitString(strGolfName, GameObject.Find("GolfCourseText").transform);
				GameObject.Find("GolfCourseText").GetComponent<Text>().color = new Color(0, 0, 0);
			}
			else {
				GameObject.Find("GolfCourseText").GetComponent<Text>().text = Util.FitString(strGolfName, GameObject.Find("GolfCourseText").transform);
				GameObject.Find("GolfCourseText").GetComponent<Text>().color = new Color(1, 1, 1);
			}
		}

		GameObject.Find("InfoInputField").GetComponent<InputField>().text = strInfo;
		GameObject.Find("NameInputField").GetComponent<InputField>().text = strEventName;
		GameObject.Find("PassInputField").GetComponent<InputField>().text = strEventPass;
	}

	public static void InitText() {
		strGolfName = string.Empty;
		strInfo = string.Empty;
		strEventName = string.Empty;
		strEventPass = string.Empty;
	}

	public void OnClickReturn() {
		if (prevScene == "RoundSetting") {
			Popup.PopupYesCancelBox("変更を保存しますか？", () => {
				SendChangeAPI();
			},
			() => {
				ReturnRoundSetting();
			});
		}
		else {
			Shutter.BackPrevScene("RoundSelect");
		}
	}

	private void SendChangeAPI() {
		Popup.StartIndicator();
		IDictionary parameters = new Hashtable(){
			{"mem_no", OwnerData.MemberID},
			{"device_id", Util.GetDeviceID()},
			{"compe_seq", RoundData.CompeSeq},
			{"event_seq", RoundData.EventSeq},
			{"info", GameObject.Find("InfoInputField").GetComponent<InputField>().text},
			{"event_name", GameObject.Find("NameInputField").GetComponent<InputField>().text},
			{"event_pass", GameObject.Find("PassInputField").GetComponent<InputField>().text}
		};

		API.UpdateEventJson(this, parameters,
			() => {
				Maintenance();
			},
			() => {
				NetworkDisable();
			},
			() => {
				Timeout();
			},
			(www) => {
				UpdateSuccess(www);
			},
			(www) => {
				Fail(www);
			}
		);
	}

	private void ReturnRoundSetting() {
		prevScene = string.Empty;
		Shutter.BackPrevScene("RoundSetting");
	}

	public void OnClickNext() {
		MemberSetting.CompeName = GameObject.Find("NameInputField").GetComponent<InputField>().text ;
		MemberSetting.CompePass = GameObject.Find("PassInputField").GetComponent<InputField>().text;
		MemberSetting.GolfCourseID = GolfCourseData.GolfCourseID;
		MemberSetting.Info = GameObject.Find("InfoInputField").GetComponent<InputField>().text;
		CourseSetting.Reset();

		IDictionary parameters = new Hashtable(){
			{"mem_no", OwnerData.MemberID},
			{"device_id", Util.GetDeviceID()},
			{"golf_course_id", GolfCourseData.GolfCourseID}
		};
		Popup.StartIndicator();
		API.GetGolfDataJson(this, parameters,
			() => {
				Maintenance();
			},
			() => {
				NetworkDisable();
			},
			() => {
				Timeout();
			},
			(www) => {
				GetGolfDataSuccess(www);
			},
			(www) => {
				Fail(www);
			}
		);
	}

	private void GetGolfDataSuccess(WWW www) {
		Dictionary<string, object> result = Json.Deserialize(www.text) as Dictionary<string, object>;
		foreach (string key in result.Keys) {
			try {
				Debug.Log ("[GetGolfData] " + key + " -> " + result[key].ToString());
			}
			catch (NullReferenceException) {
				Debug.Log ("[GetGolfData] " + key + " -> null");
			}
		}

		if (!result.ContainsKey("result")) {
			Debug.LogError("GetGolfDataでresultが返ってないよ！");
			Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。"
				+ Environment.NewLine + "何度も続くようであれば開発元に連絡してください。");
			return;
		}
		int success = -1;
		if (!int.TryParse (result["result"].ToString(), out success)) {
			Debug.LogError("GetGolfDataでresultの変換に失敗したよ！[" + result["result"] + "]");
			Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。"
				+ Environment.NewLine + "何度も続くようであれば開発元に連絡してください。");
			return;
		} else if (success != 0) {
			Debug.LogError("GetGolfDataでresultが0じゃなかったよ！[" + result["result"] + "]");
			if (success == 202) {
				// ログインAPI 非課金ユーザーエラー
				OwnerData.NonBillingFlg = true;
			} else {
				Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。"
					+ Environment.NewLine + "何度も続くようであれば開発元に連絡してください。");
				return;
			}
		}

		CourseSetting.CourseData = new Dictionary<string, object>(result);
		Shutter.GoNextScene ("CourseSetting");
	}

	public void OnClickGolfCourse() {
		Shutter.GoNextScene("GolfCourseSelect");
	}

	private void Maintenance() {
		Popup.PopupMessageBox("ただいまサーバーメンテナンス中です。"
			+ Environment.NewLine + "ご不便をおかけいたしますが再開までもうしばらくお待ちください。");
	}

	private void NetworkDisable() {
		Popup.PopupMessageBox("通信エラーが発生しました。"
			+ Environment.NewLine + "通信環境の良いところで再度アクセスしてください。");
	}

	private void Timeout() {
		Popup.PopupMessageBox("タイムアウトエラーが発生しました。"
			+ Environment.NewLine + "通信環境の良いところで再度アクセスしてください。");
	}

	private void Fail(WWW www) {
		string responseCode = string.Empty;

		try {
			if (www.responseHeaders.ContainsKey("STATUS")) {
				responseCode = www.responseHeaders["STATUS"];
			}
			else {
				responseCode = www.responseHeaders["NULL"];
			}
		}
		catch (Exception) {
			responseCode = www.error;
		}

		Debug.Log ("UpdateEventResponseCode:" + responseCode);
		if (responseCode.Contains("400")) {
			Popup.PopupMessageBox("システムエラーです。");
		}
		else if (responseCode.Contains("401") || responseCode.Contains("No authentication challenges found")) {
			Popup.PopupMessageBox("データは引継がれました。", Util.GoFirstScene);
		}
		else if (responseCode.Contains("404")) {
			Popup.PopupMessageBox("通信エラーが発生しました。"
				+ Environment.NewLine + "通信環境の良いところで再度アクセスしてください。");
		}
		else if (responseCode.Contains("405")) {
			Popup.PopupMessageBox("NGワードです。");
		}
		else if (responseCode.Contains("406")) {
			Popup.PopupMessageBox("データがありません。");
		}
		else {
			Popup.PopupMessageBox("通信エラーが発生しました。"
				+ Environment.NewLine + "通信環境の良いところで再度アクセスしてください。");
		}
	}

	private void UpdateSuccess(WWW www) {
		Dictionary<string, object> result = Json.Deserialize(www.text) as Dictionary<string, object>;
		foreach (string key in result.Keys) {
			try {
				Debug.Log ("[GetGolfData] " + key + " -> " + result[key].ToString());
			}
			catch (NullReferenceException) {
				Debug.Log ("[GetGolfData] " + key + " -> null");
			}
		}

		if (!result.ContainsKey("result")) {
			Debug.LogError("GetGolfDataでresultが返ってないよ！");
			Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。"
				+ Environment.NewLine + "何度も続くようであれば開発元に連絡してください。");
			return;
		}
		int success = -1;
		if (!int.TryParse (result["result"].ToString(), out success)) {
			Debug.LogError("GetGolfDataでresultの変換に失敗したよ！[" + result["result"] + "]");
			Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。"
				+ Environment.NewLine + "何度も続くようであれば開発元に連絡してください。");
			return;
		}

		RoundData.Info = GameObject.Find("InfoInputField").GetComponent<InputField>().text;
		RoundData.RoundName = GameObject.Find("NameInputField").GetComponent<InputField>().text;
		RoundData.RoundPass = GameObject.Find("PassInputField").GetComponent<InputField>().text;
		prevScene = string.Empty;
		Shutter.BackPrevScene ("RoundSetting");
	}

	public void OnChangeInfoText() {
		GameObject target = GameObject.Find("InfoInputField");
		string str = target.GetComponent<InputField>().text;
		str = Util.CheckInputString(str);
		target.GetComponent<InputField>().text = str;

		strInfo = str;
	}

	public void OnChangeEventText() {
		GameObject target = GameObject.Find("NameInputField");
		string str = target.GetComponent<InputField>().text;
		str = Util.CheckInputString(str);
		target.GetComponent<InputField>().text = str;

		strEventName = str;
	}

	public void OnChangePassText() {
		GameObject target = GameObject.Find("PassInputField");
		string str = target.GetComponent<InputField>().text;
		str = Util.CheckInputString(str);
		target.GetComponent<InputField>().text = str;

		strEventPass = str;
	}

	public void OnEndInputInfo() {
		GameObject target = GameObject.Find("InfoInputField");
		string str = target.GetComponent<InputField>().text;
		str = Util.CheckInputString(str);
		target.GetComponent<InputField>().text = str;
	}

	public void OnEndInputName() {
		GameObject target = GameObject.Find("NameInputField");
		string str = target.GetComponent<InputField>().text;
		str = Util.CheckInputString(str);
		target.GetComponent<InputField>().text = str;
	}

	public void OnEndInputPass() {
		GameObject target = GameObject.Find("PassInputField");
		string str = target.GetComponent<InputField>().text;
		str = Util.CheckInputString(str);
		target.GetComponent<InputField>().text = str;
	}

	public void OnClickInfo() {
		nameKeyboard = null;
		passKeyboard = null;
		infoKeyboard = TouchScreenKeyboard.Open(GameObject.Find("InfoInputField").GetComponent<InputField>().text, TouchScreenKeyboardType.Default, false, true);
	}

	public void OnClickName() {
		infoKeyboard = null;
		passKeyboard = null;
		nameKeyboard = TouchScreenKeyboard.Open(GameObject.Find("NameInputField").GetComponent<InputField>().text, TouchScreenKeyboardType.Default);
	}

	public void OnClickPass() {
		infoKeyboard = null;
		nameKeyboard = null;
		TouchScreenKeyboardType type = TouchScreenKeyboardType.ASCIICapable;
#if UNITY_IOS
		type = TouchScreenKeyboardType.URL;
#endif
		passKeyboard = TouchScreenKeyboard.Open(GameObject.Find("PassInputField").GetComponent<InputField>().text, type);
	}

	void OnGUI() {
		if (infoKeyboard != null) {
			infoStr = infoKeyboard.text;
			if (!infoKeyboard.done && GameObject.Find("InfoInputField").GetComponent<InputField>().text != infoStr) {
				infoStr = Util.CheckInputString(infoStr);
				if (infoStr.Length > 500) {
					infoStr = infoStr.Substring(0, 500);
				}
				if (infoStr != infoKeyboard.text) {
					infoKeyboard.text = infoStr;
				}
			}
			if (infoKeyboard.done) {
				infoKeyboard = null;
			}
		}

		if (nameKeyboard != null) {
			nameStr = nameKeyboard.text;
			if (!nameKeyboard.done && GameObject.Find("NameInputField").GetComponent<InputField>().text != nameStr) {
				nameStr = Util.CheckInputString(nameStr);
				if (nameStr.Length > 80) {
					nameStr = nameStr.Substring(0, 80);
				}
				if (nameStr != nameKeyboard.text) {
					nameKeyboard.text = nameStr;
				}
			}
			if (nameKeyboard.done) {
				nameKeyboard = null;
			}
		}

		if (passKeyboard != null) {
			passStr = passKeyboard.text;
			if (!passKeyboard.done && GameObject.Find("PassInputField").GetComponent<InputField>().text != passStr) {
#if UNITY_IOS
				passStr = Regex.Replace(passStr, @"[^a-zA-Z0-9]", String.Empty);
#endif
				if (passStr.Length > 12) {
					passStr = passStr.Substring(0, 12);
				}
				if (passStr != passKeyboard.text) {
					passKeyboard.text = passStr;
				}
			}
			if (passKeyboard.done) {
				passKeyboard = null;
			}
		}
	}

	void Update() {
		if (infoKeyboard != null) {
			if (TouchScreenKeyboard.visible) {
				GameObject.Find("InfoInputField").GetComponent<InputField>().text = infoStr;
				GameObject.Find("InfoInputField").GetComponent<InputField>().MoveTextEnd(true);
				strInfo = infoStr;
			}
		}

		if (nameKeyboard != null) {
			if (TouchScreenKeyboard.visible) {
				GameObject.Find("NameInputField").GetComponent<InputField>().text = nameStr;
				GameObject.Find("NameInputField").GetComponent<InputField>().MoveTextEnd(true);
				strEventName = nameStr;
			}
		}
	
		if (passKeyboard != null) {
			if (TouchScreenKeyboard.visible) {
				GameObject.Find("PassInputField").GetComponent<InputField>().text = passStr;
				GameObject.Find("PassInputField").GetComponent<InputField>().MoveTextEnd(true);
				strEventPass = passStr;
			}
		}
	}
}
