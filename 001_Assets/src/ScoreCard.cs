/*
 * Fills a golf score-card screen from the static RoundData, GolfCourseData and OwnerData values,
 * and lets the user leave the screen or save an image of the card. Start hides or shows the
 * picture button, shifts the scroll panels and starts a coroutine that waits one frame before
 * SetScoreCard writes every label. Labels are found by scene object name, so those names must
 * match the strings built here. Each 18-hole sum is split into holes 1–9 (out) and 10–18 (in).
 * Saving asks the server for an image through API.GetScoreImageJson; its success callback writes a
 * PNG, and the other callbacks show error popups.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System;

public class ScoreCard : MonoBehaviour
{
	/// <summary>
	/// Every per-hole loop runs over indexes 0 to 17, treating 0–8 as the out half and 9–17 as the
	/// in half, so all RoundData per-hole arrays need at least this many entries.
	/// </summary>
	const int	HOLE_MAX	= 18;	//ホール数

	/// <summary>
	/// Indexed directly by RoundData.WeatherClass, so it needs a sprite for every weather class
	/// value the round data can hold.
	/// </summary>
	public Sprite[] WEATHER_SPRITE ;
	/// <summary>
	/// Indexed directly by RoundData.WindClass, so that value must be in the range 0 to 4.
	/// </summary>
	private readonly string[] WIND = new string[]{ "無風", "微風", "弱風", "中風", "強風" };


	/// <summary>
	/// Runs once when the screen loads; the label filling is deferred to WaitTime so layout sizes
	/// are ready first.
	/// </summary>
	void Start()
	{
		//画面上の操作フィールドの位置を復元（クイックバグ対策）
		if( RoundData.Status == RoundData.ROUND_STATUS.SIMULATION ) {
			GameObject.Find("Panel").transform.FindChild("PictureButton").gameObject.SetActive( false ) ;
		}
		else {
			GameObject.Find("Panel").transform.FindChild("PictureButton").gameObject.SetActive( true ) ;
		}
		Vector2	size ;
		Vector2	pos ;
		pos = GameObject.Find("Panel").transform.FindChild( "Scroll_Panel" ).FindChild("Scroll").GetComponent<RectTransform>().anchoredPosition ;
		size = GameObject.Find("Panel").transform.FindChild( "Scroll_Panel" ).FindChild("Scroll").GetComponent<RectTransform>().sizeDelta ;
		// The score scroll's x position is set to its own width, so the scroll starts shifted by
		// one full width.
		pos.x = size.x ;
		GameObject.Find("Panel").transform.FindChild( "Scroll_Panel" ).FindChild("Scroll").GetComponent<RectTransform>().anchoredPosition = pos ;
		Vector2	statsPos ;
		Vector2	statsSize ;
		statsPos = GameObject.Find("Panel").transform.FindChild( "Stats_Panel" ).FindChild("Scroll_Panel").FindChild("Scroll").GetComponent<RectTransform>().anchoredPosition ;
		statsSize = GameObject.Find("Panel").transform.FindChild( "Stats_Panel" ).FindChild("Scroll_Panel").FindChild("Scroll").GetComponent<RectTransform>().sizeDelta ;
		// The stats scroll gets the same x as the score scroll, taken from the score scroll's
		// width.
		statsPos.x = size.x ;
		GameObject.Find("Panel").transform.FindChild( "Stats_Panel" ).FindChild("Scroll_Panel").FindChild("Scroll").GetComponent<RectTransform>().anchoredPosition = statsPos ;
		// Started by name as a coroutine so SetScoreCard runs after a frame has passed.
		StartCoroutine( "WaitTime" ) ;
	}

	//レイアウト解像度対策一時しのぎ
	private IEnumerator WaitTime() 
	{
		// Yielding null waits one frame, so the RectTransform sizes read in SetScoreCard reflect
		// the laid-out canvas.
		yield return null ;
		SetScoreCard() ;
	}

	/// <summary>
	/// Writes every label of the card in three passes: course yardage and par, one row per member,
	/// then the per-hole shot stats with their out, in and total summaries.
	/// </summary>
	private void SetScoreCard()
	{
		//レイアウトサイズ
		Vector2	size = GameObject.Find("Canvas").GetComponent<RectTransform>().sizeDelta ;
		float width = size.x ;

		//ゴルフ場の名前
		size = GameObject.Find("GolfCourseImage").GetComponent<RectTransform>().sizeDelta ;
		// The available width is the canvas width plus the course image width; it is passed to
		// FitString as a negative value.
		width += size.x ;
		GameObject.Find("GolfCourseText").GetComponent<Text>().text = Util.FitString( DBUtil.GetGolfCourseName( GolfCourseData.GolfCourseID ), GameObject.Find("GolfCourseText").transform, -width ) ;

		//風と天気
		GameObject.Find("WeatherText").GetComponent<Text>().text = WIND[ RoundData.WindClass ] ;
		GameObject.Find("WeatherImage").GetComponent<Image>().sprite = WEATHER_SPRITE[ RoundData.WeatherClass ] ;

		//スルー
		int outYds = 0, intYds = 0 ;
		int outPar = 0, inPar = 0 ;
		// Holes 0–8 add to the out sums and 9–17 to the in sums; with nine par-4 holes on the
		// front, OutParText shows 36. Yardage and par labels are numbered 1 to 18.
		for( int i = 0 ; i < HOLE_MAX ; i++ ) {
			GameObject.Find("YdsText"+(i+1).ToString()).GetComponent<Text>().text = RoundData.Yds[i].ToString() ;
			GameObject.Find("ParText"+(i+1).ToString()).GetComponent<Text>().text = RoundData.Par[i].ToString() ;
			if( i < 9 ) {
				outYds += RoundData.Yds[i] ;
				outPar += RoundData.Par[i] ;
			}
			else {
				intYds += RoundData.Yds[i] ;
				inPar += RoundData.Par[i] ;
			}
		}
		GameObject.Find("OutYdsText").GetComponent<Text>().text = outYds.ToString() ;
		GameObject.Find("OutParText").GetComponent<Text>().text = outPar.ToString() ;
		GameObject.Find("InYdsText").GetComponent<Text>().text = intYds.ToString() ;
		GameObject.Find("InParText").GetComponent<Text>().text = inPar.ToString() ;
		GameObject.Find("TotalYdsText").GetComponent<Text>().text = (outYds+intYds).ToString() ;
		GameObject.Find("TotalParText").GetComponent<Text>().text = (outPar+inPar).ToString() ;

		// Row objects join the member index unpadded with a two-digit hole index: member 1, hole
		// index 5 gives "ScoreText105".
		for( int i = 0 ; i < RoundData.MemberID.Length ; i++ ) {
			bool outParOn = false ;
			bool inParOn = false ;
			// An empty or null member ID blanks the whole row, including all out, in and total
			// cells.
			if( string.IsNullOrEmpty( RoundData.MemberID[ i ] ) ) {
				GameObject.Find("NameText"+i.ToString()).GetComponent<Text>().text = string.Empty ;
				for( int j = 0 ; j < HOLE_MAX ; j++ ) {
					GameObject.Find("ScoreText"+i.ToString()+j.ToString("D2")).GetComponent<Text>().text = string.Empty ;
					// Even rows get a white cell background and odd rows a light grey one, so
					// empty cells keep the alternating stripes.
					if( i%2 == 0 ) {
						GameObject.Find("Score"+i.ToString()+j.ToString("D2")).GetComponent<Image>().color = Color.white ;
					}
					else {
						GameObject.Find("Score"+i.ToString()+j.ToString("D2")).GetComponent<Image>().color = new Color32( 230, 230, 230, 255 ) ;
					}
					GameObject.Find("PuttText"+i.ToString()+j.ToString("D2")).GetComponent<Text>().text = string.Empty ;
					GameObject.Find("PointText"+i.ToString()+j.ToString("D2")).GetComponent<Text>().text = string.Empty ;
				}
				GameObject.Find("OutScoreText"+i.ToString()).GetComponent<Text>().text = string.Empty ;
				GameObject.Find("OutPuttText"+i.ToString()).GetComponent<Text>().text = string.Empty ;
				GameObject.Find("OutPointText"+i.ToString()).GetComponent<Text>().text = string.Empty ;
				GameObject.Find("InScoreText"+i.ToString()).GetComponent<Text>().text = string.Empty ;
				GameObject.Find("InPuttText"+i.ToString()).GetComponent<Text>().text = string.Empty ;
				GameObject.Find("InPointText"+i.ToString()).GetComponent<Text>().text = string.Empty ;
				GameObject.Find("TotalScoreText"+i.ToString()).GetComponent<Text>().text = string.Empty ;
				GameObject.Find("TotalPuttText"+i.ToString()).GetComponent<Text>().text = string.Empty ;
				GameObject.Find("TotalPointText"+i.ToString()).GetComponent<Text>().text = string.Empty ;
			}
			else {
				GameObject.Find("NameText"+i.ToString()).GetComponent<Text>().text = Util.FitString( RoundData.MemberName[i], GameObject.Find("NameText"+i.ToString()).transform ) ;
				int outScore = 0, inScore = 0 ;
				int outPutt = 0, inPutt = 0 ;
				int outPoint = 0, inPoint = 0 ;
				for( int j = 0 ; j < HOLE_MAX ; j++ ) {
					// A score above zero marks a played hole. Zero or less leaves the cell blank
					// and keeps the hole out of every sum.
					if( RoundData.Score[i, j] > 0 ) {
						GameObject.Find("ScoreText"+i.ToString()+j.ToString("D2")).GetComponent<Text>().text = RoundData.Score[i, j].ToString() ;
						// The cell colour depends on strokes minus par. For example, 6 strokes on
						// a par 4 gives 2 and the fourth colour; values from -1 to 3 each have
						// their own colour.
						switch( RoundData.Score[i, j] - RoundData.Par[j] ) {
						case -1 :	//バーディー
							GameObject.Find("Score"+i.ToString()+j.ToString("D2")).GetComponent<Image>().color = new Color32( 255, 192, 0, 255 ) ;
							break ;
						case 0 :	//パー
							GameObject.Find("Score"+i.ToString()+j.ToString("D2")).GetComponent<Image>().color = new Color32( 0, 176, 80, 255 ) ;
							break ;
						case 1 :	//ボギー
							GameObject.Find("Score"+i.ToString()+j.ToString("D2")).GetComponent<Image>().color = new Color32( 0, 176, 240, 255 ) ;
							break ;
						case 2 :	//ダボ
							GameObject.Find("Score"+i.ToString()+j.ToString("D2")).GetComponent<Image>().color = new Color32( 0, 112, 192, 255 ) ;
							break ;
						case 3 :	//トリプルボギー
							GameObject.Find("Score"+i.ToString()+j.ToString("D2")).GetComponent<Image>().color = new Color32( 0, 32, 96, 255 ) ;
							break ;
						// Reached when the difference is below -1 or above 3. A 2 on a par 5 (-3)
						// is red, and a 9 on a par 4 (+5) is purple.
						default :
							if( RoundData.Score[i, j] - RoundData.Par[j] < 0 ) {
								GameObject.Find("Score"+i.ToString()+j.ToString("D2")).GetComponent<Image>().color = new Color32( 255, 0, 0, 255 ) ;
							}
							else {
								GameObject.Find("Score"+i.ToString()+j.ToString("D2")).GetComponent<Image>().color = new Color32( 128, 0, 128, 255 ) ;
							}
							break ;
						}
						// A negative putt count shows "-" and is also left out of the putt sums
						// below.
						if( RoundData.Putt[i, j] >=0 ) {
							GameObject.Find("PuttText"+i.ToString()+j.ToString("D2")).GetComponent<Text>().text = RoundData.Putt[i, j].ToString() ;
						}
						else {
							GameObject.Find("PuttText"+i.ToString()+j.ToString("D2")).GetComponent<Text>().text = "-" ;
						}
						// Point values outside -50 to 50 are shown blank and are not summed.
						if( RoundData.Point[i, j] < -50 || RoundData.Point[i, j] > 50 ) {
							GameObject.Find("PointText"+i.ToString()+j.ToString("D2")).GetComponent<Text>().text = string.Empty ;
						}
						else {
							GameObject.Find("PointText"+i.ToString()+j.ToString("D2")).GetComponent<Text>().text = RoundData.Point[i, j].ToString() ;
						}
					}
					else {
						GameObject.Find("ScoreText"+i.ToString()+j.ToString("D2")).GetComponent<Text>().text = string.Empty ;
						if( i%2 == 0 ) {
							GameObject.Find("Score"+i.ToString()+j.ToString("D2")).GetComponent<Image>().color = Color.white ;
						}
						else {
							GameObject.Find("Score"+i.ToString()+j.ToString("D2")).GetComponent<Image>().color = new Color32( 230, 230, 230, 255 ) ;
						}
						GameObject.Find("PuttText"+i.ToString()+j.ToString("D2")).GetComponent<Text>().text = string.Empty ;
						GameObject.Find("PointText"+i.ToString()+j.ToString("D2")).GetComponent<Text>().text = string.Empty ;
					}
					// Only played holes add to a member's half totals. A valid point on any played
					// hole sets that half's flag, and the flags decide whether point totals are
					// shown.
					if( j < 9 ) {
						if( RoundData.Score[i, j] > 0 ) {
							outScore += RoundData.Score[i, j] ;
							if( RoundData.Putt[i, j] >= 0 ) {
								outPutt += RoundData.Putt[i, j] ;
							}
							if( RoundData.Point[i, j] >= -50 && RoundData.Point[i, j] <= 50 ) {
								outPoint += RoundData.Point[i, j] ;
								outParOn = true ;
							}
						}
					}
					else {
						if( RoundData.Score[i, j] > 0 ) {
							inScore += RoundData.Score[i, j] ;
							if( RoundData.Putt[i, j] >= 0 ) {
								inPutt += RoundData.Putt[i, j] ;
							}
							if( RoundData.Point[i, j] >= -50 && RoundData.Point[i, j] <= 50 ) {
								inPoint += RoundData.Point[i, j] ;
								inParOn = true;
							}
						}
					}
				}
				GameObject.Find("OutScoreText"+i.ToString()).GetComponent<Text>().text = outScore.ToString() ;
				GameObject.Find("OutPuttText"+i.ToString()).GetComponent<Text>().text = outPutt.ToString() ;
				// The out point cell shows the sum if any out hole had a valid point, "-" if only
				// in holes did, and blank if neither did.
				if( outParOn ) {
					GameObject.Find("OutPointText"+i.ToString()).GetComponent<Text>().text = outPoint.ToString() ;
				}
				else if( inParOn ) {
					GameObject.Find("OutPointText"+i.ToString()).GetComponent<Text>().text = "-" ;
				}
				else {
					GameObject.Find("OutPointText"+i.ToString()).GetComponent<Text>().text = string.Empty ;					
				}
				GameObject.Find("InScoreText"+i.ToString()).GetComponent<Text>().text = inScore.ToString() ;
				GameObject.Find("InPuttText"+i.ToString()).GetComponent<Text>().text = inPutt.ToString() ;
				// The in point cell shows its sum only when an in hole had a valid point;
				// otherwise it stays blank.
				if( inParOn ) {
					GameObject.Find("InPointText"+i.ToString()).GetComponent<Text>().text = inPoint.ToString() ;
				}
				else if( outParOn ) {
					GameObject.Find("InPointText"+i.ToString()).GetComponent<Text>().text = string.Empty ;
				}
				else {
					GameObject.Find("InPointText"+i.ToString()).GetComponent<Text>().text = string.Empty ;					
				}
				GameObject.Find("TotalScoreText"+i.ToString()).GetComponent<Text>().text = (outScore+inScore).ToString() ;
				GameObject.Find("TotalPuttText"+i.ToString()).GetComponent<Text>().text = (outPutt+inPutt).ToString() ;
				// The total point cell is shown when either half had a valid point, so a
				// front-nine-only round still gets a total.
				if( outParOn || inParOn ) {
					GameObject.Find("TotalPointText"+i.ToString()).GetComponent<Text>().text = (outPoint+inPoint).ToString() ;
				}
				else {
					GameObject.Find("TotalPointText"+i.ToString()).GetComponent<Text>().text = string.Empty ;
				}
			}
		}
		// The accumulators below keep separate out and in counts, so each half's percentage and
		// the total ratio come from the raw counts.
		int outEnableFairClass= 0, outFairClass = 0 ;
		int inEnableFairClass = 0, inFairClass = 0 ;
		int outDrCount = 0, outDrYds = 0 ;
		int inDrCount = 0, inDrYds = 0 ;
		int outParOnHit = 0, inParOnHit = 0 ;
		int outParOnCount = 0, inParOnCount = 0 ;
		int outSandSaveCount = 0, inSandSaveCount = 0 ;
		int outSandSave = 0, inSandSave = 0 ;
		int outPenalty = 0, inPenalty = 0 ;
		int outOB = 0, inOB = 0 ;
		for( int i = 0 ; i < HOLE_MAX ; i ++ ) {
			// TeeOffClubClass is mapped to a display name through ClubData for each hole's
			// tee-shot cell.
			GameObject.Find("TeeShot"+(i+1).ToString()).transform.FindChild("Text").GetComponent<Text>().text = ClubData.GetClubName( RoundData.TeeOffClubClass[ i ] ) ;
			if( i < 9 ) {
				// A hole counts toward fairway and driving stats only when it has a fairway class
				// and its par is above 3. Only class "20" counts as a hit.
				if( !string.IsNullOrEmpty( RoundData.FairClass[ i ] ) && RoundData.Par[ i ] > 3 ) {
					outEnableFairClass ++ ;
					if( RoundData.FairClass[ i ] == "20" ) {
						outFairClass ++ ;
					}
					if( RoundData.DrYds[ i ] > 0 ) {
						outDrCount ++ ;
						outDrYds += RoundData.DrYds[ i ] ;
					}
				}
			}
			else {
				if( !string.IsNullOrEmpty( RoundData.FairClass[ i ] ) && RoundData.Par[ i ] > 3 ) {
					inEnableFairClass ++ ;
					if( RoundData.FairClass[ i ] == "20" ) {
						inFairClass ++ ;
					}
					if( RoundData.DrYds[ i ] > 0 ) {
						inDrCount ++ ;
						inDrYds += RoundData.DrYds[ i ] ;						
					}
				}
			}
			// Each known fairway class shows a symbol on holes over par 3 and "-" on par 3s. Class
			// "40" always shows "-", and any other value, including null, shows blank.
			switch (RoundData.FairClass[i]) {
			case "10":
                    if (RoundData.Par[i] <= 3)
				    {
				        GameObject.Find("Fairway"+(i+1).ToString()).transform.FindChild("Text").GetComponent<Text>().text = "-" ; 
				    }
				    else
				    {
				        GameObject.Find("Fairway"+(i+1).ToString()).transform.FindChild("Text").GetComponent<Text>().text = "←" ; 
				    }
				    break;
			case "20":
			        if( RoundData.Par[ i ] <= 3 ) {
				        GameObject.Find("Fairway"+(i+1).ToString()).transform.FindChild("Text").GetComponent<Text>().text = "-" ; 
			        }
			        else {
				        GameObject.Find("Fairway"+(i+1).ToString()).transform.FindChild("Text").GetComponent<Text>().text = "◎" ; 
			        }
				    break;
			case "30":
			        if( RoundData.Par[ i ] <= 3 ) {
				        GameObject.Find("Fairway"+(i+1).ToString()).transform.FindChild("Text").GetComponent<Text>().text = "-" ; 
			        }
			        else {
				        GameObject.Find("Fairway"+(i+1).ToString()).transform.FindChild("Text").GetComponent<Text>().text = "→" ; 
			        }
				    break ;
			case "40":
				    GameObject.Find("Fairway"+(i+1).ToString()).transform.FindChild("Text").GetComponent<Text>().text = "-" ; 
				    break ;
			default:
     			    GameObject.Find("Fairway"+(i+1).ToString()).transform.FindChild("Text").GetComponent<Text>().text = string.Empty ; 
				    break ;
			}
			// Driving yardage is shown only when it is positive and NonBillingFlg is false; par-3
			// holes show "-" instead of the yardage.
			if( RoundData.DrYds[ i ] > 0 && !OwnerData.NonBillingFlg ) {
				if( RoundData.Par[ i ] <= 3 ) {
					GameObject.Find("Driving"+(i+1).ToString()).transform.FindChild("Text").GetComponent<Text>().text = "-" ; 
				}
				else {
					GameObject.Find("Driving"+(i+1).ToString()).transform.FindChild("Text").GetComponent<Text>().text = RoundData.DrYds[ i ].ToString() ;
				}
			}
			else {
				GameObject.Find("Driving"+(i+1).ToString()).transform.FindChild("Text").GetComponent<Text>().text = string.Empty ;
			}
			// Par-on and sand-save stats count only holes where the member in row 0 has a score
			// above zero, so these percentages describe that member's play.
			GameObject.Find("ParOn"+(i+1).ToString()).transform.FindChild("Text").GetComponent<Text>().text = RoundData.ParOnFlg[ i ] ? "◎" : string.Empty ; 
			if( i < 9 ) {
				if( RoundData.Score[0,i] > 0 ) {
					outParOnCount ++ ;
					if( RoundData.ParOnFlg[ i ] ) {
						outParOnHit ++ ;
					}
				}
			}
			else {
				if( RoundData.Score[0,i] > 0 ) {
					inParOnCount ++ ;
					if( RoundData.ParOnFlg[ i ] ) {
						inParOnHit ++ ;
					}
				}
			}
			// A sand-save mark appears only when the hole has a guard bunker flag and member 0
			// both scored and has a non-negative putt count. It is then "◎" or "×", and the
			// counters below use the same test.
			if( RoundData.GuardBunkerFlg[ i ] && RoundData.Score[0,i] > 0 && RoundData.Putt[0,i] >= 0 ) {
				GameObject.Find("SandSave"+(i+1).ToString()).transform.FindChild("Text").GetComponent<Text>().text = RoundData.SandSaveFlg[ i ] ? "◎" : "×" ; 
			}
			else {
				GameObject.Find("SandSave"+(i+1).ToString()).transform.FindChild("Text").GetComponent<Text>().text = string.Empty ; 
			}
			if( i < 9 ) {
				if( RoundData.GuardBunkerFlg[ i ] && RoundData.Score[0,i] > 0 && RoundData.Putt[0,i] >= 0 ) {
					outSandSaveCount ++ ;
					if( RoundData.SandSaveFlg[ i ] ) {
						outSandSave ++ ;
					}
				}
			}
			else {
				if( RoundData.GuardBunkerFlg[ i ] && RoundData.Score[0,i] > 0 && RoundData.Putt[0,i] >= 0 ) {
					inSandSaveCount ++ ;
					if( RoundData.SandSaveFlg[ i ] ) {
						inSandSave ++ ;
					}
				}
			}
			// Penalty and OB cells are blank when the count is zero, while the half and total
			// cells below always show a number, including 0.
			if( RoundData.PenaltyCount[ i ] == 0 ) {
				GameObject.Find("Penalty"+(i+1).ToString()).transform.FindChild("Text").GetComponent<Text>().text = string.Empty ; 
			}
			else {
				GameObject.Find("Penalty"+(i+1).ToString()).transform.FindChild("Text").GetComponent<Text>().text = RoundData.PenaltyCount[ i ].ToString() ; 
			}
			if( RoundData.OBCount[ i ] == 0 ) {
				GameObject.Find("OB"+(i+1).ToString()).transform.FindChild("Text").GetComponent<Text>().text = string.Empty ; 
			}
			else {
				GameObject.Find("OB"+(i+1).ToString()).transform.FindChild("Text").GetComponent<Text>().text = RoundData.OBCount[ i ].ToString() ; 
			}
			if( i < 9 ) {
				outPenalty += RoundData.PenaltyCount[ i] ;
				outOB += RoundData.OBCount[ i] ;
			}
			else {
				inPenalty += RoundData.PenaltyCount[ i ] ;
				inOB += RoundData.OBCount[ i ] ;
			}
	    }
		// Percentages are floored. For example, 5 fairway hits out of 7 eligible holes gives
		// 71.4…, which shows as "71%". No eligible holes shows "0%".
		if( outEnableFairClass == 0 ) {
			GameObject.Find("Fairway_OUT").transform.FindChild("Text").GetComponent<Text>().text = "0%" ; 
		}
		else {
			GameObject.Find("Fairway_OUT").transform.FindChild("Text").GetComponent<Text>().text = Mathf.FloorToInt( ( outFairClass / (float)outEnableFairClass ) * 100 ).ToString()+"%" ; 
		}
		if( inEnableFairClass == 0 ) {
			GameObject.Find("Fairway_IN").transform.FindChild("Text").GetComponent<Text>().text = "0%" ; 
		}
		else {
			GameObject.Find("Fairway_IN").transform.FindChild("Text").GetComponent<Text>().text = Mathf.FloorToInt( ( inFairClass / (float)inEnableFairClass ) * 100 ).ToString()+"%" ; 
		}
		if( (outEnableFairClass+inEnableFairClass) == 0 ) {
			GameObject.Find("Fairway_TOTAL").transform.FindChild("Text").GetComponent<Text>().text = "0%" ; 
		}
		else {
			GameObject.Find("Fairway_TOTAL").transform.FindChild("Text").GetComponent<Text>().text = Mathf.FloorToInt( ( (outFairClass+inFairClass) / (float)(outEnableFairClass+inEnableFairClass) ) * 100 ).ToString()+"%" ; 
		}
		// The driving average is floored total yardage over counted drives. For example, 250, 262
		// and 241 give 753 / 3, shown as "251y". It is blank when there are no drives or
		// NonBillingFlg is set.
		if( outDrCount == 0 || OwnerData.NonBillingFlg ) {
			GameObject.Find("Driving_OUT").transform.FindChild("Text").GetComponent<Text>().text = string.Empty ; 
		}
		else {
			GameObject.Find("Driving_OUT").transform.FindChild("Text").GetComponent<Text>().text = Mathf.FloorToInt( ( outDrYds / (float)outDrCount ) ).ToString()+"y" ; 
		}
		if( inDrCount == 0 || OwnerData.NonBillingFlg ) {
			GameObject.Find("Driving_IN").transform.FindChild("Text").GetComponent<Text>().text = string.Empty ; 
		}
		else {
			GameObject.Find("Driving_IN").transform.FindChild("Text").GetComponent<Text>().text = Mathf.FloorToInt( ( inDrYds / (float)inDrCount ) ).ToString()+"y" ; 
		}
		if( (outDrCount+inDrCount) == 0 || OwnerData.NonBillingFlg ) {
			GameObject.Find("Driving_TOTAL").transform.FindChild("Text").GetComponent<Text>().text = string.Empty ; 
		}
		else {
			GameObject.Find("Driving_TOTAL").transform.FindChild("Text").GetComponent<Text>().text = Mathf.FloorToInt( ( (outDrYds+inDrYds) / (float)(outDrCount+inDrCount) ) ).ToString()+"y" ; 
		}
		// Par-on rate over member 0's played holes. With no played holes it shows "0%".
		if( outParOnCount == 0 ) {
			GameObject.Find("ParOn_OUT").transform.FindChild("Text").GetComponent<Text>().text = "0%" ; 
		}
		else {
			GameObject.Find("ParOn_OUT").transform.FindChild("Text").GetComponent<Text>().text = Mathf.FloorToInt( ( outParOnHit / (float)outParOnCount ) * 100 ).ToString()+"%" ; 
		}
		if( inParOnCount == 0 ) {
			GameObject.Find("ParOn_IN").transform.FindChild("Text").GetComponent<Text>().text = "0%" ; 
		}
		else {
			GameObject.Find("ParOn_IN").transform.FindChild("Text").GetComponent<Text>().text = Mathf.FloorToInt( ( inParOnHit / (float)inParOnCount ) * 100 ).ToString()+"%" ; 
		}
		if( (outParOnCount+inParOnCount) == 0 ) {
			GameObject.Find("ParOn_TOTAL").transform.FindChild("Text").GetComponent<Text>().text = "0%" ; 
		}
		else {
			GameObject.Find("ParOn_TOTAL").transform.FindChild("Text").GetComponent<Text>().text = Mathf.FloorToInt( ( (outParOnHit+inParOnHit) / (float)(outParOnCount+inParOnCount) ) * 100 ).ToString()+"%" ; 
		}
		// Unlike fairway and par-on, a sand-save half or total with no qualifying holes shows "-"
		// rather than "0%".
		if( outSandSaveCount == 0 ) {
			GameObject.Find("SandSave_OUT").transform.FindChild("Text").GetComponent<Text>().text = "-" ; 
		}
		else {
			GameObject.Find("SandSave_OUT").transform.FindChild("Text").GetComponent<Text>().text = Mathf.FloorToInt( ( outSandSave / (float)outSandSaveCount ) * 100 ).ToString()+"%" ; 
		}
		if( inSandSaveCount == 0 ) {
			GameObject.Find("SandSave_IN").transform.FindChild("Text").GetComponent<Text>().text = "-" ; 
		}
		else {
			GameObject.Find("SandSave_IN").transform.FindChild("Text").GetComponent<Text>().text = Mathf.FloorToInt( ( inSandSave / (float)inSandSaveCount ) * 100 ).ToString()+"%" ; 
		}
		if( (outSandSaveCount+inSandSaveCount) == 0 ) {
			GameObject.Find("SandSave_TOTAL").transform.FindChild("Text").GetComponent<Text>().text = "-" ; 
		}
		else {
			GameObject.Find("SandSave_TOTAL").transform.FindChild("Text").GetComponent<Text>().text = Mathf.FloorToInt( ( (outSandSave+inSandSave) / (float)(outSandSaveCount+inSandSaveCount) ) * 100 ).ToString()+"%" ; 
		}
		// Penalty and OB summaries are plain sums of the per-hole counts.
		GameObject.Find("Penalty_OUT").transform.FindChild("Text").GetComponent<Text>().text = outPenalty.ToString() ; 
		GameObject.Find("Penalty_IN").transform.FindChild("Text").GetComponent<Text>().text = inPenalty.ToString() ; 
		GameObject.Find("Penalty_TOTAL").transform.FindChild("Text").GetComponent<Text>().text = (outPenalty+inPenalty).ToString() ; 
		GameObject.Find("OB_OUT").transform.FindChild("Text").GetComponent<Text>().text = outOB.ToString() ; 
		GameObject.Find("OB_IN").transform.FindChild("Text").GetComponent<Text>().text = inOB.ToString() ; 
		GameObject.Find("OB_TOTAL").transform.FindChild("Text").GetComponent<Text>().text = (outOB+inOB).ToString() ; 
	}

	/// <summary>
	/// Restores portrait orientation and returns to the scene stored through PrevScene.
	/// </summary>
	public void OnClickReturn()
	{
		Screen.orientation = ScreenOrientation.Portrait ;
		string prevScene = ScoreCard.prevScene ;
		// The stored name is cleared before leaving, so a later visit only returns somewhere if a
		// new name is set.
		ScoreCard.prevScene = string.Empty ;
		// Going back to the leaderboard ranking screen resets its WasInputPlayerData flag first.
		if( prevScene == "LeaderBoardRanking" ) {
			LeaderBoardRanking.WasInputPlayerData = false ;
		}
		Shutter.ChangeScene( prevScene ) ;
	}

	//前画面名格納
	private static string prevScene = string.Empty;
	/// <summary>
	/// The property can only be set; another screen stores its own scene name here before opening
	/// the score card, and OnClickReturn reads and clears it.
	/// </summary>
	public static string PrevScene{ set { prevScene = value ; } }

	//スコアカード保存ボタン
	public void OnClickSavePicture()
	{
		// Asks for confirmation first; SavePicture runs only on Yes, and Cancel does nothing.
		Popup.PopupYesCancelBox( "端末にスコアカードの画像を保存します。"
								+Environment.NewLine
								+"よろしいですか？"
								,new Action(SavePicture)
								,null
								) ;
	}
	/// <summary>
	/// Builds the request for the server-rendered card image and hands control to the API callbacks
	/// below.
	/// </summary>
	private void SavePicture()
	{
		int option = 0 ;
		// Option is 1 when the stats panel's animator bool "Stats Bool" is set, so the request
		// reflects whether the stats view is showing.
		if( GameObject.Find("Stats_Panel").GetComponent<Animator>().GetBool( "Stats Bool" ) ) {
			option = 1 ;
		}
		var json = new Hashtable() {
			{ "mem_no", OwnerData.MemberID},
			{ "device_id", Util.GetDeviceID()},
			{ "compe_seq", RoundData.CompeSeq},
			{ "group_id", RoundData.GroupID},
			{ "option", option},
		};
		// The indicator is started before the request; the callbacks shown here do not stop it
		// themselves.
		Popup.StartIndicator() ;
		// Exactly one of the five callbacks handles the outcome: maintenance, no network, timeout,
		// a successful response with the image bytes, or a failed response.
		API.GetScoreImageJson( this, json, new Action(Maintenance), new Action(NetworkDisable), new Action(Timeout), new Action<WWW>(GetScoreImageSuccess), new Action<WWW>(Fail) ) ;
	}
	//メンテナンス中
	private void Maintenance()
	{
		// Shown when the server reports maintenance; the popup has no follow-up action.
		Popup.PopupMessageBox( "ただいまサーバーメンテナンス中です。"
								+Environment.NewLine
								+"ご不便をおかけいたしますが再開までもうしばらくお待ちください。"
								,null
								) ;
	}
	//OFF LINE
	private void NetworkDisable()
	{
		Popup.PopupMessageBox( "通信エラーが発生しました。"
								+Environment.NewLine
								+"通信環境の良いところで再度アクセスしてください。"
								,null
								) ;
	}
	//通信タイムアウト
	private void Timeout()
	{
		Popup.PopupMessageBox( "タイムアウトエラーが発生しました。"
								+Environment.NewLine
								+"通信環境の良いところで再度アクセスしてください。"
								,null
								) ;
	}
	//スコアカード取得失敗
	private void Fail( WWW www )
	{
		string result = string.Empty ;
		try {
			if( www.responseHeaders.ContainsKey("STATUS") ) {
				result = www.responseHeaders["STATUS"] ;
			}
			else {
				result = www.responseHeaders["NULL"] ;
			}
		}
		catch( Exception ) { 
			result = www.error ;
		}
		Debug.Log ("GetScoreImageResponseCode:" + result);
		// The status is matched by substring in this order, so the first code found in the text
		// picks the message. Unmatched text gets the generic network-error message.
		if (result.Contains("400")) {
			Popup.PopupMessageBox( "システムエラーです。"
									,null
									) ;
		}
		else if (result.Contains ("401") || result.Contains ("No authentication challenges found")) {
			// A 401, or an error text containing "No authentication challenges found", shows a
			// message whose button runs Util.GoFirstScene.
			Popup.PopupMessageBox( "データは引継がれました。"
									,new Action(Util.GoFirstScene)
									) ;
		} 
		else if (result.Contains("404")) {
			Popup.PopupMessageBox( "通信エラーが発生しました。"
									+Environment.NewLine
									+"通信環境の良いところで再度アクセスしてください。"
									,null
									) ;
		}
		else if (result.Contains("405")) {
			Popup.PopupMessageBox( "NGワードです。"
									,null
									) ;
		}
		else if (result.Contains("406")) {
			Popup.PopupMessageBox( "データがありません。"
									,null
									) ;
		}
		else {
			Popup.PopupMessageBox( "通信エラーが発生しました。"
									+Environment.NewLine
									+"通信環境の良いところで再度アクセスしてください。"
									,null
									) ;
		}
	}
	//スコアカード取得成功
	private void GetScoreImageSuccess( WWW www )
	{
		// The response body is taken as PNG bytes and written under persistentDataPath.
		byte[] data = www.bytes ;
		string destinationFilePath = Application.persistentDataPath ;
		// The name follows "scorecard_YYYY_MM_DD_hh_mm_ss.png" from the local clock, with each
		// field zero-padded.
		string fileName = "/scorecard_"+System.DateTime.Now.Year.ToString("D4")+"_"+System.DateTime.Now.Month.ToString("D2")+"_"+System.DateTime.Now.Day.ToString("D2")+"_"+System.DateTime.Now.Hour.ToString("D2")+"_"+System.DateTime.Now.Minute.ToString("D2")+"_"+System.DateTime.Now.Second.ToString("D2")+".png" ;
		destinationFilePath += fileName ;
		bool success = true ;
		try {
			// Any SystemException from the write is logged, shown as a save-failure popup, and
			// clears success.
			System.IO.File.WriteAllBytes( destinationFilePath, data );
		}
		catch( System.SystemException e ) {
			Debug.LogWarning( "スコアカード書き込みエラー:" + e.Message ) ;
			Popup.PopupMessageBox( "スコアカードの保存に失敗しました。"
									,null
									) ;
			success = false ;
		}
		finally {
			// The move to the device folder and its result popup only happen when the write
			// succeeded; a failed write shows just the earlier popup.
			if( success ) {
				// moveDCIMFolder's boolean result picks between the saved message and the
				// could-not-save message.
				if( androidMoveFileToDCIM.moveDCIMFolder( destinationFilePath ) ) {
					Popup.PopupMessageBox( "スコアカードを画像データとして端末に保存しました。"
											+Environment.NewLine
											+"一緒にラウンドした人に対して、メールなどで送ってあげてください。"
											,null
											) ;
				}
				else {
					Popup.PopupMessageBox( "スコアカードを端末に保存出来ませんでした。"
											,null
											) ;
				}
			}
		}
	}
}
