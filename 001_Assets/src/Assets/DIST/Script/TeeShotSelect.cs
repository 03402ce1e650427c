using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ティーショットのクラブ選択（ナビで1打目の地点登録をした後）
/// </summary>
public class TeeShotSelect : MonoBehaviour
{
	public GameObject ClubButtonPrefub;		// クラブボタン

	void Start()
	{
		FontChecker.TextFontChange();

		//バッグのクラブを並べる
		Transform clubList = GameObject.Find("Club_List").transform;
		for( int i = 0; i < ClubData.ClubName.Length; i++ )
		{
			if( !ClubData.ClubSelectFlag[i] )
			{
				continue;
			}
			GameObject button = Instantiate( ClubButtonPrefub ) as GameObject;
			button.transform.SetParent( clubList, false );
			button.transform.FindChild("Text").GetComponent<Text>().text = ClubData.ClubName[i];
			int num = i;
			button.GetComponent<Button>().onClick.AddListener( delegate {
				OnClickClub( num );
			});
		}
	}

	/// <summary>
	/// クラブのボタンをクリック（ティーショットのクラブとして記憶し、ナビに戻る）
	/// </summary>
	public void OnClickClub( int num )
	{
		int t_hole = RoundScore.Hole;
		RoundData.TeeOffClubClass[t_hole] = ClubData.GetClubCode( num );
		RoundData.UpdateFlg[t_hole] = true;
		Shutter.BackPrevScene("Navi");
	}

	/// <summary>
	/// もどるボタンをクリック（クラブは選ばない）
	/// </summary>
	public void OnClickReturn()
	{
		Shutter.BackPrevScene("Navi");
	}
}
