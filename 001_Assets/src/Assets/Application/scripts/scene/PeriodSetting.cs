using UnityEngine;

/// <summary>
/// 履歴の期間選択
/// </summary>
public class PeriodSetting : MonoBehaviour
{
	/// <summary>
	/// 期間のボタンをクリック（"0" 全期間、"0Y" 今年、"6M" 6ヶ月、"3M" 3ヶ月、"1M" 1ヶ月）
	/// </summary>
	public void OnClickPeriod(string strCode)
	{
		HistoryList.strPeriodCode = strCode;
		Shutter.BackPrevScene("HistoryList");
	}

	/// <summary>
	/// もどるボタンをクリック
	/// </summary>
	public void OnClickReturn()
	{
		Shutter.BackPrevScene("HistoryList");
	}
}
