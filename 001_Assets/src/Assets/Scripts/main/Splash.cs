/*
 * Runs the startup handshake on the splash screen: after a two-second pause it registers the
 * device with the server, then downloads the course database if it is stale or missing, then loads
 * the player profile before moving to the first-use or top scene. Each step is an API call whose
 * success callback starts the next step. The maintenance, network, timeout and failure handlers
 * each show a message, and most of them restart the chain from SendCheckDevice when dismissed.
 * State passes between callbacks through fields: the stored and current device IDs, the server's
 * course database version (resVersion, copied to m_newGolfDBVersion and golfDBVerBuf), and
 * m_goFirstUseFlg, which sends a reset member to first use. The receipt and billing handlers
 * further down update OwnerData's registration type and dates from server replies and then leave
 * the splash scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using MiniJSON;
using System.Text;
using System;
using System.Security.Cryptography;
using System.IO;

public class Splash : MonoBehaviour
{
	/// <summary>
	/// Both device ID fields start empty and are filled again by each SendCheckDevice call.
	/// </summary>
	public Splash()
	{
		sendDeviceID = string.Empty;
		newSendDeviceID = string.Empty;
	}
	
	/// <summary>
	/// Version to record locally once the downloaded database file has been written; GoNextAPI
	/// copies it from resVersion.
	/// </summary>
	int m_newGolfDBVersion;
	/// <summary>
	/// Set when the server answers mem_no "0"; after the database step it sends the player to
	/// FirstScene instead of requesting a profile.
	/// </summary>
	bool m_goFirstUseFlg;
	
    void Start()
    {
		// Caps the frame rate at 30 for the whole app from this point on.
		Application.targetFrameRate = 30;
		
		string uid = SystemInfo.deviceUniqueIdentifier;
		
		Debug.Log("トラコスSDK実行");
		
		//トラコス
		TSPAdPlugin.setConfig ("all", true);
		// The tracking SDK is configured and started before the handshake begins.
		TSPAdPlugin.track (
			"TRACKING_APP_ID_PLACEHOLDER",
			"TRACKING_APP_KEY_PLACEHOLDER",
			"com.dorbetor.golfgear://");
		
        // The handshake runs from a coroutine so the splash stays up for at least two seconds.
        StartCoroutine(Wait2Seconds());
    }
	
	#region 初期通信

	IEnumerator Wait2Seconds()
    {
		GoogleAnalytics.PageTracking( this, "スプラッシュ" );
        yield return new WaitForSeconds(2f);
		SendCheckDevice();
    }
	
	/// <summary>
	/// sendDeviceID is the device ID saved by the app, and newSendDeviceID is the one the platform
	/// reports now. When they differ, both are sent, and after a successful check the new one is
	/// saved.
	/// </summary>
	string sendDeviceID = string.Empty;
	string newSendDeviceID = string.Empty;
	
	void SendCheckDevice()
    {
		// Requires an active object named IAB in the scene, since the message is sent to the
		// result of GameObject.Find.
		GameObject.Find("IAB").SendMessage("GetSplash");
		
		sendDeviceID = Util.GetDeviceID();
		
		IDictionary setParam = new Hashtable()
		{
			{"device_type",Util.GetDeviceType().ToString()},
			{"device_id",sendDeviceID},
			{"device_height",Screen.height.ToString()},
			{"device_width",Screen.width.ToString()},
			{"os_ver",SystemInfo.operatingSystem},
			{"mem_no",OwnerData.MemberID},
			{"app_ver",MobilePlugins.GetAppVersion()}
		};
		
		newSendDeviceID = SystemInfo.deviceUniqueIdentifier;
		
		if( sendDeviceID != newSendDeviceID )
		{
			setParam.Add("new_device_id",newSendDeviceID);
		}
		
		Popup.StartIndicator();
		
		// Outcomes are handed to the five callbacks passed here: the first three show fixed
		// messages, and the last two parse the reply.
		API.CheckDevice
		(
			this,
			setParam,
			MaintenanceDelegate,
			NetworkDisableDelegate,
			TimeoutDelegate,
			CheckDeviceSuccess,
			CheckDeviceFail
		);
    }
	
	void CheckDeviceSuccess( WWW www )
    {
        Dictionary<string, object> dict_info = Json.Deserialize(www.text) as Dictionary<string, object>;
        foreach (string s in dict_info.Keys)
        {
			Debug.Log("[CheckDevice] " + s + " -> " + dict_info[s]);
        }
		
		// A missing or non-integer result shows an error popup whose button retries the whole
		// device check.
		if( !dict_info.ContainsKey("result") )
		{
			Debug.LogError("CheckDeviceでresultが返ってないよ！");
			
			Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。"+System.Environment.NewLine+"何度も続くようであれば開発元に連絡してください。",SendCheckDevice);
			return;
		}
		
		int nResult = -1;
		
		if( !int.TryParse( dict_info["result"].ToString() , out nResult ) )
		{
			Debug.LogError("CheckDeviceでresultの変換に失敗したよ！["+dict_info["result"]+"]");
			
			Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。"+System.Environment.NewLine+"何度も続くようであれば開発元に連絡してください。",SendCheckDevice);
			return;
		}
		
		// Result 0 is success. Any other value is treated as a forced-update notice: the server's
		// message is shown, and dismissing it repeats the check.
		switch( nResult )
		{
			case 0: //成功
				// The maintenance window is stored before the flag is checked, so it is kept even
				// when the app quits here.
				Util.SetMaintenanceDate( dict_info["maint_start"].ToString(), dict_info["maint_end"].ToString() );
				
				{
					// A maint_flg of "0" is the case that shows the maintenance notice and quits
					// the app on dismissal.
					if( dict_info["maint_flg"].ToString() == "0" )
					{
						Popup.PopupMessageBox("ただいまサーバーメンテナンス中です。"+System.Environment.NewLine+"ご不便をおかけいたしますが再開までもうしばらくお待ちください。",Application.Quit);
						
						Debug.Log
						(
							"maint_flg:"+dict_info["maint_flg"].ToString()+System.Environment.NewLine+
							"maint_start:"+dict_info["maint_start"].ToString()+System.Environment.NewLine+
							"maint_end:"+dict_info["maint_end"].ToString()
						);
						
						return;
					}
				}
				
				int nSetMemberIDResult = 0;
				
				//やり直し
				if( dict_info["mem_no"].ToString() == "0" )
				{
					m_goFirstUseFlg = true;
					Util.DeleteAllData();
				}
				else //通常ユーザー
				{
					// SetMemberID returns 0 on success and a negative code on failure; the popup
					// below shows the code negated, so -3 appears as 3.
					nSetMemberIDResult = OwnerData.SetMemberID(dict_info["mem_no"].ToString());
					
					// Both branches store the same value, because the IDs differ only when the new
					// one is chosen.
					if( sendDeviceID != newSendDeviceID )
					{
						Util.SetDeviceID(newSendDeviceID);
					}
					else
					{
						Util.SetDeviceID(sendDeviceID);
					}
				}
				
				// The server address and the support URLs come from this reply rather than being
				// fixed in the app.
				APIData.Http = dict_info["http"].ToString();
				APIData.Address = dict_info["host"].ToString();
				
				SupportData.QuestionnaireURL = dict_info["url_questionnaire"].ToString();
				SupportData.HelpURL = dict_info["url_help"].ToString();
				SupportData.TermsofserviceURL = dict_info["url_terms"].ToString();
				
				int nInviteCount =  0;
				// A non-numeric invit_count leaves the count at 0, because TryParse sets its out
				// value to 0 on failure.
				int.TryParse( dict_info["invit_count"].ToString() , out nInviteCount );
				OwnerData.InviteCount = nInviteCount;
				
				// resVersion stays 0 when ver_golf is not an integer, so GoNextAPI then downloads
				// only if the stored version is below 0 or the file is missing.
				resVersion = 0;
				if( !int.TryParse( dict_info["ver_golf"].ToString() , out resVersion ) )
				{
					Debug.Log("CheckDevice:ver_golfの変換に失敗した！["+dict_info["ver_golf"].ToString()+"]");
				}
				
				// A failed member ID save is reported but does not stop startup; dismissing the
				// popup continues to GoNextAPI.
				if( nSetMemberIDResult != 0 )
				{
					Popup.PopupMessageBox
					(
						"プレイヤー情報の保存に失敗しました。"+System.Environment.NewLine+"エラーコード["+(-nSetMemberIDResult).ToString()+"]",
						GoNextAPI
					);
				}
				else
				{
					GoNextAPI();
				}
				
				break;
				
			default: //強制アップデート
				Popup.PopupMessageBox(dict_info["message"].ToString(),SendCheckDevice);
				
				Debug.LogError("CheckDevice:"+dict_info["message"].ToString()+"["+dict_info["result"].ToString()+"]");
				break;
		}
    }
	
	/// <summary>
	/// Course database version from the latest device check; GoNextAPI compares it with the locally
	/// stored version.
	/// </summary>
	int resVersion;
	/// <summary>
	/// Version kept so GetGolfDB can request the same database again.
	/// </summary>
	int golfDBVerBuf;

	/// <summary>
	/// Downloads the course database when the server version is newer than the stored one or the
	/// cached file is missing. For example, server 12 against stored 11 triggers a download, while
	/// 11 against 11 with the file present skips it. Otherwise it goes straight to first use or the
	/// profile request, the same continuation GetGolfDBSuccess uses after writing the file.
	/// </summary>
	void GoNextAPI()
	{
		Popup.StartIndicator();
		
		int nVersion = Util.GetGolfCourseVersion();
		if( resVersion > nVersion
			||
			!File.Exists(Application.temporaryCachePath + "/golfdb.db")
		)
		{
			m_newGolfDBVersion = resVersion;
			golfDBVerBuf = resVersion;
			API.GetGolfDB
			(
				this,
				resVersion,
				MaintenanceDelegate,
				NetworkDisableDelegate,
				TimeoutDelegate,
				GetGolfDBSuccess,
				GetGolfDBFail
			);
		}
		else
		{
			if(m_goFirstUseFlg)
			{
				GoFirstUse();
			}
			else
			{
				IDictionary setParamPrg = new Hashtable()
				{
					{"mem_no",OwnerData.MemberID},
					{"device_id",Util.GetDeviceID()},
				};
				
				API.GetProfile
				(
					this,
					setParamPrg,
					MaintenanceDelegate,
					NetworkDisableDelegate,
					TimeoutDelegate,
					GetProfileSuccess,
					GetProfileFail
				);
			}
		}
	}
	
	/// <summary>
	/// Repeats the database request using golfDBVerBuf, so it needs no fresh device check.
	/// </summary>
	void GetGolfDB()
	{
		Popup.StartIndicator();
		
		API.GetGolfDB
		(
			this,
			golfDBVerBuf,
			MaintenanceDelegate,
			NetworkDisableDelegate,
			TimeoutDelegate,
			GetGolfDBSuccess,
			GetGolfDBFail
		);
	}
	
	void CheckDeviceFail( WWW www )
    {
		string responseCode = string.Empty;
		try
		{
			if( www.responseHeaders.ContainsKey("STATUS") )
			{
				responseCode = www.responseHeaders["STATUS"];
			}
			else
			{
				responseCode = www.responseHeaders["NULL"];
			}
		}
		catch( Exception )
		{
			responseCode = www.error;
		}
		
		Debug.Log("CheckDeviceResponseCode:"+responseCode);
		
		if( responseCode.Contains("400") )
		{
			Popup.PopupMessageBox("システムエラーです。",SendCheckDevice);
		}
		else if( responseCode.Contains("401") || responseCode.Contains("No authentication challenges found"))
		{
			// On an authentication failure the local member state is reset to "0", and the device
			// check is sent again at once with the reset ID.
			int nRet = LocalDataReset();
			Popup.StartIndicator();
			
			if( nRet != 0 )
			{
				Popup.PopupMessageBox
				(
					"プレイヤー情報の保存に失敗しました。"+System.Environment.NewLine+"エラーコード["+(-nRet).ToString()+"]",
					SendCheckDevice
				);
			}
			else
			{
				SendCheckDevice();
			}
		}
		else if( responseCode.Contains("405") )
		{
			Popup.PopupMessageBox("NGワードです。",SendCheckDevice);
		}
		else if( responseCode.Contains("406") )
		{
			Popup.PopupMessageBox("データがありません。",SendCheckDevice);
		}
		else
		{
			Popup.PopupMessageBox("通信エラーが発生しました。"+System.Environment.NewLine+"通信環境の良いところで再度アクセスしてください。"+System.Environment.NewLine+"再実行します。",SendCheckDevice);
		}
	}

	/// <summary>
	/// Copies the profile reply into OwnerData. A missing or unparsable result, or any result other
	/// than 0, shows an error whose button restarts from the device check.
	/// </summary>
	void GetProfileSuccess( WWW www )
	{
		Dictionary<string, object> dict_info = Json.Deserialize(www.text) as Dictionary<string, object>;
        foreach (string s in dict_info.Keys)
        {
			Debug.Log("[getProfile] " + s + " -> " + dict_info[s]);
        }
		
		if( !dict_info.ContainsKey("result") )
		{
			Debug.LogError("getProfileでresultが返ってないよ！");
			
			Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。"+System.Environment.NewLine+"何度も続くようであれば開発元に連絡してください。", SendCheckDevice );
			return;
		}
		
		int nResult = -1;
		
		if( !int.TryParse( dict_info["result"].ToString() , out nResult ) )
		{
			Debug.LogError("getProfileでresultの変換に失敗したよ！["+dict_info["result"]+"]");
			
			Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。"+System.Environment.NewLine+"何度も続くようであれば開発元に連絡してください。", SendCheckDevice );
			return;
		}
		
		if( nResult != 0 )
		{
			Debug.LogError("getProfileでresultが0じゃなかったよ！["+dict_info["result"]+"]");
			
			Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。"+System.Environment.NewLine+"何度も続くようであれば開発元に連絡してください。", SendCheckDevice );
			return;
		}
		
		OwnerData.Name = dict_info["score_card_nm"].ToString();
		OwnerData.NickName = dict_info["ranking_nm"].ToString();
		OwnerData.OpenMemberID = dict_info["player_id"].ToString();
		OwnerData.SucceedID = dict_info["succeed_no"].ToString();
		OwnerData.RegistType = int.Parse( dict_info["regist_type"].ToString() );
		
		// regist_type must be 0 to 3; values outside that range stop here with a popup that is
		// given no follow-up action, so the splash screen does not move on.
		if( OwnerData.RegistType < 0 || OwnerData.RegistType > 3 )
		{
			Debug.LogError("getProfileでregist_typeが範囲外！["+OwnerData.RegistType+"]");
			Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。",null);
			return;
		}
		
		int nOwnedCheck = 0;
		// The 2 bit of regist_type marks a paid member: values 2 and 3 clear NonBillingFlg, while
		// 0 and 1 set it.
		nOwnedCheck = (OwnerData.RegistType & 2);
		if( nOwnedCheck == 0 )
		{
			OwnerData.NonBillingFlg = true;
		}
		else
		{
			OwnerData.NonBillingFlg = false;
		}
		
		OwnerData.RegistStartDate = dict_info["regist_start_date"].ToString();
		OwnerData.RegistEndDate = dict_info["regist_end_date"].ToString();
		OwnerData.Developer = dict_info["mem_kind"].ToString() == "1";
		OwnerData.InputOtherPuttFlg = dict_info["pat_input_class"].ToString() == "0";
		OwnerData.SimulationAutoInputFlg = dict_info["auto_score_flg"].ToString() == "1";
		// The comparison is with the two-character string "01", not "1".
		ClubData.NabiClubSelectFlg = dict_info["club_auto_select_class"].ToString() == "01";
		
		// A member starts the store billing setup instead of changing scene here, and the handlers
		// further down, such as NoReceipt and ReceiptSuccess, end in GoNextScene. A non-member
		// goes straight to FirstScene.
		if( OwnerData.MemberID != "0" )
		{
			GoogleIAB.init(MemberEntry.androidPublicKey);
		}
		else
		{
			GoNextScene();
		}
	}
	
	/// <summary>
	/// Saves the current paid status from OwnerData, then leaves the splash scene.
	/// </summary>
	void ContactSuccess( WWW www )
	{
		Util.SetNowPaidStatus( OwnerData.RegistType, OwnerData.RegistStartDate, OwnerData.RegistEndDate );
		
		GoNextScene();
	}

	/// <summary>
	/// Handles status codes as CheckDeviceFail does, except that a 401 reports the data as handed
	/// over and returns to the first scene instead of resetting local data.
	/// </summary>
	void ContactFail( WWW www )
    {
		string responseCode = string.Empty;
		try
		{
			if( www.responseHeaders.ContainsKey("STATUS") )
			{
				responseCode = www.responseHeaders["STATUS"];
			}
			else
			{
				responseCode = www.responseHeaders["NULL"];
			}
		}
		catch( Exception )
		{
			responseCode = www.error;
		}
		
		Debug.Log("CheckDeviceResponseCode:"+responseCode);
		
		if( responseCode.Contains("400") )
		{
			Popup.PopupMessageBox("システムエラーです。",SendCheckDevice);
		}
		else if( responseCode.Contains("401") || responseCode.Contains("No authentication challenges found"))
		{
			Popup.PopupMessageBox("データは引継がれました。",Util.GoFirstScene);
		}
		else if( responseCode.Contains("405") )
		{
			Popup.PopupMessageBox("NGワードです。",SendCheckDevice);
		}
		else if( responseCode.Contains("406") )
		{
			Popup.PopupMessageBox("データがありません。",SendCheckDevice);
		}
		else
		{
			Popup.PopupMessageBox("通信エラーが発生しました。"+System.Environment.NewLine+"通信環境の良いところで再度アクセスしてください。"+System.Environment.NewLine+"再実行します。",SendCheckDevice);
		}
	}
	
	/// <summary>
	/// Handles each status the same way as ContactFail; it also handles failures of the receipt
	/// request sent in GetReceipt.
	/// </summary>
	void GetProfileFail( WWW www )
    {
		string responseCode = string.Empty;
		try
		{
			if( www.responseHeaders.ContainsKey("STATUS") )
			{
				responseCode = www.responseHeaders["STATUS"];
			}
			else
			{
				responseCode = www.responseHeaders["NULL"];
			}
		}
		catch( Exception )
		{
			responseCode = www.error;
		}
		
		Debug.Log("CheckDeviceResponseCode:"+responseCode);
		
		if( responseCode.Contains("400") )
		{
			Popup.PopupMessageBox("システムエラーです。",SendCheckDevice);
		}
		else if( responseCode.Contains("401") || responseCode.Contains("No authentication challenges found"))
		{
			Popup.PopupMessageBox("データは引継がれました。",Util.GoFirstScene);
		}
		else if( responseCode.Contains("405") )
		{
			Popup.PopupMessageBox("NGワードです。",SendCheckDevice);
		}
		else if( responseCode.Contains("406") )
		{
			Popup.PopupMessageBox("データがありません。",SendCheckDevice);
		}
		else
		{
			Popup.PopupMessageBox("通信エラーが発生しました。"+System.Environment.NewLine+"通信環境の良いところで再度アクセスしてください。"+System.Environment.NewLine+"再実行します。",SendCheckDevice);
		}
	}
	
	/// <summary>
	/// Every request here passes these three handlers: maintenance quits the app, while no network
	/// and timeout retry from the device check.
	/// </summary>
	void MaintenanceDelegate()
	{
		Popup.PopupMessageBox("ただいまサーバーメンテナンス中です。"+System.Environment.NewLine+"ご不便をおかけいたしますが再開までもうしばらくお待ちください。",Application.Quit);
	}
	
	void NetworkDisableDelegate()
	{
		Popup.PopupMessageBox("通信エラーが発生しました。"+System.Environment.NewLine+"通信環境の良いところで再度アクセスしてください。"+System.Environment.NewLine+"再実行します。",SendCheckDevice);
	}
	
	void TimeoutDelegate()
	{
		Popup.PopupMessageBox("通信エラーが発生しました。"+System.Environment.NewLine+"通信環境の良いところで再度アクセスしてください。"+System.Environment.NewLine+"再実行します。",SendCheckDevice);
	}
	
	/// <summary>
	/// Member ID "0" goes to FirstScene, and any other ID goes to Top.
	/// </summary>
	void GoNextScene()
	{
		if( OwnerData.MemberID == "0" )
		{
			Shutter.GoNextScene("FirstScene");
		}
		else
		{
			Shutter.GoNextScene("Top");
		}
	}
	
	void GetGolfDBSuccess( WWW www )
	{
		try
		{
			// The file is written before the new version is saved, so a failed write keeps the old
			// version number and the next start tries the download again.
			File.WriteAllBytes
			(
				Application.temporaryCachePath + "/golfdb.db",
				www.bytes
			);
			
			Util.SetGolfCourseVersion(m_newGolfDBVersion);
		}
		catch( Exception e )
		{
			Debug.Log("Exception:"+e.Message);
			Debug.Log("Exception:"+e.StackTrace);
			
			Popup.PopupMessageBox("ゴルフ場データベースを展開中に問題が発生しました。",Application.Quit);
			return;
		}
		
		if(m_goFirstUseFlg)
		{
			GoFirstUse();
		}
		else
		{
			IDictionary setParamPrg = new Hashtable()
			{
				{"mem_no",OwnerData.MemberID},
				{"device_id",Util.GetDeviceID()},
			};
			
			API.GetProfile
			(
				this,
				setParamPrg,
				MaintenanceDelegate,
				NetworkDisableDelegate,
				TimeoutDelegate,
				GetProfileSuccess,
				GetProfileFail
			);
		}
	}

	/// <summary>
	/// Only 400 gets its own message; every other failure shows the network message. Both retry
	/// from the device check rather than from GetGolfDB.
	/// </summary>
	void GetGolfDBFail( WWW www )
    {
		string responseCode = string.Empty;
		try
		{
			if( www.responseHeaders.ContainsKey("STATUS") )
			{
				responseCode = www.responseHeaders["STATUS"];
			}
			else
			{
				responseCode = www.responseHeaders["NULL"];
			}
		}
		catch( Exception )
		{
			responseCode = www.error;
		}
		
		Debug.Log("CheckDeviceResponseCode:"+responseCode);
		
		if( responseCode.Contains("400") )
		{
			Popup.PopupMessageBox("システムエラーです。",SendCheckDevice);
		}
		else
		{
			Popup.PopupMessageBox("通信エラーが発生しました。"+System.Environment.NewLine+"通信環境の良いところで再度アクセスしてください。"+System.Environment.NewLine+"再実行します。",SendCheckDevice);
		}
	}
	#endregion
	
	/// <summary>
	/// ローカルデータをリセットします。
	/// </summary>
	/// <returns>
	/// 0 正常終了
	/// -x エラー
	/// </returns>
	int LocalDataReset()
	{
		//ローカルの会員状態を初期化
		int nRet = OwnerData.SetMemberID("0");
		
		
		// Local data is deleted after the member ID is reset, and the value returned is the result
		// of SetMemberID.
		Util.DeleteAllData();
		
		//端末IDを初期化
		Util.SetDeviceID(SystemInfo.deviceUniqueIdentifier);
		return nRet;
	}
	
	
	/// <summary>
	/// Used when the server reported mem_no "0"; it always goes to FirstScene.
	/// </summary>
	void GoFirstUse()
	{
		Shutter.GoNextScene("FirstScene");
	}
	
	/// <summary>
	/// Queries the store inventory for the single monthly product ID.
	/// </summary>
	void billingSupportEvent()
    {
			string[] skus = {MemberEntry.androidMonthlyProductID};
			GoogleIAB.queryInventory(skus);
    }
	
	/// <summary>
	/// When purchasing is not available, the saved receipt is cleared so no earlier receipt
	/// remains, and startup moves on.
	/// </summary>
	void billingNotSupportEvent()
    {
		Debug.Log("購入が許可されていない");
		
		//リストア情報も消しておく
		//前回の保存を消しておく
		PlayerPrefs.SetString("StoreReceipt",string.Empty);
		PlayerPrefs.Save();
		
		GoNextScene();
    }
	
	/// <summary>
	/// Clears the saved receipt the same way as billingNotSupportEvent before leaving the scene.
	/// </summary>
	void NoReceipt()
	{
		Debug.Log("リストアレシートなし");
		
		//前回の保存を消しておく
		PlayerPrefs.SetString("StoreReceipt",string.Empty);
		PlayerPrefs.Save();
		
		GoNextScene();
	}
	
	#region 有料会員離脱

	/// <summary>
	/// Parses a receipt reply: a negative result stops with an error popup. Otherwise mem_data
	/// supplies regist_type and the registration dates, which are checked and mapped to
	/// NonBillingFlg as in GetProfileSuccess. Both non-negative branches run the same steps, and
	/// this handler does not store the paid status before changing scene.
	/// </summary>
	void AndroidCancelSuccess( WWW www )
	{
		Debug.Log ("有料会員無効化");
		
		Dictionary<string, object> dict_info = Json.Deserialize(www.text) as Dictionary<string, object>;
        foreach (string s in dict_info.Keys)
        {
			// Reply values may be null, so logging catches the NullReferenceException thrown by
			// ToString.
			try
			{
				Debug.Log("[Receipt] " + s + " -> " + dict_info[s].ToString());
			}
			catch( NullReferenceException )
			{
				Debug.Log("[Receipt] " + s + " -> null" );
			}
        }
		
		if( !dict_info.ContainsKey("result") )
		{
			Debug.LogError("Receiptでresultが返ってないよ！");
			
			Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。"+System.Environment.NewLine+"何度も続くようであれば開発元に連絡してください。", null );
			return;
		}
		
		int nResult = -1;
		
		if( !int.TryParse( dict_info["result"].ToString() , out nResult ) )
		{
			Debug.LogError("Receiptでresultの変換に失敗したよ！["+dict_info["result"]+"]");
			
			Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。"+System.Environment.NewLine+"何度も続くようであれば開発元に連絡してください。", null );
			return;
		}
		
		if( nResult < 0 ) //singleとか有料じゃない状態でリストアすると-4が返ってくるっぽい
		{
			Popup.PopupMessageBox("システムエラーです。",null);
			return;
		}
		else if( nResult >= 1 )
		{
			Dictionary<string,object> buf = dict_info["mem_data"] as Dictionary<string,object>;
			
			OwnerData.RegistType = int.Parse( buf["regist_type"].ToString() );
		
			if( OwnerData.RegistType < 0 || OwnerData.RegistType > 3 )
			{
				Debug.LogError("DataSuccessionでregist_typeが範囲外！["+OwnerData.RegistType+"]");
				Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。",null);
				return;
			}
			
			int nOwnedCheck = 0;
			nOwnedCheck = (OwnerData.RegistType & 2);
			if( nOwnedCheck == 0 ) //有料会員ではない！ 0と2はSingleなので有料会員ではないことになってる
			{
				OwnerData.NonBillingFlg = true;
			}
			else //有料会員っぽい
			{
				OwnerData.NonBillingFlg = false;
			}
			
			OwnerData.RegistStartDate = buf["regist_start_date"].ToString();
			OwnerData.RegistEndDate = buf["regist_end_date"].ToString();
		}
		else
		{
			//nResultが0ならmembの情報が帰る！
			Dictionary<string,object> buf = dict_info["mem_data"] as Dictionary<string,object>;
			
			OwnerData.RegistType = int.Parse( buf["regist_type"].ToString() );
		
			if( OwnerData.RegistType < 0 || OwnerData.RegistType > 3 )
			{
				Debug.LogError("DataSuccessionでregist_typeが範囲外！["+OwnerData.RegistType+"]");
				Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。",null);
				return;
			}
			
			int nOwnedCheck = 0;
			nOwnedCheck = (OwnerData.RegistType & 2);
			if( nOwnedCheck == 0 ) //有料会員ではない！ 0と2はSingleなので有料会員ではないことになってる
			{
				OwnerData.NonBillingFlg = true;
			}
			else //有料会員っぽい
			{
				OwnerData.NonBillingFlg = false;
			}
			
			OwnerData.RegistStartDate = buf["regist_start_date"].ToString();
			OwnerData.RegistEndDate = buf["regist_end_date"].ToString();
		}
		
		GoNextScene();
	}
	
	/// <summary>
	/// A failed restore does not block startup; the player still moves on.
	/// </summary>
	void RestoreFail()
	{
		Debug.Log("リストア失敗");
		
		GoNextScene();
	}
	#endregion
	
	/// <summary>
	/// purchaseData is split at '|' into receipt and signature. Only the receipt is UTF-8 encoded
	/// and then Base64-encoded before sending; the signature is sent as given. For example,
	/// "{...}|sig" sends the Base64 of "{...}" and the signature "sig". The whole string is saved
	/// as the store receipt before the request is made.
	/// </summary>
	void GetReceipt( string purchaseData )
	{
		Debug.Log ("リストアレシートあり");
		
		string[] purchaseDataSplit = purchaseData.Split( '|' );
		string receipt = purchaseDataSplit[0];
		string signature = purchaseDataSplit[1];
		
		PlayerPrefs.SetString("StoreReceipt",purchaseData);
		PlayerPrefs.Save();
		
		byte[] json = Encoding.UTF8.GetBytes(receipt);
		string purchaseDataBase64 = System.Convert.ToBase64String(json);
		
		IDictionary setParamAPappleidComp = new Hashtable()
		{
			{"mem_no",OwnerData.MemberID},
			{"device_id",Util.GetDeviceID()},
			{"product_code","monthly"},
			{"purchaseData", purchaseDataBase64},
			{"signature", signature},
		};
		
		API.AndroidPurchaseJson
		(
			this,
			setParamAPappleidComp,
			MaintenanceDelegate,
			NetworkDisableDelegate,
			TimeoutDelegate,
			ReceiptSuccess,
			GetProfileFail
		);
	}
	
	/// <summary>
	/// Handles the reply to GetReceipt with the same result checks and regist_type mapping as
	/// AndroidCancelSuccess, then saves the paid status through Util.SetNowPaidStatus and changes
	/// scene. Results 0 and 1 both go through the final branch, which runs the same steps as the
	/// branch for values above 1.
	/// </summary>
	void ReceiptSuccess( WWW www )
	{
		Dictionary<string, object> dict_info = Json.Deserialize(www.text) as Dictionary<string, object>;
        foreach (string s in dict_info.Keys)
        {
			try
			{
				Debug.Log("[Receipt] " + s + " -> " + dict_info[s].ToString());
			}
			catch( NullReferenceException )
			{
				Debug.Log("[Receipt] " + s + " -> null" );
			}
        }
		
		if( !dict_info.ContainsKey("result") )
		{
			Debug.LogError("Receiptでresultが返ってないよ！");
			
			Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。"+System.Environment.NewLine+"何度も続くようであれば開発元に連絡してください。", null );
			return;
		}
		
		int nResult = -1;
		
		if( !int.TryParse( dict_info["result"].ToString() , out nResult ) )
		{
			Debug.LogError("Receiptでresultの変換に失敗したよ！["+dict_info["result"]+"]");
			
			Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。"+System.Environment.NewLine+"何度も続くようであれば開発元に連絡してください。", null );
			return;
		}
		
		if( nResult < 0 ) //singleとか有料じゃない状態でリストアすると-4が返ってくるっぽい
		{
			Popup.PopupMessageBox("システムエラーです。",null);
			return;
		}
		else if( nResult > 1 )
		{
			Dictionary<string,object> buf = dict_info["mem_data"] as Dictionary<string,object>;
			
			OwnerData.RegistType = int.Parse( buf["regist_type"].ToString() );
		
			if( OwnerData.RegistType < 0 || OwnerData.RegistType > 3 )
			{
				Debug.LogError("DataSuccessionでregist_typeが範囲外！["+OwnerData.RegistType+"]");
				Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。",null);
				return;
			}
			
			int nOwnedCheck = 0;
			nOwnedCheck = (OwnerData.RegistType & 2);
			if( nOwnedCheck == 0 ) //有料会員ではない！ 0と2はSingleなので有料会員ではないことになってる
			{
				OwnerData.NonBillingFlg = true;
			}
			else //有料会員っぽい
			{
				OwnerData.NonBillingFlg = false;
			}
			
			OwnerData.RegistStartDate = buf["regist_start_date"].ToString();
			OwnerData.RegistEndDate = buf["regist_end_date"].ToString();
		}
		else
		{
			//nResultが0ならmembの情報が帰る！
			Dictionary<string,object> buf = dict_info["mem_data"] as Dictionary<string,object>;
			
			OwnerData.RegistType = int.Parse( buf["regist_type"].ToString() );
		
			if( OwnerData.RegistType < 0 || OwnerData.RegistType > 3 )
			{
				Debug.LogError("DataSuccessionでregist_typeが範囲外！["+OwnerData.RegistType+"]");
				Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。",null);
				return;
			}
			
			int nOwnedCheck = 0;
			nOwnedCheck = (OwnerData.RegistType & 2);
			if( nOwnedCheck == 0 ) //有料会員ではない！ 0と2はSingleなので有料会員ではないことになってる
			{
				OwnerData.NonBillingFlg = true;
			}
			else //有料会員っぽい
			{
				OwnerData.NonBillingFlg = false;
			}
			
			OwnerData.RegistStartDate = buf["regist_start_date"].ToString();
			OwnerData.RegistEndDate = buf["regist_end_date"].ToString();
		}
		
		//課金日時DBに保存
		Util.SetNowPaidStatus( OwnerData.RegistType, OwnerData.RegistStartDate, OwnerData.RegistEndDate );
		
		GoNextScene();
	}
}
