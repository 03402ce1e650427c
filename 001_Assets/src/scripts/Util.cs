/*
 * Static helpers for a golf score app: they keep device, account, maintenance and round state in
 * PlayerPrefs and in a few files under persistentDataPath, and they also fit UI text and strip
 * emoji. SaveScoreData writes round progress as one flat JSON object, and LoadScoreData reads it
 * back, matching players by their member numbers. Failed nearpin and dracon entries wait in JSON
 * lists. SendDrNearFailData sends one entry per request; its callbacks continue the chain on
 * success or put the entry back on an error, using static fields shared by one chain at a time.
 * ReceiptCheck and ReceiptSuccess update the billing state in OwnerData from the server reply.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Ionic.Zip;
using System.Threading;
using System.IO;
using System.Linq;
using System;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Text;

//ゲーム中使用するユーティリティを保持するクラス
public class Util
{
	/// <summary>
	/// Callback passed to SendDrNearFailData. It runs once both retry queues turn out empty, and is
	/// then cleared. The error callbacks never call it, so the caller gets no signal when the chain
	/// stops on a failure.
	/// </summary>
	private static System.Action sendDrNearDataEndAction;

	/// <summary>
	/// Entry currently being sent. It has already been removed from its PlayerPrefs queue before
	/// the request, so the error callbacks re-save it from here rather than losing it.
	/// </summary>
	private static System.Collections.IDictionary sendBuf;

	/// <summary>
	/// Tells the shared callbacks which queue sendBuf came from: true for failNearpinJson, false
	/// for failDraconJson.
	/// </summary>
	private static bool bufNearpin;

	//プレイヤー4人まであるので4を入れています。
	private const int PLAYER_MAX = 4;
	
	/// <summary>
	/// Together with PLAYER_MAX, fixes how many per-player and per-hole keys SaveScoreData writes
	/// and LoadScoreData reads (holes 0 to 17), so both sides depend on the same values.
	/// </summary>
	private const int HOLE_MAX = 18;

	//bufMonoを使うとき
	private static MonoBehaviour bufMono = null;

	/// <summary>
	/// Set by ReceiptCheck. It is run and then cleared only after ReceiptSuccess passes every
	/// check; early returns leave it in place.
	/// </summary>
	private static System.Action receiptSuccessAction;
	/// <summary>
	/// Returns the status line from the raw response headers: the "NULL" entry when present,
	/// otherwise "STATUS". If neither key exists, the dictionary indexer throws
	/// KeyNotFoundException.
	/// </summary>
	public static string GetResponseHeaderStatusCode (WWW www)
	{      
		if (www.responseHeaders.ContainsKey ("NULL"))
			return www.responseHeaders ["NULL"];	//android
		else
			return www.responseHeaders ["STATUS"];	//android works
	}
		
	//レスポンスヘッダー出力
	public static void ResponseHeaderLogView (WWW www)
	{
		// Logs every header as "key -> value"; it only writes to the log.
		foreach (string key in www.responseHeaders.Keys) {         
			Debug.Log (key + " -> " + www.responseHeaders [key]);     
		}
	}

	//デバイスIDを取得
	public static string GetDeviceID(){
		// A previously stored ID wins. Otherwise the hardware identifier is returned but not
		// stored, so SetDeviceID is what makes it persist.
		string deviceID = string.Empty;
		//デバイスIDをPlayerPrefsから取得
		deviceID = PlayerPrefs.GetString("deviceID", string.Empty);
		if (string.IsNullOrEmpty(deviceID))
		{
			//キーの定義が無い時、IDを新規取得
			//androidの場合、4.3以下では端末のIDは取得できない
			deviceID = SystemInfo.deviceUniqueIdentifier;
		}
		return deviceID;
	}

	//デバイスIDを登録
	public static void SetDeviceID(string deviceID)
	{
		// Save writes to disk at once instead of waiting for a normal quit.
		PlayerPrefs.SetString("deviceID", deviceID);
		PlayerPrefs.Save();
	}

		
	//デバイスIDをファイルに書く
	public bool SetFileDeviceID(string setID)
	{
		// Writes setID to DeviceID/ID.txt under persistentDataPath, replacing earlier content, and
		// returns false only when opening or writing the file throws. A failed directory creation
		// is only logged; the write that follows then fails and reports false. Unlike the other
		// helpers, this one needs a Util instance, and nothing in this class reads the file back.
		bool boolID = true;
		
		string tmpDir = Application.persistentDataPath + "/DeviceID";
		try{
			Directory.CreateDirectory(tmpDir);
		}
		catch (System.SystemException e)
		{
			Debug.LogWarning(e.Message);
		}
		
		tmpDir = tmpDir + "/ID.txt";
		
		FileInfo f = new FileInfo(tmpDir);
		
		StreamWriter writer = null;
		try
		{
			writer = f.CreateText();
			writer.Write(setID);
			writer.Flush();
		}	
		catch (System.SystemException e)
		{
			Debug.LogWarning(e.Message);
			boolID = false;
		}
		finally
		{
			if (writer != null)
				writer.Close();
		}
		
		return boolID;
	}

	//PlayerPrefsデータを消す
	public static void DeletePlayerPrefsKey(string key){
		// The HasKey guard makes deleting an absent key a no-op.
		if (PlayerPrefs.HasKey(key)){
			PlayerPrefs.DeleteKey(key);
		}
	}
	
	//PlayerPrefsで管理しているデータを消す
	public static void DeleteAllKeysOfPlayerPrefs(){
		//クラブデータキー削除
		ClubData.DeleteClubData();
		//ニアピン失敗データキー削除
		DeletePlayerPrefsKey("failNearpinJson");
		//ドラコン失敗データキー削除
		DeletePlayerPrefsKey("failDraconJson");
		//レシートデータキー削除
		DeletePlayerPrefsKey("StoreReceipt");
		//移行用会員番号キー削除
		DeletePlayerPrefsKey("recept");
		//マップ関連キー削除
		MapDownloader.DeleteMapHistory();
		//会員番号キー削除
		DeletePlayerPrefsKey("memberID");
		//オープンメンバー番号キー削除
		DeletePlayerPrefsKey("openMemberID");
		//レシートデータキー削除
		DeletePlayerPrefsKey("StoreReceipt");
		//デバイスIDキー削除
		DeletePlayerPrefsKey("deviceID");
		//メンテ開始日時キー削除
		DeletePlayerPrefsKey("serverStopDate");
		//メンテ終了日時キー削除
		DeletePlayerPrefsKey("serverRestartDate");
		//ゴルフ場バージョンキー削除
		DeletePlayerPrefsKey("golfCourseVersion");
		//スコア入力中断データキー削除
		DeletePlayerPrefsKey("interruptData");
		//ゴルフ場選択履歴キー削除
		DeletePlayerPrefsKey("golfCourseSelectData");
		//レシートチェック日時キー削除
		DeletePlayerPrefsKey("CheckDate");
		//会員情報キー削除
		DeletePlayerPrefsKey("paidData");
		//UniqueIDキー削除
		DeletePlayerPrefsKey("UniqueID");
	}
	
	//PlayerPrefsで管理しているデータを消す+
	public static void DeleteAllData(){
		//スコア入力中断の終了
		SaveScoreData(false);

		//オープン成りすましで起動している場合、オープンメンバー番号NULLにしない
		string tmpOpenMemberID = OwnerData.OpenMemberID;

		//保存しているプレイヤープレフキー消す
		DeleteAllKeysOfPlayerPrefs();
		//フレンドデータ削除
		string path =  Application.persistentDataPath + "/FriendData.json";
		// Order matters here. SaveScoreData(false) runs first so the interrupt record is cleared
		// by its normal route, and the open member number is read before
		// DeleteAllKeysOfPlayerPrefs removes "openMemberID", then assigned back after it.
		// File.Delete does not throw when the friend file is absent.
		File.Delete(path);

		//オープン成りすましで起動している場合、オープンメンバー番号NULLにしない
		OwnerData.OpenMemberID = tmpOpenMemberID;

		// Persists the removals; the OwnerData and ClubData flags below are then reset to unpaid
		// defaults in memory.
		PlayerPrefs.Save();

		OwnerData.NonBillingFlg = true;
		OwnerData.RegistStartDate = string.Empty;
		OwnerData.RegistEndDate = string.Empty;
		OwnerData.RegistType = 0;
		OwnerData.SimulationAutoInputFlg = false;
		OwnerData.InputOtherPuttFlg = false;
		ClubData.NabiClubSelectFlg = false;
	}
	
	//メンテナンス開始日時を書き出す
	public static void SetMaintenanceDate(string serverStopDate, string serverRestartDate)
	{
		// Stored verbatim. IsMaintenance compares these strings with the current time formatted
		// "yyyy-MM-dd HH:mm:ss", so they must use that same zero-padded layout.
		PlayerPrefs.SetString("serverStopDate", serverStopDate);
		PlayerPrefs.SetString("serverRestartDate", serverRestartDate);
		PlayerPrefs.Save();
	}
	/// <summary>
	/// メンテナンス期間内かどうか確認する。
	/// 期間指定がされていない場合はfalseを返す。
	/// </summary>
	/// <returns><c>true</c>, メンテナンス期間内です <c>false</c> メンテナンス期間内ではありません</returns>
	public static bool IsMaintenance()
	{
		// Returns true only when a start time is set and not in the future, and an end time is set
		// and still in the future. Both checks are string comparisons, which follow time order
		// because both sides share the fixed-width layout. A missing start or a missing end always
		// gives false.
		string serverStopDate = PlayerPrefs.GetString("serverStopDate", string.Empty);
		string serverRestartDate = PlayerPrefs.GetString("serverRestartDate", string.Empty);
		
		// メンテナンス開始日が指定されていない場合はfalse
		if (string.IsNullOrEmpty(serverStopDate) == true)
		{
			return false;
		}
		
		// メンテナンス開始日が未来の場合はfalse
		if (serverStopDate.CompareTo(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")) > 0)
		{
			return false;
		}
		
		// メンテナンス終了日が指定されていない場合はfalse
		if (string.IsNullOrEmpty(serverRestartDate) == true)
		{
			return false;
		}
		
		// メンテナンス終了日が未来の場合はTrue
		if (serverRestartDate.CompareTo(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")) > 0)
		{
			return true;
		}
		return false;
	}
	
	//ゴルフ場バージョン取得
	public static int GetGolfCourseVersion()
	{
		// -1 means no version has been stored yet.
		return PlayerPrefs.GetInt("golfCourseVersion",-1);
	}
	
	//ゴルフ場バージョンを書き出す
	public static void SetGolfCourseVersion(int golfCourseVersion)
	{
		PlayerPrefs.SetInt("golfCourseVersion", golfCourseVersion);
		PlayerPrefs.Save();
	}
	
	//PC:-1 iPhone:1 android:2 iPad:3
	public static int GetDeviceType()
	{
		// Android gives 2. An OS string containing "iPhone" gives 3 if the model contains "iPad",
		// else 1. Anything else stays -1.
		int deviceType = -1;
		if (SystemInfo.operatingSystem.Contains("Android"))
			deviceType = 2;
		else if(SystemInfo.operatingSystem.Contains("iPhone"))
		{
			if(SystemInfo.deviceModel.Contains("iPad"))//iPad
				deviceType = 3;
			else//iPhone
				deviceType = 1;
		}
		return deviceType;
	}
	
	//アプリバージョンを取得
	public static string GetAppVersion()
	{
		string appVersion = MobilePlugins.GetAppVersion ();
		return appVersion;
	}

	//文字列を長さに合わせて調整する
	public static string FitString(string baseString, Transform fitObject){
		// Same as the three-argument overload with no width adjustment.
		return FitString(baseString,fitObject,0f);
		}

	//文字列を長さに合わせて調整する
	public static string FitString(string baseString, Transform fitObject, float AdjustWidth)
	{
		// Measures text by writing it into the Text component and reading preferredWidth, so the
		// component is left showing whatever string is returned. AdjustWidth is subtracted from
		// the rect width to reserve room.
		fitObject.GetComponent<UnityEngine.UI.Text>().text = baseString;
		float strWidth = fitObject.GetComponent<UnityEngine.UI.Text>().preferredWidth;
		float objWidth = fitObject.GetComponent<RectTransform>().sizeDelta.x-AdjustWidth;
		// With stretched anchors, sizeDelta holds the difference from the parent, often zero or
		// negative, so the parent's width is added to get a usable width.
		if(objWidth <= 0){objWidth += fitObject.transform.parent.gameObject.GetComponent<RectTransform>().sizeDelta.x;}
		if (objWidth >= strWidth) {
			return baseString;
		}
		// Drops one character per pass from the end and appends "…" until the text fits. For
		// "ABCDE" the tries are "ABCDE…", "ABCD…" and so on down to "A…"; if even "A…" is too
		// wide, it is returned anyway.
		for(int i=0;i<baseString.Length;i++){
			fitObject.GetComponent<UnityEngine.UI.Text>().text = baseString.Substring(0, baseString.Length-i) + "…";
			strWidth = fitObject.GetComponent<UnityEngine.UI.Text>().preferredWidth;
			if (objWidth >= strWidth) {
				break;
			}	
		}
		return fitObject.GetComponent<UnityEngine.UI.Text>().text;
	}
		
	/// <summary>
	/// int型の値に+-の符号をつけて文字列に変換する
	/// </summary>
	/// <returns> +-含めた文字列</returns>
	/// <param name="num"> 変換したい数値</param>
	public static string ToSignedString (int num) {
		// Examples: 5 gives "+5", 0 gives "±0", and -3 gives "-3", with the minus coming from
		// ToString.
		if(num > 0){
			return "+" + num.ToString ();
		}
		else if(num == 0){
			return "±0";
		}
		return num.ToString ();
	}
	
	/// <summary>
	/// string型の値に+-の符号をつけて文字列に変換する
	/// </summary>
	/// <returns> +-含めた文字列</returns>
	/// <param name="str"> 変換したい文字列</param>
	public static string ToSignedString (string str) {
		// Text that parses as an Int32 follows the same rules, e.g. "7" gives "+7". Anything that
		// does not parse, such as "E" or null, is returned unchanged.
		int num;
		if (Int32.TryParse(str, out num)) {
			return ToSignedString(num);
		}
		return str;
	}
	
	//スコア入力中に中断したかを保存する(別アプリ操作したり電話がかかってきたりしたらまだしもアプリが終了してしまったり、バッテリーが無くなったりであまりあってほしくないが）
	//画面遷移前に確実に保存することとする。
	public static void SaveScoreData (bool saveFlg) {
		// With saveFlg false, the interrupt record is blanked only when the status is NONE or
		// ROUND; other statuses keep it. With true, a snapshot is written only while the status is
		// ROUND; otherwise nothing happens.
		if (!saveFlg) {
			//スコア入力中のフラグが立っていなければ、中断データを消す
			if(RoundData.Status == RoundData.ROUND_STATUS.NONE || RoundData.Status == RoundData.ROUND_STATUS.ROUND){
				PlayerPrefs.SetString("interruptData", string.Empty);
				PlayerPrefs.Save();
				Debug.Log ("中断データ消去");
			}
		}
		else if (RoundData.Status == RoundData.ROUND_STATUS.ROUND) {
			// Every value goes into one flat dictionary. Per-player keys append the player index
			// and a two-digit hole, e.g. player 2, hole index 7 gives "score207". LoadScoreData
			// reads back these exact names.
			Dictionary<string, object> dict = new Dictionary<string, object>();
			//ゴルフ場ID
			dict["golfCourseID"] = GolfCourseData.GolfCourseID;
			//スコア入力中ホール
			dict["hole"] = RoundScore.Hole.ToString();
			//コンペDB番号
			dict["compeSeq"] = RoundData.CompeSeq;
			//イベントDB番号
			dict["eventSeq"] = RoundData.EventSeq;
			//組DB番号
			dict["groupID"] = RoundData.GroupID;
			//プレー中のアウト側のコースID
			dict["outCourseID"] = RoundData.OutCourseID;
			//プレー中のイン側のコースID
			dict["inCourseID"] = RoundData.InCourseID;
			//スタートホール
			dict["startHole"] = RoundData.StartHole.ToString();
			//天気区分
			dict["weatherClass"] = RoundData.WeatherClass.ToString();
			//位置情報利用フラグ
			dict["locateFlg"] = RoundData.LocateFlg.ToString();
			//ナビフラグ
			dict["naviFlg"] = RoundData.NaviFlg.ToString();
			//ゴルフ場用のイベントモード
			dict["event_mode"] = RoundData.EventMode.ToString();
			//ゴルフ場用のイベント開始時刻
			dict["event_start"] = RoundData.EventStartTime;
			//ゴルフ場用のイベント終了時刻
			dict["event_end"] = RoundData.EventEndTime;
			//プレイヤー4人まで
			for(int i = 0 ; i < PLAYER_MAX ; i++){
				//会員番号
				dict["memberID" + i.ToString()] = RoundData.MemberID[i] ;
				//同伴者会員番号
				dict["notMemberID" + i.ToString()] = RoundData.NotMemberID[i] ;
				dict["memberName" + i.ToString()] = RoundData.MemberName[i] ;
				//自分の使うティ
				dict["teeID" + i.ToString()] = RoundData.TeeID[i] ;
				//キャンセルフラグ
				dict["cancelFlg" + i.ToString()] = RoundData.CancelFlg[i] ;
				//プレイヤーのフレンド番号
				dict["friendID" + i.ToString()] = RoundData.FriendID[i] ;
				//ホール18個まであるので18入れた
				for(int j = 0 ; j < HOLE_MAX ; j++)
				{
					//スコアに変動ありかどうかのフラグ
					dict["scoreInputFlg" + i.ToString() + j.ToString("D2")] = RoundData.ScoreInputFlg[i,j] ;
					//スコア
					dict["score" + i.ToString() + j.ToString("D2")] = RoundData.Score[i,j].ToString() ;
					//パット
					dict["putt" + i.ToString() + j.ToString("D2")] = RoundData.Putt[i,j].ToString() ;
					//ポイント
					dict["point" + i.ToString() + j.ToString("D2")] = RoundData.Point[i,j].ToString() ;
				}
			}
			// Course-wide hole data has no player part and uses the bare hole index, e.g.
			// "fairClass12" or "drYds7".
			for(int i = 0 ; i < HOLE_MAX ; i++){
				//フェアウェイキープしたかどうか
				dict["fairClass" + i.ToString()] = RoundData.FairClass[i] ;
				//ティーオフで打ったクラブ
				dict["teeOffClubClass" + i.ToString()] = RoundData.TeeOffClubClass[i] ;
				//ガードバンカーに入ったか
				dict["guardBunkerFlg" + i.ToString()] = RoundData.GuardBunkerFlg[i].ToString() ;
				//ペナルティの数
				dict["penaltyCount" + i.ToString()] = RoundData.PenaltyCount[i].ToString() ;
				//OBの数
				dict["obCount" + i.ToString()] = RoundData.OBCount[i].ToString() ;
				//ドライバーの飛距離
				dict["drYds" + i.ToString()] = RoundData.DrYds[i].ToString() ;
				//ニアピンした距離
				dict["nearYds" + i.ToString()] = RoundData.NearYds[i].ToString() ;
				//パーオンしてるか
				dict["parOnFlg" + i.ToString()] = RoundData.ParOnFlg[i].ToString() ;
				//バンカーにはまった時の救出に成功したか
				dict["sandSaveFlg" + i.ToString()] = RoundData.SandSaveFlg[i].ToString() ;
				//プレーしたホール+今プレー中のホールまでアップデートされている
				dict["updateFlg" + i.ToString()] = RoundData.UpdateFlg[i].ToString() ;
			}
			//結果画面のリストの種類
			dict["listType"] = RoundData.ListType.ToString();
			//辞書データをJSON文字列にして保存
			string jsonString = MiniJSON.Json.Serialize(dict);
			// The whole snapshot is one JSON string under "interruptData", the only key
			// LoadScoreData reads.
			PlayerPrefs.SetString("interruptData", jsonString);
			PlayerPrefs.Save();
			Debug.Log ("中断データ保存");
		}
	}
	
	//スコア入力中断データを読み込む
	public static void LoadScoreData () {
		// An empty or missing record leaves all round data untouched. Values are read through
		// indexers and parsed with int.Parse or bool.Parse, so outside the try blocks below, a
		// missing key or malformed value throws partway through, after some fields have already
		// been overwritten.
		string interruptData = PlayerPrefs.GetString("interruptData", string.Empty);
		//何か文字が残っている時
		if (!string.IsNullOrEmpty(interruptData)) {
			Dictionary<string, object> dict = MiniJSON.Json.Deserialize(interruptData) as Dictionary<string, object>;
			
			//ゴルフ場ID
			GolfCourseData.GolfCourseID = dict["golfCourseID"].ToString();
			//スコア入力中ホール
			RoundScore.Hole = int.Parse(dict["hole"].ToString());
			//コンペDB番号
			if(!string.IsNullOrEmpty(dict["compeSeq"].ToString())){
				// CompeSeq keeps its current value when the saved one is empty. EventSeq below
				// falls back to CompeSeq when its saved value is empty or "0".
				RoundData.CompeSeq = dict["compeSeq"].ToString();
			}
			//イベントDB番号
			RoundData.EventSeq = string.IsNullOrEmpty(dict["eventSeq"].ToString()) || dict["eventSeq"].ToString()=="0" ? RoundData.CompeSeq : dict["eventSeq"].ToString();
			//組DB番号
			RoundData.GroupID = dict["groupID"].ToString();
			//プレー中のアウト側のコースID
			RoundData.OutCourseID = dict["outCourseID"].ToString();
			//プレー中のイン側のコースID
			RoundData.InCourseID = dict["inCourseID"].ToString();
			//スタートホール
			RoundData.StartHole = int.Parse(dict["startHole"].ToString());
			//天気区分
			RoundData.WeatherClass = int.Parse(dict["weatherClass"].ToString());
			//位置情報利用フラグ
			RoundData.LocateFlg = int.Parse(dict["locateFlg"].ToString());
			//ナビフラグ
			RoundData.NaviFlg = int.Parse(dict["naviFlg"].ToString());
			
			//ゴルフ場時イベント系
			try{
				//ゴルフ場用のイベントモード
				RoundData.EventMode = int.Parse(dict["event_mode"].ToString());
				//ゴルフ場用のイベント開始時刻
				RoundData.EventStartTime = dict["event_start"].ToString();
				//ゴルフ場用のイベント終了時刻
				RoundData.EventEndTime = dict["event_end"].ToString();
			}
			catch(System.Exception){
				// Records saved without the event keys throw above and land here, resetting the
				// three event fields to their defaults.
				RoundData.EventMode = 0;
				RoundData.EventStartTime = string.Empty;
				RoundData.EventEndTime = string.Empty;
			}
			
			//プレイヤー4人まで
			for(int i = 0 ; i < PLAYER_MAX ; i++){
				// Players are matched by identity, not position: slot i takes saved player j only
				// when both member and not-member numbers are equal, so RoundData.MemberID and
				// NotMemberID must be filled before this runs. Saved slots whose memberID is null
				// are skipped.
				for(int j = 0 ; j < PLAYER_MAX ; j++){
					if(dict["memberID"+j.ToString()] == null){
						continue;
					}
					if (RoundData.MemberID [i] == dict ["memberID" + j.ToString()].ToString()
					    && RoundData.NotMemberID [i] == dict ["notMemberID" + j.ToString()].ToString()) 
					{
						//会員番号
						RoundData.MemberID [i] = dict ["memberID" + j.ToString()].ToString ();
						//同伴者会員番号
						RoundData.NotMemberID [i] = dict ["notMemberID" + j.ToString()].ToString ();
						//名前
						RoundData.MemberName [i] = dict ["memberName" + j.ToString()].ToString ();
						//使うティー
						RoundData.TeeID [i] = dict ["teeID" + j.ToString()].ToString ();
						//キャンセルフラグ
						try{
							RoundData.CancelFlg [i] = dict ["cancelFlg" + j.ToString()].ToString ();
						}
						catch(System.Exception){
							// Records without cancelFlg keys get an empty flag instead of aborting
							// the load.
							RoundData.CancelFlg [i] = string.Empty;
						}
						//プレイヤーのフレンド番号
						RoundData.FriendID [i] = dict ["friendID" + j.ToString()].ToString ();

						//ホール数18個入れた
						for(int k = 0 ; k < HOLE_MAX ; k++)
						{
							// Only holes whose updateFlg is true are restored, so the other holes
							// keep their current values. updateFlg is indexed by hole and shared
							// by all players.
							if(bool.Parse(dict["updateFlg"+k.ToString()].ToString())){
								//スコアに変動ありかどうかのフラグ
								try{
									RoundData.ScoreInputFlg [i, k] = dict ["scoreInputFlg" + j.ToString() + k.ToString ("D2")].ToString();
									//スコア
									RoundData.Score [i, k] = int.Parse (dict ["score" + j.ToString() + k.ToString ("D2")].ToString ());
									// A saved score of 0 is stored as -1.
									if (RoundData.Score [i, k] == 0) {
										RoundData.Score [i, k] = -1;
									}
									//パット
									RoundData.Putt [i, k] = int.Parse (dict ["putt" + j.ToString() + k.ToString ("D2")].ToString ());
									RoundData.Point [i, k] = int.Parse (dict ["point" + j.ToString() + k.ToString ("D2")].ToString ());
								}catch(System.Exception){
									// When a hole entry is missing or unparsable, that player's
									// hole gets -1 for score and putt and -1000 for points.
									RoundData.ScoreInputFlg [i, k] = string.Empty;
									RoundData.Score [i, k] = -1;
									RoundData.Putt [i, k] = -1;
									RoundData.Point [i, k] = -1000;
								}
							}
						}
					}
				}
			}
			for(int i = 0 ; i < HOLE_MAX ; i++){
				// Applies the same updateFlg filter to course-wide hole data, but without a try
				// block, so a bad value here throws.
				if(bool.Parse(dict["updateFlg"+i.ToString()].ToString())){
					//フェアウェイキープしたかどうか
					RoundData.FairClass [i] = dict ["fairClass" + i.ToString ()].ToString ();
					//ティーオフで打ったクラブ
					RoundData.TeeOffClubClass [i] = dict ["teeOffClubClass" + i.ToString ()].ToString ();
					//ガードバンカーに入ったか
					RoundData.GuardBunkerFlg [i] = bool.Parse (dict ["guardBunkerFlg" + i.ToString ()].ToString ());
					//ペナルティの数
					RoundData.PenaltyCount [i] = int.Parse (dict ["penaltyCount" + i.ToString ()].ToString ());
					//OBの数
					RoundData.OBCount [i] = int.Parse (dict ["obCount" + i.ToString ()].ToString ());
					//ドライバーの飛距離
					RoundData.DrYds [i] = int.Parse (dict ["drYds" + i.ToString ()].ToString ());
					//ニアピンした距離
					RoundData.NearYds [i] = int.Parse (dict ["nearYds" + i.ToString ()].ToString ());
					//パーオンしてるか
					RoundData.ParOnFlg [i] = bool.Parse (dict ["parOnFlg" + i.ToString ()].ToString ());
					//バンカーにはまった時の救出に成功したか
					RoundData.SandSaveFlg [i] = bool.Parse (dict ["sandSaveFlg" + i.ToString ()].ToString ());
					//プレーしたホール+今プレー中のホールまでアップデートされている
					RoundData.UpdateFlg [i] = bool.Parse (dict ["updateFlg" + i.ToString ()].ToString ());
				}
			}
			//結果画面のリストの種類
			if(dict.ContainsKey("listType")){
				// listType is optional; a record without it keeps the current ListType.
				RoundData.ListType = int.Parse(dict["listType"].ToString());
			}
		}
	}
	/// <summary>
	/// ゴルフ場情報をリストに登録して保存する。
	/// </summary>
	/// <param name="golfCourseData">Golf course data.</param>
	public static void SaveGolfCourseSelectData(object golfCourseData){
		// Keeps a most-recent-first history of at most 10 courses. A course already listed
		// (matched by golf_course_id) moves to the front with the new data; a new course is
		// inserted at the front. For example, [A,B,C] plus B gives [B,A,C], and an 11th distinct
		// course pushes the last one off. Once history exists, golfCourseData must be a
		// Dictionary<string,string> holding golf_course_id, because it is cast to that type for
		// the comparison.
		string golfCourseSelectData = PlayerPrefs.GetString ("golfCourseSelectData", string.Empty);
		if (string.IsNullOrEmpty (golfCourseSelectData)) {
			//初期状態
			List<object> jsonList = new List<object>();
			jsonList.Add(golfCourseData);
			string jsonString = MiniJSON.Json.Serialize(jsonList);
			PlayerPrefs.SetString ("golfCourseSelectData", jsonString);
			PlayerPrefs.Save ();
		}
		else{//2回目以降
			List<object> jsonObjectList = MiniJSON.Json.Deserialize(golfCourseSelectData) as List<object>;
			bool isOverlap = false;
			for (int i = 0; i < jsonObjectList.Count; i++) {
				Dictionary<string, object> _selectHistoryData = jsonObjectList[i] as Dictionary<string, object>;
				Dictionary<string, string> _selectData = golfCourseData as Dictionary<string, string>;
				if (_selectHistoryData["golf_course_id"].ToString() == _selectData["golf_course_id"].ToString()) {
					jsonObjectList.RemoveAt(i);
					jsonObjectList.Insert(0, golfCourseData);
					isOverlap = true;
					break;
				}
			}
			if(!isOverlap) {
				jsonObjectList.Insert(0, golfCourseData);
			}
			if(jsonObjectList.Count > 10) {
				jsonObjectList.RemoveRange(10, jsonObjectList.Count-10);
			}
			string jsonString = MiniJSON.Json.Serialize(jsonObjectList);
			PlayerPrefs.SetString ("golfCourseSelectData", jsonString);
			PlayerPrefs.Save ();
		}
	}

	//FirstSceneへ飛ぶで(データ削除しちゃうで)
	public static void GoFirstScene () {
		// Wipes local data and then returns to FirstScene; Fail and ReceiptFail use it as the
		// close callback for a 401 reply.
		Util.DeleteAllData ();
		Shutter.BackPrevScene ("FirstScene");
	}

	//入力文字列から絵文字を削除する
	public static string CheckInputString (string str) {
		// Strips characters in four passes. The first removes any UTF-16 surrogate pair, which
		// drops every character outside the BMP, not only emoji. The second removes '#' or a digit
		// directly followed by the combining mark U+20E3. The third removes a fixed list of single
		// BMP symbols, and the fourth removes U+200D, U+27BF and the variation selectors U+FE0E
		// and U+FE0F. Each Debug.Log shows the string after one pass.
		Debug.Log ("元の文字列:" + str);
		//サロゲートペア削除
		//絵文字削除
		string afterText = Regex.Replace (str, @"[\uD800-\uDBFF][\uDC00-\uDFFF]", "");
		Debug.Log ("サロゲートペア削除後の文字列:" + afterText);
		//_合成数値削除
		afterText = Regex.Replace (afterText, @"(\u0023|[\u0030-\u0039])\u20E3", "");
		Debug.Log ("合成数値削除後の文字列:" + afterText);
		//絵文字削除
		afterText = Regex.Replace (afterText, @"\u00A9|\u00AE|\u2002|\u2003|\u2005|\u203C|\u2049|\u2122|\u2139|[\u2194-\u2199]|\u21A9|\u21AA|\u231A|\u231B|\u23E9|\u23EA|\u23EB|\u23EC|\u23F0|\u23F3|\u24C2|\u25AA|\u25AB|\u25B6|\u25C0|\u25FB|\u25FC|\u25FD|\u25FE|\u2600|\u2601|\u260E|\u2611|\u2614|\u2615|\u261D|\u263A|\u2648|\u2649|\u264A|\u264B|\u264C|\u264D|\u264E|\u264F|\u2650|\u2651|\u2652|\u2653|\u2660|\u2663|\u2665|\u2666|\u2668|\u267B|\u267F|\u2693|\u26A0|\u26A1|\u26AA|\u26AB|\u26BD|\u26BE|\u26C4|\u26C5|\u26CE|\u26D4|\u26EA|\u26F2|\u26F3|\u26F5|\u26FA|\u26FD|\u2702|\u2705|\u2708|\u2709|\u270A|\u270B|\u270C|\u270F|\u2712|\u2714|\u2716|\u2728|\u2733|\u2734|\u2744|\u2747|\u274C|\u274E|\u2753|\u2754|\u2755|\u2757|\u2764|\u2795|\u2796|\u2797|\u27A1|\u27B0|\u2934|\u2935|\u2B05|\u2B06|\u2B07|\u2B1B|\u2B1C|\u2B50|\u2B55|\u3030|\u303D|\u3297|\u3299", "");
		Debug.Log ("欄対絵文字削除後の文字列:" + afterText);
		//組み合わせによる絵文字とVSの削除
		afterText = Regex.Replace (afterText, @"\u200D|\u27BF|\uFE0E|\uFE0F", "");
		Debug.Log ("今回抜けられた絵文字削除後の文字列:" + afterText);
		//文字コードを表示
		char[] chars = afterText.ToCharArray (); // 文字ごとに変換する前の1文字ごとの文字列
		string moji = string.Empty;
		foreach (char c in chars) {
			int num = System.Convert.ToInt32 (c);
			moji = string.Format ("{0:X}", num);
		}
		Debug.Log ("文字コード:" + moji);
		return afterText;
	}
	/// <summary>
	/// ニアピンorドラコンの情報をローカルに保存する
	/// </summary>
	public static void SaveInputData(bool isNearpin, IDictionary bufData){
		//どっちの配路する？
		string key = string.Empty;
		// Chooses the retry queue: failNearpinJson for nearpin, failDraconJson otherwise.
		// LoadDrNearData and SendDrNearFailData use the same key pair.
		if (isNearpin) {
			key = "failNearpinJson";
		} else {
			key = "failDraconJson";
		}
		//何も保存されてないなー？
		string inputData = PlayerPrefs.GetString(key, string.Empty);
		List<object> jsonList = null;
		if (string.IsNullOrEmpty (inputData)) {
			//初期状態作ったるわ
			jsonList = new List<object>();
		} else {
			//データぶちこんだる
			jsonList = MiniJSON.Json.Deserialize(inputData) as List<object>;
		}
		//失敗データから同じホールデータ削除
		for (int i = 0; i < jsonList.Count; i++) {
			Dictionary<string, object> removeCheckData = jsonList [i] as Dictionary<string, object>;
			// An older entry for the same competition, course and hole is replaced: only the first
			// match is removed, and the new entry goes to the end. Stored entries need compe_seq,
			// course_id and course_hole_no, and bufData needs course_id, course_hole_no,
			// yds_mem_no and yds_not_mem_no, or these lookups fail.
			if (removeCheckData ["compe_seq"].ToString () == RoundData.CompeSeq) {
				if (removeCheckData ["course_id"].ToString () == bufData ["course_id"].ToString ()) {
					if (removeCheckData ["course_hole_no"].ToString () == bufData ["course_hole_no"].ToString ()) {
						jsonList.RemoveAt (i);
						break;
					}
				}
			}
		}
		//自分の会員番号探して格納する
		for (int i = 0; i < RoundData.MemberID.Length; i++) {
			// Writes yds_mem_name into the caller's dictionary from the round player whose member
			// and not-member numbers both match. With no match, no name is added.
			if (RoundData.MemberID [i] == bufData ["yds_mem_no"].ToString () && RoundData.NotMemberID [i] == bufData ["yds_not_mem_no"].ToString ()) {
				bufData ["yds_mem_name"] = RoundData.MemberName [i];
				break;
			}
		}
		//一番後ろに追加する
		jsonList.Add(bufData);
		//保存
		inputData = MiniJSON.Json.Serialize(jsonList);
		PlayerPrefs.SetString (key, inputData);
		PlayerPrefs.Save ();
	}
	/// <summary>
	/// ローカル保存データのニアピンorドラコンを探して渡す。
	/// </summary>
	/// <returns>The draco n data.</returns>
	public static List<object> LoadDrNearData(bool isNearpin, int hole){
		//どっちの配路考えて」
		string key = string.Empty;
		if (isNearpin) {
			key = "failNearpinJson";
		} else {
			key = "failDraconJson";
		}
		//データ格納したるで
		string inputData = PlayerPrefs.GetString(key, string.Empty);
		//データが無いだとォ......？
		List<object> jsonList = null;
		if (string.IsNullOrEmpty (inputData)) {
			jsonList = new List<object>();
		} else {
			jsonList = MiniJSON.Json.Deserialize(inputData) as List<object>;
		}
		//格納するーン
		List<object> retList = new List<object> ();
		for (int i=0; i<jsonList.Count; i++) {
			Dictionary<string, object> dict = jsonList [i] as Dictionary<string, object>;
			//ここのホールかどうかサーチ用
			if (dict ["course_hole_no"].ToString () != (hole%9+1).ToString()) {
				continue;
			}
			//ここのコースかどうかサーチな
			if (hole < 9) {
				if (dict ["course_id"].ToString () != RoundData.OutCourseID) {
					continue;
				}
			}
			else {
				if (dict ["course_id"].ToString () != RoundData.InCourseID) {
					continue;
				}
			}
			//情報詰込
			Dictionary<string, object> jsonDict = new Dictionary<string, object> ();
			// Copies into a new dictionary with these names changed: yds_mem_no to mem_no,
			// yds_not_mem_no to not_mem_no, yds_mem_name to mem_name, entry_date to datetime.
			// Every key read here must be present in the stored entry.
			jsonDict ["compe_seq"] = dict ["compe_seq"].ToString();
			jsonDict ["course_id"] = dict ["course_id"].ToString();
			jsonDict ["course_hole_no"] = dict ["course_hole_no"].ToString();
			jsonDict ["group_id"] = dict ["group_id"].ToString();
			jsonDict ["mem_no"] = dict ["yds_mem_no"].ToString();
			jsonDict ["not_mem_no"] = dict ["yds_not_mem_no"].ToString();
			jsonDict ["mem_name"] = dict ["yds_mem_name"].ToString();
			jsonDict ["tee_id"] = dict ["tee_id"].ToString();
			jsonDict ["yds"] = dict ["yds"].ToString();
			jsonDict ["datetime"] = dict ["entry_date"].ToString();
			retList.Add(jsonDict);
		}
		return retList;
	}
	/// <summary>
	/// 失敗したドラコンorニアピンデータを再送信する。
	/// </summary>
	/// <param name="monoBehaviour">Mono behaviour.</param>
	/// <param name="endAction">End action.</param>
	public static void SendDrNearFailData(MonoBehaviour monoBehaviour, System.Action endAction){
		// Drains the retry queues one request at a time, nearpin first and then dracon. The
		// chain's state lives in the shared statics, so a second call replaces the first call's
		// MonoBehaviour and end action.
		bufMono = monoBehaviour;
		sendDrNearDataEndAction = endAction;
		//やるのはニアピン
		string key = "failNearpinJson";
		//失敗データ探すったろ
		string failData = PlayerPrefs.GetString (key, string.Empty);
		bufNearpin = true;
		//ないが
		if (string.IsNullOrEmpty (failData)) {
			key = "failDraconJson";
			failData = PlayerPrefs.GetString (key, string.Empty);
			bufNearpin = false;
			//ドラコンもない時は終了
			if (string.IsNullOrEmpty (failData)) {
				// Reached only when both queues are missing or empty; the end action runs once and
				// is cleared.
				if (endAction != null) {
					endAction ();
					sendDrNearDataEndAction = null;
				}
				return;
			}
		}
		//格納したる
		List<object> jsonList = null;
		jsonList = MiniJSON.Json.Deserialize (failData) as List<object>;
		if (jsonList.Count > 0) {
			Dictionary<string, object> dict = jsonList [0] as Dictionary<string, object>;
			IDictionary sendDict = new Hashtable ();
			foreach (string str in dict.Keys) {
				sendDict [str] = dict [str].ToString ();
			}
			//一個送ってしまうので残っている数には含まれないー
			jsonList.RemoveAt (0);
			string jsonString = MiniJSON.Json.Serialize(jsonList);
			PlayerPrefs.SetString(key, jsonString);
			PlayerPrefs.Save ();
			sendBuf = sendDict;
			if (key == "failNearpinJson") {
				API.InputNearPin (monoBehaviour, sendDict, Maintenance,
				                  NetworkDisable, Timeout, Success, Fail);
			} else {
				API.InputDrcon (monoBehaviour, sendDict, Maintenance,
				                NetworkDisable, Timeout, Success, Fail);
			}
		} else {
			//中身が無いのでキーを消す
			PlayerPrefs.DeleteKey (key);
			// An empty list "[]" has its key deleted. The recursive call then finds this queue
			// absent and moves on to the dracon queue or finishes.
			PlayerPrefs.Save ();
			SendDrNearFailData (monoBehaviour, endAction);
		}
	}
	private static void Success (WWW www)
	{
		// Used only by the retry chain. Logs every field, with null values handled by the catch.
		// It stops with a popup when result is missing or not an integer; otherwise it sends the
		// next entry whatever the integer is. On a stop, the chain ends without the end action.
		Dictionary<string, object> jsonDict = MiniJSON.Json.Deserialize (www.text) as Dictionary<string, object>;
		foreach (string jsonKey in jsonDict.Keys) {
			try {
				Debug.Log ("[InputDrcon] " + jsonKey + " -> " + jsonDict [jsonKey].ToString ());
			} catch (System.NullReferenceException) {
				Debug.Log ("[InputDrcon] " + jsonKey + " -> null");
			}
		}
		if (!jsonDict.ContainsKey ("result")) {
			Debug.LogError("InputDrconでresultが返ってないよ！");
			//エラー表示して画面から出ない
			Popup.PopupMessageBox ("サーバーから正しく値を取得できませんでした。" + Environment.NewLine + "何度も続くようであれば開発元に連絡してください。", null);
			return;
		}
		int resultInt = -1;
		if (!int.TryParse (jsonDict ["result"].ToString (), out resultInt)) {
			Debug.LogError("InputDrconでresultの変換に失敗したよ！[" + jsonDict ["result"] + "]");
			//エラー表示して画面から出ない
			Popup.PopupMessageBox ("サーバーから正しく値を取得できませんでした。" + Environment.NewLine + "何度も続くようであれば開発元に連絡してください。", null);
			return;
		}
		//再送信したる
		SendDrNearFailData (bufMono, sendDrNearDataEndAction);
	}
	//ただいまメンテ中です
	private static void Maintenance(){
		//メンテ終わったら送るから一応
		SaveInputData (bufNearpin, sendBuf);
		// Shared by the retry chain and ReceiptCheck. Puts sendBuf back into the queue chosen by
		// bufNearpin, shows the message, and ends the chain without calling the end action.
		Popup.PopupMessageBox ("ただいまサーバーメンテナンス中です。" + Environment.NewLine +"ご不便をおかけいたしますが再開までもうしばらくお待ちください。", null);
	}
	//通信エラー起きた
	private static void NetworkDisable(){
		//通信戻ったら送るから一応
		SaveInputData (bufNearpin, sendBuf);
		// Same re-queue as Maintenance, with a network error message.
		Popup.PopupMessageBox ("通信エラーが発生しました。" + Environment.NewLine +"通信環境の良いところで再度アクセスしてください。", null);
	}
	//タイムアウてる
	private static void Timeout(){
		//復帰したら送るから一応
		SaveInputData (bufNearpin, sendBuf);
		// Same re-queue as Maintenance, with a timeout message.
		Popup.PopupMessageBox ("タイムアウトエラーが発生しました。" + Environment.NewLine +"通信環境の良いところで再度アクセスしてください。", null);
	}
	private static void Fail(WWW www)
	{
		//失敗したからローカルに保存
		SaveInputData (bufNearpin, sendBuf);
		string responseCode = string.Empty;
		try{
			if (www.responseHeaders.ContainsKey("STATUS"))
			{
				responseCode = www.responseHeaders["STATUS"];
			}
			else
				responseCode = www.responseHeaders["NULL"];
		}catch(System.Exception){
			responseCode = www.error;
		}
		
		Debug.Log("FriendEntryResponseCode:" + responseCode);
		// Matching uses Contains on the whole status text, e.g. "HTTP/1.1 404 Not Found" hits the
		// 404 branch. Branches are tried in order 400, 401, 404, 405, 406. A 401, or the text "No
		// authentication challenges found", closes into GoFirstScene, which wipes local data.
		if(responseCode.Contains("400")){
			Popup.PopupMessageBox("システムエラーです。",null);
		}else if(responseCode.Contains("401") || responseCode.Contains("No authentication challenges found")){
			Popup.PopupMessageBox("データは引継がれました。",GoFirstScene);
		}else if(responseCode.Contains("404")){
			Popup.PopupMessageBox("通信エラーが発生しました。" + Environment.NewLine +"通信環境の良いところで再度アクセスしてください。",null);
		}else if(responseCode.Contains("405")){
			Popup.PopupMessageBox("NGワードです。",null); 
		}else if(responseCode.Contains("406")){
			Popup.PopupMessageBox("データがありません。",null);
		}else {
			Popup.PopupMessageBox("通信エラーが発生しました。" + Environment.NewLine +"通信環境の良いところで再度アクセスしてください。",null);
		}
	}
	/// <summary>
	/// Same status mapping as Fail, but nothing is re-queued. An extra 403 branch only stops the
	/// indicator and shows no box.
	/// </summary>
	private static void ReceiptFail(WWW www)
	{
		string responseCode = string.Empty;
		try{
			if (www.responseHeaders.ContainsKey("STATUS"))
			{
				responseCode = www.responseHeaders["STATUS"];
			}
			else
				responseCode = www.responseHeaders["NULL"];
		}catch(System.Exception){
			responseCode = www.error;
		}
		
		Debug.Log("FriendEntryResponseCode:" + responseCode);
		if(responseCode.Contains("400")){
			Popup.PopupMessageBox("システムエラーです。",null);
		}else if(responseCode.Contains("401") || responseCode.Contains("No authentication challenges found")){
			Popup.PopupMessageBox("データは引継がれました。",GoFirstScene);
		}else if(responseCode.Contains("403")){//レシート記載エラーだからボックスではなくインジケーターだけにして戻ってきてくれ
			Popup.StopIndicator();
		}else if(responseCode.Contains("404")){
			Popup.PopupMessageBox("通信エラーが発生しました。" + Environment.NewLine +"通信環境の良いところで再度アクセスしてください。",null);
		}else if(responseCode.Contains("405")){
			Popup.PopupMessageBox("NGワードです。",null); 
		}else if(responseCode.Contains("406")){
			Popup.PopupMessageBox("データがありません。",null);
		}else {
			Popup.PopupMessageBox("通信エラーが発生しました。" + Environment.NewLine +"通信環境の良いところで再度アクセスしてください。",null);
		}
	}
	/// <summary>
	/// Posts the member number and device ID for a receipt check. SuccessAction waits in
	/// receiptSuccessAction until ReceiptSuccess accepts the reply.
	/// </summary>
	public static void ReceiptCheck (MonoBehaviour monoBehaviour, System.Action SuccessAction){
		receiptSuccessAction = SuccessAction;
		IDictionary receiptBuffer = new Hashtable();
		//会員番号を追加したる
		receiptBuffer.Add ("mem_no",OwnerData.MemberID);
		//デバイスIDを追加したる
		receiptBuffer.Add ("device_id",Util.GetDeviceID());

		API.AndroidReceiptCheck (monoBehaviour,receiptBuffer,
		                         Maintenance, NetworkDisable,Timeout,ReceiptSuccess,ReceiptFail);
	}

	//レシートチェック情報成功
	private static void ReceiptSuccess (WWW www)
	{
		// Returns early, only logging, when result is missing, not an integer, or -1. In those
		// cases the billing state and the stored action stay as they were.
		Dictionary<string, object> jsonDict = MiniJSON.Json.Deserialize (www.text) as Dictionary<string, object>;
		foreach (string jsonKey in jsonDict.Keys) {
			Debug.Log("[Util.ReceiptSuccess]" + jsonKey + " -> " + jsonDict[jsonKey].ToString());
		}
		if (!jsonDict.ContainsKey("result")) {
			Debug.LogError("MyPageのレスポンスデータにresult無いけどどうなってんの？");
			return;
		}
		int resultInt = -1;
		if (!int.TryParse(jsonDict["result"].ToString(), out resultInt)) {
			Debug.LogError("MyPageのレスポンスデータ変換失敗！[" + jsonDict["result"] + "]");
			return;
		}
		if (resultInt == -1) {
			Debug.Log("ReceiptCheckシステムエラーやって。");
			return;
		}
		
		//課金状態を取得
		OwnerData.RegistType = int.Parse(jsonDict["regist_type"].ToString());
		// regist_type is treated as bit flags: any value below NONE or above LITE | RESERVATION is
		// rejected with a popup before NonBillingFlg, RegistEndDate or CheckDate change.
		if(OwnerData.RegistType < (int)OwnerData.REGIST_TYPE.NONE || OwnerData.RegistType > ((int)OwnerData.REGIST_TYPE.LITE | (int)OwnerData.REGIST_TYPE.RESERVATION)){
			Debug.LogError("DataSuccessionでregist_typeが範囲外！[" + OwnerData.RegistType + "]");
			//エラー表示して画面から出ない
			Popup.PopupMessageBox("サーバーから正しく値を取得できませんでした。", null);
			return;
		}
		int _regist = 0;
		// Masks RegistType with LITE and compares the result with NONE; NonBillingFlg is set from
		// that comparison alone.
		_regist = OwnerData.RegistType & (int)OwnerData.REGIST_TYPE.LITE;
		//課金フラグ取得
		if(_regist == (int)OwnerData.REGIST_TYPE.NONE){
			OwnerData.NonBillingFlg = true;
		}
		else{
			OwnerData.NonBillingFlg = false;
		}
		//課金終了日を記録
		OwnerData.RegistEndDate = jsonDict["regist_end_date"].ToString();

		//レシートチェック日時を保存
		PlayerPrefs.SetString ("CheckDate", DateTime.Today.ToString ("yyyy-MM-dd"));

		if (receiptSuccessAction != null) {
			receiptSuccessAction ();
			receiptSuccessAction = null;
		}
	}

	//旧バージョンのゴルフ場選択ログを読み込む
	public static List<string> GetOldGolfSelectHistory(){
		// Reads course IDs kept as a count under golfCourseLogCount and values under golfIDLog0,
		// golfIDLog1 and so on. A missing ID gives "-1", and a missing count gives an empty list.
		int count = PlayerPrefs.GetInt("golfCourseLogCount",0);
		List<string> reList = new List<string>();
		for (int i = 0; i < count; i++) {
			reList.Add (PlayerPrefs.GetInt ("golfIDLog" + i.ToString (), -1).ToString ());
		}
		return reList;
	}



	//レシートログを保存したる
	public static void SaveReceiptLog(string receipt, string tag){
		//保存してないか見たるわ
		string receiptLogString = PlayerPrefs.GetString ("ReceiptLog", string.Empty);
		// Appends a receipt, time and tag record to the ReceiptLog JSON list. Nothing here trims
		// the list, and ReceiptLog is not among the keys DeleteAllKeysOfPlayerPrefs removes.
		List<object> receiptLog = null;
		if (string.IsNullOrEmpty (receiptLogString)) {
			receiptLog = new List<object> ();
		} 
		else {
			receiptLog = MiniJSON.Json.Deserialize(receiptLogString) as List<object>;
		}
		Dictionary<string, string> jsonDict = new Dictionary<string, string>();
		jsonDict.Add("receipt",receipt);
		jsonDict.Add("date",DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
		jsonDict.Add("tag",tag);

		receiptLog.Add (jsonDict);
		PlayerPrefs.SetString ("ReceiptLog", MiniJSON.Json.Serialize(receiptLog));
		PlayerPrefs.Save ();
	}

	//課金状態を保存したる
	public static void SetNowPaidStatus(int type, string start, string end){
		// Stores type, start and end as JSON under "paidData", a key DeleteAllKeysOfPlayerPrefs
		// removes. There is no PlayerPrefs.Save here, so the value reaches disk at the next Save
		// elsewhere or on a normal quit.
		Dictionary<string, string> paidDataDict = new Dictionary<string, string> ();
		paidDataDict.Add ("registType", type.ToString ());
		paidDataDict.Add ("registStart", start);
		paidDataDict.Add ("registEnd", end);
		PlayerPrefs.SetString ("paidData", MiniJSON.Json.Serialize(paidDataDict));
	}

	/// <summary>
	/// Keeps the ID in two places, PlayerPrefs and MemberID/UniqueID.txt. File errors are only
	/// logged, so the preference copy is still set when the file write fails.
	/// </summary>
	public static void SetUniqueID(string id){
		PlayerPrefs.SetString ("UniqueID", id);

		string idDir = Application.persistentDataPath + "/MemberID";
		try{
			Directory.CreateDirectory(idDir);
		}
		catch (System.SystemException e)
		{
			Debug.LogWarning(e.Message);
		}

		idDir = idDir + "/UniqueID.txt";

		FileInfo fi = new FileInfo(idDir);

		StreamWriter writer = null;
		try
		{
			writer = fi.CreateText();
			writer.Write(id);
			writer.Flush();
		}	
		catch (System.SystemException e)
		{
			Debug.LogWarning(e.Message);
		}
		finally
		{
			if (writer != null)
				writer.Close();
		}
	}

	/// <summary>
	/// The file copy wins whenever the file exists and reads cleanly, so the ID survives
	/// DeleteAllData, which removes the "UniqueID" key but not this file. If reading throws, the
	/// preference value is returned.
	/// </summary>
	public static string GetUniqueID(){
		string idString = string.Empty;
		idString = PlayerPrefs.GetString ("UniqueID", string.Empty);
		string idDir = Application.persistentDataPath + "/MemberID/UniqueID.txt";
		if (File.Exists(idDir) == true)
		{
			FileInfo fi = new FileInfo(idDir);
			StreamReader reader = null;
			try
			{
				reader = new StreamReader(fi.OpenRead());
				idString = reader.ReadToEnd();
			}	
			catch (System.SystemException e)
			{
				Debug.LogWarning(e.Message);
			}
			finally
			{
				if (reader != null)
					reader.Close();
			}
		}

		return idString;
	}
}
