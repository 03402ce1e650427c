/*
 * Lets the user pick an out course and an in course for the current golf course, from two
 * scrolling lists of buttons. On start, the current choice is read from a combined name string,
 * kept for a simulation or a normal round depending on round status, and mapped to course IDs.
 * Each tap stores the chosen ID and rebuilds both lists to move the highlight. On confirm, the
 * choice is written back as names joined by 'x', Drnear is cleared if either course changed, and
 * the previous scene is shown.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class CourseSelect : MonoBehaviour
{
    // ボタンの色
    public GameObject lightGrayButtonPrefub;        // ボタンオブジェクト
    public GameObject grayButtonPrefub;             // ボタンオブジェクト
    
    /// <summary>
    /// Holds one dictionary per course row, read with the course_id and course_name keys.
    /// </summary>
    private Dictionary<string, string>[] m_courseData;
    /// <summary>
    /// The out and in IDs default to 1 and 2 when no earlier choice is stored. The old values keep
    /// the choice read at start, so OnClickEnter can tell whether it changed.
    /// </summary>
    private int m_outCourseID = 1;
    private int m_inCourseID = 2;
    private int m_oldOutCourseID = 1;
    private int m_oldInCourseID = 2;

    // Use this for initialization
    void Start()
    {
        // コースリスト作成
        m_courseData = DBUtil.GetCourseList(GolfCourseData.GolfCourseID);
        // コース登録
        if (RoundData.Status == RoundData.ROUND_STATUS.SIMULATION)
        {
            if (!string.IsNullOrEmpty(SimulationStart.CourseName))
            {
                // The stored string splits on 'x' into the out and in names; for example,
                // "EastxWest" gives "East" and "West". Each name is then looked up as an ID for
                // this golf course.
                var course = SimulationStart.CourseName.Split('x');
                m_oldOutCourseID = m_outCourseID = DBUtil.GetCourseID(GolfCourseData.GolfCourseID, course[0]);
                m_oldInCourseID = m_inCourseID = DBUtil.GetCourseID(GolfCourseData.GolfCourseID, course[1]);
            }
        }
        else
        {
            if( !string.IsNullOrEmpty( CourseSetting.Course ) )
            {
                var course = CourseSetting.Course.Split('x');
                m_oldOutCourseID = m_outCourseID = DBUtil.GetCourseID(GolfCourseData.GolfCourseID, course[0]);
                m_oldInCourseID = m_inCourseID = DBUtil.GetCourseID(GolfCourseData.GolfCourseID, course[1]);
            }
        }
        SetCourseList();
    }

    /// <summary>
    /// コース一覧取得
    /// </summary>
    private void SetCourseList()
    {
        // コースリスト削除＆クリア
        foreach( Transform child in GameObject.Find("OutScroll_List").transform )
        {
            // Old buttons are destroyed at the end of the frame, so each rebuild triggered by a
            // tap replaces the previous rows.
            Destroy( child.gameObject );
        }
        foreach( Transform child in GameObject.Find("InScroll_List").transform )
        {
            Destroy( child.gameObject );
        }
        
        // アウトコース
        Transform OutScrollTransform = GameObject.Find("OutScroll_List").transform;
        RectTransform recttransform = GameObject.Find("OutScroll_List").GetComponent<RectTransform>();
        // Each row is 100 units tall, so the content height is set to 100 times the number of
        // courses; for example, 5 courses give 500, which lets the scroll view reach the last row.
        recttransform.sizeDelta = new Vector2( GameObject.Find("OutScroll_List").GetComponent<RectTransform>().sizeDelta.x, 100*m_courseData.Length);
        for( int i=0; i<m_courseData.Length; i++ )
        {
            GameObject button;
            // Even and odd rows alternate between the light gray and gray prefabs.
            if( i%2 == 0 )
            {
                button = Instantiate( lightGrayButtonPrefub ) as GameObject;
            }
            else
            {
                button = Instantiate( grayButtonPrefub ) as GameObject;
            }
            button.transform.SetParent( OutScrollTransform, false );
            // Row i is placed 100 units further down than the row before it; for example, row 3
            // sits at y = -300.
            button.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2( 0, -100*i );

            // ボタンの色変更
            if( m_courseData[i]["course_id"] == m_outCourseID.ToString() )
            {
                // The row whose course_id string equals the selected ID, for example "3", is
                // tinted yellow; all other rows get a plain white tint.
                button.transform.GetComponent<Image>().color = new Color(1.0f,1.0f,0.0f,1.0f);
            }
            else
            {
                button.transform.GetComponent<Image>().color = new Color(1.0f,1.0f,1.0f,1.0f);
            }
            // A fresh copy per iteration gives each listener its own index; capturing i directly
            // would make every button see the loop's final value.
            int _num = i;
            button.transform.GetComponent<Button>().onClick.AddListener(delegate {
                SetOutCourse(_num);
            });
            button.transform.GetComponentInChildren<Text>().text = m_courseData[i]["course_name"];
			button.transform.GetComponentInChildren<Text>().font = FontChecker.ReturnMatchFont(button.transform.GetComponentInChildren<Text>());
			button.transform.GetComponentInChildren<Text>().enabled = true;
            button.transform.GetComponent<Button>().interactable = true;
            button.transform.GetComponent<Image>().enabled = true;
        }

        // インコース
        Transform InScrollTransform = GameObject.Find("InScroll_List").transform;
        recttransform = GameObject.Find("InScroll_List").GetComponent<RectTransform>();
        // The in list gets the same 100-units-per-row height as the out list.
        recttransform.sizeDelta = new Vector2( GameObject.Find("OutScroll_List").GetComponent<RectTransform>().sizeDelta.x, 100*m_courseData.Length);
        for( int i=0; i<m_courseData.Length; i++ )
        {
            GameObject button;
            if( i%2 == 0 )
            {
                button = Instantiate( lightGrayButtonPrefub ) as GameObject;
            }
            else
            {
                button = Instantiate( grayButtonPrefub ) as GameObject;
            }
            button.transform.SetParent( InScrollTransform, false );
            button.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2( 0, -100*i );

            // ボタンの色変更
            if( m_courseData[i]["course_id"] == m_inCourseID.ToString() )
            {
                button.transform.GetComponent<Image>().color = new Color(1.0f,1.0f,0.0f,1.0f);
            }
            else
            {
                button.transform.GetComponent<Image>().color = new Color(1.0f,1.0f,1.0f,1.0f);
            }
            int _num = i;
            button.transform.GetComponent<Button>().onClick.AddListener(delegate {
                SetInCourse(_num);
            });
            button.transform.GetComponentInChildren<Text>().text = m_courseData[i]["course_name"];
			button.transform.GetComponentInChildren<Text>().font = FontChecker.ReturnMatchFont(button.transform.GetComponentInChildren<Text>());
			button.transform.GetComponentInChildren<Text>().enabled = true;
            button.transform.GetComponent<Button>().interactable = true;
            button.transform.GetComponent<Image>().enabled = true;
        }
    }
    private void SetOutCourse( int index )
    {
        // Selecting a course only stores its ID; SetCourseList then rebuilds both lists so the
        // yellow highlight follows the choice.
        m_outCourseID = int.Parse( m_courseData[index]["course_id"] );
        SetCourseList();
    }
    private void SetInCourse( int index )
    {
        m_inCourseID = int.Parse( m_courseData[index]["course_id"] );
        SetCourseList();
    }

    /// <summary>
    /// 決定押下時
    /// </summary>
    public void OnClickEnter()
    {
        if (RoundData.Status == RoundData.ROUND_STATUS.SIMULATION)
        {
            // Writes the choice back as the out and in names joined by 'x', the same form Start
            // splits.
            SimulationStart.CourseName = DBUtil.GetCourseName(GolfCourseData.GolfCourseID, m_outCourseID.ToString())
                                       + "x"
                                       + DBUtil.GetCourseName(GolfCourseData.GolfCourseID, m_inCourseID.ToString());
            // Drnear is cleared only when either course differs from the one read at start, so
            // confirming an unchanged choice keeps it.
            if (m_outCourseID != m_oldOutCourseID || m_inCourseID != m_oldInCourseID)
            {
                SimulationStart.Drnear = null;
            }
            Shutter.BackPrevScene("SimulationStart");
        }
        else
        {        
            CourseSetting.Course = DBUtil.GetCourseName( GolfCourseData.GolfCourseID, m_outCourseID.ToString() )
                                + "x" 
                                + DBUtil.GetCourseName( GolfCourseData.GolfCourseID, m_inCourseID.ToString() );
            if (m_outCourseID != m_oldOutCourseID || m_inCourseID != m_oldInCourseID)
            {
                CourseSetting.Drnear = null;
            }
            Shutter.BackPrevScene("CourseSetting");
        }
    }

    /// <summary>
    /// Leaves without writing anything back, returning to the same scene OnClickEnter would use.
    /// </summary>
    public void OnClickReturn()
    {
        if( RoundData.Status == RoundData.ROUND_STATUS.SIMULATION )
        {
            Shutter.BackPrevScene("SimulationStart");
        }
        else
        {
            Shutter.BackPrevScene("CourseSetting");
        }
    }
}
