/*
 * One row of the club-setting list, bound to a club index by SetClubNumber. It shows the club's
 * name, distance and a category color, toggles the club's selection on tap, and edits the distance
 * through an InputField or a touch keyboard. It writes straight into the shared ClubData arrays
 * and reports each change by setting ClubSetting.ChangeFlag, which ClubSetting polls. Children are
 * found by position: child 0 is the name text, child 1's first child is the distance label, and
 * child 2 is the input field.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class ClubSettingButton : MonoBehaviour {
    const int SW_OFF = 0;
    const int SW_ON = 1;

    // 色
    const int BUTTON_WHITE = 0;
    const int BUTTON_GRAY = 1;
    const int BUTTON_RED = 2;
    const int BUTTON_YELLOW = 3;
    const int BUTTON_BLUE = 4;
    const int BUTTON_CYAN = 5;
    const int  WOOD_COUNT = 6;
    const int  UTILITY_COUNT = 5;
    const int  IRON_COUNT = 7;
	const int  WEDGE_COUNT = 4;
    const int  WOOD_END = 6;
    const int  UTILITY_END = WOOD_END + UTILITY_COUNT;
    const int  IRON_END = UTILITY_END + IRON_COUNT;
    const int  WEDGE_END = IRON_END + WEDGE_COUNT;

    /// <summary>
    /// Indexed by the BUTTON_ color constants, so it needs at least six entries for BUTTON_CYAN (5)
    /// to be valid.
    /// </summary>
    public Sprite[] CLUB_SETTING_SPRITE;

    int m_clubNumber;               // クラブ種類

    Transform m_inputField;
    TouchScreenKeyboard m_inputKeyboard;                   // タッチキーボード
    string m_strKeyboardText;                              // タッチキーボード値

	// Use this for initialization
	void Start () {
        m_inputField = transform.GetChild(2);  // 数値入力
	}
	
	// Update is called once per frame
	void Update () {
		// Only the button that opened the keyboard, and so set InputKeyboardNum to its own number,
		// processes it.
		if( ClubSetting.InputKeyboardNum == m_clubNumber && m_inputKeyboard != null )
		{
			// While the keyboard is shown, the text is cut to three characters, so typing "1234"
			// leaves "123".
			if( TouchScreenKeyboard.visible == true && m_inputKeyboard.text.Length > 3)
			{
                m_inputKeyboard.text = m_inputKeyboard.text.Substring(0,3);
                m_strKeyboardText = m_inputKeyboard.text;
			}
	        if( m_inputKeyboard.done == true )
	        {
                //　完了を押せばテキスト文が変換されている筈
                int iKeyboard = 0;
                // Non-numeric text changes neither the data nor the change flag. A number outside
                // 1 to 999, such as 0, still raises the change flag but leaves the distance
                // unchanged.
                if( int.TryParse( m_inputKeyboard.text, out iKeyboard ) == true )
                {
                    if( 0 < iKeyboard && iKeyboard < 1000 )
			        {
		                ClubData.ClubDataDist[ ClubSetting.InputKeyboardNum ] = iKeyboard;
                        transform.GetChild(1).transform.GetChild(0).transform.GetComponent<Text>().text = ClubData.ClubDataDist[ m_clubNumber ].ToString();
			        }
	                ClubSetting.ChangeFlag = true;
                }
                // The keyboard is released whenever it reports done, whether or not the value was
                // accepted.
                ClubSetting.InputKeyboardNum = -1;
            }
        }
	}

    /// <summary>
    /// クラブ番号と紐づくデータをプレハブへ格納
    /// </summary>
    /// <param name="num"></param>
    public void SetClubNumber( int num )
    {
        // Stored first because the click and keyboard handlers later use this number to index
        // ClubData.
        m_clubNumber = num;

        SetClubData( num );
    }
    
    /// <summary>
    /// 渡した番号の各データをボタンに反映
    /// </summary>
    /// <param name="num"></param>
    public void SetClubData( int num )
    {
        SetClubColor( num );
        transform.GetChild(0).GetComponent<Text>().text = ClubData.ClubName[ num ];
        transform.GetChild(1).transform.GetChild(0).transform.GetComponent<Text>().text = ClubData.ClubDataDist[ num ].ToString();
        transform.GetChild(2).GetComponent<InputField>().text = ClubData.ClubDataDist[ num ].ToString();
    }

    /// <summary>
    /// 渡された番号のクラブデータ判定後ボタンの色を変更
    /// </summary>
    /// <param name="num"></param>
    public void SetClubColor( int num )
    {
        // Selected clubs take their category color by index range, with white name text; for
        // example, index 7 is yellow and index 20 is cyan. Unselected clubs use the white sprite
        // with black text.
        int color;
        if( ClubData.ClubSelectFlag[num] == true )
        {
            if( num < WOOD_END )
            {
                color = BUTTON_RED;
            }
            else if( num < UTILITY_END )
            {
                color = BUTTON_YELLOW;
            }
            else if( num < IRON_END )
            {
                color = BUTTON_BLUE;
            }
            else
            {
                color = BUTTON_CYAN;
            }
            transform.GetChild(0).GetComponent<Text>().color = Color.white;
        }
        else
        {
            if( num % 2 == 0 )
            {
                color = BUTTON_WHITE;
            }
            else
            {
                color = BUTTON_WHITE;
            }
            transform.GetChild(0).GetComponent<Text>().color = Color.black;
        }
        GetComponent<Image>().sprite = CLUB_SETTING_SPRITE[color];
    }

    /// <summary>
    /// クラブボタン押下時
    /// </summary>
    public void OnClickSelectButton()
    {
        // Toggles without checking the 13-club limit; ClubSetting applies that limit to the return
        // button after it recounts.
        int iClubNum = m_clubNumber;
        if( ClubData.ClubSelectFlag[iClubNum] == true )
        {
            ClubData.ClubSelectFlag[iClubNum] = false;
        }
        else
        {
            ClubData.ClubSelectFlag[iClubNum] = true;
        }
        ClubSetting.ChangeFlag = true;
        SetClubColor( iClubNum );
    }

    /// <summary>
    /// 入力ボタン押下時
    /// </summary>
    public void OnClickInputButton()
    {
        ClubSetting.InputKeyboardNum = m_clubNumber;
		m_strKeyboardText = ClubData.ClubDataDist[ m_clubNumber ].ToString();
        // Opens a number-pad keyboard preset to the current distance, with a placeholder such as
        // "230 (1-999)"; Update picks up the result.
        m_inputKeyboard = TouchScreenKeyboard.Open( m_strKeyboardText, TouchScreenKeyboardType.NumberPad, false, false, false, false, ClubData.ClubDataDist[ m_clubNumber ].ToString() + " (1-999)" );
    }

    /// <summary>
    /// 入力時
    /// </summary>
    public void OnValueChange()
    {
        int iClubNumber = m_clubNumber;
        ClubSetting.ChangeFlag = true;
        int inputNum = 0;
        // Accepts 0 to 999 here, and the change flag above is raised on every edit, even when the
        // text does not parse.
        if( int.TryParse( transform.GetChild(2).GetComponent<InputField>().text, out inputNum ) == true )
        {
            if( inputNum >= 0 && inputNum < 1000 )
            {
		        ClubData.ClubDataDist[ iClubNumber ] = inputNum;
            }
        }
    }

    /// <summary>
    /// 入力終了時
    /// </summary>
    public void OnEditEnd()
    {
        // Moves the input field to a fixed local position after editing, then refreshes the
        // distance label from the stored value.
        m_inputField.transform.localPosition = new Vector3( 450.0f, -50.0f, 0.0f );
        transform.GetChild(1).transform.GetChild(0).transform.GetComponent<Text>().text = ClubData.ClubDataDist[ m_clubNumber ].ToString();
    }
}
