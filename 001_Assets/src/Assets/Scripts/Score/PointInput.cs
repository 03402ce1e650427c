/*
 * Shows and edits one hole's points for each round member, then sends the changed scores when the
 * user confirms. SetStatus redraws the whole screen from RoundScore.Hole and RoundData: the hole
 * number, the par, each member row, and a strip of five point buttons whose values come from the
 * offset array. The point handlers write the new value into RoundData.Point, mark the hole in
 * UpdateFlg and call SetStatus again. Hole changes come back through callbacks registered with
 * flipScript in Start, and those save score data before redrawing. OnClickEnter posts the updated
 * members, and each handler it passes returns to the RoundScore scene.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class PointInput : MonoBehaviour {
	const int POINT_BUTTON_MAX = 5;
	const int POINT_MAX = 50;
	const int POINT_MIN = -50;
	const int HOLE_MAX = 17;

	/// <summary>
	/// One entry per member row, sized for four rows, holding the value shown on the leftmost point
	/// button; button j of that row shows offset - j.
	/// </summary>
	private int[] offset = new int[] { 4,4,4,4 };

	/// <summary>
	/// Registers the hole-change callbacks before the first draw, so flips started through
	/// flipScript end in HoleLeftChange or HoleRightChange.
	/// </summary>
	void Start () {
		flipScript.HoleLeftChangeAction = HoleLeftChange;
		flipScript.HoleRightChangeAction = HoleRightChange;
		SetStatus();
	}

	private void SetStatus(){	
		GameObject.Find( "HoleText" ).GetComponent<Text>().text = (RoundScore.Hole + 1).ToString();
		GameObject.Find( "ParText" ).GetComponent<Text>().text = RoundData.Par[ RoundScore.Hole ].ToString();
        	
	
		// A row whose member ID is empty has its PointInput panel hidden and is skipped; every
		// other row is filled in below.
		for ( int i = 0; i < RoundData.MemberID.Length; i++ ) {		
			if ( string.IsNullOrEmpty( RoundData.MemberID[i] ) ) {
				GameObject.Find( "SlideCanvas" ).transform.FindChild( "PointInput" + i.ToString() ).gameObject.SetActive( false );
				continue;
			} else {
				GameObject.Find( "SlideCanvas" ).transform.FindChild( "PointInput" + i.ToString() ).gameObject.SetActive( true );
			}
				
			GameObject.Find("NameText"+ i.ToString() ).GetComponent<Text>().text = Util.FitString(  RoundData.MemberName[i] , GameObject.Find("NameText"+ i.ToString()).transform) ;
			// The icon shows only when the member ID parses to a positive number; an ID that is
			// not numeric makes int.Parse throw here.
			GameObject.Find("MemberIconImage" + i.ToString()).GetComponent<Image>().enabled = (int.Parse(RoundData.MemberID[i]) > 0);
				
			//PointInput
			if ( RoundData.Point[i, RoundScore.Hole] < POINT_MIN ) {
                // A row is editable when its input flag is empty, "0" or the owner's member ID,
                // when it is the first row, or when its member ID is not positive.
                if (string.IsNullOrEmpty(RoundData.ScoreInputFlg[i, RoundScore.Hole]) || RoundData.ScoreInputFlg[i, RoundScore.Hole] == "0" || RoundData.ScoreInputFlg[i, RoundScore.Hole] == OwnerData.MemberID || i == 0 || int.Parse(RoundData.MemberID[i]) <= 0)
                {
                    offset[i] = 4;
                    for (int j = 0; j < POINT_BUTTON_MAX; j++)
                    {
                        GameObject.Find("PointInput" + i.ToString()).transform.FindChild("PointButton" + i.ToString() + j.ToString()).gameObject.SetActive(true);
                        GameObject.Find("PointText" + i.ToString() + j.ToString()).GetComponent<Text>().text = (offset[i] - j).ToString();
                        GameObject.Find("PointText" + i.ToString() + j.ToString()).GetComponent<Text>().color = new Color(0, 0, 0, 1);
                        GameObject.Find("PointButton" + i.ToString() + j.ToString()).GetComponent<Image>().color = new Color(1, 1, 1, 1);
                    }
                    GameObject.Find("PointInput" + i.ToString()).transform.FindChild("RightButton").gameObject.SetActive(true);
                    GameObject.Find("PointInput" + i.ToString()).transform.FindChild("LeftButton").gameObject.SetActive(true);
                }
                else
                {
                    for (int j = 0; j < POINT_BUTTON_MAX; j++)
                    {
                        GameObject.Find("PointInput" + i.ToString()).transform.FindChild("PointButton" + i.ToString() + j.ToString()).gameObject.SetActive(false);
                    }
                    GameObject.Find("PointInput" + i.ToString()).transform.FindChild("RightButton").gameObject.SetActive(false);
                    GameObject.Find("PointInput" + i.ToString()).transform.FindChild("LeftButton").gameObject.SetActive(false);
                }
			} else {
				//オフセット計算（上には4、下には0、ただし範囲はー50～+50）
				if ( RoundData.Point[i, RoundScore.Hole] >= 4 ) offset[i] = RoundData.Point[i, RoundScore.Hole];
				else if ( RoundData.Point[i, RoundScore.Hole] <= 0 ) offset[i] = RoundData.Point[i, RoundScore.Hole] + 4;
				else offset[i] = 4;
				
				//ポイントボタン描画
				if ( string.IsNullOrEmpty( RoundData.ScoreInputFlg[i, RoundScore.Hole] ) || int.Parse(RoundData.ScoreInputFlg[i, RoundScore.Hole]) <= 0 || RoundData.ScoreInputFlg[i,RoundScore.Hole] == OwnerData.MemberID || i == 0 || int.Parse(RoundData.MemberID[i]) <= 0)
				{
					GameObject.Find( "PointInput" + i.ToString() ).transform.FindChild( "RightButton" ).gameObject.SetActive( true );
					GameObject.Find( "PointInput" + i.ToString() ).transform.FindChild( "LeftButton" ).gameObject.SetActive( true );
				}
				else{
					GameObject.Find( "PointInput" + i.ToString() ).transform.FindChild( "RightButton" ).gameObject.SetActive( false );
					GameObject.Find( "PointInput" + i.ToString() ).transform.FindChild( "LeftButton" ).gameObject.SetActive( false );
				}

				// On a locked row only the button whose value equals the stored point stays
				// visible, so the entry can be seen but not changed.
				for ( int j = 0; j < POINT_BUTTON_MAX; j++ ) {
					if ( string.IsNullOrEmpty( RoundData.ScoreInputFlg[i, RoundScore.Hole] ) || int.Parse(RoundData.ScoreInputFlg[i, RoundScore.Hole]) <= 0 || RoundData.ScoreInputFlg[i,RoundScore.Hole] == OwnerData.MemberID || RoundData.Point[i, RoundScore.Hole] == (offset[i] - j) || i == 0 || int.Parse(RoundData.MemberID[i]) <= 0)
                    {
						GameObject.Find( "PointInput" + i.ToString() ).transform.FindChild( "PointButton" + i.ToString() + j.ToString() ).gameObject.SetActive( true );
						GameObject.Find( "PointText" + i.ToString() + j.ToString() ).GetComponent<Text>().text = ( offset[i]-j ).ToString();
						
						// The selected button is found by comparing its text with the stored
						// point. It gets white text and a fill color chosen by value: 4 through 0
						// each have their own color, any other positive value shares one color and
						// any other negative value shares another.
						if ( RoundData.Point[i, RoundScore.Hole].ToString() == GameObject.Find( "PointText" + i.ToString() + j.ToString() ).GetComponent<Text>().text ) {
							GameObject.Find( "PointText" + i.ToString() + j.ToString() ).GetComponent<Text>().color = new Color( 1,1,1,1 );
							switch ( RoundData.Point[i, RoundScore.Hole] ) {
							case 4: GameObject.Find( "PointButton" + i.ToString() + j.ToString() ).GetComponent<Image>().color = new Color32( 255, 192, 0, 255 ); break;
							case 3: GameObject.Find( "PointButton" + i.ToString() + j.ToString() ).GetComponent<Image>().color = new Color32( 0, 176, 80, 255); break;
							case 2: GameObject.Find( "PointButton" + i.ToString() + j.ToString() ).GetComponent<Image>().color = new Color32( 0, 176, 240, 255 ); break;
							case 1: GameObject.Find( "PointButton" + i.ToString() + j.ToString() ).GetComponent<Image>().color = new Color32( 0, 112, 192, 255 ); break;
							case 0: GameObject.Find( "PointButton" + i.ToString() + j.ToString() ).GetComponent<Image>().color = new Color32( 0, 32, 96, 255 ); break;
							default:
								if ( RoundData.Point[i, RoundScore.Hole] > 0 )  GameObject.Find( "PointButton" + i.ToString() + j.ToString() ).GetComponent<Image>().color = new Color32( 255, 0, 0, 255 );
								else GameObject.Find( "PointButton" + i.ToString() + j.ToString() ).GetComponent<Image>().color = new Color32( 128, 0, 128, 255 );
								break;
							}
						} else {
							GameObject.Find( "PointText" + i.ToString() + j.ToString() ).GetComponent<Text>().color = new Color( 0,0,0,1 );
							GameObject.Find( "PointButton" + i.ToString() + j.ToString() ).GetComponent<Image>().color = new Color(1,1,1,1);
						}
					} else {
						GameObject.Find( "PointInput" + i.ToString() ).transform.FindChild( "PointButton" + i.ToString() + j.ToString() ).gameObject.SetActive( false );
					}
				}
			}
		}
	}
	
	/// <summary>
	/// This only starts the flip; the hole index changes later, when flipScript calls
	/// HoleLeftChange back.
	/// </summary>
	public void OnClickHoleLeft(){
		flipScript.OnClickLeft();
	}
	
	private void HoleLeftChange(){
		int index = RoundScore.Hole - 1;
		RoundScore.Hole = index;

		// Hole indices run from 0 to HOLE_MAX, which is 18 holes shown as 1..18, so stepping left
		// from 0 wraps to 17. Score data is saved before the redraw.
		if ( index < 0 ) RoundScore.Hole = HOLE_MAX;
		Util.SaveScoreData (true);
		SetStatus();
	}
	
	public void OnClickHoleRight(){
		flipScript.OnClickRight();
	}
	
	private void HoleRightChange(){
		int index = RoundScore.Hole + 1;
		RoundScore.Hole =  index;

		// Stepping right past 17 wraps to hole 0.
		if ( index > HOLE_MAX ) RoundScore.Hole = 0;
		Util.SaveScoreData(true);
		SetStatus();
	}
	
	public void OnClickPointLeft( int index ){
		// The new point is one above the leftmost button's value and becomes the new offset, so it
		// is drawn first. Example: with buttons 4..0, pressing left stores 5 and redraws the strip
		// as 5..1. The value is capped at POINT_MAX.
		int point = int.Parse( GameObject.Find("PointText" + index.ToString() + "0").GetComponent<Text>().text ) + 1;
        if (point > POINT_MAX) point = POINT_MAX;
        RoundData.UpdateFlg[RoundScore.Hole] = true;
		RoundData.Point[ index, RoundScore.Hole ] = point;
		offset[index] = point;
		SetStatus();
	}
	
	public void OnClickPointRight( int index ){
		// The new point is one below the rightmost button's value and is capped at POINT_MIN.
		// SetStatus then recomputes offset from the stored point. Example: with buttons 7..3 the
		// result is 2, and the strip is redrawn as 4..0 with 2 selected.
		int point = int.Parse( GameObject.Find("PointText" + index.ToString() + "4").GetComponent<Text>().text ) - 1;
        if (point < POINT_MIN) point = POINT_MIN;
        RoundData.UpdateFlg[RoundScore.Hole] = true;
		RoundData.Point[ index, RoundScore.Hole ] = point;
		offset[index] = point + 4;
		SetStatus();
	}
	
	public void OnClickPoint( int index ){
		int value = 0;
		try{
			// The index packs the row and the button as two digits: 23 reads PointText23 and
			// stores into row 2, because 23/10 is floored. Text that cannot be parsed is stored as
			// 0.
			value = int.Parse( GameObject.Find("PointText" + index.ToString("D2")).GetComponent<Text>().text );
		} catch ( System.Exception e ) {		
			value = 0;
		}
				
		int ii = Mathf.FloorToInt( index / 10f );
		RoundData.UpdateFlg[RoundScore.Hole] = true;
		RoundData.Point[ ii, RoundScore.Hole ] = value;
		SetStatus();
	}

   public void OnClickEnter()
    {
        // Only members whose scores changed are sent. With none, or with a status other than ROUND
        // or HISTORY, the screen simply returns to RoundScore.
        System.Collections.Generic.List<object> updateList = RoundData.GetUpdateScoreMemberList();

        if (updateList.Count > 0)
        {
            if (RoundData.Status == RoundData.ROUND_STATUS.ROUND || RoundData.Status == RoundData.ROUND_STATUS.HISTORY)
            {
                Popup.StartIndicator();
                var parameter = new System.Collections.Hashtable()
                {
                    {"mem_no", OwnerData.MemberID},
                    {"device_id", Util.GetDeviceID()},
                    {"compe_seq", RoundData.CompeSeq},
                    {"group_id", RoundData.GroupID},
                    {"member_list", updateList}
                };

                // Three of the callbacks are SendSkip. The success callback first stores the
                // response through RoundData.SetUpdateScore, and the failure callback just
                // returns; all of them go back to the RoundScore scene.
                API.InputScoreJson(this, parameter, SendSkip, SendSkip, SendSkip, InputScoreSuccess, Fail);
            }
            else{
                Shutter.BackPrevScene("RoundScore");
            }

        }
        else
        {
            Shutter.BackPrevScene("RoundScore");
        }
    }

    void SendSkip()
    {
        Shutter.BackPrevScene("RoundScore");
    }

    void InputScoreSuccess(WWW www)
    {
        RoundData.SetUpdateScore(www);
        Shutter.BackPrevScene("RoundScore");
    }

    void Fail(WWW www)
    {
        SendSkip();
    }
}
