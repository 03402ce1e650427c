/*
 * Menu screen for starting a round: Start clears course search and course-setting state and shows
 * the invitation icon according to a static flag, and each button moves to one scene.
 */
using UnityEngine;
using UnityEngine.UI;

public class RoundSelect : MonoBehaviour
{
    /// <summary>
    /// Set by other code before this scene loads and read only in Start.
    /// </summary>
    private static bool showInvitationIcon = false;
    public static bool ShowInvitationIcon { set { showInvitationIcon = value; } }

    // Use this for initialization
    void Start()
    {
        GolfCourseSelect.ResetSearchData();
        CourseSetting.Reset();
        // 招待が1件以上ある場合封筒の画像マークを表示する
        GameObject.Find("InviteIcon").GetComponent<Image>().enabled = showInvitationIcon;
    }

    public void OnClickReturn()
    {
        Shutter.BackPrevScene("Top");
    }

    public void OnClickInvite()
    {
        Shutter.GoNextScene("InvitationRoundList");
    }

    public void OnClickCreate()
    {
        Shutter.GoNextScene("RoundList");
    }

    public void OnClickOpenCompe()
    {
        Shutter.GoNextScene("OpenEventList");
    }
}
