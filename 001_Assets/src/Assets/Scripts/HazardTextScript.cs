/*
 * Labels a hazard with its distance in yards from the player's position, keeping the label a
 * constant on-screen size as the map zooms. SetWorldPos stores the hazard's world position, and
 * Update recomputes the distance every frame. Free members outside simulation rounds see "---"
 * instead.
 */
using UnityEngine;
using UnityEngine.UI;

public class HazardText : MonoBehaviour {

	private double m_id = -1;
	private double m_worldX = -1;
	private double m_worldY = -1;
	
	private GameObject m_myPos;
	private RectTransform m_rectTranceform;
	private Text m_text;
	private Vector3 m_scaleVector;

	// Use this for initialization
	void Start ()
	{
		m_text = GetComponent<Text>();
		m_text.font = FontChecker.ReturnMatchFont(m_text);
		m_rectTranceform = GetComponent<RectTransform>();
		m_scaleVector = new Vector3 (1.0f, 1.0f, 1.0f);
	}
	
	// Update is called once per frame
	void Update ()
	{
		// The scale is the inverse of the current hole's zoom, so a zoom of 2 gives 0.5.
		float zoomBai = 1.0f / MapDisp.MapZoom[RoundScore.Hole];
		m_scaleVector.x = zoomBai;
		m_scaleVector.y = zoomBai;
		m_rectTranceform.localScale = m_scaleVector;

		//　計算して飛距離をタグの下に反映する
		double dis = NaviDisp.ToYard (MapDisp.GetDistance(m_worldX, m_worldY, MapDisp.MyWorldX, MapDisp.MyWorldY));
		
		if (OwnerData.NonBillingFlg == true && RoundData.Status != RoundData.ROUND_STATUS.SIMULATION) {
			//無料会員だったら
			m_text.text = "---";
		} else {
			// The format ##0 rounds to a whole number, so 152.6 shows as 153.
			m_text.text = dis.ToString ("##0");
		}
	}

	public void SetWorldPos(int id, double posX, double posY)
	{
		Debug.Log ("set hazard" + id + " X:" + posX + " Y: " + posY);
		m_id = id;
		m_worldX = posX;
		m_worldY = posY;
	}
}
