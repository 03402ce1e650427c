/*
 * Sets the password used to carry this account's data to another device. OnClickEnter checks the
 * two entries and sends member number, device ID and password to the server. Its callbacks show
 * popups, and a success sends the user back to Setting. While a touch keyboard is open, OnGUI
 * strips its text to ASCII letters and digits and caps it at 12 characters, and Update copies that
 * filtered text into the matching field. Opening one keyboard drops the reference to the other, so
 * at most one is tracked.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;

using MiniJSON;

/// <summary>
/// 引継ぎ設定
/// </summary>
public class SuccessionPassword : MonoBehaviour {

    /// <summary>
    /// Static so a scene can set it before this screen loads; OnClickReturn uses it once and then
    /// clears it.
    /// </summary>
    private static string strPrevScene = string.Empty;

    public static string PrevScene { set { strPrevScene = value; } }

    /// <summary>
    /// Set by OnClickPass or OnClickRePass and set back to null by OnGUI once the keyboard reports
    /// done.
    /// </summary>
    private TouchScreenKeyboard passKeyboard = null;
	private TouchScreenKeyboard rePassKeyboard = null;
	/// <summary>
	/// Filtered text written by OnGUI and copied into the fields by Update.
	/// </summary>
	private String passStr = string.Empty;
	private String rePassStr = string.Empty;

	// Use this for initialization
	void Start () {
		//InfoMessageText
		GameObject.Find( "InfoMessageText" ).GetComponent<UnityEngine.UI.Text>().text = "引継ぎIDとパスワードは、他の端末にデータを引継ぐ際に必要となります。" + Environment.NewLine +
																				"パスワードは設定から30日間は有効です。第三者に教えたり公開しないで下さい。" + Environment.NewLine +
																				"iPhoneとAndroidなど異なるOS間の引継ぎでは、有料会員の情報が引継がれません。" + Environment.NewLine +
																				"また、購入情報はGoogleアカウントをもとに復元されます。";

		//アナリティクスの送信
		GoogleAnalytics.PageTracking(this, "引継ぎ設定");

		//IDTextに記録されたIDを設定する
		GameObject.Find("IDText").GetComponent<UnityEngine.UI.Text>().text = OwnerData.SucceedID;

		//パスワード入力欄をリセット
		GameObject.Find("PassInputField").GetComponent<UnityEngine.UI.InputField>().text =	string.Empty;
		GameObject.Find("RePassInputField").GetComponent<UnityEngine.UI.InputField>().text = string.Empty;
	}

	public void OnClickEnter() {
		//入力されたパスワード取得
		string	strPass		= GameObject.Find("PassInputField").GetComponent<UnityEngine.UI.InputField>().text;
		string	strRePass	= GameObject.Find("RePassInputField").GetComponent<UnityEngine.UI.InputField>().text;

		//どちらかが未入力の場合
		if(strPass.Length==0 || strRePass.Length==0) {
			//未入力エラーメッセージ
			Popup.PopupMessageBox("パスワードが入力されていません。", null);
			return;
		}

		//どちらかが8文字未満の場合
		if(strPass.Length < 8  || strRePass.Length < 8) {
			//文字数エラーメッセージ
			Popup.PopupMessageBox("パスワードの文字が少なすぎます。", null);
			return;
		}

		//入力されたパスワードが一致しない場合
		if(strPass != strRePass) {
			//文字が一致しなかったエラーメッセージ
			Popup.PopupMessageBox("パスワードの文字が一致しません。" + Environment.NewLine + "パスワードを確認の上もう一度お試しください。", null);

			return;
		}

		Popup.StartIndicator();

		var hParameter = new Hashtable() {
			{"mem_no", OwnerData.MemberID},
			{"device_id", Util.GetDeviceID()},
			{"succeed_pw", strPass},
		};

		//パスワードをDBに登録する
		API.SetSucceedPw(this, hParameter,
			()=>{
				SetSucceedPwMaintenance();
			},
			()=>{
				SetSucceedPwNetworkDisable();
			},
			()=>{
				SetSucceedPwTimeout();
			},
			(www)=>{
				SetSucceedPwSuccess(www);
			},
			(www)=>{
				SetSucceedPwFail(www);
			}
		);
	}

	private void SetSucceedPwMaintenance() {
		//通信処理に失敗
		Popup.PopupMessageBox("ただいまサーバーメンテナンス中です。" + System.Environment.NewLine +
							"ご不便をおかけいたしますが再開までもうしばらくお待ちください。", null );
	}

	private void SetSucceedPwNetworkDisable() {
		//通信処理に失敗
		Popup.PopupMessageBox("通信エラーが発生しました。" + System.Environment.NewLine +
							"通信環境の良いところで再度アクセスしてください。", null );
	}

	private void SetSucceedPwTimeout() {
		//通信処理に失敗
		Popup.PopupMessageBox("タイムアウトエラーが発生しました。" + System.Environment.NewLine +
							"通信環境の良いところで再度アクセスしてください。", null );
	}

	private void SetSucceedPwSuccess(WWW www) {
		//JSONをパースする
		Dictionary<string, object> dict = Json.Deserialize( www.text ) as Dictionary<string, object>;

		//デバッグ用　取得内容の確認
		foreach ( string key in dict.Keys ) {
			Debug.Log( "[DataSuccession] " + key + " -> " + dict[ key ] );
		}

		if( !dict.ContainsKey( "result" ) ) {
			Debug.LogError( "DataSuccessionでresultが返ってないよ！" );
			Popup.PopupMessageBox( "サーバーから正しく値を取得できませんでした。" + System.Environment.NewLine +
								"何度も続くようであれば開発元に連絡してください。", null );
			return;
		}

		int	result = -1;
		if( !int.TryParse( dict["result"].ToString(), out result ) ) {
			Debug.LogError( "DataSuccessionでresultの変換に失敗したよ！[" + dict["result"] + "]" );
			Popup.PopupMessageBox( "サーバーから正しく値を取得できませんでした。" + System.Environment.NewLine +
								"何度も続くようであれば開発元に連絡してください。", null );
			return;
		}

		// Unlike the support inquiry, a nonzero result shows the server's own "message" text.
		if( result != 0 ) {
			Debug.LogError( "DataSuccessionでresultが0じゃなかったよ！[" + dict["result"] + "]" );
			Popup.PopupMessageBox( dict["message"].ToString(), null );
			return;
		}

		// Shows the server's pw_limit expiry; Complete runs when the popup closes.
		Popup.PopupMessageBox("引継ぎパスワードを設定しました。" + System.Environment.NewLine + "期限は"+dict["pw_limit"]+"までとなります。" + System.Environment.NewLine + "移行先の端末でIDとパスワードを入力してください。", Complete );
	}

	private void Complete() {
		//設定画面に戻る
		Shutter.BackPrevScene( "Setting" );
	}

	/// <summary>
	/// Maps failure status text to popups with the same substring order and messages as
	/// Support.Fail.
	/// </summary>
	private void SetSucceedPwFail(WWW www) {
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

		Debug.Log("DataSuccessionResponseCode:"+err);
		if(err.Contains("400")) {
			Popup.PopupMessageBox("システムエラーです。", null );
			return;
		}

		if(err.Contains("401") || err.Contains("No authentication challenges found")) {
			Popup.PopupMessageBox("データは引継がれました。", Util.GoFirstScene );
			return;
		}

		if(err.Contains("404")) {
			Popup.PopupMessageBox("通信エラーが発生しました。" + System.Environment.NewLine +
								"通信環境の良いところで再度アクセスしてください。", null );
			return;
		}

		if(err.Contains("405")) {
			Popup.PopupMessageBox("NGワードです。", null );
			return;
		}

		if(err.Contains("406")) {
			Popup.PopupMessageBox("データがありません。", null );
			return;
		}

		Popup.PopupMessageBox("通信エラーが発生しました。" + System.Environment.NewLine +
							"通信環境の良いところで再度アクセスしてください。", null );
	}

	public void OnClickReturn() {
		// No caller set a scene, so this falls back to Setting.
		if( string.IsNullOrEmpty( strPrevScene ) ) {
			//設定画面に戻る
			Shutter.BackPrevScene( "Setting" );
		}
		else {
			Shutter.BackPrevScene( strPrevScene );
			// Cleared so the next visit falls back to Setting unless a caller sets it again.
			strPrevScene = string.Empty;
		}
	}

	//************************************************************
	//パスワード入力用の処理
	//************************************************************
	public void OnClickPass() {
		// Drops the other keyboard reference so OnGUI and Update only drive this field.
		rePassKeyboard = null;
		// モードをURLにしてキーボードを出す
		const TouchScreenKeyboardType type = TouchScreenKeyboardType.URL;
		passKeyboard = TouchScreenKeyboard.Open(GameObject.Find("PassInputField").GetComponent<UnityEngine.UI.InputField>().text, type );
	}

	public void OnClickRePass() {
		passKeyboard = null;
		// モードをURLにしてキーボードを出す
		const TouchScreenKeyboardType type = TouchScreenKeyboardType.URL;
		rePassKeyboard = TouchScreenKeyboard.Open(GameObject.Find("RePassInputField").GetComponent<UnityEngine.UI.InputField>().text, type );
	}

	void OnGUI() {
		//キーボードがひらいた時
		if ( passKeyboard != null ) {

			//Inputの中身が変更されている時
			passStr = passKeyboard.text;
			// Filters only while the keyboard is open and its text differs from the field. For
			// example, "ab-c 1234567890xyz" becomes "abc1234567890xyz" (16 characters) and then
			// "abc123456789".
			if ( !passKeyboard.done && GameObject.Find("PassInputField").GetComponent<UnityEngine.UI.InputField>().text != passStr ) {
				//半角英数字以外を取る
				passStr = System.Text.RegularExpressions.Regex.Replace( passStr, @"[^a-zA-Z0-9]", "");
				if( passStr.Length > 12 ) {
					passStr = passStr.Substring( 0, 12 );
				}
				// Writes back only when filtering actually changed something.
				if( passStr != passKeyboard.text ) {
					passKeyboard.text = passStr;
				}
			}

			//キーボードが閉じた時
			if ( passKeyboard.done ) {
				// Once done, the reference is cleared so neither OnGUI nor Update touches this
				// field again.
				passKeyboard = null;
			}
		}

		if ( rePassKeyboard != null ) {

			//Inputの中身が変更されている時
			rePassStr = rePassKeyboard.text;
			if ( !rePassKeyboard.done && GameObject.Find("RePassInputField").GetComponent<UnityEngine.UI.InputField>().text != rePassStr ) {
				//半角英数字以外を取る
				rePassStr = System.Text.RegularExpressions.Regex.Replace( rePassStr, @"[^a-zA-Z0-9]", "");
				if( rePassStr.Length > 12 ) {
					rePassStr = rePassStr.Substring( 0, 12 );
				}
				if( rePassStr != rePassKeyboard.text ) {
					rePassKeyboard.text = rePassStr;
				}
			}

			//キーボードが閉じた時
			if ( rePassKeyboard.done ) {
				rePassKeyboard = null;
			}
		}

	}

	void Update() {
		// Each frame while the keyboard is visible, this copies the filtered text into the field
		// and moves the caret to the end.
		if ( passKeyboard != null && TouchScreenKeyboard.visible ) {
			GameObject.Find("PassInputField").GetComponent<UnityEngine.UI.InputField>().text = passStr;
			GameObject.Find("PassInputField").GetComponent<UnityEngine.UI.InputField>().MoveTextEnd(true);
		}
		if ( rePassKeyboard != null && TouchScreenKeyboard.visible ) {
			GameObject.Find("RePassInputField").GetComponent<UnityEngine.UI.InputField>().text = rePassStr;
			GameObject.Find("RePassInputField").GetComponent<UnityEngine.UI.InputField>().MoveTextEnd(true);
		}
	}
}
