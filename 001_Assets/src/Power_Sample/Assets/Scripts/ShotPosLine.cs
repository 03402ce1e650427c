/*
 * Each frame, sets the line's x scale to the inverse of the current hole's map zoom, keeping its y
 * scale; e.g. zoom 2 gives x scale 0.5.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShotPosLine : MonoBehaviour {
    private RectTransform m_rectTranceform;
    private Vector3 m_scaleVector;

    // Use this for initialization
    void Start () {
        m_rectTranceform = GetComponent<RectTransform> ();
        m_scaleVector = new Vector3 (1.0f, 1.0f, 1.0f);
    }
	
	// Update is called once per frame
	void Update () {
        float scaleX;
        //スケール
        scaleX = 1.0f / (float)MapDisp.MapZoom[RoundScore.Hole];

        m_scaleVector.x = scaleX;
        m_scaleVector.y = m_rectTranceform.localScale.y;
        m_rectTranceform.localScale = m_scaleVector;
    }
}
