/*
 * Drives the club-setting screen. On start it loads club data, builds one button per club under
 * the list parent, and checks how many clubs are selected. The per-club buttons report edits only
 * by setting the static change flag. Update polls that flag each frame, recounts, and marks the
 * data for both local save and server upload. The return button is usable only while 1 to 13 clubs
 * are selected. Pressing it saves, then either uploads and leaves from the upload callbacks, or
 * leaves at once. Each upload outcome shown here ends in ExitClubSetting, which picks the previous
 * scene from the round status.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class ClubSetting : MonoBehaviour
{
    const int SW_OFF = 0;
    const int SW_ON = 1;

    /// <summary>
    /// Clubs are laid out by index in category blocks: woods 0–5, utilities 6–10, irons 11–17 and
    /// wedges 18–21. WEDGE_END (22) is therefore the number of club slots the screen builds and
    /// counts.
    /// </summary>
    const int  WOOD_COUNT = 6;
    const int  UTILITY_COUNT = 5;
    const int  IRON_COUNT = 7;
	const int  WEDGE_COUNT = 4;
    const int  WOOD_END = 6;
    const int  UTILITY_END = WOOD_END + UTILITY_COUNT;
    const int  IRON_END = UTILITY_END + IRON_COUNT;
    const int  WEDGE_END = IRON_END + WEDGE_COUNT;
    public GameObject ClubSetting_Button_Prefub;

    SpriteData m_spriteData;
    GameObject m_returnButton;      // 戻るボタン[チェック用]
    Transform m_clubButtonTranceform; // クラブ設定ボタン(リストの親Objを格納)[チェック用]
    Text m_overText;            // オーバーテキスト
    Text m_clubCountText;       // クラブ数
    int m_selectClubCount;      // 選択クラブ数
    /// <summary>
    /// Static so that ClubSettingButton instances can raise it through ChangeFlag; Update consumes
    /// it and clears it.
    /// </summary>
    static bool s_changeFlag=false; // 変更フラグ

    // Start is called before the first frame update
    void Start()
    {
        m_spriteData = GameObject.Find("SpriteData").GetComponent<SpriteData>();
        // Club data must be loaded before SetClubPanel, because each new button reads its name,
        // distance and selection from ClubData.
        ClubData.LoadClubData();
        m_clubButtonTranceform = GameObject.Find("ClubSelect_Base").transform;
        m_returnButton = GameObject.Find("Return_Button");
        m_overText = GameObject.Find("Over_Text").GetComponent<Text>();
        m_clubCountText = GameObject.Find("ClubCount_Text").GetComponent<Text>();
        // The text and return-button references above must already be found, since SetClubPanel
        // ends with CheckClubCount, which writes to them.
        SetClubPanel();
        // Cleared after the panel is built, so a freshly opened screen starts with no pending
        // change even if the static flag was left set earlier.
        s_changeFlag = false;

		//保存・アップロード
		m_saveFlag = false;
		s_upLoadFlag = false;

        SetNaviModeButton();
    }

    /// <summary>
    /// Shows the navi club mode as a pair of sprites. With NabiClubSelectFlg true the left button
    /// gets sprite index 1 and the right gets index 0; otherwise it is the reverse, so the two
    /// buttons always show opposite sprites.
    /// </summary>
    void SetNaviModeButton()
    {
        if( ClubData.NabiClubSelectFlg == true )
        {
            GameObject.Find("NaviModeL_Button").GetComponent<Image>().sprite = m_spriteData.SORT_LEFT_BUTTON_SPRITE[1];
            GameObject.Find("NaviModeR_Button").GetComponent<Image>().sprite = m_spriteData.SORT_RIGHT_BUTTON_SPRITE[0];
        }
        else
        {
            GameObject.Find("NaviModeL_Button").GetComponent<Image>().sprite = m_spriteData.SORT_LEFT_BUTTON_SPRITE[0];
            GameObject.Find("NaviModeR_Button").GetComponent<Image>().sprite = m_spriteData.SORT_RIGHT_BUTTON_SPRITE[1];
        }
    }

    void SetClubPanel()
    {
        Debug.Log("SetClubPanel");
        // Destroy takes effect at the end of the frame, so the old buttons still exist while the
        // new ones are added below. This is what lets a reset rebuild the panel in place.
        foreach( Transform child in m_clubButtonTranceform.transform )
        {
            Destroy( child.gameObject );
        }
        for( int i = 0; i < WEDGE_END; i++ )
        {
            Debug.Log("SetClubPanel" + i.ToString());
            GameObject button = Instantiate( ClubSetting_Button_Prefub ) as GameObject;
            // Passing false keeps the prefab's local layout values instead of preserving its world
            // position under the new parent.
            button.transform.SetParent( m_clubButtonTranceform, false );
            button.GetComponent<ClubSettingButton>().SetClubNumber(i);
        }
        CheckClubCount();
    }

    /// <summary>
    /// Counts the selected flags in slots 0 to 21, shows the count, and gates the return button.
    /// For example, 14 selected shows the over-limit message and grays the button out, and 0 shows
    /// the zero message and grays it out. A count of 1 to 13 clears the message and restores the
    /// button. Button, Animator and color are switched together, so the button both ignores taps
    /// and looks inactive.
    /// </summary>
    public int CheckClubCount()
    {
        m_selectClubCount = 0;
        for( int i=0; i<WEDGE_END;i++ )
        {
            if( ClubData.ClubSelectFlag[i] == true )
            {
                m_selectClubCount++;
            }
        }
        m_clubCountText.text = "クラブ(" + m_selectClubCount.ToString() + "本)";
        if( m_selectClubCount > 13 )
        {
            m_overText.text = "クラブ選択数オーバー";
            m_returnButton.GetComponent<Button>().enabled = false;
            m_returnButton.GetComponent<Animator>().enabled = false;  // 戻るが無効化
            m_returnButton.GetComponent<Image>().color = new Color32( 137,137,137,255);  // 戻るが灰色
        }
        else if( m_selectClubCount <= 0 )
        {
            m_overText.text = "クラブ選択数ゼロ";
            m_returnButton.GetComponent<Button>().enabled = false;
            m_returnButton.GetComponent<Animator>().enabled = false;  // 戻るが無効化
            m_returnButton.GetComponent<Image>().color = new Color32( 137,137,137,255);  // 戻るが灰色
        }
        else
        {
            m_overText.text = "";
            m_returnButton.GetComponent<Button>().enabled = true;
            m_returnButton.GetComponent<Animator>().enabled = true;  // 戻るが有効化
            m_returnButton.GetComponent<Image>().color = new Color32( 255,255,255,255);  // 戻るが白色
        }
        return m_selectClubCount;
    }

    /// <summary>
    /// Turns a change reported by any button into a recount and sets both the save and upload
    /// flags. As a result, any edit on this screen leads to a save and an upload on return.
    /// </summary>
    void Update()
    {
        if( s_changeFlag == true ) 
        {
            CheckClubCount();   // クラブ数を表示
			m_saveFlag = true;
			s_upLoadFlag = true;
            s_changeFlag = false;
        }
    }

    // 初期化ボタン押下時
    public void OnClickResetButton()
    {
        Popup.PopupYesCancelBox( "クラブ設定を初期化して、アプリインストール時の設定に戻します。" + Environment.NewLine + Environment.NewLine + "よろしいですか？",ResetClubSetting, null );
    }

    /// <summary>
    /// Called as the Yes callback of the reset popup. After restoring the defaults it raises the
    /// change flag, so the restored data is also saved and uploaded. It then rebuilds the buttons
    /// and the mode sprites from the new data.
    /// </summary>
    private void ResetClubSetting()
    {
        ClubData.ResetClubData();
        s_changeFlag = true;
        SetClubPanel();
        SetNaviModeButton();
    }

    // 左クリック押下時
    public void OnClickLeftButton()
    {
        // Does nothing when the mode is already on, so repeated taps raise no change.
        if( ClubData.NabiClubSelectFlg == false )
        {
            ClubData.NabiClubSelectFlg = true;
            s_changeFlag = true;
            GameObject.Find("NaviModeL_Button").GetComponent<Image>().sprite = m_spriteData.SORT_LEFT_BUTTON_SPRITE[1];
            GameObject.Find("NaviModeR_Button").GetComponent<Image>().sprite = m_spriteData.SORT_RIGHT_BUTTON_SPRITE[0];
        }
    }

    // 右クリック押下時
    public void OnClickRightButton()
    {
        // Mirrors the left button: it acts only while the mode is currently on.
        if( ClubData.NabiClubSelectFlg == true )
        {
            ClubData.NabiClubSelectFlg = false;
            s_changeFlag = true;
            GameObject.Find("NaviModeL_Button").GetComponent<Image>().sprite = m_spriteData.SORT_LEFT_BUTTON_SPRITE[0];
            GameObject.Find("NaviModeR_Button").GetComponent<Image>().sprite = m_spriteData.SORT_RIGHT_BUTTON_SPRITE[1];
        }
    }

    public void OnClickReturnButton()
    {
        // Repeats the 1 to 13 check from CheckClubCount against the last counted value, so a tap
        // outside that range does nothing.
        if( 0 < m_selectClubCount && m_selectClubCount <= 13 )
        {
			if(m_saveFlag == true){
            	ClubData.SaveClubData();
			}
			// When an upload is needed, leaving the screen is handed to the upload's success or
			// error callbacks; otherwise the screen is left immediately.
			if(s_upLoadFlag == true){
	            UpLoadClubData();
			}else{
                ExitClubSetting();
			}
        }
    }

    /// <summary>
    /// クラブ設定を抜ける
    /// </summary>
    private void ExitClubSetting()
    {
        // ROUND and HISTORY both return to RoundSetting, SIMULATION returns to SimulationSetting,
        // and any other status returns to Setting.
        if( RoundData.Status == RoundData.ROUND_STATUS.ROUND )
        {
            Shutter.BackPrevScene( "RoundSetting" );
        }
        else if( RoundData.Status == RoundData.ROUND_STATUS.HISTORY )
        {
            Shutter.BackPrevScene( "RoundSetting" );
        }
        else if( RoundData.Status == RoundData.ROUND_STATUS.SIMULATION )
        {
            Shutter.BackPrevScene( "SimulationSetting" );
        }
        else
        {
            Shutter.BackPrevScene( "Setting" );
        }
    }

    /// <summary>
    /// APIのメンテナンス中
    /// </summary>
    private void Maintenance()
    {
        Popup.PopupMessageBox( "ただいまサーバーメンテナンス中です。" + Environment.NewLine + "ご不便をおかけいたしますが再開までもうしばらくお待ちください。", ExitClubSetting );
    }

    private void NetworkDisable()
    {
        Popup.PopupMessageBox( "通信エラーが発生しました。" + Environment.NewLine + "通信環境の良いところで再度アクセスしてください。", ExitClubSetting );
    }

    private void Timeout()
    {
        Popup.PopupMessageBox( "タイムアウトエラーが発生しました。" + Environment.NewLine + "通信環境の良いところで再度アクセスしてください。", ExitClubSetting );
    }

    /// <summary>
    /// Takes the error text from the STATUS response header, or from the WWW error text when
    /// reading the headers throws.
    /// </summary>
    private void DownloadFail( WWW www )
    {
        string strResponse = "";
                    
        try
        {
            if( www.responseHeaders.ContainsKey( "STATUS" ) == true )
            {
                strResponse = www.responseHeaders[ "STATUS" ];
            }
            else
            {
                strResponse = www.responseHeaders[ "NULL" ];
            }
        }
        catch( Exception )
        {
            strResponse = www.error;
        }
        
        Debug.Log( "ResponseCode:" + strResponse );

        // These are substring matches tried in this order, so a status such as "401 Unauthorized"
        // shows the authentication message. A status containing none of these codes falls to the
        // generic network message. Every branch leaves the screen once its popup is closed.
        if( strResponse.Contains( "400" ) == true )
        {
            // エラーポップ
            Popup.PopupMessageBox( "システムエラーです。", ExitClubSetting );
        }
        else if( strResponse.Contains( "401" ) == true )
        {
            // エラーポップ
            Popup.PopupMessageBox( "認証エラーです。", ExitClubSetting );
        }
        else if( strResponse.Contains( "404" ) == true )
        {
            // エラーポップ
            Popup.PopupMessageBox( "通信エラーが発生しました。" + Environment.NewLine + "通信環境の良いところで再度アクセスしてください。", ExitClubSetting );
        }
        else if( strResponse.Contains( "405" ) == true )
        {
            // エラーポップ
            Popup.PopupMessageBox( "NGワードです。", ExitClubSetting );
        }
        else if( strResponse.Contains( "406" ) == true )
        {
            // エラーポップ
            Popup.PopupMessageBox( "データがありません。", ExitClubSetting );
        }
        else
        {
            Popup.PopupMessageBox( "通信エラーが発生しました。" + Environment.NewLine + "通信環境の良いところで再度アクセスしてください。", ExitClubSetting );
        }
    }

    /// <summary>
    /// クラブデータをサーバーに送信するメソッド
    /// </summary>
    public void UpLoadClubData()
    {
        // Sent as the update timestamp, in local time, in year-month-day hour:minute:second form.
        DateTime dt = DateTime.Now;
        string update = dt.ToString( "yyyy-MM-dd HH:mm:ss" );
		int iTmp=0;

        // スタート
        Popup.StartIndicator();

        // Builds one entry per club, keyed by its club code. Each entry holds set_flg as "1" or
        // "0", plus the distance and loft formatted with "##0"; for example, a distance of 215 is
        // sent as "215".
        Dictionary< string, object > jsonClubDataDic = new Dictionary< string, object >();
        for( int i=0; i<ClubData.ClubDataDist.Length; i++ )
        {
            Dictionary< string, object > jsonClubData = new Dictionary< string, object >();
            // セットフラグ
            if( ClubData.ClubSelectFlag[i] == true )
            {
                iTmp=1;
            }
            else
            {
                iTmp=0;
            }
			jsonClubData["set_flg"] = iTmp.ToString();
            // 飛距離
            jsonClubData["distance"] = ClubData.ClubDataDist[i].ToString( "##0" );
            // ロフト角
            jsonClubData["loft_angle"] = ClubData.ClubDataRoft[i].ToString( "##0" );
            jsonClubDataDic[ ClubData.GetClubCode( i ) ] = jsonClubData;
        }
        
        // ナビ選択クラブ設定
        string nabiMode;
        // The navi mode is sent as the code "01" when on and "00" when off.
        if( ClubData.NabiClubSelectFlg == true )
        {
            nabiMode = "01";
        }
        else
        {
            nabiMode = "00";
        }
		// サーバ送信
		IDictionary clubset = new Hashtable()
		{
			{ "mem_no", OwnerData.MemberID        },
			{ "device_id", Util.GetDeviceID()     },
            { "update", update                    },
            { "club_list", jsonClubDataDic        },
            { "club_auto_select_class", nabiMode  },
        };
		// Hands the request to the API with one callback per outcome; the indicator started above
		// is stopped in UpLoadClubSuccess.
		API.InputClubSet( this, clubset, Maintenance, NetworkDisable, Timeout, UpLoadClubSuccess, DownloadFail );
    }

    /// <summary>
    /// アップロード終了時に呼ばれる
    /// </summary>
    private void UpLoadClubSuccess( WWW www )
    {
        // インジケータを消す
        Popup.StopIndicator();

		// The response must deserialize to a JSON object; otherwise an error popup is shown and
		// the screen is left when it is closed.
		Dictionary<string, object> Json = MiniJSON.Json.Deserialize(www.text) as Dictionary<string, object>;
		if(Json == null){
			Debug.LogError("UpLoadClubDataでJsonで取り出せないよ！");
            Popup.PopupMessageBox( "サーバーから正しく値を取得できませんでした。" + Environment.NewLine + "何度も続くようであれば開発元に連絡してください。", ExitClubSetting );
			return;
		}

        // Jsonデバッグ
		foreach( string key in Json.Keys ) 
		{
			// Values in the parsed JSON can be null, and calling ToString on them throws, so null
			// values are logged separately.
			try
			{
                Debug.Log("[UpLoadClubData] " + key + " -> " + Json[key].ToString());
			}
			catch( NullReferenceException )
			{
                Debug.Log("[UpLoadClubData] " + key + " -> null");
            }
		}

		if(!Json.ContainsKey("result")){
			Debug.LogError("UpLoadClubDataでresultが返ってないよ！");
            Popup.PopupMessageBox( "サーバーから正しく値を取得できませんでした。" + Environment.NewLine + "何度も続くようであれば開発元に連絡してください。", ExitClubSetting );
			return;
		}

		// Only the presence of an integer result is checked. Any integer value, such as 0 or 1,
		// goes on to leave the screen.
		int result = -1;
		if(!int.TryParse(Json["result"].ToString(), out result)){
			Debug.LogError("UpLoadClubDataでresultの変換に失敗したよ！[" + Json["result"] + "]");
            Popup.PopupMessageBox( "サーバーから正しく値を取得できませんでした。" + Environment.NewLine + "何度も続くようであれば開発元に連絡してください。", ExitClubSetting );
			return;
		}

		ExitClubSetting();
    }

    /// <summary>
    /// Index of the club whose touch keyboard is open, or -1 when none is; ClubSettingButton writes
    /// it and clears it.
    /// </summary>
    private static int s_inputKeyboardNum = -1;
    /// <summary>
    /// This flag is per instance, and s_upLoadFlag below is static; Start resets both.
    /// </summary>
    private bool m_saveFlag = false;
    private static bool s_upLoadFlag = false;

    /// <summary>
    /// クラブ設定変更チェックフラグ（入力繰り返しにおけるアップロードタイミングの制御用）
    /// </summary>
    public static bool ChangeFlag
    {
        get{ return s_changeFlag; }
        set{ s_changeFlag = value; }
    }
    /// <summary>
    /// Lets a club button claim and release the touch keyboard, so only the button whose number
    /// matches handles keyboard input in its Update.
    /// </summary>
    public static int InputKeyboardNum
    {
        get{ return s_inputKeyboardNum; }
        set{ s_inputKeyboardNum = value; }
    }
}
