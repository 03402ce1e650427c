using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Keeps the mark the same size on screen whatever the hole's map zoom.
/// </summary>
public class ShotPosMark : MonoBehaviour {
    private RectTransform m_rectTranceform;
    private Vector3 m_scaleVector;

    // Use this for initialization
    void Start () {
        m_rectTranceform = GetComponent<RectTransform> ();
        m_scaleVector = new Vector3 (1.0f,1.0f, 1.0f);
    }
	
	// Update is called once per frame
	void Update () {
        //スケール
        float scale = 1.0f / (float)MapDisp.MapZoom[RoundScore.Hole];
        m_scaleVector.x = scale;
        m_scaleVector.y = scale;
        m_rectTranceform.localScale = m_scaleVector;
    }
}
