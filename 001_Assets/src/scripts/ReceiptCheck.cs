using UnityEngine;

public class ReceiptCheck : MonoBehaviour
{

    void Start()
    {
        if (IsTodayUnChecked() && RoundData.Status != RoundData.ROUND_STATUS.SIMULATION)
        {
            Popup.StartIndicator();
            Util.ReceiptCheck(this, (() =>
            {
                Popup.StopIndicator();
            }));
        }
    }

    void OnApplicationPause(bool pause)
    {
        if (!pause)
        {
            if (IsTodayUnChecked() && RoundData.Status != RoundData.ROUND_STATUS.SIMULATION)
            {
                Popup.StartIndicator();
                Util.ReceiptCheck(this, (() =>
                {
                    Popup.StopIndicator();
                }));
            }
        }
    }

    bool IsTodayUnChecked()
    {
        string strDate = PlayerPrefs.GetString("CheckDate", string.Empty);
        try
        {
            System.DateTime myDate = System.DateTime.ParseExact(strDate, "yyyy-MM-dd", null);
            if (myDate < System.DateTime.Today)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        catch (System.Exception e)
        {
            return true;
        }
    }
}
