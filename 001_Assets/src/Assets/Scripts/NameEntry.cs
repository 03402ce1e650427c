/*
 * Runs the new-user registration screen: it collects a name and nickname, filters what the touch
 * keyboard types, and posts the profile with the device ID. On success it stores the returned
 * member data and reports an MD5 hash of the player ID through TSPAdPlugin. It then goes to the
 * Top scene, or for non-billing users it initialises GoogleIAB first. The billing handlers query
 * the monthly product, post any restore receipt and set the paid flag from regist_type. Update and
 * OnGUI share nameStr and nickStr to keep each input field in step with its open keyboard.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using UnityEngine.UI;
using System.Text.RegularExpressions;
using System.Text;
using MiniJSON;

public class NameEntry : MonoBehaviour
{
	private const string DEFAULT_NAME = "No Name";

	private TouchScreenKeyboard nameKeyboard;
	private TouchScreenKeyboard nickKeyboard;
	/// <summary>
	/// Kept from the request until InputProfileSuccess, so the device ID that gets saved is the one
	/// that was sent.
	/// </summary>
	private string sendDeviceID = string.Empty;

	/// <summary>
	/// Holds the latest keyboard text. OnGUI writes it, and Update copies it into the field while
	/// the keyboard is visible.
	/// </summary>
	private string nameStr = string.Empty;
	private string nickStr = string.Empty;

	// Use this for initialization
	void Start ()
	{
		GameObject.Find("IAB").SendMessage("GetNameEntry");

		Debug.Log("NameEntry Start");
		GoogleAnalytics.PageTracking(this, "名前入力");

		nameStr = string.Empty;
		nickStr = string.Empty;

		GameObject.Find ("Name_TextFrameWhite").transform.FindChild ("NameInputField").GetComponent<InputField> ().text = string.Empty;
		GameObject.Find ("Nickname_TextFrameWhite").transform.FindChild ("NickNameInputField").GetComponent<InputField> ().text = string.Empty;

		Debug.Log("NameEntry Start End");
	}

	public void OnClickUserPolicy()
	{
		GoogleAnalytics.EventTracking(this, "ボタン", "利用規約");
		Application.OpenURL(SupportData.TermsofserviceURL);
	}

	public void OnClickRegist()
	{
		string inputName = GameObject.Find("NameInputField").GetComponent<InputField>().text;
		string inputNick = GameObject.Find("NickNameInputField").GetComponent<InputField>().text;
		// The pattern matches any character that is neither whitespace nor the ideographic space,
		// so a name needs at least one other character. An empty name gets the enter-a-name
		// message, and a name of only spaces gets the blank-name message.
		if (!string.IsNullOrEmpty(inputName) && Regex.IsMatch(inputName, @"[^\s　]"))
		{
			if (string.IsNullOrEmpty(inputNick) || !Regex.IsMatch(inputNick, @"[^\s　]"))
			{
				// The field is updated as well because InputProfileSuccess reads the nickname back
				// from the field.
				inputNick = DEFAULT_NAME;
				GameObject.Find ("Nickname_TextFrameWhite").transform.FindChild ("NickNameInputField").GetComponent<InputField> ().text = DEFAULT_NAME;
			}

			Popup.StartIndicator();

			sendDeviceID = Util.GetDeviceID();

			IDictionary sendData = new Hashtable()
			{
				{ "score_card_nm", inputName},
				{ "ranking_nm", inputNick},
				{ "device_type", Util.GetDeviceType().ToString()},			// 機種 & OSフラグ
				{ "device_id", sendDeviceID},													// デバイスのユニークID
			};

			// The callbacks are passed in this order: maintenance, network unavailable, timeout,
			// success, failure.
			API.InputProfile(this, sendData, InputProfileMaintenance, InputProfileNetworkDisable,
			                                 InputProfileTimeout, InputProfileSuccess, InputProfileFail);

			GoogleAnalytics.EventTracking(this, "ボタン", "新規登録");
		}
		else
		{
			if (string.IsNullOrEmpty(inputName))
			{
				Popup.PopupMessageBox("名前を入力してください。");
			}
			else
			{
				Popup.PopupMessageBox("名前に空白文字だけを登録することはできません");
			}
		}
	}

	public void OnClickReturn()
	{
		Shutter.BackPrevScene("FirstScene");
	}

	// ユーザー情報の入力が成功した時の処理
	private void InputProfileSuccess(WWW www)
	{
		//レスポンスデータの取得
		var dict = Json.Deserialize(www.text) as Dictionary<string, object>;
		
		foreach(var key in dict.Keys) 
		{
			Debug.Log ( key + " -> " + dict[key]);
		}

		if(!dict.ContainsKey("result"))
		{
			Debug.LogError("InputProfileのレスポンスデータにresult無いけどどうなってんの？");
			Popup.StopIndicator ();
			return;
		}
			
		// The result is parsed from its text, so a string or a number is accepted. A value that
		// does not parse as an int stops the indicator and ends the handler.
		int res = -1;
		if(!int.TryParse(dict["result"].ToString(), out res))
		{
			Debug.LogError("InputProfileのレスポンスデータ変換失敗！[" + dict["result"] + "]");
			Popup.StopIndicator ();
			return;
		}
		
		switch(res)
		{
		// The device ID is saved only once the server reports result 0.
		case 0:
			//------------------------------
			//リザルト０（処理成功)
			//------------------------------
			
			// 入力に成功したらデバイスのユニークIDを保存して
			Util.SetDeviceID(sendDeviceID);

			// レスポンスデータの中から会員番号を登録
			int ownerRes = OwnerData.SetMemberID(dict["mem_no"].ToString());
				
			OwnerData.OpenMemberID = dict["player_id"].ToString();
			OwnerData.SucceedID = dict["succeed_no"].ToString();
				
			OwnerData.Name = GameObject.Find ("Name_TextFrameWhite").transform.FindChild ("NameInputField").GetComponent<InputField> ().text;
			OwnerData.NickName = GameObject.Find ("Nickname_TextFrameWhite").transform.FindChild ("NickNameInputField").GetComponent<InputField> ().text;
				
			// The player ID is hashed as UTF-8 with MD5, and each byte is written as two lowercase
			// hex digits, giving a 32-character string.
			byte[] bs = System.Text.Encoding.UTF8.GetBytes(OwnerData.OpenMemberID);
			
			MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
			byte[] md5DerivedBytes = md5.ComputeHash(bs);
			md5.Clear();

			StringBuilder strBuilder = new StringBuilder();
			foreach (byte n in md5DerivedBytes)
			{
			    strBuilder.Append(n.ToString("x2"));
			}
				
			string md5Str = strBuilder.ToString();
				
			TSPAdPlugin.doEvent("YOUR_TSP_APP_KEY", "YOUR_TSP_EVENT_KEY", "member",md5Str);
				
			// A non-zero SetMemberID return means the member ID was not stored. The message shows
			// its negation, so -2 appears as [2], and GoTopScene runs once the box is closed.
			if(ownerRes != 0)
			{
				// 書き込みに失敗していたら
				Popup.PopupMessageBox("プレイヤー情報の保存に失敗しました。" + Environment.NewLine + 
				                      "エラーコード[" + (-ownerRes) + "]",
				                      GoTopScene);
			}
			else if(OwnerData.NonBillingFlg)
			{
				// No scene change happens here; it is left to the billing handlers below.
				GoogleIAB.init(MemberEntry.androidPublicKey);
			}
			else
			{
				// トップ画面へ
				Shutter.GoNextScene("Top");
			}
			break;
				
		// For -1, 400 and 405 the server's own message field is shown and the user stays on this
		// screen.
		case -1:
		case 400:
		case 405:
			// 新規登録時のエラー
			Popup.PopupMessageBox(dict["message"].ToString());
			break;
				
		default:
			Popup.PopupMessageBox("不明なエラーが発生しました。");
			Debug.LogError("InputProfile:result -> " + dict["result"].ToString());
			break;
		}
	}

	/// <summary>
	/// Passed as the message-box callback; it applies the same routing as the end of the success
	/// branch.
	/// </summary>
	private void GoTopScene()
	{
		Popup.StartIndicator();

		if (OwnerData.NonBillingFlg)
		{
			GoogleIAB.init(MemberEntry.androidPublicKey);
		}
		else
		{
			// トップ画面へ
			Shutter.GoNextScene("Top");
		}
	}
	
	// ユーザー情報の入力が失敗した時の処理
	private void InputProfileFail(WWW www)
	{
		string statusCode = string.Empty;
		try
		{
			if(www.responseHeaders.ContainsKey("STATUS"))
			{
				statusCode = www.responseHeaders["STATUS"];
			}
			else
			{
				statusCode = www.responseHeaders["NULL"];
			}
		}
		catch(Exception)
		{
			statusCode = www.error;
		}
		Debug.Log("NameEntryResponseCode:" + statusCode);
		
		// The checks run in order and use substring matches, so the first code found wins. For
		// example, "HTTP/1.1 404 Not Found" gets the communication-error message.
		if(statusCode.Contains("400"))
		{
			Popup.PopupMessageBox("システムエラーです。");
		}
		else if(statusCode.Contains("401") ||
		        statusCode.Contains("No authentication challenges found"))
		{
			// A 401, or the no-authentication-challenges text, is reported as data already carried
			// over and returns to the first scene.
			Popup.PopupMessageBox("データは引継がれました。", Util.GoFirstScene);
		}
		else if(statusCode.Contains("404"))
		{
			Popup.PopupMessageBox("通信エラーが発生しました。" + Environment.NewLine +
			                      "通信環境の良いところで再度アクセスしてください。");
		}
		else if(statusCode.Contains("405"))
		{
			Popup.PopupMessageBox("NGワードです。");
		}
		else if(statusCode.Contains("406"))
		{
			Popup.PopupMessageBox("データがありません。");
		}
		else
		{
			Popup.PopupMessageBox("通信エラーが発生しました。" + Environment.NewLine +
				                "通信環境の良いところで再度アクセスしてください。");
		}
	}
	
	// ユーザー情報の入力確認がメンテナンスだった時
	private void InputProfileMaintenance()
	{
		Popup.PopupMessageBox("ただいまサーバーメンテナンス中です。" + Environment.NewLine + 
			                "ご不便をおかけいたしますが再開までもうしばらくお待ちください。");
	}

	// ユーザー情報の入力確認が通信不可能だった時
	private void InputProfileNetworkDisable()
	{
		Popup.PopupMessageBox("通信エラーが発生しました。" + Environment.NewLine +
			                  "通信環境の良いところで再度アクセスしてください。");
	}

	// ユーザー情報の入力確認がタイムアウトした時
	private void InputProfileTimeout()
	{
		Popup.PopupMessageBox("タイムアウトエラーが発生しました。" + Environment.NewLine +
			                  "通信環境の良いところで再度アクセスしてください。");
	}

    /// <summary>
    /// Runs Util.CheckInputString over the finished text and writes the result back into the field.
    /// </summary>
    public void OnEndInputName()
    {
		//　名前の入力欄を編集
		GameObject nameObject = GameObject.Find("NameInputField");
		string inputName = nameObject.GetComponent<InputField>().text;
		inputName = Util.CheckInputString(inputName);
		nameObject.GetComponent<InputField>().text = inputName;
    }

    public void OnEndInputNickName()
    {
		//　あだ名の入力欄を編集
		GameObject nickObject = GameObject.Find("NickNameInputField");
		string inputNick = nickObject.GetComponent<InputField>().text;
		inputNick = Util.CheckInputString(inputNick);
		nickObject.GetComponent<InputField>().text = inputNick;
    }

	/// <summary>
	/// Opening one keyboard clears the other reference, so Update and OnGUI mirror only one field
	/// at a time.
	/// </summary>
	public void OnClickNameInputButton()
	{
		nickKeyboard = null;
		this.nameKeyboard = TouchScreenKeyboard.Open(GameObject.Find ("NameInputField").GetComponent<InputField> ().text);
	}

	public void OnClickNickNameInputButton()
	{
		this.nameKeyboard = null;
		this.nickKeyboard = TouchScreenKeyboard.Open(GameObject.Find ("NickNameInputField").GetComponent<InputField> ().text);
	}

	void Update()
	{
		if(nameKeyboard != null)
		{
			// While the keyboard is up, the field is overwritten every frame with the filtered
			// text and the caret is kept at the end.
			if (TouchScreenKeyboard.visible == true)
			{
				GameObject.Find ("NameInputField").GetComponent<InputField> ().text = nameStr;
				GameObject.Find ("NameInputField").GetComponent<InputField> ().MoveTextEnd (true);
			}
		}

		if(nickKeyboard != null)
		{
			if (TouchScreenKeyboard.visible == true)
			{
				GameObject.Find ("NickNameInputField").GetComponent<InputField> ().text = nickStr;
				GameObject.Find ("NickNameInputField").GetComponent<InputField> ().MoveTextEnd (true);
			}
		}
	}

	void OnGUI()
	{
		if(nameKeyboard != null)
		{
			nameStr = nameKeyboard.text;

			if(!nameKeyboard.done)
			{
				if(TouchScreenKeyboard.visible)
				{
					// Filtering runs only when the keyboard text differs from the field, which
					// Update keeps equal to nameStr, so it acts on newly typed text.
					if(GameObject.Find ("NameInputField").GetComponent<InputField> ().text != nameStr)
					{
						nameStr = Util.CheckInputString(nameStr);
						// Text is capped at 10 characters, so a 12-character entry keeps its first
						// 10.
						if(nameStr.Length > 10)
						{
							nameStr = nameStr.Substring(0, 10);
						}

						// The keyboard text is written back only when filtering changed something.
						if(nameStr != nameKeyboard.text)
						{
							nameKeyboard.text = nameStr;
						}
					}
				}
			}

			if(nameKeyboard.done == true)
			{
				// Once the keyboard is done, the reference is dropped so Update and OnGUI stop
				// touching the field.
				nameKeyboard = null;
			}
		}

		if(nickKeyboard != null)
		{
			nickStr = nickKeyboard.text;

			if(!nickKeyboard.done)
			{
				if(TouchScreenKeyboard.visible)
				{
					// Applies the same filtering and 10-character cap as the name keyboard.
					if(GameObject.Find ("NickNameInputField").GetComponent<InputField> ().text != nickStr)
					{
						nickStr = Util.CheckInputString(nickStr);
						if(nickStr.Length > 10)
						{
							nickStr = nickStr.Substring(0, 10);
						}

						if(nickStr != nickKeyboard.text)
						{
							nickKeyboard.text = nickStr;
						}
					}
				}
			}

			if(nickKeyboard.done == true)
			{
				nickKeyboard = null;
			}
		}
	}

	//比較移行成功時
	void billingSupportEvent () {
		// Asks GoogleIAB for the inventory of the monthly product only.
		string[] pro = new string[]{MemberEntry.androidMonthlyProductID};
		GoogleIAB.queryInventory(pro);
	}

	//比較移行失敗時
	void billingNotSupportEvent () {
		Debug.Log("購入が許可されていない");
		// トップ画面へ
		Shutter.GoNextScene("Top");
	}

	//レシートなし
	private void NoReceipt()
	{
		Debug.Log("リストアレシートなし");
		// トップ画面へ
		Shutter.GoNextScene("Top");
	}

	//レシートあり
	private void GetReceipt(string purchaseData)
	{
		Debug.Log("リストアレシートあり");
		// レシートがあった場合の処理
		string[] pastPurchaseData = purchaseData.Split("|".ToCharArray());
		string receipt = pastPurchaseData[0];
		string signature = pastPurchaseData[1];
		byte[] bytesb = System.Text.Encoding.UTF8.GetBytes(receipt);
		string encodeReceipt = System.Convert.ToBase64String(bytesb);
		
		//プロダクトコード使用しない
		int pcode = 2;
		
		//ステータス保存
		Util.SetNowPaidStatus(pcode, DateTime.Now.ToString(),DateTime.Now.AddMonths(1).ToString());
		
		// The paid status is already saved locally before this request, with product code 2 and an
		// end one month after the start.
		IDictionary sendData = new Hashtable()
		{
			{ "mem_no", OwnerData.MemberID},                // メンバーID
			{ "device_id", Util.GetDeviceID()},             // デバイス一意識別ID
			{ "product_code", "monthly"},  //プロダクトコード
			{ "purchaseData", encodeReceipt},					//レシートベースコード化
			{ "signature", signature},							//シグネチャー
		};
	
		// Network, timeout and HTTP failures all lead to the Top scene; maintenance shows a
		// message and then quits.
		API.AndroidPurchaseJson(this, sendData, MaintenanceDelegate, NetworkDisableDelegate,
		                                        TimeoutDelegate, ReceiptSuccess, Fail);
	}

	//レシート送信成功
	private void ReceiptSuccess(WWW www)
	{
		var dict = Json.Deserialize(www.text) as Dictionary<string, object>;
		
		foreach(var key in dict.Keys)
		{
			try
			{
				Debug.Log ("[Receipt] " + key + " -> " + dict[key].ToString ());
			}
			catch(System.NullReferenceException)
			{
				Debug.Log("[Receipt] " + key + " -> null");
			}
		}
		
		if(!dict.ContainsKey("result"))
		{
			Debug.LogError("Receiptでresultが返ってないよ！");
			Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。" + Environment.NewLine + 
			                      "何度も続くようであれば開発元に連絡してください。");
			return;
		}
		
		int res = -1;
		if(!int.TryParse(dict["result"].ToString(), out res))
		{
			Debug.LogError("Receiptでresultの変換に失敗したよ！[" + dict["result"] + "]");
			Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。" + Environment.NewLine + 
			                      "何度も続くようであれば開発元に連絡してください。");
			return;
		}
		
		// Only negative results are errors here; 0 and positive values go on to read mem_data.
		if(res < 0)
		{
			// システムエラー
			Popup.PopupMessageBox("システムエラーです。");
			return;
		}

		Dictionary<string, object> data3 = dict["mem_data"] as Dictionary<string, object>;
		
		OwnerData.RegistType = int.Parse(data3["regist_type"].ToString());
		if(OwnerData.RegistType < 0 || OwnerData.RegistType > 3)
		{
			Debug.LogError("DataSuccessionでregist_typeが範囲外！[" + OwnerData.RegistType + "]");
			Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。");
			return;
		}
		
		int retC = 0;					// 有料フラグ用比較変数
		
		// 有料課金フラグの立ち上がりを解析
		retC = OwnerData.RegistType & 2;
		
		
		// Bit value 2 of regist_type is the paid flag: types 2 and 3 are paid, while 0 and 1 are
		// free.
		if(retC == 0)	// 無料モード
		{
			OwnerData.NonBillingFlg = true;
		}
		else							// 有料モード
		{
			OwnerData.NonBillingFlg = false;
		}
		
		OwnerData.RegistStartDate = data3["regist_start_date"].ToString();
		OwnerData.RegistEndDate = data3["regist_end_date"].ToString();
		
		// トップ画面へ
		Shutter.GoNextScene("Top");
	}

	/// <summary>
	/// Application.Quit runs when the maintenance message is closed.
	/// </summary>
	private void MaintenanceDelegate()
	{
		Popup.PopupMessageBox("ただいまサーバーメンテナンス中です。" + Environment.NewLine + 
			                  "ご不便をおかけいたしますが再開までもうしばらくお待ちください。",
			                  Application.Quit);
		return;
	}

	// 通信が不可能だった時
	private void NetworkDisableDelegate()
	{
		// トップ画面へ
		Shutter.GoNextScene("Top");
		return;
	}

	private void TimeoutDelegate()
	{
		// トップ画面へ
		Shutter.GoNextScene("Top");
		return;
	}

	private void Fail(WWW www)
	{
		// トップ画面へ
		Shutter.GoNextScene("Top");
		return;
	}
}
