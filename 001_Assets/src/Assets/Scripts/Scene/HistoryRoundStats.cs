using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using MiniJSON;

/// <summary>
/// ラウンド履歴のStatsシーン（HistoryRoundで選んだラウンドの成績）.
/// </summary>
public class HistoryRoundStats : MonoBehaviour
{
	/// <summary>Statsの行名、値のキー、単位（HistoryListのStatsと同じ）</summary>
	private static readonly string[,] STATS_ROWS = {
		{ "Round", "round_count", "" },
		{ "BestScore", "best_gross", "" },
		{ "Average", "avg_gross", "" },
		{ "Handi", "hdcp_index", "" },
		{ "Driving", "driving_rate", "y" },
		{ "Par_On", "par_on_rate", "%" },
		{ "Par_Keep", "par_keep_rate", "%" },
		{ "Birdy", "birdy_rate", "%" },
		{ "Eagle", "eagle_rate", "%" },
		{ "Pat", "pat_rate", "" },
		{ "FW_Keep", "fair_rate", "%" },
		{ "Sand_Save", "sand_save_rate", "%" },
		{ "D_FW_Keep", "drv_fair_rate", "" },
		{ "Recover", "recover_rate", "%" },
		{ "Right_Miss", "right_rate", "%" },
		{ "Left_Miss", "left_rate", "%" },
	};

	private void Start() {
		FontChecker.TextFontChange();

		Popup.StartIndicator();

		//ラウンドのStats取得
		IDictionary request = new Hashtable();
		request.Add( "mem_no", OwnerData.MemberID );
		request.Add( "device_id", Util.GetDeviceID() );
		request.Add( "compe_seq", HistoryRound.strCompeSeq );
		API.GetRoundStats( this, request, Maintenance, NetworkDisable, Timeout, GetRoundStatsSuccess, Fail );
	}

	/// <summary>
	/// メンテナンスポップアップ
	/// </summary>
	private void Maintenance() {
		Popup.PopupMessageBox( "ただいまサーバーメンテナンス中です。" + System.Environment.NewLine +
		                      "ご不便をおかけいたしますが再開までもうしばらくお待ちください。", null );
	}

	/// <summary>
	/// 回線が遅延のポップアップ
	/// </summary>
	private void NetworkDisable() {
		Popup.PopupMessageBox( "通信エラーが発生しました。" + System.Environment.NewLine +
		                      "通信環境の良いところで再度アクセスしてください。", null );
	}

	/// <summary>
	/// タイムアウトポップアップ
	/// </summary>
	private void Timeout() {
		Popup.PopupMessageBox( "タイムアウトエラーが発生しました。" + System.Environment.NewLine +
		                      "通信環境の良いところで再度アクセスしてください。", null );
	}

	/// <summary>
	/// 通信失敗ポップアップ（406はデータなし）
	/// </summary>
	private void Fail( WWW www ) {
		string message = Util.GetResponseHeaderStatusCode( www );
		Debug.Log( "GetRoundStatsResponseCode:" + message );
		if( message.Contains( "406" ) ) {
			Popup.PopupMessageBox( "データがありません。", null );
		} else {
			Popup.PopupMessageBox( "通信エラーが発生しました。" + System.Environment.NewLine +
			                      "通信環境の良いところで再度アクセスしてください。", null );
		}
	}

	/// <summary>
	/// Stats取得成功時.
	/// </summary>
	private void GetRoundStatsSuccess( WWW www ) {
		Popup.StopIndicator();

		Dictionary<string, object> data = Json.Deserialize( www.text ) as Dictionary<string, object>;
		int result = -1;
		if( data == null || !data.ContainsKey( "result" ) || !int.TryParse( data[ "result" ].ToString(), out result ) ) {
			Debug.LogError( "GetRoundStatsでresultが取り出せないよ！" );
			Popup.PopupMessageBox( "サーバーから正しく値を取得できませんでした。" + System.Environment.NewLine +
			                      "何度も続くようであれば開発元に連絡してください。", OnClickReturnButton );
			return;
		} else if( result != 0 ) {
			if( result == 202 ) {
				//無課金だからこの機能は使えません
				OwnerData.NonBillingFlg = true;
				Popup.PopupYesCancelBox( "この機能を使用するには有料会員登録が必要です。"+ System.Environment.NewLine +
				                        "有料会員登録についての説明を見ますか？", GoToMemberEntory, OnClickReturnButton );
			} else {
				Debug.LogError( "GetRoundStatsでresultが0じゃなかったよ！[" + data[ "result" ] + "]" );
				Popup.PopupMessageBox( data[ "message" ].ToString(), OnClickReturnButton );
			}
			return;
		}

		//画面表示
		Dictionary<string, object> roundData = data[ "average" ] as Dictionary<string, object>;
		Transform statsList = GameObject.Find( "Scroll_List" ).transform;
		for( int i = 0; i < STATS_ROWS.GetLength( 0 ); i++ ) {
			statsList.FindChild( STATS_ROWS[i, 0] ).FindChild( "Player" ).GetComponent<Text>().text = roundData[ STATS_ROWS[i, 1] ].ToString() + STATS_ROWS[i, 2];
		}
	}

	/// <summary>
	/// 有料会員登録画面に移動する
	/// </summary>
	private void GoToMemberEntory() {
		Shutter.GoNextScene( "MemberEntryiPhone" );
	}

	/// <summary>
	/// 戻るボタンを押した時の処理
	/// </summary>
	public void OnClickReturnButton() {
		Shutter.BackPrevScene( "HistoryRound" );
	}
}
