/*
 * Drives a screen that adds a friend either by looking up a numeric player ID on the server or by
 * typing a free name, and that renames an existing friend. Callers fill the static setters (mode,
 * friend number, name, member slot, previous scene) before this scene loads, and Start reads them
 * to pick the title and which panels show. OnClickID leads to SearchPlayerIDSuccess, which checks
 * the reply and the local FriendData.json before sending UpdateFriendJson; OnClickName sends
 * UpdateFriendJson directly. UpdateFriendSuccess resets the shared statics and leaves for
 * MemberSetting or FriendList, while OnGUI and Update filter touch-keyboard text and mirror it
 * into the fields.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;

public class FriendEntry : MonoBehaviour
{

	/// <summary>
	/// These statics are write-only from outside and stay alive across scene loads, so the caller
	/// sets them before opening this scene, and UpdateFriendSuccess and OnClickReturn reset them.
	/// </summary>
	public static bool UpdateFlg {
		set {
			updateFlg = value;
		}
	}
	
	public static int FriendNo {
		set {
			friendNo = value;
		}
	}
	
	private static string friendName = string.Empty;
	public static string FriendName {
		set {
			friendName = value;
		}
	}

	/// <summary>
	/// True selects edit mode in Start, which hides the ID search panel and fills the name from
	/// friendName; false selects new registration.
	/// </summary>
	private static bool updateFlg;
	
	/// <summary>
	/// Sent as friend_no only by the name path. ID lookups always send "0", and the field returns
	/// to 0 after a successful update.
	/// </summary>
	private static int friendNo;

	/// <summary>
	/// Index 0 is the enabled-button sprite and index 1 the disabled one, so the array needs at
	/// least two entries.
	/// </summary>
	public Sprite[] BUTTON_IMAGE;
	
	/// <summary>
	/// Holds the name keyboard's text after OnGUI filters it; Update copies it into InputField.
	/// </summary>
	private string nameStr = string.Empty;

	private string idStr = string.Empty;

	/// <summary>
	/// At most one keyboard reference is non-null, because each open method clears the other; OnGUI
	/// drops a reference once its keyboard reports done.
	/// </summary>
	private TouchScreenKeyboard idKeyboard;

	private TouchScreenKeyboard nameKeyboard;

	/// <summary>
	/// -1 means no member slot. A real index is passed to MemberSetting.SetMember after a save, or
	/// to Friend.MemberIndex on return.
	/// </summary>
	private static int memberIndex = -1;
	public static int MemberIndex {
		set {
			memberIndex = value;
		}
	}
	
	/// <summary>
	/// "MemberSetting" selects the member return path in UpdateFriendSuccess; an empty string sends
	/// the user back to FriendList without forwarding anything.
	/// </summary>
	private static string prevScene = string.Empty;
	public static string PrevScene {
		set {
			prevScene = value;
		}
	}
	
	/// <summary>
	/// The OnChangeID and OnChangeName calls at the end set each button's enabled look from the
	/// text already in its field, including the name prefilled in edit mode.
	/// </summary>
	private void Start()
	{
		if (updateFlg) {
			GameObject.Find("Title_Text").GetComponent<Text>().text = "フレンド編集";

			GameObject.Find("BackFrame_Nabigeshon").transform.FindChild("FriendSearch").gameObject.SetActive(false);
			GameObject.Find("BackFrame_Nabigeshon").transform.FindChild("Text_Frame").gameObject.SetActive(false);
			GameObject.Find("FriendNameText").GetComponent<Text>().text = friendName;
			GameObject.Find("InputField").GetComponent<InputField>().text = friendName;
		}
		else {
			GameObject.Find("Title_Text").GetComponent<Text>().text = "フレンド登録";
			GameObject.Find("BackFrame_Nabigeshon").transform.FindChild("FriendSearch").gameObject.SetActive(true);
			GameObject.Find("BackFrame_Nabigeshon").transform.FindChild("Text_Frame").gameObject.SetActive(true);
		}
		OnChangeID();
		OnChangeName();
	}

	public void OnClickID()
	{
		if (!Popup.IsView) {
			
			// Spaces are removed before use, so "123 456 789" is sent as "123456789" and is also
			// compared against the owner's own ID in that form.
			string id = GameObject.Find("FriendIDText").GetComponent<Text>().text.Replace(" ", "");

			if (id == OwnerData.OpenMemberID)
			{
				Popup.PopupMessageBox("自分自身をフレンドに含めることはできません。", null);
				return;
			}

			IDictionary reqDic = new Hashtable() {
				{ "mem_no", OwnerData.MemberID },
				{ "device_id", Util.GetDeviceID() },
				{ "player_id", id }
			};
						
			Popup.StartIndicator();
			
			// The indicator is started before the request; the five methods passed here are handed
			// over as the request's callbacks.
			API.SearchPlayerID(this, reqDic, Maintenance, NetworkDisable, Timeout, SearchPlayerIDSuccess, Fail);
		}
	}

	private void SearchPlayerIDSuccess(WWW www)
	{
		var hashtable = MiniJSON.Json.Deserialize(www.text) as Dictionary<String, object>;
		
		// The loop only logs the reply. A nested array's ToString contains "List", which marks it
		// for item-by-item logging; a null value or non-dictionary item throws
		// NullReferenceException, which is caught and logged as null.
		foreach (var dickey in hashtable.Keys) {
			try {
				Debug.Log("[SearchPlayerID] " + dickey + " -> " + hashtable[dickey].ToString());
				if (hashtable[dickey].ToString().Contains("List")) {
					List<object> ary = hashtable[dickey] as List<object>;
					foreach (var value in ary) {
						Dictionary<string, object> d = value as Dictionary<string, object>;
						foreach (var k in d.Keys) {
							Debug.Log("[SearchPlayerID][" + dickey + "]" + k + " -> " + d[k].ToString());
						}
					}
				}
			}
			catch (NullReferenceException) {
				Debug.Log("[SearchPlayerID] " + dickey + " -> null");
			}
		}

		if (!hashtable.ContainsKey("result")) {
			Debug.LogError("SearchPlayerIDでresultが返ってないよ！");
			Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。" + Environment.NewLine + 
					"何度も続くようであれば開発元に連絡してください。", null);
			return;
		}
		
		int result = -1;
		// The result only has to parse as an integer. Whether an ID was found is decided from
		// mem_no and message below.
		if (!int.TryParse(hashtable["result"].ToString(), out result)) {
			Debug.LogError("SearchPlayerIDでresultの変換に失敗したよ！["
					+ hashtable["result"] + "]");
			Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。" + Environment.NewLine + 
					"何度も続くようであれば開発元に連絡してください。", null);
			return;
		}
		
		// Both keys are read directly, so the reply must carry mem_no and message. Either a mem_no
		// of "0" or a message of "no-data" counts as an unknown ID.
		if ((hashtable["mem_no"].ToString() == "0") || (hashtable["message"].ToString() == "no-data"))
		{
			Popup.PopupMessageBox("プレイヤーIDが間違っています。", null);
			return;
		}
		
		// A player is a duplicate when their server mem_no already appears in the locally saved
		// friend list.
		List<object> friendList = LoadFriendList();
		foreach (var data in friendList)
		{
			var entry = data as Dictionary<String, object>;
			if (entry["mem_no"].ToString() == hashtable["mem_no"].ToString())
			{
				Popup.PopupMessageBox("そのプレイヤーは既に登録済みです。", null);
				return;
			}
		}

		// Every value is a string. friend_no "0" and the server's mem_no form the new entry, and
		// the display name comes from score_card_nm.
		Dictionary<String, object> dic = new Dictionary<string, object>();
		dic["friend_no"] = "0";
		dic["mem_no"] = hashtable["mem_no"].ToString();
		dic["friend_name"] = hashtable["score_card_nm"].ToString();
		dic["star"] = "0";
		dic["del_flg"] = "0";

		List<object> friends = new List<object>();
		friends.Add(dic);

		IDictionary reqDic = new Hashtable(){
            { "mem_no", OwnerData.MemberID },
			{ "device_id", Util.GetDeviceID() },
			{ "friend_list", friends }
        };
		
		Popup.StartIndicator();
			
		API.UpdateFriendJson(this, reqDic, Maintenance, NetworkDisable, Timeout, UpdateFriendSuccess, Fail);
	}

	/// <summary>
	/// Shared by the ID and name paths. The result has to parse as an integer before any scene
	/// change happens.
	/// </summary>
	private void UpdateFriendSuccess(WWW www)
	{
		var hashtable = MiniJSON.Json.Deserialize(www.text) as Dictionary<String, object>;
		
		foreach (var dickey in hashtable.Keys) {
			try {
				if (hashtable[dickey].ToString().Contains("List")) {
					List<object> ary = hashtable[dickey] as List<object>;
					foreach (var value in ary) {
						Dictionary<string, object> d = value as Dictionary<string, object>;
						foreach (var k in d.Keys) {
							Debug.Log("[UpdateFriend][" + dickey + "]" + k + " -> " + d[k].ToString());
						}
					}
				}
				
				Debug.Log("[UpdateFriend] " + dickey + " -> " + hashtable[dickey].ToString());
			}
			catch (NullReferenceException) {
				Debug.Log("[UpdateFriend] " + dickey + " -> null");
			}
		}

		if (!hashtable.ContainsKey("result")) {
			Debug.LogError("UpdateFriendでresultが返ってないよ！");
			Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。" + Environment.NewLine + 
					"何度も続くようであれば開発元に連絡してください。", null);
			return;
		}
		
		int result = -1;
		if (!int.TryParse(hashtable["result"].ToString(), out result)) {
			Debug.LogError("UpdateFriendでresultの変換に失敗したよ！["
					+ hashtable["result"] + "]");
			Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。" + Environment.NewLine + 
					"何度も続くようであれば開発元に連絡してください。", null);
			return;
		}

        // On the member path, the first entry of the returned friend_list is handed to
        // MemberSetting.SetMember with the saved slot, and then the slot is reset to -1.
        if (prevScene == "MemberSetting")
        {
			prevScene = string.Empty;
			updateFlg = false;
			friendNo = 0;

			List<object> friends = hashtable["friend_list"] as List<object>;
			var data = friends[0] as Dictionary<String, object>;

			MemberSetting.SetMember(data, memberIndex);
			memberIndex = -1;

            Shutter.BackPrevScene("MemberSetting");
        }
        else
        {
            updateFlg = false;
            friendNo = 0;
            // prevScene is forwarded to Friend before it is cleared; in the reverse order Friend
            // would receive an empty string.
            Friend.PrevScene = prevScene;
            prevScene = string.Empty;
            Shutter.BackPrevScene("FriendList");
            Popup.StopIndicator();
		}
	}

	/// <summary>
	/// Name friends carry mem_no "0" and the static friendNo as friend_no. A name that equals any
	/// saved friend_name is refused, and in edit mode that includes an unchanged name matching its
	/// own entry.
	/// </summary>
	public void OnClickName()
	{
		if (!Popup.IsView) {

			string name = GameObject.Find("FriendNameText").GetComponent<Text>().text;

			List<object> friendList = LoadFriendList();
			foreach (var data in friendList)
			{
				var entry = data as Dictionary<String, object>;
				if (entry["friend_name"].ToString() == name)
				{
					Popup.PopupMessageBox("その名前は既にフレンドに登録済みです。", null);
					return;
				}
			}

			Dictionary<String, object> dic = new Dictionary<string, object>();
			dic["friend_no"] = friendNo.ToString();
			dic["mem_no"] = "0";
			dic["friend_name"] = GameObject.Find("FriendNameText").GetComponent<Text>().text;
			dic["star"] = "0";
			dic["del_flg"] = "0";

			List<object> data2 = new List<object>();
			data2.Add(dic);
	
			IDictionary reqDic = new Hashtable(){
	            { "mem_no", OwnerData.MemberID },
				{ "device_id", Util.GetDeviceID() },
				{ "friend_list", data2 }
	        };

	        // Logging only. The direct casts rely on friend_list being the List<Dictionary> built
	        // just above.
	        foreach (var key in reqDic.Keys) {
				if (key as string == "friend_list")
				{
					List<object> ary = (List<object>)reqDic[key];
					foreach (var value in ary) {
						Dictionary<string, object> d = (Dictionary<string, object>)value;
						foreach (var k in d.Keys) {
							Debug.Log(k + " -> " + d[k]);
						}
					}
				}
				else {
					Debug.Log(key + " -> " + reqDic[key]);
				}
			}
			
			
			Popup.StartIndicator();
				
			API.UpdateFriendJson(this, reqDic, Maintenance, NetworkDisable, Timeout, UpdateFriendSuccess, Fail);
		}		
	}

	/// <summary>
	/// Maintenance, NetworkDisable and Timeout only show fixed messages and leave the screen state
	/// as it is.
	/// </summary>
	private void Maintenance()
	{
		Popup.PopupMessageBox("ただいまサーバーメンテナンス中です。" + Environment.NewLine + 
		                      "ご不便をおかけいたしますが再開までもうしばらくお待ちください。", null);
	}
	
	private void NetworkDisable()
	{
		Popup.PopupMessageBox("通信エラーが発生しました。" + Environment.NewLine + 
		                      "通信環境の良いところで再度アクセスしてください。", null);
	}

	private void Timeout()
	{
		Popup.PopupMessageBox("タイムアウトエラーが発生しました。" + Environment.NewLine + 
		                      "通信環境の良いところで再度アクセスしてください。", null);
	}

	private void Fail(WWW www)
	{
		string responseCode = string.Empty;
		try
		{
			if (www.responseHeaders.ContainsKey("STATUS"))
			{
				responseCode = www.responseHeaders["STATUS"];
			}
			else
			{
				responseCode = www.responseHeaders["NULL"];
			}
		}
		catch (Exception)
		{
			responseCode = www.error;
		}

		Debug.Log("FriendEntryResponseCode:" + responseCode);
		
		// Matching is by substring in this order, so "HTTP/1.1 405 Method Not Allowed" matches no
		// earlier check and shows the NG-word message. Any unmatched code falls through to the
		// generic network error.
		if (responseCode.Contains("400"))
		{
			Popup.PopupMessageBox("システムエラーです。", null);
		}
		else if ((responseCode.Contains("401")) || (responseCode.Contains("No authentication challenges found")))
		{
			// A 401, or that authentication message text, shows the data-transferred notice with
			// Util.GoFirstScene as the popup's callback.
			Popup.PopupMessageBox("データは引継がれました。", Util.GoFirstScene);
		}
		else if (responseCode.Contains("404"))
		{
			Popup.PopupMessageBox("通信エラーが発生しました。" + Environment.NewLine + 
			                      "通信環境の良いところで再度アクセスしてください。", null);
		}
		else if (responseCode.Contains("405"))
		{
			Popup.PopupMessageBox("NGワードです。", null);
		}
		else if (responseCode.Contains("406"))
		{
			Popup.PopupMessageBox("データがありません。", null);
		}
		else
		{
			Popup.PopupMessageBox("通信エラーが発生しました。" + Environment.NewLine + 
			                      "通信環境の良いところで再度アクセスしてください。", null);
		}
	}

	/// <summary>
	/// In edit mode FriendSearch is inactive, and GameObject.Find returns null for inactive
	/// objects, so the resulting exception is swallowed and IDButton is left unchanged.
	/// </summary>
	public void OnChangeID()
	{
		try {
			string inputStr = GameObject.Find("FriendSearch").GetComponent<InputField>().text;
			
			if (string.IsNullOrEmpty(inputStr)) {
				GameObject.Find("IDButton").GetComponent<Image>().sprite = BUTTON_IMAGE[1];
				GameObject.Find("IDButton").GetComponent<Button>().interactable = false;
				GameObject.Find("IDButton").transform.FindChild("Text").GetComponent<Text>().color = Color.white;
			}
			else {
				GameObject.Find("IDButton").GetComponent<Image>().sprite = BUTTON_IMAGE[0];
				GameObject.Find("IDButton").GetComponent<Button>().interactable = true;
				GameObject.Find("IDButton").transform.FindChild("Text").GetComponent<Text>().color = Color.black;
			}
		}
		catch (Exception) {
		}
	}

	/// <summary>
	/// The name text is passed through Util.CheckInputString and written back before NameButton is
	/// enabled or disabled. There is no try here, so InputField and NameButton must be active.
	/// </summary>
	public void OnChangeName()
	{
		GameObject obj = GameObject.Find("InputField");
		string inputStr = obj.GetComponent<InputField>().text;
		inputStr = Util.CheckInputString(inputStr);
		obj.GetComponent<InputField>().text = inputStr;
		
		// This local shadows the nameStr field, so the keyboard-mirrored field is not touched
		// here.
		string nameStr = inputStr;
		if (string.IsNullOrEmpty(nameStr)) {
			GameObject.Find("NameButton").GetComponent<Image>().sprite = BUTTON_IMAGE[1];
			GameObject.Find("NameButton").GetComponent<Button>().interactable = false;
			GameObject.Find("NameButton").transform.FindChild("Text").GetComponent<Text>().color = Color.white;
		}
		else {
			GameObject.Find("NameButton").GetComponent<Image>().sprite = BUTTON_IMAGE[0];
			GameObject.Find("NameButton").GetComponent<Button>().interactable = true;
			GameObject.Find("NameButton").transform.FindChild("Text").GetComponent<Text>().color = Color.black;
		}
	}
	
	/// <summary>
	/// A missing file or a read error yields an empty list, so both duplicate checks pass. A
	/// readable file must hold a top-level object with a friend_list array.
	/// </summary>
	private List<object> LoadFriendList()
	{
		string path = Application.persistentDataPath + "/" + "FriendData.json";
		if (!File.Exists(path)) {
			return new List<object>();
		}
		
		string json = string.Empty;
		try {
			using (StreamReader sr = new StreamReader(path, Encoding.UTF8)) {
				json = sr.ReadToEnd();
			}
		}
		catch (Exception) {
			Debug.Log("friendList失敗");
			Popup.PopupMessageBox("フレンドファイルの読み込みに失敗しました。", null);
			return new List<object>();
		}
		
		var hashtable = MiniJSON.Json.Deserialize(json) as Dictionary<String, object>;

		return hashtable["friend_list"] as List<object>;
	}

	/// <summary>
	/// With a previous scene set, memberIndex and prevScene are forwarded to Friend and then reset.
	/// Both branches go to FriendList.
	/// </summary>
	public void OnClickReturn()
	{
		if (string.IsNullOrEmpty(prevScene))
		{
			Shutter.BackPrevScene("FriendList");
		}
		else
		{
			Friend.MemberIndex = memberIndex;
			Friend.PrevScene = prevScene;

			memberIndex = -1;
			prevScene = string.Empty;
			Shutter.BackPrevScene("FriendList");
		}
	}
	
	/// <summary>
	/// Each frame while a keyboard is open and shown, its filtered text overwrites the field and
	/// the matching button is toggled. The ID field also moves its caret to the end.
	/// </summary>
	private void Update()
	{
		if (idKeyboard != null && TouchScreenKeyboard.visible) {
			GameObject.Find("FriendSearch").GetComponent<InputField>().text = idStr;
			GameObject.Find("FriendSearch").GetComponent<InputField>().MoveTextEnd(true);

			if (string.IsNullOrEmpty(GameObject.Find("FriendSearch").GetComponent<InputField>().text)) {
				GameObject.Find("IDButton").GetComponent<Image>().sprite = BUTTON_IMAGE[1];
				GameObject.Find("IDButton").GetComponent<Button>().interactable = false;
				GameObject.Find("IDButton").transform.FindChild("Text").GetComponent<Text>().color = Color.white;
			}
			else {
				GameObject.Find("IDButton").GetComponent<Image>().sprite = BUTTON_IMAGE[0];
				GameObject.Find("IDButton").GetComponent<Button>().interactable = true;
				GameObject.Find("IDButton").transform.FindChild("Text").GetComponent<Text>().color = Color.black;
			}
		}
		
		if (nameKeyboard != null && TouchScreenKeyboard.visible) {
			GameObject.Find("InputField").GetComponent<InputField>().text = nameStr;
			
			if (string.IsNullOrEmpty(GameObject.Find("InputField").GetComponent<InputField>().text)) {
				GameObject.Find("NameButton").GetComponent<Image>().sprite = BUTTON_IMAGE[1];
				GameObject.Find("NameButton").GetComponent<Button>().interactable = false;
				GameObject.Find("NameButton").transform.FindChild("Text").GetComponent<Text>().color = Color.white;
			}
			else {
				GameObject.Find("NameButton").GetComponent<Image>().sprite = BUTTON_IMAGE[0];
				GameObject.Find("NameButton").GetComponent<Button>().interactable = true;
				GameObject.Find("NameButton").transform.FindChild("Text").GetComponent<Text>().color = Color.black;
			}
		}
	}
	
	/// <summary>
	/// Opens a number-pad keyboard preloaded with the current field text, and drops any name
	/// keyboard so only this one gets mirrored.
	/// </summary>
	public void OnClickIDInput() {
		nameKeyboard = null;
		idKeyboard = TouchScreenKeyboard.Open (
			GameObject.Find("FriendSearch").GetComponent<InputField>().text,
			TouchScreenKeyboardType.NumberPad);
	}
	
	public void OnClickInput() {
		idKeyboard = null;
		nameKeyboard = TouchScreenKeyboard.Open (GameObject.Find("InputField").GetComponent<InputField>().text);
	}
	
	/// <summary>
	/// Filtering runs only when the keyboard text differs from the field. Input is passed through
	/// Util.CheckInputString and cut to 9 characters for IDs and 10 for names, so typing
	/// "1234567890" leaves "123456789".
	/// </summary>
	void OnGUI() {
		if (idKeyboard != null) {
			idStr = idKeyboard.text;

			if ((!idKeyboard.done) && (TouchScreenKeyboard.visible)) {
				InputField inputText = GameObject.Find("FriendSearch").GetComponent<InputField>();

				if (inputText.text != idStr)
				{
					idStr = Util.CheckInputString(idStr);

					if (idStr.Length > 9) {
						idStr = idStr.Substring(0, 9);
					}

					// The keyboard is written back only when filtering changed the text.
					if (idStr != idKeyboard.text) {
						idKeyboard.text = idStr;
					}
				}
			}
			else if (idKeyboard.done) {
				// A keyboard that is merely hidden keeps its reference, and only done releases it.
				idKeyboard = null;
			}
		}
		
		if (nameKeyboard != null) {
			nameStr = nameKeyboard.text;
			
			if ((!nameKeyboard.done) && (TouchScreenKeyboard.visible)) {
				InputField inputText = GameObject.Find("InputField").GetComponent<InputField>();

				if (inputText.text != nameStr)
				{
					nameStr = Util.CheckInputString(nameStr);

					if (nameStr.Length > 10) {
						nameStr = nameStr.Substring(0, 10);
					}
					
					if (nameStr != nameKeyboard.text) {
						nameKeyboard.text = nameStr;
					}
				}
			}
			else if (nameKeyboard.done) {
				nameKeyboard = null;
			}
		}
	}
}
