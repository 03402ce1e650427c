/*
 * Shows the advice text for the current hole in a guide panel and animates that panel open or
 * closed. Update polls MapDisp.HoleNumber and reruns setText only when the hole changes. Opening
 * the panel switches NaviDisp.TouchEnable off, and closing it switches it back on.
 */
using UnityEngine;
using UnityEngine.UI;

public class CourseGuide : MonoBehaviour {
	
	// const
	private const int PANEL_SIZE_0 = 760;
	private const int FONT_HEIGHT = 50;
	private const int WIDTH_FONT_COUNT = 15;
	
	private Text m_guideText;
	private int m_holeNum;
	
	// Use this for initialization
	void Start ()
	{
		m_guideText = GameObject.Find("Guide_Text").GetComponent<Text>();
		m_holeNum = MapDisp.HoleNumber;
		setText();
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (m_holeNum != MapDisp.HoleNumber) {
			m_holeNum = MapDisp.HoleNumber;
			setText();
		}
	}
	
	private void setText ()
	{
		// GetTableHoleNum turns the hole number into the index used for both DispAdviceFlag and
		// AdviceText. A hole whose flag is off gets empty text.
		if (MapData.DispAdviceFlag[MapDisp.GetTableHoleNum (m_holeNum)]) {
			m_guideText.text = MapData.AdviceText [MapDisp.GetTableHoleNum (m_holeNum)];
		} else {
			m_guideText.text = string.Empty;
		}
		
		Debug.Log ("Text length : " + m_guideText.text.Length);
		
		// preferredHeight is read after the new text is assigned, so it measures the new advice.
		float height = GameObject.Find ("Guide_Text").GetComponent<Text>().preferredHeight;
		// The height never drops below PANEL_SIZE_0. A preferredHeight of 500 becomes 760 with a
		// 780 panel, while 1000 stays 1000 with a 1020 panel.
		if (height < PANEL_SIZE_0)
		{
			height = PANEL_SIZE_0;
		}
		
		GameObject.Find ("Guide_Text").GetComponent<RectTransform>().sizeDelta = new Vector2(
			GameObject.Find("Guide_Text").GetComponent<RectTransform>().sizeDelta.x, height);
		
		GameObject.Find ("Guide_Panel").GetComponent<RectTransform>().sizeDelta = new Vector2(
			GameObject.Find("Guide_Panel").GetComponent<RectTransform>().sizeDelta.x, height + 20);
	}
	
	public void OnClickOpen ()
	{
		NaviDisp.TouchEnable = false;
		
		GameObject.Find ("Scrollbar").GetComponent<Scrollbar>().value = 1.0f;
		
		Animator anim = GetComponent<Animator> ();
		// The Open flag is flipped rather than set, and OnClickClose flips it the same way, so the
		// resulting state depends on the current one.
		anim.SetBool ("Open", !anim.GetBool ("Open"));
	}
	
	public void OnClickClose ()
	{
		NaviDisp.TouchEnable = true;
		
		Animator anim = GetComponent<Animator> ();
		anim.SetBool ("Open", !anim.GetBool ("Open"));
	}
}
