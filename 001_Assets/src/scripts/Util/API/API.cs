/*
 * Wraps each server endpoint the app calls in a static method that builds a new WWWClient, fills
 * its request body, attaches the caller's callbacks and starts the request, returning before any
 * response arrives. Most URLs are APIData.Http + APIData.Address + a fixed path; GetCompeList adds
 * a member ID, GetGolfDB a version number and GetMapDownload a folder and file name, while Test
 * and JSONTest use a fixed host instead. Parameters travel one of two ways: copied key by key as
 * text fields through AddData, or handed whole to SetJsonData, and several endpoints offer both
 * forms under a Json-suffixed twin. Results reach the caller only through the done, fail,
 * maintenance, network-disabled and timeout callbacks stored on the client, since every method
 * returns void. The class keeps no state, so each call stands on its own.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Has no fields: each method creates its own WWWClient and never keeps a reference to it, so
/// overlapping calls share nothing inside this class. The only shared inputs are the static
/// APIData.Http, APIData.Address and OwnerData.MemberID values, which are read at the moment each
/// call builds its URL, so changing them affects later calls but not requests already built.
/// </summary>
public static class API 
{
	/// <summary>
	/// Sends one request to a hard-coded host rather than through APIData, with no body and no
	/// callbacks attached, so this method gives its caller no way to learn whether the request
	/// succeeded, failed or timed out.
	/// </summary>
	public static void Test( MonoBehaviour monoBehaviour )
	{
		// The whole URL is a literal here, so changing APIData.Http or APIData.Address does not
		// move this request.
		WWWClient client = new WWWClient( monoBehaviour, "http://203.0.113.10/demo-service/score-check-golf/ranking/testTimeout/5" );
		client.Timeout = 10;
		// Timeout is assigned before Request so the value is already on the client when the
		// request starts; the same order holds in every method below.
		client.Request();
	}

	// デバイス登録確認
	public static void CheckDevice( MonoBehaviour monoBehaviour
	                               , IDictionary sendData
	                               , System.Action maintenanceDelegate
	                               , System.Action networkDisableDelegate
	                               , System.Action timeoutDelegate
	                               , System.Action<WWW> doneDelegate
	                               , System.Action<WWW> failDelegate
	                               )
	{
		// Sends the device check as plain form fields. The path is concatenated straight onto
		// APIData.Http + APIData.Address with no separator inserted, so those two values together
		// must already end where 'v2Device/checkDevice' can follow; the same rule holds for every
		// APIData-based URL in this class.
		WWWClient client = new WWWClient( monoBehaviour, APIData.Http + APIData.Address + "v2Device/checkDevice" );
		// Ten is the timeout most methods here use; GetMapDownload, GetScoreImageJson and the two
		// purchase calls use 20, and GetGolfDB uses 30.
		client.Timeout = 10;

		// パラメータ指定
		foreach( string key in sendData.Keys )
		{
			// Every value is turned into text with ToString before it is added, so an int 18 is
			// sent as "18" and a bool true as "True". A null value throws NullReferenceException
			// here, a key that is not a string throws InvalidCastException from the foreach cast,
			// and a null sendData fails at sendData.Keys; each of these ends the method before
			// Request runs. An empty dictionary just adds no fields and the request still goes
			// out.
			client.AddData( key, sendData[key].ToString() );
		}

		// All five callbacks are stored on the client before Request, so none is attached after
		// the request has started. The maintenance, network-disabled and timeout callbacks take no
		// arguments, while done and fail receive the WWW object, so only those two can read the
		// response text, bytes or error.
		client.OnMaintenance = maintenanceDelegate;
		client.OnNetworkDisable = networkDisableDelegate;
		client.OnTimeout = timeoutDelegate;
		client.OnFail = failDelegate;
		client.OnDone = doneDelegate;

		// Returns as soon as the request is started; because nothing is returned, the caller
		// learns the outcome only through whichever callback the client invokes.
		client.Request();
	}

	// デバイス登録確認（JSON版）
	public static void CheckDeviceJson( MonoBehaviour monoBehaviour
	                                   , IDictionary sendData
	                                   , System.Action maintenanceDelegate
	                                   , System.Action networkDisableDelegate
	                                   , System.Action timeoutDelegate
	                                   , System.Action<WWW> doneDelegate
	                                   , System.Action<WWW> failDelegate
	                                   )
	{
		// Same endpoint and timeout as CheckDevice; only the body differs, because the whole
		// dictionary goes to SetJsonData instead of being copied field by field, so how keys and
		// values are encoded is left to WWWClient rather than to ToString in this class.
		WWWClient client = new WWWClient( monoBehaviour, APIData.Http + APIData.Address + "v2Device/checkDevice" );
		client.Timeout = 10;

		// パラメータ指定
		client.SetJsonData( sendData );

		// Handler wiring is identical to the form version, so a caller can switch between
		// CheckDevice and CheckDeviceJson without changing any of its callbacks.
		client.OnMaintenance = maintenanceDelegate;
		client.OnNetworkDisable = networkDisableDelegate;
		client.OnTimeout = timeoutDelegate;
		client.OnFail = failDelegate;
		client.OnDone = doneDelegate;

		client.Request();
	}

	// プロフィール新規作成
	public static void InputProfile( MonoBehaviour monoBehaviour
	                                , IDictionary sendData
	                                , System.Action maintenanceDelegate
	                                , System.Action networkDisableDelegate
	                                , System.Action timeoutDelegate
	                                , System.Action<WWW> doneDelegate
	                                , System.Action<WWW> failDelegate
	                                )
	{
		// Creates a profile by posting each sendData entry as a text field to
		// v2MyProfile/inputProfile; this method only reads the dictionary, so the caller may reuse
		// it after the call.
		WWWClient client = new WWWClient( monoBehaviour, APIData.Http + APIData.Address + "v2MyProfile/inputProfile" );
		client.Timeout = 10;

		// パラメータ指定
		foreach( string key in sendData.Keys )
		{
			// A value that is itself a collection is sent as its ToString result, which for
			// Hashtable, Dictionary or ArrayList is the type name rather than the contents;
			// InputRound is the only method here that flattens a nested dictionary into separate
			// fields.
			client.AddData( key, sendData[key].ToString() );
		}

		client.OnMaintenance = maintenanceDelegate;
		client.OnNetworkDisable = networkDisableDelegate;
		client.OnTimeout = timeoutDelegate;
		client.OnFail = failDelegate;
		client.OnDone = doneDelegate;

		client.Request();
	}

	// プロフィール新規作成
	public static void InputProfileJson( MonoBehaviour monoBehaviour
	                                    , IDictionary sendData
	                                    , System.Action maintenanceDelegate
	                                    , System.Action networkDisableDelegate
	                                    , System.Action timeoutDelegate
	                                    , System.Action<WWW> doneDelegate
	                                    , System.Action<WWW> failDelegate
	                                    )
	{
		// JSON twin of InputProfile against the same path; here the dictionary goes to SetJsonData
		// whole and no per-value ToString happens in this class.
		WWWClient client = new WWWClient( monoBehaviour, APIData.Http + APIData.Address + "v2MyProfile/inputProfile" );
		client.Timeout = 10;

		// パラメータ指定
		client.SetJsonData( sendData );

		client.OnMaintenance = maintenanceDelegate;
		client.OnNetworkDisable = networkDisableDelegate;
		client.OnTimeout = timeoutDelegate;
		client.OnFail = failDelegate;
		client.OnDone = doneDelegate;

		client.Request();
	}

	// プロフィール更新
	public static void UpdateProfile( MonoBehaviour monoBehaviour
	                                 , IDictionary sendData
	                                 , System.Action maintenanceDelegate
	                                 , System.Action networkDisableDelegate
	                                 , System.Action timeoutDelegate
	                                 , System.Action<WWW> doneDelegate
	                                 , System.Action<WWW> failDelegate
	                                 )
	{
		// Updates the profile through v2MyProfile/updateProfile with form fields; it differs from
		// the create call only in its path, keeping the same timeout and callback set.
		WWWClient client = new WWWClient( monoBehaviour, APIData.Http + APIData.Address + "v2MyProfile/updateProfile" );
		client.Timeout = 10;

		// パラメータ指定
		foreach( string key in sendData.Keys )
		{
			client.AddData( key, sendData[key].ToString() );
		}

		client.OnMaintenance = maintenanceDelegate;
		client.OnNetworkDisable = networkDisableDelegate;
		client.OnTimeout = timeoutDelegate;
		client.OnFail = failDelegate;
		client.OnDone = doneDelegate;

		client.Request();
	}

	// プロフィール更新
	public static void UpdateProrileJson( MonoBehaviour monoBehaviour
	                                     , IDictionary sendData
	                                     , System.Action maintenanceDelegate
	                                     , System.Action networkDisableDelegate
	                                     , System.Action timeoutDelegate
	                                     , System.Action<WWW> doneDelegate
	                                     , System.Action<WWW> failDelegate
	                                     )
	{
		// JSON form of UpdateProfile, sending to the same updateProfile path with the same 10
		// timeout.
		WWWClient client = new WWWClient( monoBehaviour, APIData.Http + APIData.Address + "v2MyProfile/updateProfile" );
		client.Timeout = 10;

		client.SetJsonData( sendData );

		client.OnMaintenance = maintenanceDelegate;
		client.OnNetworkDisable = networkDisableDelegate;
		client.OnTimeout = timeoutDelegate;
		client.OnFail = failDelegate;
		client.OnDone = doneDelegate;

		client.Request();
	}

	// プロフィール一覧取得
	public static void GetProfile( MonoBehaviour monoBehaviour
	                              , IDictionary sendData
	                              , System.Action maintenanceDelegate
	                              , System.Action networkDisableDelegate
	                              , System.Action timeoutDelegate
	                              , System.Action<WWW> doneDelegate
	                              , System.Action<WWW> failDelegate
	                              )
	{
		// Fetches profile data from v2MyProfile/getProfile; even though it only reads, its
		// parameters are sent the same way as for the write calls, as text fields added one per
		// key.
		WWWClient client = new WWWClient( monoBehaviour, APIData.Http + APIData.Address + "v2MyProfile/getProfile" );
		client.Timeout = 10;

		// パラメータ指定
		foreach( string key in sendData.Keys )
		{
			client.AddData( key, sendData[key].ToString() );
		}

		client.OnMaintenance = maintenanceDelegate;
		client.OnNetworkDisable = networkDisableDelegate;
		client.OnTimeout = timeoutDelegate;
		client.OnFail = failDelegate;
		client.OnDone = doneDelegate;

		client.Request();
	}

	// プロフィール一覧取得
	public static void GetProfileJson( MonoBehaviour monoBehaviour
	                                  , IDictionary sendData
	                                  , System.Action maintenanceDelegate
	                                  , System.Action networkDisableDelegate
	                                  , System.Action timeoutDelegate
	                                  , System.Action<WWW> doneDelegate
	                                  , System.Action<WWW> failDelegate
	                                  )
	{
		// Same path as GetProfile with the body built by SetJsonData; the response has to be read
		// from the WWW passed to doneDelegate, since nothing is returned or stored here.
		WWWClient client = new WWWClient( monoBehaviour, APIData.Http + APIData.Address + "v2MyProfile/getProfile" );
		client.Timeout = 10;

		client.SetJsonData( sendData );

		client.OnMaintenance = maintenanceDelegate;
		client.OnNetworkDisable = networkDisableDelegate;
		client.OnTimeout = timeoutDelegate;
		client.OnFail = failDelegate;
		client.OnDone = doneDelegate;

		client.Request();
	}

	// プレイヤID検索
	public static void SearchPlayerID( MonoBehaviour monoBehaviour
	                                  , IDictionary sendData
	                                  , System.Action maintenanceDelegate
	                                  , System.Action networkDisableDelegate
	                                  , System.Action timeoutDelegate
	                                  , System.Action<WWW> doneDelegate
	                                  , System.Action<WWW> failDelegate
	                                  )
	{
		// Has no form-field variant in this class: the search parameters are only ever sent as
		// JSON to v2MyProfile/searchPlayerId.
		WWWClient client = new WWWClient( monoBehaviour, APIData.Http + APIData.Address + "v2MyProfile/searchPlayerId" );
		client.Timeout = 10;

		client.SetJsonData( sendData );

		client.OnMaintenance = maintenanceDelegate;
		client.OnNetworkDisable = networkDisableDelegate;
		client.OnTimeout = timeoutDelegate;
		client.OnFail = failDelegate;
		client.OnDone = doneDelegate;

		client.Request();
	}

	// 画面ロックパスワード登録
	public static void SetSucceedPw( MonoBehaviour monoBehaviour
	                                , IDictionary sendData
	                                , System.Action maintenanceDelegate
	                                , System.Action networkDisableDelegate
	                                , System.Action timeoutDelegate
	                                , System.Action<WWW> doneDelegate
	                                , System.Action<WWW> failDelegate
	                                )
	{
		// Posts to v2Device/setSucceedPw with form fields; whatever sendData carries is converted
		// with ToString and handed to AddData like any other value, with no extra handling in this
		// class.
		WWWClient client = new WWWClient( monoBehaviour, APIData.Http + APIData.Address + "v2Device/setSucceedPw" );
		client.Timeout = 10;

		// パラメータ指定
		foreach( string key in sendData.Keys )
		{
			client.AddData( key, sendData[key].ToString() );
		}

		client.OnMaintenance = maintenanceDelegate;
		client.OnNetworkDisable = networkDisableDelegate;
		client.OnTimeout = timeoutDelegate;
		client.OnFail = failDelegate;
		client.OnDone = doneDelegate;

		client.Request();
	}

	// 画面ロックパスワード登録
	public static void SetSucceedPwJson( MonoBehaviour monoBehaviour
	                                    , IDictionary sendData
	                                    , System.Action maintenanceDelegate
	                                    , System.Action networkDisableDelegate
	                                    , System.Action timeoutDelegate
	                                    , System.Action<WWW> doneDelegate
	                                    , System.Action<WWW> failDelegate
	                                    )
	{
		// JSON twin of SetSucceedPw targeting the same path and timeout.
		WWWClient client = new WWWClient( monoBehaviour, APIData.Http + APIData.Address + "v2Device/setSucceedPw" );
		client.Timeout = 10;

		client.SetJsonData( sendData );

		client.OnMaintenance = maintenanceDelegate;
		client.OnNetworkDisable = networkDisableDelegate;
		client.OnTimeout = timeoutDelegate;
		client.OnFail = failDelegate;
		client.OnDone = doneDelegate;

		client.Request();
	}

	// 画面ロックパスワード確認
	public static void AutherSucceedPw( MonoBehaviour monoBehaviour
	                                  , IDictionary sendData
	                                  , System.Action maintenanceDelegate
	                                  , System.Action networkDisableDelegate
	                                  , System.Action timeoutDelegate
	                                  , System.Action<WWW> doneDelegate
	                                  , System.Action<WWW> failDelegate
	                                  )
	{
		// Sends the check to v2Device/autherSucceedPw; this method does not interpret the answer,
		// so whether the check passed must be decided by doneDelegate or failDelegate from the WWW
		// they receive.
		WWWClient client = new WWWClient( monoBehaviour, APIData.Http + APIData.Address + "v2Device/autherSucceedPw" );
		client.Timeout = 10;

		// パラメータ指定
		foreach( string key in sendData.Keys )
		{
			client.AddData( key, sendData[key].ToString() );
		}

		client.OnMaintenance = maintenanceDelegate;
		client.OnNetworkDisable = networkDisableDelegate;
		client.OnTimeout = timeoutDelegate;
		client.OnFail = failDelegate;
		client.OnDone = doneDelegate;

		client.Request();
	}

	// 画面ロックパスワード確認
	public static void AutherSucceedPwJson( MonoBehaviour monoBehaviour
	                                       , IDictionary sendData
	                                       , System.Action maintenanceDelegate
	                                       , System.Action networkDisableDelegate
	                                       , System.Action timeoutDelegate
	                                       , System.Action<WWW> doneDelegate
	                                       , System.Action<WWW> failDelegate
	                                       )
	{
		// JSON twin of AutherSucceedPw, using the same path, timeout and callbacks.
		WWWClient client = new WWWClient( monoBehaviour, APIData.Http + APIData.Address + "v2Device/autherSucceedPw" );
		client.Timeout = 10;

		client.SetJsonData( sendData );

		client.OnMaintenance = maintenanceDelegate;
		client.OnNetworkDisable = networkDisableDelegate;
		client.OnTimeout = timeoutDelegate;
		client.OnFail = failDelegate;
		client.OnDone = doneDelegate;

		client.Request();
	}

	/// <summary>
	/// ゴルフ一覧
	/// </summary>
	public static void GolfList(MonoBehaviour monoBehaviour
	                            , System.Action maintenanceDelegate
	                            , System.Action networkDisableDelegate
	                            , System.Action timeoutDelegate
	                            , System.Action<WWW> doneDelegate
	                            , System.Action<WWW> failDelegate)
	{
		// Takes no sendData and adds no fields, so it simply requests the file dat/golflist.zip
		// under the base address; the WWW handed to doneDelegate carries the archive's bytes, and
		// nothing in this class unpacks them.
		WWWClient client = new WWWClient( monoBehaviour, APIData.Http + APIData.Address + "dat/golflist.zip" );
		client.Timeout = 10;

		client.OnMaintenance = maintenanceDelegate;
		client.OnNetworkDisable = networkDisableDelegate;
		client.OnTimeout = timeoutDelegate;
		client.OnFail = failDelegate;
		client.OnDone = doneDelegate;
		
		client.Request();
	}

	/// <summary>
	/// 期間情報（DB更新情報）
	/// </summary>
	public static void GetValue(MonoBehaviour monoBehaviour 
	                            , IDictionary sendData
	                            , System.Action MaintenanceDelegate
	                            , System.Action networkDisableDelegate
	                            , System.Action timeoutDelegate
	                            , System.Action<WWW> doneDelegate
	                            , System.Action<WWW> failDelegate)
	{
		// Requests v2System/getValue with form fields. Its maintenance parameter is named
		// MaintenanceDelegate with a capital M, which only matters to callers that pass arguments
		// by name.
		WWWClient client = new WWWClient( monoBehaviour, APIData.Http + APIData.Address + "v2System/getValue" );
		client.Timeout = 10;

		// パラメータ指定
		foreach( string key in sendData.Keys )
		{
			client.AddData( key, sendData[key].ToString() );
		}

		client.OnMaintenance = MaintenanceDelegate;
		client.OnNetworkDisable = networkDisableDelegate;
		client.OnTimeout = timeoutDelegate;
		client.OnFail = failDelegate;
		client.OnDone = doneDelegate;

		client.Request();
	}

	/// <summary>
	/// コンペ一覧
	/// </summary>
	public static void GetCompeList(MonoBehaviour monoBehaviour 
	                            , System.Action networkDisableDelegate
	                            , System.Action timeoutDelegate
	                            , System.Action<WWW> doneDelegate
	                            , System.Action<WWW> failDelegate)
	{
		// Appends OwnerData.MemberID directly after 'score-check-golf/compe/getCompeList/',
		// reading it at the moment of the call, so a member ID of 1234 gives a path ending in
		// 'getCompeList/1234'. The ID is concatenated without URL escaping, an empty ID leaves the
		// path ending in a slash, and no body fields are added.
		WWWClient client = new WWWClient( monoBehaviour, APIData.Http + APIData.Address + "score-check-golf/compe/getCompeList/" + OwnerData.MemberID );
		client.Timeout = 10;

		// This method takes no maintenance callback and assigns nothing to OnMaintenance, so only
		// the network, timeout, fail and done handlers are set for this request.
		client.OnNetworkDisable = networkDisableDelegate;
		client.OnTimeout = timeoutDelegate;
		client.OnFail = failDelegate;
		client.OnDone = doneDelegate;
		
		client.Request();
	}

	/// <summary>
	/// ゴルフデータベース
	/// </summary>
	public static void GetGolfDB(MonoBehaviour monoBehaviour
	                             , int version
	                             , System.Action maintenanceDelegate
	                             , System.Action networkDisableDelegate
	                             , System.Action timeoutDelegate
	                             , System.Action<WWW> doneDelegate
	                             , System.Action<WWW> failDelegate)
	{
		// The client starts as null and is assigned on the next line; nothing runs in between, so
		// it is never used while null.
		WWWClient client = null;

		// The int version is concatenated into the file name, so version 7 requests
		// 'dat/golfdata7.db' and -1 produces 'dat/golfdata-1.db'; the number is not checked here.
		client = new WWWClient( monoBehaviour, APIData.Http + APIData.Address + "dat/golfdata" + version + ".db" );
		// Thirty is the longest timeout in this class; every other request uses 10 or 20.
		client.Timeout = 30;   //ダウンロードに時間がかかるため

		client.OnMaintenance = maintenanceDelegate;
		client.OnNetworkDisable = networkDisableDelegate;
		client.OnTimeout = timeoutDelegate;
		client.OnFail = failDelegate;
		client.OnDone = doneDelegate;

		client.Request();
	}
	
	/// <summary>
	/// ゴルフ場情報
	/// </summary>
	public static void GetGolfData(MonoBehaviour monoBehaviour
	                              , IDictionary sendData
	                              , System.Action maintenanceDelegate
	                              , System.Action networkDisableDelegate
	                              , System.Action timeoutDelegate
	                              , System.Action<WWW> doneDelegate
	                              , System.Action<WWW> failDelegate)
	{
		// Requests course data from v2GolfData/getGolfData with form fields; contrast GetGolfDB,
		// which downloads a whole database file and sends no parameters.
		WWWClient client = new WWWClient( monoBehaviour, APIData.Http + APIData.Address + "v2GolfData/getGolfData" );
		client.Timeout = 10;

		// パラメータ指定
		foreach( string key in sendData.Keys )
		{
			client.AddData( key, sendData[key].ToString() );
		}

		client.OnMaintenance = maintenanceDelegate;
		client.OnNetworkDisable = networkDisableDelegate;
		client.OnTimeout = timeoutDelegate;
		client.OnFail = failDelegate;
		client.OnDone = doneDelegate;
		
		client.Request();
	}

	/// <summary>
	/// ゴルフ場情報（JSON版）
	/// </summary>
	public static void GetGolfDataJson(MonoBehaviour monoBehaviour
	                                   , IDictionary sendData
	                                   , System.Action maintenanceDelegate
	                                   , System.Action networkDisableDelegate
	                                   , System.Action timeoutDelegate
	                                   , System.Action<WWW> doneDelegate
	                                   , System.Action<WWW> failDelegate)
	{
		// JSON twin of GetGolfData against the same path; callers choose between them only by how
		// sendData is encoded.
		WWWClient client = new WWWClient( monoBehaviour, APIData.Http + APIData.Address + "v2GolfData/getGolfData" );
		client.Timeout = 10;

		client.SetJsonData( sendData );

		client.OnMaintenance = maintenanceDelegate;
		client.OnNetworkDisable = networkDisableDelegate;
		client.OnTimeout = timeoutDelegate;
		client.OnFail = failDelegate;
		client.OnDone = doneDelegate;
		
		client.Request();
	}

	/// <summary>
	/// ラウンド一覧
	/// </summary>
	public static void ListRound(MonoBehaviour monoBehaviour 
	                             , IDictionary sendData
	                             , System.Action maintenanceDelegate
	                               , System.Action networkDisableDelegate
	                             , System.Action timeoutDelegate
	                             , System.Action<WWW> doneDelegate
	                             , System.Action<WWW> failDelegate)
	{
		// Lists rounds through v2RoundList/listRound, sending each sendData entry as its own text
		// field.
		WWWClient client = new WWWClient( monoBehaviour, APIData.Http + APIData.Address + "v2RoundList/listRound" );
		client.Timeout = 10;

		// パラメータ指定
		foreach( string key in sendData.Keys )
		{
			client.AddData( key, sendData[key].ToString() );
		}

		client.OnMaintenance = maintenanceDelegate;
		client.OnNetworkDisable = networkDisableDelegate;
		client.OnTimeout = timeoutDelegate;
		client.OnFail = failDelegate;
		client.OnDone = doneDelegate;

		client.Request();
	}

	/// <summary>
	/// ラウンド一覧（JSON版）
	/// </summary>
	public static void ListRoundJson(MonoBehaviour monoBehaviour 
	                                 , IDictionary sendData
	                                 , System.Action maintenanceDelegate
	                                 , System.Action networkDisableDelegate
	                                 , System.Action timeoutDelegate
	                                 , System.Action<WWW> doneDelegate
	                                 , System.Action<WWW> failDelegate)
	{
		// JSON twin of ListRound, same path and 10 timeout.
		WWWClient client = new WWWClient( monoBehaviour, APIData.Http + APIData.Address + "v2RoundList/listRound" );
		client.Timeout = 10;

		// パラメータ指定
		client.SetJsonData( sendData );

		client.OnMaintenance = maintenanceDelegate;
		client.OnNetworkDisable = networkDisableDelegate;
		client.OnTimeout = timeoutDelegate;
		client.OnFail = failDelegate;
		client.OnDone = doneDelegate;
		
		client.Request();
	}

	/// <summary>
	/// ラウンド履歴
	/// </summary>
	public static void ListHistory(MonoBehaviour monoBehaviour 
	                               , IDictionary sendData
	                               , System.Action maintenanceDelegate
	                                 , System.Action networkDisableDelegate
	                               , System.Action timeoutDelegate
	                               , System.Action<WWW> doneDelegate
	                               , System.Action<WWW> failDelegate)
	{
		// Sends the history query as form fields to v2History/listHistory; any filtering or paging
		// is whatever keys the caller puts in sendData.
		WWWClient client = new WWWClient( monoBehaviour, APIData.Http + APIData.Address + "v2History/listHistory" );
		client.Timeout = 10;

		foreach( string key in sendData.Keys )
		{
			client.AddData( key, sendData[key].ToString() );
		}

		client.OnMaintenance = maintenanceDelegate;
		client.OnNetworkDisable = networkDisableDelegate;
		client.OnTimeout = timeoutDelegate;
		client.OnFail = failDelegate;
		client.OnDone = doneDelegate;
		
		client.Request();
	}

	/// <summary>
	/// ラウンド履歴削除
	/// </summary>
	public static void DeleteHistory(MonoBehaviour monoBehaviour 
	                  , IDictionary sendData
	                  , System.Action maintenanceDelegate
	                                 , System.Action networkDisableDelegate
	                  , System.Action timeoutDelegate
	                  , System.Action<WWW> doneDelegate
	                  , System.Action<WWW> failDelegate)
	{
		// Deletes history through v2History/deleteHistory. Each call to this method calls Request
		// once and nothing here retries or confirms, so a second call sends a second delete
		// request.
		WWWClient client = new WWWClient( monoBehaviour, APIData.Http + APIData.Address + "v2History/deleteHistory" );
		client.Timeout = 10;

		foreach( string key in sendData.Keys )
		{
			client.AddData( key, sendData[key].ToString() );
		}

		client.OnMaintenance = maintenanceDelegate;
		client.OnNetworkDisable = networkDisableDelegate;
		client.OnTimeout = timeoutDelegate;
		client.OnFail = failDelegate;
		client.OnDone = doneDelegate;
		
		client.Request();
	}

	/// <summary>
	/// ラウンド期間統計
	/// </summary>
	public static void GetStats(MonoBehaviour monoBehaviour 
	                             , IDictionary sendData
	                             , System.Action maintenanceDelegate
	                               , System.Action networkDisableDelegate
	                             , System.Action timeoutDelegate
	                             , System.Action<WWW> doneDelegate
	                             , System.Action<WWW> failDelegate)
	{
		// Requests period statistics from v2History/getStats with the usual form-field encoding
		// and handler wiring.
		WWWClient client = new WWWClient( monoBehaviour, APIData.Http + APIData.Address + "v2History/getStats" );
		client.Timeout = 10;

		// パラメータ指定
		foreach( string key in sendData.Keys )
		{
			client.AddData( key, sendData[key].ToString() );
		}

		client.OnMaintenance = maintenanceDelegate;
		client.OnNetworkDisable = networkDisableDelegate;
		client.OnTimeout = timeoutDelegate;
		client.OnFail = failDelegate;
		client.OnDone = doneDelegate;
		
		client.Request();
	}

	/// <summary>
	/// ラウンド詳細統計
	/// </summary>
	public static void GetRoundStats(MonoBehaviour monoBehaviour 
	                             , IDictionary sendData
	                             , System.Action maintenanceDelegate
	                               , System.Action networkDisableDelegate
	                             , System.Action timeoutDelegate
	                             , System.Action<WWW> doneDelegate
	                             , System.Action<WWW> failDelegate)
	{
		// Requests per-round statistics from v2History/getRoundStats, encoded the same way as
		// GetStats; the two differ only in path.
		WWWClient client = new WWWClient( monoBehaviour, APIData.Http + APIData.Address + "v2History/getRoundStats" );
		client.Timeout = 10;

		// パラメータ指定
		foreach( string key in sendData.Keys )
		{
			client.AddData( key, sendData[key].ToString() );
		}

		client.OnMaintenance = maintenanceDelegate;
		client.OnNetworkDisable = networkDisableDelegate;
		client.OnTimeout = timeoutDelegate;
		client.OnFail = failDelegate;
		client.OnDone = doneDelegate;
		
		client.Request();
	}

	/// <summary>
	/// リーダーボードランキング
	/// </summary>
	public static void ListLeaderBoard(MonoBehaviour monoBehaviour 
	                          , IDictionary sendData
	                          , System.Action maintenanceDelegate
	                                 , System.Action networkDisableDelegate
	                          , System.Action timeoutDelegate
	                          , System.Action<WWW> doneDelegate
	                          , System.Action<WWW> failDelegate)
	{
		// Requests the leaderboard from v2Lbdrnear/listLeaderboard with form fields;
		// ListAllLeaderBoard below is the same call against listAllLeaderboard.
		WWWClient client = new WWWClient( monoBehaviour, APIData.Http + APIData.Address + "v2Lbdrnear/listLeaderboard" );
		client.Timeout = 10;

		foreach( string key in sendData.Keys )
		{
			client.AddData( key, sendData[key].ToString() );
		}

		client.OnMaintenance = maintenanceDelegate;
		client.OnNetworkDisable = networkDisableDelegate;
		client.OnTimeout = timeoutDelegate;
		client.OnFail = failDelegate;
		client.OnDone = doneDelegate;
		
		client.Request();
	}

	/// <summary>
	/// リーダーボードランキング（オールスコア）
	/// </summary>
	public static void ListAllLeaderBoard(MonoBehaviour monoBehaviour 
	                                      , IDictionary sendData
	                                      , System.Action maintenanceDelegate
	                                 	  , System.Action networkDisableDelegate
	                                      , System.Action timeoutDelegate
	                                      , System.Action<WWW> doneDelegate
	                                      , System.Action<WWW> failDelegate)
	{
		// Same shape as ListLeaderBoard but sent to v2Lbdrnear/listAllLeaderboard.
		WWWClient client = new WWWClient( monoBehaviour, APIData.Http + APIData.Address + "v2Lbdrnear/listAllLeaderboard" );
		client.Timeout = 10;

		foreach( string key in sendData.Keys )
		{
			client.AddData( key, sendData[key].ToString() );
		}

		client.OnMaintenance = maintenanceDelegate;
		client.OnNetworkDisable = networkDisableDelegate;
		client.OnTimeout = timeoutDelegate;
		client.OnFail = failDelegate;
		client.OnDone = doneDelegate;
		
		client.Request();
	}

	/// <summary>
	/// ドラコン一覧
	/// </summary>
	public static void ListDriveContest(MonoBehaviour monoBehaviour 
                                      , IDictionary sendData
	                                  , System.Action maintenanceDelegate
	                               	  , System.Action networkDisableDelegate
	                                  , System.Action timeoutDelegate
	                                  , System.Action<WWW> doneDelegate
	                                  , System.Action<WWW> failDelegate)
	{
		// Lists drive contests through v2Drcon/listDriveContest with form fields;
		// ListAllDriveContest uses listAllDriveContest under the same prefix.
		WWWClient client = new WWWClient( monoBehaviour, APIData.Http + APIData.Address + "v2Drcon/listDriveContest" );
		client.Timeout = 10;

		foreach( string key in sendData.Keys )
		{
			client.AddData( key, sendData[key].ToString() );
		}

		client.OnMaintenance = maintenanceDelegate;
		client.OnNetworkDisable = networkDisableDelegate;
		client.OnTimeout = timeoutDelegate;
		client.OnFail = failDelegate;
		client.OnDone = doneDelegate;
		
		client.Request();
	}

	/// <summary>
	/// ニアピン一覧
	/// </summary>
	public static void ListNearPinContest(MonoBehaviour monoBehaviour 
	                                      , IDictionary sendData
	                                      , System.Action maintenanceDelegate
	                               	      , System.Action networkDisableDelegate
	                                      , System.Action timeoutDelegate
	                                      , System.Action<WWW> doneDelegate
	                                      , System.Action<WWW> failDelegate)
	{
		// Lists near-pin contests through v2Nearpin/listNearPin; ListAllNearPinContest is its
		// listAllNearPin counterpart.
		WWWClient client = new WWWClient( monoBehaviour, APIData.Http + APIData.Address + "v2Nearpin/listNearPin" );
		client.Timeout = 10;

		foreach( string key in sendData.Keys )
		{
			client.AddData( key, sendData[key].ToString() );
		}

		client.OnMaintenance = maintenanceDelegate;
		client.OnNetworkDisable = networkDisableDelegate;
		client.OnTimeout = timeoutDelegate;
		client.OnFail = failDelegate;
		client.OnDone = doneDelegate;
		
		client.Request();
	}

	/// <summary>
	/// コースイメージマップダウンロード
	/// </summary>
	public static void GetMapDownload(string linksId ,string file, MonoBehaviour monoBehaviour
	                                  , IDictionary sendData
	                                  , System.Action maintenanceDelegate
	                                  , System.Action networkDisableDelegate
	                                  , System.Action timeoutDelegate
	                                  , System.Action<WWW> doneDelegate
	                                  , System.Action<WWW> failDelegate)
	{
		// Builds the image path from two caller strings, so linksId "12" and file "map.png"
		// request 'img/golf/12/map.png'. Neither part is escaped, so a slash or space inside
		// either one goes into the URL unchanged. sendData is still copied as fields, and an empty
		// dictionary adds none.
		WWWClient client = new WWWClient( monoBehaviour, APIData.Http + APIData.Address + "img/golf/" + linksId + "/" + file);
		// Twenty gives the image download more time than the default 10 used by most calls here.
		client.Timeout = 20;

		foreach( string key in sendData.Keys )
		{
			client.AddData( key, sendData[key].ToString() );
		}

		client.OnMaintenance = maintenanceDelegate;
		client.OnNetworkDisable = networkDisableDelegate;
		client.OnTimeout = timeoutDelegate;
		client.OnFail = failDelegate;
		client.OnDone = doneDelegate;
		
		client.Request();
	}

	/// <summary>
	/// ショット位置情報記録
	/// </summary>
	public static void SetStrokePoint(MonoBehaviour monoBehaviour 
	                                  , IDictionary sendData
	                               	  , System.Action maintenanceDelegate
	                               	  , System.Action networkDisableDelegate
	                                  , System.Action timeoutDelegate
	                                  , System.Action<WWW> doneDelegate
	                                  , System.Action<WWW> failDelegate)
	{
		// Records stroke points by sending sendData as JSON to v2Locate/setStrokePoint; there is
		// no form-field version of this write.
		WWWClient client = new WWWClient( monoBehaviour, APIData.Http + APIData.Address + "v2Locate/setStrokePoint" );
		client.Timeout = 10;
		
		client.SetJsonData( sendData );

		client.OnMaintenance = maintenanceDelegate;
		client.OnNetworkDisable = networkDisableDelegate;
		client.OnTimeout = timeoutDelegate;
		client.OnFail = failDelegate;
		client.OnDone = doneDelegate;
		
		client.Request();
	}

	/// <summary>
	/// ショット位置情報取得
	/// </summary>
	public static void GetStrokePoint(MonoBehaviour monoBehaviour 
	                                  , IDictionary sendData
	                                  , System.Action maintenanceDelegate
	                               	  , System.Action networkDisableDelegate
	                                  , System.Action timeoutDelegate
	                                  , System.Action<WWW> doneDelegate
	                                  , System.Action<WWW> failDelegate)
	{
		// Reads stroke points from v2Locate/getStrokePoint using form fields, the opposite
		// encoding from SetStrokePoint, so the two calls cannot share one prepared body.
		WWWClient client = new WWWClient( monoBehaviour, APIData.Http + APIData.Address + "v2Locate/getStrokePoint" );
		client.Timeout = 10;
		
		foreach( string key in sendData.Keys )
		{
			client.AddData( key, sendData[key].ToString() );
		}

		client.OnMaintenance = maintenanceDelegate;
		client.OnNetworkDisable = networkDisableDelegate;
		client.OnTimeout = timeoutDelegate;
		client.OnFail = failDelegate;
		client.OnDone = doneDelegate;
		
		client.Request();
	}

	/// <summary>
	/// メモ取得
	/// </summary>
	public static void GetMemo(MonoBehaviour monoBehaviour 
	                           , IDictionary sendData
	                                  , System.Action maintenanceDelegate
	                                  , System.Action networkDisableDelegate
	                           , System.Action timeoutDelegate
	                           , System.Action<WWW> doneDelegate
	                           , System.Action<WWW> failDelegate)
	{
		// Reads a memo from v2Memo/getMemo with form fields.
		WWWClient client = new WWWClient( monoBehaviour, APIData.Http + APIData.Address + "v2Memo/getMemo" );
		client.Timeout = 10;
		
		foreach( string key in sendData.Keys )
		{
			client.AddData( key, sendData[key].ToString() );
		}

		client.OnMaintenance = maintenanceDelegate;
		client.OnNetworkDisable = networkDisableDelegate;
		client.OnTimeout = timeoutDelegate;
		client.OnFail = failDelegate;
		client.OnDone = doneDelegate;
		
		client.Request();
	}

	/// <summary>
	/// メモ保存
	/// </summary>
	public static void InputMemo(MonoBehaviour monoBehaviour 
	                           , IDictionary sendData
	                                  , System.Action maintenanceDelegate
	                                  , System.Action networkDisableDelegate
	                           , System.Action timeoutDelegate
	                           , System.Action<WWW> doneDelegate
	                           , System.Action<WWW> failDelegate)
	{
		// Saves a memo by sending sendData as JSON to v2Memo/inputMemo; GetMemo reads through form
		// fields instead.
		WWWClient client = new WWWClient( monoBehaviour, APIData.Http + APIData.Address + "v2Memo/inputMemo" );
		client.Timeout = 10;
		
		client.SetJsonData( sendData );

		client.OnMaintenance = maintenanceDelegate;
		client.OnNetworkDisable = networkDisableDelegate;
		client.OnTimeout = timeoutDelegate;
		client.OnFail = failDelegate;
		client.OnDone = doneDelegate;
		
		client.Request();
	}

	/// <summary>
	/// ラウンドメモ登録
	/// </summary>
	public static void InputRoundMemo(MonoBehaviour monoBehaviour 
	                           , IDictionary sendData
	                                  , System.Action maintenanceDelegate
	                                  , System.Action networkDisableDelegate
	                           , System.Action timeoutDelegate
	                           , System.Action<WWW> doneDelegate
	                           , System.Action<WWW> failDelegate)
	{
		// Sends to v2Memo/inputRoundMemo with the standard 10 timeout and the same five handlers
		// as the other memo calls.
		WWWClient client = new WWWClient( monoBehaviour, APIData.Http + APIData.Address + "v2Memo/inputRoundMemo" );
		client.Timeout = 10;

		client.SetJsonData( sendData );

		// パラメータ指定
		foreach( string key in sendData.Keys )
		{
			client.AddData( key, sendData[key].ToString() );
		}

		client.OnMaintenance = maintenanceDelegate;
		client.OnNetworkDisable = networkDisableDelegate;
		client.OnTimeout = timeoutDelegate;
		client.OnFail = failDelegate;
		client.OnDone = doneDelegate;
		
		client.Request();
	}

	/// <summary>
	/// クラブセット登録
	/// </summary>
	public static void InputClubSet(MonoBehaviour monoBehaviour 
	                                , IDictionary sendData
                               	  , System.Action maintenanceDelegate
                               	  , System.Action networkDisableDelegate
                                , System.Action timeoutDelegate
                                , System.Action<WWW> doneDelegate
                                , System.Action<WWW> failDelegate)
	{
		// Sends club set data to v2Clubset/inputClubSet with the standard timeout and handler set.
		WWWClient client = new WWWClient( monoBehaviour, APIData.Http + APIData.Address + "v2Clubset/inputClubSet" );
		client.Timeout = 10;

		client.SetJsonData( sendData );

		// パラメータ指定
		foreach( string key in sendData.Keys )
		{
			client.AddData( key, sendData[key].ToString() );
		}

		client.OnMaintenance = maintenanceDelegate;
		client.OnNetworkDisable = networkDisableDelegate;
		client.OnTimeout = timeoutDelegate;
		client.OnFail = failDelegate;
		client.OnDone = doneDelegate;

		client.Request();
	}

	/// <summary>
	/// クラブセット取得
	/// </summary>
	public static void GetClubSet(MonoBehaviour monoBehaviour 
	                              , IDictionary sendData
	                              , System.Action maintenanceDelegate
	                              , System.Action networkDisableDelegate
	                              , System.Action timeoutDelegate
	                              , System.Action<WWW> doneDelegate
	                              , System.Action<WWW> failDelegate)
	{
		// Reads club set data from v2Clubset/getClubSet with the standard timeout and handler set.
		WWWClient client = new WWWClient( monoBehaviour, APIData.Http + APIData.Address + "v2Clubset/getClubSet" );
		client.Timeout = 10;

		// パラメータ指定
		client.SetJsonData( sendData );
		
		// パラメータ指定
		foreach( string key in sendData.Keys )
		{
			client.AddData( key, sendData[key].ToString() );
		}

		client.OnMaintenance = maintenanceDelegate;
		client.OnNetworkDisable = networkDisableDelegate;
		client.OnTimeout = timeoutDelegate;
		client.OnFail = failDelegate;
		client.OnDone = doneDelegate;
		
		client.Request();
	}

	/// <summary>
	/// ドラコン一覧取得（全件）
	/// </summary>
	public static void ListAllDriveContest(MonoBehaviour monoBehaviour 
										   , IDictionary sendData
	                                       , System.Action maintenanceDelegate
	                                       , System.Action networkDisableDelegate
	                                       , System.Action timeoutDelegate
	                                       , System.Action<WWW> doneDelegate
	                                       , System.Action<WWW> failDelegate)
	{
		// Requests the full drive contest list from v2Drcon/listAllDriveContest with form fields.
		WWWClient client = new WWWClient( monoBehaviour, APIData.Http + APIData.Address + "v2Drcon/listAllDriveContest" );
		client.Timeout = 10;

		foreach( string key in sendData.Keys )
		{
			client.AddData( key, sendData[key].ToString() );
		}

		client.OnMaintenance = maintenanceDelegate;
		client.OnNetworkDisable = networkDisableDelegate;
		client.OnTimeout = timeoutDelegate;
		client.OnFail = failDelegate;
		client.OnDone = doneDelegate;
		
		client.Request();
	}

	/// <summary>
	/// ニアピン一覧（全件）
	/// </summary>
	public static void ListAllNearPinContest(MonoBehaviour monoBehaviour 
	                                      , IDictionary sendData
	                                      , System.Action maintenanceDelegate
	                                      , System.Action networkDisableDelegate
	                                      , System.Action timeoutDelegate
	                                      , System.Action<WWW> doneDelegate
	                                      , System.Action<WWW> failDelegate)
	{
		// Requests the full near-pin list from v2Nearpin/listAllNearPin with form fields.
		WWWClient client = new WWWClient( monoBehaviour, APIData.Http + APIData.Address + "v2Nearpin/listAllNearPin" );
		client.Timeout = 10;

		foreach( string key in sendData.Keys )
		{
			client.AddData( key, sendData[key].ToString());
		}

		client.OnMaintenance = maintenanceDelegate;
		client.OnNetworkDisable = networkDisableDelegate;
		client.OnTimeout = timeoutDelegate;
		client.OnFail = failDelegate;
		client.OnDone = doneDelegate;
		
		client.Request();
	}

	/// <summary>
	/// Submits a near-pin entry to v2Nearpin/inputNearPin as form fields; deleteNearPin below
	/// targets deleteNearPin under the same prefix.
	/// </summary>
	public static void InputNearPin(MonoBehaviour monoBehaviour
	                                , IDictionary sendData
	                                , System.Action maintenanceDelegate
	                                , System.Action networkDisableDelegate
	                                , System.Action timeoutDelegate
	                                , System.Action<WWW> doneDelegate
	                                , System.Action<WWW> failDelegate)
	{
		WWWClient client = new WWWClient( monoBehaviour, APIData.Http + APIData.Address + "v2Nearpin/inputNearPin" );
		client.Timeout = 10;

		// パラメータ指定
		foreach( string key in sendData.Keys )
		{
			client.AddData( key, sendData[key].ToString() );
		}

		client.OnMaintenance = maintenanceDelegate;
		client.OnNetworkDisable = networkDisableDelegate;
		client.OnTimeout = timeoutDelegate;
		client.OnFail = failDelegate;
		client.OnDone = doneDelegate;

		client.Request();
	}

	/// <summary>
	/// Submits a drive contest entry to v2Drcon/inputDriveContest; the method name and the path
	/// differ, so searching for one will not find the other.
	/// </summary>
	public static void InputDrcon(MonoBehaviour monoBehaviour 
	                                , IDictionary sendData
	                                , System.Action maintenanceDelegate
	                                , System.Action networkDisableDelegate
	                                , System.Action timeoutDelegate
	                                , System.Action<WWW> doneDelegate
	                                , System.Action<WWW> failDelegate)
	{
		WWWClient client = new WWWClient( monoBehaviour, APIData.Http + APIData.Address + "v2Drcon/inputDriveContest" );
		client.Timeout = 10;

		// パラメータ指定
		foreach( string key in sendData.Keys )
		{
			client.AddData( key, sendData[key].ToString() );
		}

		client.OnMaintenance = maintenanceDelegate;
		client.OnNetworkDisable = networkDisableDelegate;
		client.OnTimeout = timeoutDelegate;
		client.OnFail = failDelegate;
		client.OnDone = doneDelegate;

		client.Request();
	}

	/// <summary>
	/// Sends a near-pin removal to v2Nearpin/deleteNearPin; the method name starts in lower case,
	/// so callers must use deleteNearPin exactly as written.
	/// </summary>
	public static void deleteNearPin(MonoBehaviour monoBehaviour
	                                 , IDictionary sendData
	                                 , System.Action maintenanceDelegate
	                                 , System.Action networkDisableDelegate
	                                 , System.Action timeoutDelegate
	                                 , System.Action<WWW> doneDelegate
	                                 , System.Action<WWW> failDelegate)
	{
		WWWClient client = new WWWClient( monoBehaviour, APIData.Http + APIData.Address + "v2Nearpin/deleteNearPin" );
		client.Timeout = 10;
		
		// パラメータ指定
		foreach( string key in sendData.Keys )
		{
			client.AddData( key, sendData[key].ToString() );
		}

		client.OnMaintenance = maintenanceDelegate;
		client.OnNetworkDisable = networkDisableDelegate;
		client.OnTimeout = timeoutDelegate;
		client.OnFail = failDelegate;
		client.OnDone = doneDelegate;

		client.Request();
	}

	/// <summary>
	/// Sends a drive contest removal to v2Drcon/deleteDriveContest using form fields; like
	/// deleteNearPin its name starts in lower case.
	/// </summary>
	public static void deleteDrCon(MonoBehaviour monoBehaviour  
	                               , IDictionary sendData
	                               , System.Action maintenanceDelegate
	                               , System.Action networkDisableDelegate
	                               , System.Action timeoutDelegate
	                               , System.Action<WWW> doneDelegate
	                               , System.Action<WWW> failDelegate)
	{
		WWWClient client = new WWWClient( monoBehaviour, APIData.Http + APIData.Address + "v2Drcon/deleteDriveContest" );
		client.Timeout = 10;
		
		// パラメータ指定
		foreach( string key in sendData.Keys )
		{
			client.AddData( key, sendData[key].ToString() );
		}

		client.OnMaintenance = maintenanceDelegate;
		client.OnNetworkDisable = networkDisableDelegate;
		client.OnTimeout = timeoutDelegate;
		client.OnFail = failDelegate;
		client.OnDone = doneDelegate;

		client.Request();
	}

	/// <summary>
	/// ラウンド情報取得
	/// </summary>
	public static void GetRound(MonoBehaviour monoBehaviour 
                                , IDictionary sendData
	                            , System.Action maintenanceDelegate
	                            , System.Action networkDisableDelegate
	                            , System.Action timeoutDelegate
	                            , System.Action<WWW> doneDelegate
	                            , System.Action<WWW> failDelegate)
	{
		// Fetches round information from v2RoundSet/getRound as form fields; GetRoundJson below
		// hits the same path with a JSON body.
		WWWClient client = new WWWClient( monoBehaviour, APIData.Http + APIData.Address + "v2RoundSet/getRound" );
		client.Timeout = 10;

		foreach( string key in sendData.Keys )
		{
			client.AddData( key, sendData[key].ToString() );
		}

		client.OnMaintenance = maintenanceDelegate;
		client.OnNetworkDisable = networkDisableDelegate;
		client.OnTimeout = timeoutDelegate;
		client.OnFail = failDelegate;
		client.OnDone = doneDelegate;

		client.Request();
	}

	/// <summary>
	/// ラウンド情報取得（JSON版）
	/// </summary>
	public static void GetRoundJson(MonoBehaviour monoBehaviour 
                                    , IDictionary sendData
	                                , System.Action maintenanceDelegate
	                                , System.Action networkDisableDelegate
	                                , System.Action timeoutDelegate
	                                , System.Action<WWW> doneDelegate
	                                , System.Action<WWW> failDelegate)
	{
		// JSON twin of GetRound, same path and timeout.
		WWWClient client = new WWWClient( monoBehaviour, APIData.Http + APIData.Address + "v2RoundSet/getRound" );
		client.Timeout = 10;

		client.SetJsonData( sendData );

		client.OnMaintenance = maintenanceDelegate;
		client.OnNetworkDisable = networkDisableDelegate;
		client.OnTimeout = timeoutDelegate;
		client.OnFail = failDelegate;
		client.OnDone = doneDelegate;
		
		client.Request();
	}

	#region Embed scorecard

	/// <summary>
	/// かんたんスコアカード
	/// </summary>
	public static void SearchEvent(MonoBehaviour monoBehaviour 
	                               , IDictionary sendData
	                               , System.Action maintenanceDelegate
	                               , System.Action networkDisableDelegate
	                               , System.Action timeoutDelegate
	                               , System.Action<WWW> doneDelegate
	                               , System.Action<WWW> failDelegate)
	{
		// Searches through v2RoundSet/searchEvent with form fields. From here to the end of the
		// region, handlers are attached through SetDelegate instead of five inline assignments,
		// with the same result on the client.
		WWWClient client = new WWWClient( monoBehaviour, APIData.Http + APIData.Address + "v2RoundSet/searchEvent" );
		client.Timeout = 10;

		// パラメータ指定
		foreach( string key in sendData.Keys )
		{
			client.AddData( key, sendData[key].ToString() );
		}

		// SetDelegate takes done before fail, and each call here passes them in that order, so the
		// success and failure handlers are not swapped.
		SetDelegate( client, maintenanceDelegate, networkDisableDelegate, timeoutDelegate, doneDelegate, failDelegate );
		client.Request();
	}

	// ラウンド開始前登録
	public static void InputRound(MonoBehaviour monoBehaviour 
                                  , IDictionary sendData
	                              , System.Action maintenanceDelegate
	                              , System.Action networkDisableDelegate
	                              , System.Action timeoutDelegate
	                              , System.Action<WWW> doneDelegate
	                              , System.Action<WWW> failDelegate)
	{
		// Registers a round at v2RoundSet/inputRound as form fields, with special handling that
		// spreads any member_list entry across several fields instead of sending its ToString
		// text.
		WWWClient client = new WWWClient( monoBehaviour, APIData.Http + APIData.Address + "v2RoundSet/inputRound" );
		client.Timeout = 10;

		// パラメータ指定
		foreach(string key in sendData.Keys)
		{
			// Logs every top-level key and value to the Unity console before it is added; string
			// concatenation prints a null value as empty here, but the AddData call below would
			// still throw on it.
			Debug.Log( key + " -> " + sendData[ key ] );
			// Contains matches any key with member_list anywhere in it, so 'member_list' and
			// 'member_list2' both take this branch. The value must be an IDictionary: with any
			// other type the as cast yields null and reading Keys throws NullReferenceException.
			if( key.Contains( "member_list" ) )
			{
				// Inner keys are cast to string by the foreach, so a member dictionary keyed by
				// ints throws InvalidCastException here.
				foreach( string okey in ( ( sendData[key] ) as IDictionary ).Keys )
				{
					Debug.Log( "[" + key + "][" + okey + "] -> " + (( sendData[key] ) as IDictionary)[okey].ToString() );
					// Each inner entry becomes one field named from both keys in brackets, so
					// member_list { "0": "abc" } is sent as field '[member_list][0]' with value
					// 'abc'. The outer key itself is not added as a field.
					client.AddData( "[" + key + "]" + "[" + okey + "]",(( sendData[key] ) as IDictionary)[okey].ToString() );
				}
			}
			else
			{
				// Every other key falls back to the same ToString conversion used by the
				// form-field methods above.
				client.AddData( key,sendData[key].ToString() );
			}

		}

		SetDelegate( client, maintenanceDelegate, networkDisableDelegate, timeoutDelegate, doneDelegate, failDelegate );
		client.Request();
	}

	// ラウンド開始前登録（JSON版）
	public static void InputRoundJson(MonoBehaviour monoBehaviour 
                                      , IDictionary sendData
	                                  , System.Action maintenanceDelegate
	                                  , System.Action networkDisableDelegate
	                                  , System.Action timeoutDelegate
	                                  , System.Action<WWW> doneDelegate
	                                  , System.Action<WWW> failDelegate)
	{
		// JSON twin of InputRound on the same path; the whole dictionary, member_list included,
		// goes to SetJsonData, so none of the bracket-name flattening above happens.
		WWWClient client = new WWWClient( monoBehaviour, APIData.Http + APIData.Address + "v2RoundSet/inputRound" );
		client.Timeout = 10;

		client.SetJsonData( sendData );

		SetDelegate( client, maintenanceDelegate, networkDisableDelegate, timeoutDelegate, doneDelegate, failDelegate );
		client.Request();
	}

	// 大会リンク開始
	public static void LinkEvent(MonoBehaviour monoBehaviour 
	                             , IDictionary sendData
	                             , System.Action maintenanceDelegate
	                             , System.Action networkDisableDelegate
	                             , System.Action timeoutDelegate
	                             , System.Action<WWW> doneDelegate
	                             , System.Action<WWW> failDelegate)
	{
		// Sends to v2RoundSet/linkEvent with form fields and the SetDelegate wiring.
		WWWClient client = new WWWClient( monoBehaviour, APIData.Http + APIData.Address + "v2RoundSet/linkEvent" );
		client.Timeout = 10;

		// パラメータ指定
		foreach( string key in sendData.Keys )
		{
			client.AddData( key, sendData[key].ToString() );
		}

		SetDelegate( client, maintenanceDelegate, networkDisableDelegate, timeoutDelegate, doneDelegate, failDelegate );
		client.Request();
	}

	// フレンド一覧取得
	public static void ListFriend(MonoBehaviour monoBehaviour 
	                              , IDictionary sendData
	                              , System.Action maintenanceDelegate
	                              , System.Action networkDisableDelegate
	                              , System.Action timeoutDelegate
	                              , System.Action<WWW> doneDelegate
	                              , System.Action<WWW> failDelegate)
	{
		// Lists friends from v2Friend/listFriend using form fields; UpdateFriendJson below writes
		// to the same prefix using JSON.
		WWWClient client = new WWWClient( monoBehaviour, APIData.Http + APIData.Address + "v2Friend/listFriend" );
		client.Timeout = 10;

		// パラメータ指定
		foreach( string key in sendData.Keys )
		{
			client.AddData( key, sendData[key].ToString() );
		}

		SetDelegate( client, maintenanceDelegate, networkDisableDelegate, timeoutDelegate, doneDelegate, failDelegate );
		client.Request();
	}

	/// <summary>
	/// フレンド更新（JSON版）
	/// </summary>
	public static void UpdateFriendJson(MonoBehaviour monoBehaviour 
                                        , IDictionary sendData
	                                    , System.Action maintenanceDelegate
	                                    , System.Action networkDisableDelegate
	                                    , System.Action timeoutDelegate
	                                    , System.Action<WWW> doneDelegate
	                                    , System.Action<WWW> failDelegate)
	{
		// Updates friends at v2Friend/updateFriend; this class offers only the JSON form of this
		// call.
		WWWClient client = new WWWClient( monoBehaviour, APIData.Http + APIData.Address + "v2Friend/updateFriend" );
		client.Timeout = 10;

		client.SetJsonData( sendData );

		SetDelegate( client, maintenanceDelegate, networkDisableDelegate, timeoutDelegate, doneDelegate, failDelegate );
		client.Request();
	}

	/// <summary>
	/// Starts a round through v2RoundEnd/startRound with a JSON body; HoleoutRoundJson and
	/// AbortRoundJson use the same prefix for later steps.
	/// </summary>
	public static void StartRoundJson(MonoBehaviour monoBehaviour
	                                  , IDictionary sendData
	                                  , System.Action maintenanceDelegate
	                                  , System.Action networkDisableDelegate
	                                  , System.Action timeoutDelegate
	                                  , System.Action<WWW> doneDelegate
	                                  , System.Action<WWW> failDelegate)
	{
		WWWClient client = new WWWClient( monoBehaviour, APIData.Http + APIData.Address + "v2RoundEnd/startRound" );
		client.Timeout = 10;
		
		client.SetJsonData( sendData );
		
		SetDelegate( client, maintenanceDelegate, networkDisableDelegate, timeoutDelegate, doneDelegate, failDelegate );
		client.Request();
	}

	/// <summary>
	/// Fetches scores from v2RoundScore/getScore, sending sendData as JSON.
	/// </summary>
	public static void GetScoreJson(MonoBehaviour monoBehaviour
	                                  , IDictionary sendData
	                                  , System.Action maintenanceDelegate
	                                  , System.Action networkDisableDelegate
	                                  , System.Action timeoutDelegate
	                                  , System.Action<WWW> doneDelegate
	                                  , System.Action<WWW> failDelegate)
	{
		WWWClient client = new WWWClient( monoBehaviour, APIData.Http + APIData.Address + "v2RoundScore/getScore" );
		client.Timeout = 10;
		
		client.SetJsonData( sendData );
		
		SetDelegate( client, maintenanceDelegate, networkDisableDelegate, timeoutDelegate, doneDelegate, failDelegate );
		client.Request();
	}

	/// <summary>
	/// Sends scores to v2RoundScore/inputScore as JSON, paired with GetScoreJson on the same
	/// prefix.
	/// </summary>
	public static void InputScoreJson(MonoBehaviour monoBehaviour
	                                , IDictionary sendData
	                                , System.Action maintenanceDelegate
	                                , System.Action networkDisableDelegate
	                                , System.Action timeoutDelegate
	                                , System.Action<WWW> doneDelegate
	                                , System.Action<WWW> failDelegate)
	{
		WWWClient client = new WWWClient( monoBehaviour, APIData.Http + APIData.Address + "v2RoundScore/inputScore" );
		client.Timeout = 10;
		
		client.SetJsonData( sendData );
		
		SetDelegate( client, maintenanceDelegate, networkDisableDelegate, timeoutDelegate, doneDelegate, failDelegate );
		client.Request();
	}

	/// <summary>
	/// Requests a score image from v2Image/getScoreImage with a 20 timeout, double the default used
	/// by the score calls beside it; the image comes back in the WWW given to doneDelegate.
	/// </summary>
	public static void GetScoreImageJson(MonoBehaviour monoBehaviour
	                                     , IDictionary sendData
	                                     , System.Action maintenanceDelegate
	                                     , System.Action networkDisableDelegate
	                                     , System.Action timeoutDelegate
	                                     , System.Action<WWW> doneDelegate
	                                     , System.Action<WWW> failDelegate)
	{
		WWWClient client = new WWWClient( monoBehaviour, APIData.Http + APIData.Address + "v2Image/getScoreImage" );
		client.Timeout = 20;
		
		client.SetJsonData( sendData );
		
		SetDelegate( client, maintenanceDelegate, networkDisableDelegate, timeoutDelegate, doneDelegate, failDelegate );
		client.Request();
	}

	/// <summary>
	/// Sends the hole-out step to v2RoundEnd/holeoutRound as JSON.
	/// </summary>
	public static void HoleoutRoundJson(MonoBehaviour monoBehaviour
	                                    , IDictionary sendData
	                                    , System.Action maintenanceDelegate
	                                    , System.Action networkDisableDelegate
	                                    , System.Action timeoutDelegate
	                                    , System.Action<WWW> doneDelegate
	                                    , System.Action<WWW> failDelegate)
	{
		WWWClient client = new WWWClient( monoBehaviour, APIData.Http + APIData.Address + "v2RoundEnd/holeoutRound" );
		client.Timeout = 10;
		
		client.SetJsonData( sendData );
		
		SetDelegate( client, maintenanceDelegate, networkDisableDelegate, timeoutDelegate, doneDelegate, failDelegate );
		client.Request();
	}

	/// <summary>
	/// Sends the abort step to v2RoundEnd/abortRound as JSON, with the standard 10 timeout.
	/// </summary>
	public static void AbortRoundJson(MonoBehaviour monoBehaviour
	                                  , IDictionary sendData
	                                  , System.Action maintenanceDelegate
	                                  , System.Action networkDisableDelegate
	                                  , System.Action timeoutDelegate
	                                  , System.Action<WWW> doneDelegate
	                                  , System.Action<WWW> failDelegate)
	{
		WWWClient client = new WWWClient( monoBehaviour, APIData.Http + APIData.Address + "v2RoundEnd/abortRound" );
		client.Timeout = 10;
		
		client.SetJsonData( sendData );
		
		SetDelegate( client, maintenanceDelegate, networkDisableDelegate, timeoutDelegate, doneDelegate, failDelegate );
		client.Request();
	}

	/// <summary>
	/// Sends iOS purchase data to v2Purchase/iosPurchase with a 20 timeout; the receipt check call
	/// further down uses 10 instead.
	/// </summary>
	public static void iOSPurchaseJson(MonoBehaviour monoBehaviour
	                                   , IDictionary sendData
	                                   , System.Action maintenanceDelegate
	                                   , System.Action networkDisableDelegate
	                                   , System.Action timeoutDelegate
	                                   , System.Action<WWW> doneDelegate
	                                   , System.Action<WWW> failDelegate)
	{
		WWWClient client = new WWWClient( monoBehaviour, APIData.Http + APIData.Address + "v2Purchase/iosPurchase" );
		client.Timeout = 20;
		
		client.SetJsonData( sendData );
		
		SetDelegate( client, maintenanceDelegate, networkDisableDelegate, timeoutDelegate, doneDelegate, failDelegate );
		client.Request();
	}

	/// <summary>
	/// Android counterpart of iOSPurchaseJson, posting to v2Purchase/androidPurchase with the same
	/// 20 timeout.
	/// </summary>
	public static void AndroidPurchaseJson(MonoBehaviour monoBehaviour
	                                       , IDictionary sendData
	                                       , System.Action maintenanceDelegate
	                                       , System.Action networkDisableDelegate
	                                       , System.Action timeoutDelegate
	                                       , System.Action<WWW> doneDelegate
	                                       , System.Action<WWW> failDelegate)
	{
		WWWClient client = new WWWClient( monoBehaviour, APIData.Http + APIData.Address + "v2Purchase/androidPurchase" );
		client.Timeout = 20;
		
		client.SetJsonData( sendData );
		
		SetDelegate( client, maintenanceDelegate, networkDisableDelegate, timeoutDelegate, doneDelegate, failDelegate );
		client.Request();
	}

	/// <summary>
	/// Updates event data at v2RoundSet/updateEvent, sending the dictionary as JSON.
	/// </summary>
	public static void UpdateEventJson(MonoBehaviour monoBehaviour
	                                   , IDictionary sendData
	                                   , System.Action maintenanceDelegate
	                                   , System.Action networkDisableDelegate
	                                   , System.Action timeoutDelegate
	                                   , System.Action<WWW> doneDelegate
	                                   , System.Action<WWW> failDelegate)
	{
		WWWClient client = new WWWClient( monoBehaviour, APIData.Http + APIData.Address + "v2RoundSet/updateEvent" );
		client.Timeout = 10;
		
		client.SetJsonData( sendData );
		
		SetDelegate( client, maintenanceDelegate, networkDisableDelegate, timeoutDelegate, doneDelegate, failDelegate );
		client.Request();
	}

	/// <summary>
	/// Updates course data at v2RoundSet/updateCourse, sending the dictionary as JSON.
	/// </summary>
	public static void UpdateCourseJson(MonoBehaviour monoBehaviour
	                                    , IDictionary sendData
	                                    , System.Action maintenanceDelegate
	                                    , System.Action networkDisableDelegate
	                                    , System.Action timeoutDelegate
	                                    , System.Action<WWW> doneDelegate
	                                    , System.Action<WWW> failDelegate)
	{
		WWWClient client = new WWWClient( monoBehaviour, APIData.Http + APIData.Address + "v2RoundSet/updateCourse" );
		client.Timeout = 10;
		
		client.SetJsonData( sendData );
		
		SetDelegate( client, maintenanceDelegate, networkDisableDelegate, timeoutDelegate, doneDelegate, failDelegate );
		client.Request();
	}

	/// <summary>
	/// Updates member data at v2RoundSet/updateMember; unlike InputRound, any member list in
	/// sendData is passed to SetJsonData whole.
	/// </summary>
	public static void UpdateMemberJson(MonoBehaviour monoBehaviour
	                                    , IDictionary sendData
	                                    , System.Action maintenanceDelegate
	                                    , System.Action networkDisableDelegate
	                                    , System.Action timeoutDelegate
	                                    , System.Action<WWW> doneDelegate
	                                    , System.Action<WWW> failDelegate)
	{
		WWWClient client = new WWWClient( monoBehaviour, APIData.Http + APIData.Address + "v2RoundSet/updateMember" );
		client.Timeout = 10;
		
		client.SetJsonData( sendData );
		
		SetDelegate( client, maintenanceDelegate, networkDisableDelegate, timeoutDelegate, doneDelegate, failDelegate );
		client.Request();
	}

	/// <summary>
	/// Starts a simulation through v2Simulation/startSimulation with a JSON body and the standard
	/// timeout.
	/// </summary>
	public static void StartSimulationJson(MonoBehaviour monoBehaviour
	                                       , IDictionary sendData
	                                       , System.Action maintenanceDelegate
	                                       , System.Action networkDisableDelegate
	                                       , System.Action timeoutDelegate
	                                       , System.Action<WWW> doneDelegate
	                                       , System.Action<WWW> failDelegate)
	{
		WWWClient client = new WWWClient( monoBehaviour, APIData.Http + APIData.Address + "v2Simulation/startSimulation" );
		client.Timeout = 10;
		
		client.SetJsonData( sendData );
		
		SetDelegate( client, maintenanceDelegate, networkDisableDelegate, timeoutDelegate, doneDelegate, failDelegate );
		client.Request();
	}

	/// <summary>
	/// Sends an iOS receipt check to v2Purchase/iosReceiptCheck as JSON; its timeout is 10, while
	/// iOSPurchaseJson allows 20.
	/// </summary>
	public static void iOSReceiptCheck(MonoBehaviour monoBehaviour 
	                                   , IDictionary sendData
	                                   , System.Action maintenanceDelegate
	                                   , System.Action networkDisableDelegate
	                                   , System.Action timeoutDelegate
	                                   , System.Action<WWW> doneDelegate
	                                   , System.Action<WWW> failDelegate)
	{
		WWWClient client = new WWWClient( monoBehaviour, APIData.Http + APIData.Address + "v2Purchase/iosReceiptCheck" );
		client.Timeout = 10;
		
		client.SetJsonData( sendData );
		
		SetDelegate( client, maintenanceDelegate, networkDisableDelegate, timeoutDelegate, doneDelegate, failDelegate );
		client.Request();
	}

	/// <summary>
	/// Android counterpart of iOSReceiptCheck, posting to v2Purchase/androidReceiptCheck.
	/// </summary>
	public static void AndroidReceiptCheck(MonoBehaviour monoBehaviour 
	                                       , IDictionary sendData
	                                       , System.Action maintenanceDelegate
	                                       , System.Action networkDisableDelegate
	                                       , System.Action timeoutDelegate
	                                       , System.Action<WWW> doneDelegate
	                                       , System.Action<WWW> failDelegate)
	{
		WWWClient client = new WWWClient( monoBehaviour, APIData.Http + APIData.Address + "v2Purchase/androidReceiptCheck" );
		client.Timeout = 10;
		
		client.SetJsonData( sendData );
		
		SetDelegate( client, maintenanceDelegate, networkDisableDelegate, timeoutDelegate, doneDelegate, failDelegate );
		client.Request();
	}

	/// <summary>
	/// Fetches an event from v2RoundSet/getEvent; this class has no form-field variant of it.
	/// </summary>
	public static void GetEvent(MonoBehaviour monoBehaviour
						  , IDictionary sendData
	                      , System.Action maintenanceDelegate
	                      , System.Action networkDisableDelegate
	                      , System.Action timeoutDelegate
	                      , System.Action<WWW> doneDelegate
	                      , System.Action<WWW> failDelegate)
	{
		WWWClient client = new WWWClient( monoBehaviour, APIData.Http + APIData.Address + "v2RoundSet/getEvent" );
		client.Timeout = 10;
		
		client.SetJsonData( sendData );
		
		SetDelegate( client, maintenanceDelegate, networkDisableDelegate, timeoutDelegate, doneDelegate, failDelegate );
		client.Request();
	}

	/// <summary>
	/// Fetches members from v2RoundSet/getMember, sending the query as JSON.
	/// </summary>
	public static void GetMember(MonoBehaviour monoBehaviour
	                            , IDictionary sendData
	                            , System.Action maintenanceDelegate
	                            , System.Action networkDisableDelegate
	                            , System.Action timeoutDelegate
	                            , System.Action<WWW> doneDelegate
	                            , System.Action<WWW> failDelegate)
	{
		WWWClient client = new WWWClient( monoBehaviour, APIData.Http + APIData.Address + "v2RoundSet/getMember" );
		client.Timeout = 10;
		
		client.SetJsonData( sendData );
		
		SetDelegate( client, maintenanceDelegate, networkDisableDelegate, timeoutDelegate, doneDelegate, failDelegate );
		client.Request();
	}

	/// <summary>
	/// Sends a device reset to v2Device/resetDevice as JSON, the only v2Device call in this region.
	/// </summary>
	public static void ResetDevice(MonoBehaviour monoBehaviour
	                               , IDictionary sendData
	                               , System.Action maintenanceDelegate
	                               , System.Action networkDisableDelegate
	                               , System.Action timeoutDelegate
	                               , System.Action<WWW> doneDelegate
	                               , System.Action<WWW> failDelegate)
	{
		WWWClient client = new WWWClient( monoBehaviour, APIData.Http + APIData.Address + "v2Device/resetDevice" );
		client.Timeout = 10;
		
		client.SetJsonData( sendData );
		
		SetDelegate( client, maintenanceDelegate, networkDisableDelegate, timeoutDelegate, doneDelegate, failDelegate );
		client.Request();
	}

	/// <summary>
	/// Lists open events from v2RoundSet/listOpenEvent as JSON; SetOpenEventScore posts under
	/// v2RoundEnd, not v2RoundSet.
	/// </summary>
	public static void ListOpenEvent(MonoBehaviour monoBehaviour
	                                 , IDictionary sendData
	                                 , System.Action maintenanceDelegate
	                                 , System.Action networkDisableDelegate
	                                 , System.Action timeoutDelegate
	                                 , System.Action<WWW> doneDelegate
	                                 , System.Action<WWW> failDelegate)
	{
		WWWClient client = new WWWClient( monoBehaviour, APIData.Http + APIData.Address + "v2RoundSet/listOpenEvent" );
		client.Timeout = 10;
		
		client.SetJsonData( sendData );
		
		SetDelegate( client, maintenanceDelegate, networkDisableDelegate, timeoutDelegate, doneDelegate, failDelegate );
		client.Request();
	}

	/// <summary>
	/// Sends open event scores to v2RoundEnd/setOpenEventScore as JSON.
	/// </summary>
	public static void SetOpenEventScore(MonoBehaviour monoBehaviour
	                                     , IDictionary sendData
	                                     , System.Action maintenanceDelegate
	                                     , System.Action networkDisableDelegate
	                                     , System.Action timeoutDelegate
	                                     , System.Action<WWW> doneDelegate
	                                     , System.Action<WWW> failDelegate)
	{
		WWWClient client = new WWWClient( monoBehaviour, APIData.Http + APIData.Address + "v2RoundEnd/setOpenEventScore" );
		client.Timeout = 10;
		
		client.SetJsonData( sendData );
		
		SetDelegate( client, maintenanceDelegate, networkDisableDelegate, timeoutDelegate, doneDelegate, failDelegate );
		client.Request();
	}

	/// <summary>
	/// Sends a contact log entry to v2Log/contactlog as JSON; the path's lower-case 'contactlog' is
	/// part of the URL as written.
	/// </summary>
	public static void ContactLog(MonoBehaviour monoBehaviour
	                              , IDictionary sendData
	                              , System.Action maintenanceDelegate
	                              , System.Action networkDisableDelegate
	                              , System.Action timeoutDelegate
	                              , System.Action<WWW> doneDelegate
	                              , System.Action<WWW> failDelegate)
	{
		WWWClient client = new WWWClient( monoBehaviour, APIData.Http + APIData.Address + "v2Log/contactlog" );
		client.Timeout = 10;
		
		client.SetJsonData( sendData );
		
		SetDelegate( client, maintenanceDelegate, networkDisableDelegate, timeoutDelegate, doneDelegate, failDelegate );
		client.Request();
	}

	/// <summary>
	/// Sends login data to v2Login/login as JSON; the response is handed unparsed to doneDelegate
	/// or failDelegate.
	/// </summary>
	public static void Login(MonoBehaviour monoBehaviour
	                         , IDictionary sendData
	                         , System.Action maintenanceDelegate
	                         , System.Action networkDisableDelegate
	                         , System.Action timeoutDelegate
	                         , System.Action<WWW> doneDelegate
	                         , System.Action<WWW> failDelegate)
	{
		WWWClient client = new WWWClient( monoBehaviour, APIData.Http + APIData.Address + "v2Login/login" );
		client.Timeout = 10;
		
		client.SetJsonData( sendData );
		
		SetDelegate( client, maintenanceDelegate, networkDisableDelegate, timeoutDelegate, doneDelegate, failDelegate );
		client.Request();
	}

	/// <summary>
	/// Posts to v2Purchase/androidNoBilling as JSON with the standard 10 timeout.
	/// </summary>
	public static void AndroidNoBilling(MonoBehaviour monoBehaviour
	                                    , IDictionary sendData
	                                    , System.Action maintenanceDelegate
	                                    , System.Action networkDisableDelegate
	                                    , System.Action timeoutDelegate
	                                    , System.Action<WWW> doneDelegate
	                                    , System.Action<WWW> failDelegate)
	{
		WWWClient client = new WWWClient( monoBehaviour, APIData.Http + APIData.Address + "v2Purchase/androidNoBilling" );
		client.Timeout = 10;
		
		client.SetJsonData( sendData );
		
		SetDelegate( client, maintenanceDelegate, networkDisableDelegate, timeoutDelegate, doneDelegate, failDelegate );
		client.Request();
	}

	/// <summary>
	/// Shared wiring step for the region's methods: copies the five callbacks onto the client in
	/// the same order the earlier methods assign them inline. It does not start the request, so
	/// every caller calls Request only after this returns.
	/// </summary>
	private static void SetDelegate( WWWClient client
	                                 , System.Action maintenance
	                                 , System.Action network
	                                 , System.Action timeout
	                                 , System.Action<WWW> done
	                                 , System.Action<WWW> fail )
	{
		client.OnMaintenance = maintenance;
		client.OnNetworkDisable = network;
		client.OnTimeout = timeout;
		client.OnFail = fail;
		client.OnDone = done;
	}

	#endregion

	
	/// <summary>
	/// Sends sendData as JSON to a hard-coded host outside APIData and attaches only a done
	/// callback, so failure, timeout, maintenance and network-disabled results are not reported to
	/// the caller.
	/// </summary>
	public static void JSONTest(	MonoBehaviour monoBehaviour
	                            , IDictionary sendData
	                            , System.Action<WWW> doneDelegate )
	{
		WWWClient client = new WWWClient( monoBehaviour, "http://203.0.113.10/demo-service/work/ej" );

		client.SetJsonData( sendData );

		client.Timeout = 10;
		
		client.OnDone = doneDelegate;
		
		// The 10 timeout and the JSON body are both set before this call, so their order relative
		// to each other does not matter here.
		client.Request();
	}
}
