/*
 * Button handlers that switch from this settings screen to other scenes.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SimulationSetting : MonoBehaviour
{
    public void OnClickClubSetting()
    {
        Shutter.GoNextScene("ClubSetting");
    }

    public void OnClickRoundSetting()
    {
        // Stored before switching, so SimulationStart holds this scene's name.
        SimulationStart.PrevScene = "SimulationSetting";
        Shutter.GoNextScene("SimulationStart");
    }
}
