using UnityEngine;

/// <summary>
/// Holds sprite arrays filled in the Inspector. Start and Update are empty, so array lengths and
/// order are whatever the scene sets; nothing here checks them.
/// </summary>
public class SpriteData : MonoBehaviour
{
	private const int SW_OFF = 0 ;
	private const int SW_ON = 1 ;

	private const int SW_LEFT = 0 ;
	private const int SW_CENTER = 1 ;
	private const int SW_RIGHT = 2 ;
	
	/* ボタン Sprite 配列 */
	public Sprite[] SORT_LEFT_BUTTON_SPRITE;
	public Sprite[] SORT_CENTER_BUTTON_SPRITE;
	public Sprite[] SORT_RIGHT_BUTTON_SPRITE;

	/* フレーム Sprite 配列 */
	public Sprite[] SLIDE_FRAME_HISTORY_LIST;
	public Sprite[] SLIDE_FRAME_LEADER_BOARD;
	public Sprite[] SLIDE_FRAME_DR_CON;

	/* ボタン Sprite 配列 */
	public Sprite[] MINI_BUTTON_SPRITE;

	/* アイコン Sprite 配列 */
	public Sprite[] TEE_ICON_SPRITE;

	/* セレクト Sprite 配列 */
	public Sprite[] GREEN_SELECT_SPRITE;

	/* フィットボタン Sprite 配列 */
	public Sprite[] FIT_BUTTON_SPRITE;

	/* バンカーボタン Sprite 配列 */
	public Sprite[] BUNKER_BUTTON_SPRITE;

	/* クラブ設定スクリーンの背景 Sprite 配列 */
	public Sprite[] CLUB_SETTING_SPRITE;

	/* マイポジスクリーンの背景 Sprite 配列 */
	public Sprite[] MY_POS_SPRITE;
	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
	}
}
