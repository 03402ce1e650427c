using UnityEngine;

public class Save_BehaviourScript : MonoBehaviour {
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		try{
			if(Input.GetMouseButtonDown(0)){
				// アニメーターの取得
				Animator animator = GetComponent<Animator>();
				if(!animator.GetBool("Open")){
					GameObject.Find("SlideCanvas").GetComponent<Canvas>().overrideSorting = true;
				}else{
					GameObject.Find("SlideCanvas").GetComponent<Canvas>().overrideSorting = false;
				}
			}
		}catch(System.Exception e){
		}
	}

	public void OnClick(){
        if (!flipScript.IsMove)
        {
            try
            {
                GameObject.Find("SlideCanvas").GetComponent<Canvas>().overrideSorting = false;
            }
            catch (System.Exception e)
            {
            }

            if (RoundData.Status == RoundData.ROUND_STATUS.ROUND || Application.loadedLevelName != "RoundScore")
            {
                Animator animator = GetComponent<Animator>();
                animator.SetBool("Open", !animator.GetBool("Open"));
            }
        }
	}

}
