/*
 * Shows a month calendar for choosing a play date and writes the chosen date back to
 * CourseSetting.PlayDate. Start picks the first month from the existing play date or from today.
 * When a competition period has been set through the static setters, it uses today's month if
 * today is inside the period, and otherwise the period's start or end month. SetDay draws a
 * 42-cell grid from the computed weekday of the 1st; with a period set, it enables only the days
 * inside it and hides the month arrows at its first and last months. The month buttons step year
 * and month and redraw, and OnClickDay saves the date and returns to the CourseSetting scene.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayDay : MonoBehaviour {
    /// <summary>
    /// The month on screen. The click handlers update these fields and pass them to SetDay.
    /// </summary>
    private int year;
    private int month;

    /// <summary>
    /// Period bounds shared by every instance; an empty value means no limit. They are split on
    /// '-', ' ' or ';', with the year first and the month second.
    /// </summary>
    static string openCompeStartDate = string.Empty;
    static string openCompeEndDate = string.Empty;

    public static string OpenCompeStartDate
    {
        set
        {
            openCompeStartDate = value;
        }
    }
    public static string OpenCompeEndDate
    {
        set
        {
            openCompeEndDate = value;
        }
    }

    void Start () {		
		if ( string.IsNullOrEmpty( CourseSetting.PlayDate ) ) {
            if (string.IsNullOrEmpty(openCompeStartDate))
            {
			    year = System.DateTime.Today.Year;
			    month = System.DateTime.Today.Month;
            }
            else
            {
                // Today as yyyy-MM-dd text is compared with the bounds as strings. Inside the
                // range it shows today's month, before the range the start month, and after it the
                // end month.
                if (System.DateTime.Today.ToString("yyyy-MM-dd").CompareTo(openCompeStartDate) >= 0 && System.DateTime.Today.ToString("yyyy-MM-dd").CompareTo(openCompeEndDate) <= 0)
                {
                    year = System.DateTime.Today.Year;
                    month = System.DateTime.Today.Month;
                }
                else if(System.DateTime.Today.ToString("yyyy-MM-dd").CompareTo(openCompeStartDate) < 0)
                {
                    string[] strDate = openCompeStartDate.Split("- ;".ToCharArray());
                    year = int.Parse(strDate[0]);
                    month = int.Parse(strDate[1]);
                }
                else
                {
                    string[] strDate = openCompeEndDate.Split("- ;".ToCharArray());
                    year = int.Parse(strDate[0]);
                    month = int.Parse(strDate[1]);
                }
            }
            SetDay( year, month );
        }
        else {
            if (string.IsNullOrEmpty(openCompeStartDate))
            {
                // PlayDate is split on '-', and only its year and month choose the page.
                string[] strDate = CourseSetting.PlayDate.Split( '-' );
                year = int.Parse( strDate[0] );
                month = int.Parse( strDate[1] );
                SetDay( year, month );
            }
            else
            {
                if (System.DateTime.Today.ToString("yyyy-MM-dd").CompareTo(openCompeStartDate) >= 0 && System.DateTime.Today.ToString("yyyy-MM-dd").CompareTo(openCompeEndDate) <= 0)
                {
                    year = System.DateTime.Today.Year;
                    month = System.DateTime.Today.Month;
                    SetDay(year, month);
                }
                else if(System.DateTime.Today.ToString("yyyy-MM-dd").CompareTo(openCompeStartDate) < 0)
                {
                    string[] strDate = openCompeStartDate.Split("- ;".ToCharArray());
                    year = int.Parse(strDate[0]);
                    month = int.Parse(strDate[1]);
                    SetDay(year, month);
                }
                else
                {
                    string[] strDate = openCompeEndDate.Split("- ;".ToCharArray());
                    year = int.Parse(strDate[0]);
                    month = int.Parse(strDate[1]);
                    SetDay(year, month);
                }
            }
        }
    }

    void SetDay(int year, int month){
		GameObject.Find("MonthText").GetComponent<Text>().text = year.ToString() + "年" + month.ToString("D2") + "月";

		int shiftedMonth = month;
		int shiftedYear = year;

		// January and February become months 14 and 15 of the previous year, and other months move
		// up by one, so the leap day falls at the end of the counted year.
		if(shiftedMonth < 3) {
			shiftedMonth += 13;
			shiftedYear--;
		}
		else {
			shiftedMonth++;
		}
	
		// This is a day count with Gregorian century corrections. The +1 and -429 align it so the
		// remainder below gives the weekday of the 1st, with Sunday as 0.
		int yearDays = Mathf.FloorToInt(shiftedYear * 365.25f);
		int monthDays = Mathf.FloorToInt(shiftedMonth * 30.6f);
		int leapDays400 = Mathf.FloorToInt(shiftedYear / 400f);
		int leapDays100 = Mathf.FloorToInt(shiftedYear / 100f);
		
		int dayNumber = yearDays + monthDays + leapDays400 + 1 - leapDays100 - 429;
		
		// Example for January 2024: the month becomes 14 of 2023, and the day number is 738900 +
		// 428 + 5 + 1 - 20 - 429 = 738885. That is a multiple of 7, so firstWeekday is 1 and the
		// 1st goes in the second cell, a Monday.
		int weekStart = Mathf.FloorToInt( dayNumber / 7f ) * 7;
		int firstWeekday = (dayNumber - weekStart + 1) % 7;

		// 42 cells cover six weeks. Cells before the 1st and after the last day of the month are
		// disabled and hidden.
		for ( int i = 0; i < 42; i++ ) {
			if( i < (firstWeekday) || i >= System.DateTime.DaysInMonth( year, month ) + firstWeekday ) {
                GameObject.Find("PlayDay_Button" + i.ToString()).GetComponent<Button>().interactable = false;
                GameObject.Find("PlayDay_Button" + i.ToString()).GetComponent<Image>().enabled = false;
				GameObject.Find( "Text" + i.ToString() ).GetComponent<Text>().enabled = false;
			} else {
                if(!string.IsNullOrEmpty(openCompeStartDate))
                {
                    // With a period set, each day is built as "yyyy-MM-dd 00:00:00" text and is
                    // enabled only when it compares between the start and end bounds.
                    string day = year.ToString() + "-" + month.ToString("D2") + "-" + (i - firstWeekday + 1).ToString("D2") + " 00:00:00";
                    if (day.CompareTo(openCompeStartDate) >= 0 && day.CompareTo(openCompeEndDate) <= 0)
                    {
                        GameObject.Find("PlayDay_Button" + i.ToString()).GetComponent<Button>().interactable = true;
                        GameObject.Find("PlayDay_Button" + i.ToString()).GetComponent<Image>().enabled = true;
                        GameObject.Find("PlayDay_Button" + i.ToString()).GetComponent<Image>().color = new Color(1, 1, 1, 1);
                        GameObject.Find("Text" + i.ToString()).GetComponent<Text>().enabled = true;
                        GameObject.Find("Text" + i.ToString()).GetComponent<Text>().text = (i - firstWeekday + 1).ToString();

                        // If today's date is on this page, its cell is tinted yellow.
                        if (System.DateTime.Today.Year == year)
                        {
                            if (System.DateTime.Today.Month == month)
                            {
                                if (System.DateTime.Today.Day == (i - firstWeekday + 1))
                                {
                                    GameObject.Find("PlayDay_Button" + i.ToString()).GetComponent<Image>().color = new Color(1, 1, 0, 1);
                                }
                            }
                        }
                    }
                    else
                    {
                        GameObject.Find("PlayDay_Button" + i.ToString()).GetComponent<Button>().interactable = false;
                        GameObject.Find("PlayDay_Button" + i.ToString()).GetComponent<Image>().enabled = false;
                        GameObject.Find("Text" + i.ToString()).GetComponent<Text>().enabled = false;
                    }
                }
                else
                {
				    GameObject.Find( "PlayDay_Button" + i.ToString() ).GetComponent<Button>().interactable = true;
				    GameObject.Find( "PlayDay_Button" + i.ToString() ).GetComponent<Image>().enabled = true;
				    GameObject.Find( "PlayDay_Button" + i.ToString() ).GetComponent<Image>().color = new Color( 1,1,1,1 );
				    GameObject.Find( "Text" + i.ToString() ).GetComponent<Text>().enabled = true;
				    GameObject.Find( "Text" + i.ToString() ).GetComponent<Text>().text = ( i - firstWeekday + 1 ).ToString();

				    if ( System.DateTime.Today.Year == year ) {
					    if ( System.DateTime.Today.Month == month ) {
						    if ( System.DateTime.Today.Day == ( i - firstWeekday + 1 ) ) {
							    GameObject.Find( "PlayDay_Button" + i.ToString() ).GetComponent<Image>().color = new Color( 1,1,0,1 );
						    }
					    }
				    }
                }
			}
		}

        // The previous arrow is hidden on the period's first month and the next arrow on its last
        // month, which keeps paging inside the period. Without a bound, that arrow's state is left
        // as it was.
        if (!string.IsNullOrEmpty(openCompeStartDate))
        {
            string[] strDate = openCompeStartDate.Split("- ;".ToCharArray());
            int cInt = int.Parse(strDate[0]);
            int mInt = int.Parse(strDate[1]);

            if (cInt == year && mInt == month)
            {
                GameObject.Find("LeftButton").GetComponent<Button>().interactable = false;
                GameObject.Find("LeftButton").GetComponent<Image>().enabled = false;
            }
            else
            {
                GameObject.Find("LeftButton").GetComponent<Button>().interactable = true;
                GameObject.Find("LeftButton").GetComponent<Image>().enabled = true;
            }
        }

        if (!string.IsNullOrEmpty(openCompeEndDate))
        {
            string[] strDate = openCompeEndDate.Split("- ;".ToCharArray());
            int cInt = int.Parse(strDate[0]);
            int mInt = int.Parse(strDate[1]);

            if (cInt == year && mInt == month)
            {
                GameObject.Find("RightButton").GetComponent<Button>().interactable = false;
                GameObject.Find("RightButton").GetComponent<Image>().enabled = false;
            }
            else
            {
                GameObject.Find("RightButton").GetComponent<Button>().interactable = true;
                GameObject.Find("RightButton").GetComponent<Image>().enabled = true;
            }
        }
    }

	/// <summary>
	/// December wraps to January of the next year; OnClickPrevMonth does the reverse.
	/// </summary>
	public void OnClickNextMonth(){
		if ( ++month > 12 ) {
			year++;
			month = 1;
		}
		SetDay( year, month );
	}

	public void OnClickPrevMonth(){
		if ( --month <= 0 ) {
			year--;
			month = 12;
		}
		SetDay( year, month );
	}

	public void OnClickDay( int index ){
		// The day is read from the cell's text, so it is only meaningful for cells that SetDay
		// filled. The date is written zero-padded as yyyy-MM-dd, the form that Start splits on
		// '-'.
		int day = int.Parse( GameObject.Find( "Text" + index.ToString() ).GetComponent<Text>().text );
		CourseSetting.PlayDate = year.ToString() + "-" + month.ToString( "D2" ) + "-" + day.ToString( "D2" ) ;
        Shutter.BackPrevScene("CourseSetting");
	}
}
