/*
 * Screen for picking weather and wind from two rows of five buttons, found by name prefix plus
 * index, with the chosen button tinted yellow and the rest white. The choices sit in static
 * fields, so they outlast scene loads. Enter copies them to CourseSetting, while Return goes back
 * without copying.
 */
using UnityEngine;
using UnityEngine.UI;

public class Weather : MonoBehaviour
{
    private static int weatherIndex = 0;
    /// <summary>
    /// Setter only, so other code can preset the choice before this scene starts, and Start then
    /// highlights it.
    /// </summary>
    public static int WeatherIndex { set { weatherIndex = value; } }

    private static int windIndex;
    public static int WindIndex { set { windIndex = value; } }
    // Use this for initialization
    void Start()
    {
        // Each index must be 0 to 4 to match an existing button name.
        for(int i = 0; i < 5; ++i)
        {
            GameObject.Find("Weather_Button" + i).GetComponent<Image>().color = new Color(1f, 1f, 1f);
            GameObject.Find("Wind_Button" + i).GetComponent<Image>().color = new Color(1f, 1f, 1f);
        }
        GameObject.Find("Weather_Button" + weatherIndex).GetComponent<Image>().color = new Color(1f, 1f, 0f);
        GameObject.Find("Wind_Button" + windIndex).GetComponent<Image>().color = new Color(1f, 1f, 0f);
    }

    public void OnClickWeather(int index)
    {
        weatherIndex = index;
        for(int i = 0; i < 5; ++i)
        {
            GameObject.Find("Weather_Button" + i).GetComponent<Image>().color = new Color(1f, 1f, 1f);
        }
        GameObject.Find("Weather_Button" + weatherIndex).GetComponent<Image>().color = new Color(1f, 1f, 0f);
    }

    public void OnClickWind(int index)
    {
        windIndex = index;
        for(int i = 0; i < 5; ++i)
        {
            GameObject.Find("Wind_Button" + i).GetComponent<Image>().color = new Color(1f, 1f, 1f);
        }
        GameObject.Find("Wind_Button" + windIndex).GetComponent<Image>().color = new Color(1f, 1f, 0f);
    }

    public void OnClickReturn()
    {
        Shutter.BackPrevScene("CourseSetting");
    }

    public void OnClickEnter()
    {
        // Only Enter passes the choices on to CourseSetting.
        CourseSetting.WeatherIndex = weatherIndex;
        CourseSetting.WindIndex = windIndex;
        Shutter.BackPrevScene("CourseSetting");
    }
}
