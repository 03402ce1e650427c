/*
 * Score-menu buttons that log each tap to analytics and then change scene through the shutter
 * transition. The leaderboard and round-settings buttons first sync the round with the server
 * while the indicator is shown, and change scene in the callback. A simulation round skips the
 * sync and goes straight to its scene.
 */
using UnityEngine;

public class ScoreMenuButtonScript : MonoBehaviour {

	private const int PLAYER_MAX = 4;		//プレーヤー数最大数
	private const int HOLE_MAX = 4;			//ホール数最大数
	private bool isLeaderboard;

	// Use this for initialization
	void Start () {
		// Without map data the navi button is deactivated, so OnClickNavi cannot be reached.
		if(!MapData.MapDataEnable) {
			GameObject o_objNaviButton = GameObject.Find("Button_Navi");
			o_objNaviButton.SetActive(false);
		}
	}
	
	#region ボタン入力処理
	
	public void OnClickScore() {
		GoogleAnalytics.EventTracking(this, "スコアメニューボタン", "スコア");
		Shutter.GoNextScene("RoundScore");
	}
	
	
	public void OnClickNavi() {
		GoogleAnalytics.EventTracking(this, "スコアメニューボタン", "ナビ");
		RoundData.NaviFlg = 2;
		Shutter.GoNextScene("Navi");
	}
	
	public void OnClickLeaderBoard() {
		GoogleAnalytics.EventTracking(this, "スコアメニューボタン", "リーダーボード");

		// Both Init calls run before the branch, so they happen whether or not a server sync
		// follows.
		LeaderBoard.Init();
		LeaderBoardRanking.Init();
		
		if (RoundData.Status != RoundData.ROUND_STATUS.SIMULATION)
		{
			Popup.StartIndicator();
			RoundData.ServerSync(this, GoLeaderBoard);
		}else{
			Shutter.GoNextScene("LeaderBoard");
		}
	}

	void GoLeaderBoard(){
		Shutter.GoNextScene("LeaderBoard");
	}
	
	public void OnClickSetting() {
		if (RoundData.Status != RoundData.ROUND_STATUS.SIMULATION)
		{
			Popup.StartIndicator();
			GoogleAnalytics.EventTracking(this, "スコアメニューボタン", "設定");
			RoundData.ServerSync(this, GoSetting);
		}else if(RoundData.Status == RoundData.ROUND_STATUS.SIMULATION){
			GoogleAnalytics.EventTracking(this, "スコアメニューボタン", "シミュレーション設定");
			Shutter.GoNextScene("SimulationSetting");
		}
	}

	void GoSetting(){
		Shutter.GoNextScene("RoundSetting");
	}

	#endregion
}
