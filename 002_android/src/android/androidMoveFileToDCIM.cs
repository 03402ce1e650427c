using UnityEngine;

public class androidMoveFileToDCIM : MonoBehaviour {


#if UNITY_ANDROID && !UNITY_EDITOR

public static bool moveDCIMFolder(string originalFile){
		bool moveDCIMFlag = false;
		int state = 99;
		try{
			
			using (var pluginClass = new AndroidJavaClass("com/dorbetor/golfgear/androidPlugin/androidPlugin"))
			{
				Debug.Log("AndroidJavaClass Create");
				
				using (var currentActivity = pluginClass.GetStatic<AndroidJavaObject>("mContext"))
				{
					Debug.Log("AndroidJavaObject Create");
					 
					state = currentActivity.Call<int>("moveSDCardWithMkdir",originalFile);				
			 	}
			}
		}catch{
	    }
		if(state==0)
		{
			moveDCIMFlag = true;
		}
		Debug.Log("moveDCIMFolder:" + state);
		return moveDCIMFlag;
	}


	/// <summary>
	/// Plugineen渡すものが規定外だと、たまにキャッチできないエラー吐く
	/// </summary>
	/// <returns><c>true</c>, if net info check was plugined, <c>false</c> otherwise.</returns>
	public static bool pluginNetInfoCheck(){
		bool retCode = false;
		try{
			
			using (var pluginClass = new AndroidJavaClass("com/dorbetor/golfgear/androidPlugin/androidPlugin"))
			{
				using (var currentActivity = pluginClass.GetStatic<AndroidJavaObject>("mContext"))
				{
					retCode = currentActivity.Call<bool>("networkState");
			 	}
			}

	    }catch{
	    }
		return retCode;
	}
#endif




	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
