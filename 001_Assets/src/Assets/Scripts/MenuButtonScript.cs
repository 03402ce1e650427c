/*
 * Handlers for menu button clicks. Each one logs an analytics event under the same category with
 * its own label, then moves to the named scene through Shutter.
 */
using UnityEngine;

public class MenuButtonScript : MonoBehaviour {
	
	public void OnClickTop(){
		GoogleAnalytics.EventTracking(this, "メニューボタン", "TOP");
		Shutter.GoNextScene("Top");
	}
	
	public void OnClickMyPage(){
		GoogleAnalytics.EventTracking(this, "メニューボタン", "Myページ");
		Shutter.GoNextScene("MyPage");
	}
	
	public void OnClickSetting(){
		GoogleAnalytics.EventTracking(this, "メニューボタン", "設定");
		Shutter.GoNextScene("Setting");
	}
	
	public void OnClickSupport(){
		GoogleAnalytics.EventTracking(this, "メニューボタン", "サポート");
		Shutter.GoNextScene("Support");
	}
	
	/// <summary>
	/// The score button opens the RoundScore scene, not a scene named Score.
	/// </summary>
	public void OnClickScore(){
		GoogleAnalytics.EventTracking(this, "メニューボタン", "スコア");
		Shutter.GoNextScene("RoundScore");
	}
	
	public void OnClickNavi(){
		GoogleAnalytics.EventTracking(this, "メニューボタン", "ナビ");
		Shutter.GoNextScene("Navi");
	}
}
