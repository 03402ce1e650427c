/*
 * Handles the start-hole choice: each button records hole 1 or 10 for either simulation or course
 * setup, depending on RoundData.Status, then returns to that scene.
 */
using UnityEngine;

/// <summary>
/// スターティングホール選択
/// </summary>
public class StartHole : MonoBehaviour
{
	public StartHole()
	{
	}
	
	/// <summary>
	/// 1ホールスタートのボタンをクリック
	/// </summary>
	public void OnClick1Hole()
	{
		if(RoundData.Status == RoundData.ROUND_STATUS.SIMULATION){
			SimulationStart.StartHole = "1ホール";
			
			// RoundScore.Hole is zero-based here: 0 is the first hole and 9 is the tenth.
			RoundScore.Hole = 0;
			Shutter.BackPrevScene("SimulationStart");
		}else{
			CourseSetting.StartHole = "1ホール";
			Shutter.BackPrevScene("CourseSetting");
		}
	}
	
	/// <summary>
	/// 10ホールスタートのボタンをクリック
	/// </summary>
	public void OnClick10Hole()
	{
		if(RoundData.Status == RoundData.ROUND_STATUS.SIMULATION){
			SimulationStart.StartHole = "10ホール";
			
			RoundScore.Hole = 9;
			Shutter.BackPrevScene("SimulationStart");
		}else{
			CourseSetting.StartHole = "10ホール";
			Shutter.BackPrevScene("CourseSetting");
		}
	}
	
	/// <summary>
	/// もどるボタンをクリック
	/// </summary>
	public void OnClickReturn()
	{
		if(RoundData.Status == RoundData.ROUND_STATUS.SIMULATION){
			Shutter.BackPrevScene("SimulationStart");
			}else{
			Shutter.BackPrevScene("CourseSetting");
		}
	}
}
