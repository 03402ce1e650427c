using UnityEngine;
using UnityEngine.UI;

public class ScoreCard_BehaviourScript : MonoBehaviour {
	public Sprite[] statsButtonImage;
	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {
	}

	public void OnClick(){
		// アニメーターの取得
        Animator animator = GetComponent<Animator>();
		animator.SetBool("Stats Bool", !animator.GetBool("Stats Bool"));

		if( animator.GetBool("Stats Bool") ){
			GameObject.Find("StatsButton").GetComponent<Image>().sprite = statsButtonImage[1];
		}else{
			GameObject.Find("StatsButton").GetComponent<Image>().sprite = statsButtonImage[0];
		}
	}
}
