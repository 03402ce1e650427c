/*
 * Tracks one two-tab group through static fields. It finds the group by name and shows the
 * selection by swapping the sibling order of the left and right tab transforms. SetUpTub2 must run
 * before ChangeTab2 or SetTab2, because both use the transforms it caches.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Scene：共通　タブ機能
/// </summary>
public class TabControl : MonoBehaviour {

	//各タブ
	private static GameObject m_tab;
	//左
	private static Transform m_leftTab;
	//右
	private static Transform m_rightTab;

	private static bool m_tabFlag = false;

	private static int m_selectTab = 0;

	public static bool flag {
		get {return m_tabFlag;}
	}

	public static int selectNum {
		get {return m_selectTab;}
	}

	// Use this for initialization
	void Start () {
	}

	public static void SetUpTub2( string tabName, string leftName, string rightName, int tabNum ){
		//タブの表示、非表示とボタンの設定
		m_tab = GameObject.Find(tabName);
		m_leftTab = m_tab.transform.FindChild(leftName);
		m_rightTab = m_tab.transform.FindChild(rightName);

		//使われないかもなのでSetTabには備考をもたせないでおく
		SetTab2(tabNum);
		// Any nonzero tabNum counts as the right tab. For example, 2 makes SetTab2 store 2, then
		// this branch overwrites it with 1.
		if( 0 == tabNum ) {
			m_tabFlag = false;
			m_selectTab = 0;
		} else {
			m_tabFlag = true;
			m_selectTab = 1;
		}
	}

	//////////////////////////////////////////////////
	//アクティブにしたタブを変更するメソッド
	//////////////////////////////////////////////////
	public static bool ChangeTab2( int tabNum ) {

		//選択したタブが同じだったら
		if(tabNum == m_selectTab) {
			// Returns without touching the transforms when the requested tab is already selected.
			return false;
		}

		SetTab2(tabNum);

		return true;
	}

	//選択したタブをアクティブにする
	public static void SetTab2( int tabNum ) {
		m_selectTab = tabNum;
		if(tabNum == 0) {
			// A later sibling is drawn on top in UI, so index 1 puts the selected tab in front.
			m_leftTab.transform.SetSiblingIndex(1);
			m_rightTab.transform.SetSiblingIndex(0);
		}
		else {
			m_leftTab.transform.SetSiblingIndex(0);
			m_rightTab.transform.SetSiblingIndex(1);
		}
	}
}
