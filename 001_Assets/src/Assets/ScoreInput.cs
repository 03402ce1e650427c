/*
 * Drives a per-hole score entry screen. SetStatus paints each member's row of five score buttons
 * and a putt counter from RoundData for the hole in RoundScore.Hole. The tap handlers write Score,
 * Putt and ScoreInputFlg back, mark UpdateFlg, recompute ParOnFlg and SandSaveFlg for row 0, save
 * with Util.SaveScoreData(true) and repaint. The displayed texts are also read back as input by
 * the next tap, so SetStatus must run after every change. Hole moves go through flipScript, whose
 * callbacks fill unentered scores with 0 and wrap the hole index. OnClickEnter turns those 0
 * scores back into -1 and sends changed members before returning to the RoundScore scene.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class ScoreInput : MonoBehaviour {
	//スコアの最大
	const int SCORE_MAX = 19;
	//スコアボタンの数
	const int SCORE_BUTTON_MAX = 5;
	//デフォルトフォントサイズ
	const int DEFAULT_FONT_SIZE = 60;
	//クリア用フォントサイズ
	const int CLEAR_FONT_SIZE = 24;
	//ホールの数最大
	const int HOLE_MAX = 17;
	//パットの色
	static System.Collections.Generic.Dictionary<string, int> hash;

	/// <summary>
	/// Hooks flipScript's hole-change callbacks before the first paint, so a finished swipe reaches
	/// HoleChangeLeft or HoleChangeRight, which then repaint.
	/// </summary>
	void Start()
	{
		flipScript.HoleLeftChangeAction = HoleChangeLeft;
		flipScript.HoleRightChangeAction = HoleChangeRight;
		SetStatus();
	}

	/// <summary>
	/// Rebuilds every member row for the current hole. A row with an empty MemberID is hidden.
	/// Otherwise it is painted in one of three ways: unentered (score below 0, or flag empty or
	/// "0"), entered and editable, or entered by another member and read-only. The putt panel is
	/// only shown for row 0 or when OwnerData.InputOtherPuttFlg is set.
	/// </summary>
	void SetStatus()
	{
		Text hole_num_lb = GameObject.Find("HoleText").GetComponent<Text>();
		// Hole is zero-based internally; the label shows it one-based.
		hole_num_lb.text = (RoundScore.Hole + 1).ToString();
		GameObject.Find("ParText").GetComponent<Text>().text = RoundData.Par[RoundScore.Hole].ToString();

		for (int c = 0; c < RoundData.MemberID.Length; c++)
		{
			if (string.IsNullOrEmpty(RoundData.MemberID[c]))
			{//非表示
				GameObject.Find("SlideCanvas").transform.FindChild("ScoreInput" + c).gameObject.SetActive(false);
				continue;
			}
			GameObject.Find("SlideCanvas").transform.FindChild("ScoreInput" + c).gameObject.SetActive(true);

			//名前
			GameObject.Find("NameText" + c).GetComponent<Text>().text = Util.FitString(RoundData.MemberName[c], GameObject.Find("NameText" + c).transform);
			// The member icon is shown only when MemberID parses to a positive number.
			GameObject.Find("MemberIconImage" + c).GetComponent<Image>().enabled = int.Parse(RoundData.MemberID[c]) > 0;

			// A score counts as unentered when it is negative or when nobody has stamped
			// ScoreInputFlg yet (empty or "0").
			if ((RoundData.Score[c, RoundScore.Hole] < 0) || (string.IsNullOrEmpty(RoundData.ScoreInputFlg[c, RoundScore.Hole])) || (RoundData.ScoreInputFlg[c, RoundScore.Hole] == "0"))
			{//スコア未入力
				for (int i = 0; i < SCORE_BUTTON_MAX; i++)
				{//スコア
					GameObject.Find("ScoreBgImage" + c + i).transform.FindChild("ScoreButton" + c + i).gameObject.SetActive(true);
					// The default window centres on par. For par 4, buttons 0..4 show 3, 4, 5, 6,
					// 7, all in black on white.
					GameObject.Find("ScoreText" + c + i).GetComponent<Text>().text = (RoundData.Par[RoundScore.Hole] + (i - 1)).ToString();
					GameObject.Find("ScoreText" + c + i).GetComponent<Text>().color = new Color(0, 0, 0, 1);
					GameObject.Find("ScoreText" + c + i).GetComponent<Text>().fontSize = DEFAULT_FONT_SIZE;
					GameObject.Find("ScoreButton" + c + i).GetComponent<Image>().color = new Color(1, 1, 1, 1);
					GameObject.Find("ScoreBgImage" + c + i).GetComponent<Image>().enabled = true;
				}

				//対象のみパット権限がある
				if (OwnerData.InputOtherPuttFlg || c == 0)
				{
					GameObject.Find("ScoreInput" + c).transform.FindChild("Pat" + c).gameObject.SetActive(true);
					// The putt arrows stay usable when the owner made the entry, the flag is unset
					// or not positive, this is row 0, or the member id is not positive. Otherwise
					// another member's putt is locked.
					if ((RoundData.ScoreInputFlg[c, RoundScore.Hole] == OwnerData.MemberID) ||
						(string.IsNullOrEmpty(RoundData.ScoreInputFlg[c, RoundScore.Hole])) ||
						(int.Parse(RoundData.ScoreInputFlg[c, RoundScore.Hole]) <= 0) ||
						(c == 0) || (int.Parse(RoundData.MemberID[c]) <= 0))
					{
						GameObject.Find("Pat" + c).transform.FindChild("PatLeftButton" + c).gameObject.SetActive(true);
						GameObject.Find("Pat" + c).transform.FindChild("PatRightButton" + c).gameObject.SetActive(true);
					}
					else
					{
						GameObject.Find("Pat" + c).transform.FindChild("PatLeftButton" + c).gameObject.SetActive(false);
						GameObject.Find("Pat" + c).transform.FindChild("PatRightButton" + c).gameObject.SetActive(false);
					}

					//はじめて入力真の場合は「2」
					if (RoundData.Putt[c, RoundScore.Hole] < 0)
					{
						GameObject.Find("PuttText" + c).GetComponent<Text>().text = "-";
						GameObject.Find("PuttText" + c).GetComponent<Text>().color = new Color32(255, 255, 255, 255);
					}
					else if ((string.IsNullOrEmpty(RoundData.ScoreInputFlg[c, RoundScore.Hole])) || (RoundData.ScoreInputFlg[c, RoundScore.Hole] == "0"))
					{
						GameObject.Find("PuttText" + c).GetComponent<Text>().text = "2";
					}
					else
					{
						GameObject.Find("PuttText" + c).GetComponent<Text>().text = RoundData.Putt[c, RoundScore.Hole].ToString();
					}
					
					// The colour is chosen from the displayed text, not from Putt, so a default
					// "2" is coloured green. The static hash is built once and shared by all
					// instances. Text not in it, such as "-", falls through to grey via
					// puttColorSet.
					string colorType = GameObject.Find("PuttText" + c).GetComponent<Text>().text;
					bool puttColorSet = false;
					if (colorType != null)
					{
						if (hash == null) 
						{
							hash = new System.Collections.Generic.Dictionary<string, int>(5);
							hash.Add("0", 0);
							hash.Add("1", 1);
							hash.Add("2", 2);
							hash.Add("3", 3);
							hash.Add("4", 4);
						}
						int index;
						if (hash.TryGetValue(colorType, out index)){
							switch (index){
								case 0:
									GameObject.Find("PuttText" + c).GetComponent<Text>().color = new Color32(255, 0, 0, 255);
									break;
								case 1:
									GameObject.Find("PuttText" + c).GetComponent<Text>().color = new Color32(255, 192, 0, 255);
									break;
								case 2:
									GameObject.Find("PuttText" + c).GetComponent<Text>().color = new Color32(0, 176, 80, 255);
									break;
								case 3:
									GameObject.Find("PuttText" + c).GetComponent<Text>().color = new Color32(0, 176, 240, 255);
									break;
								case 4:
									GameObject.Find("PuttText" + c).GetComponent<Text>().color = new Color32(0, 112, 192, 255);
									break;
								default:
									GameObject.Find("PuttText" + c).GetComponent<Text>().color = new Color32(164, 164, 164, 255);
									break;
							}
							puttColorSet = true;
						}
					}
					if (!puttColorSet)
					{
						GameObject.Find("PuttText" + c).GetComponent<Text>().color = new Color32(164, 164, 164, 255);
					}
				}
				else
				{
					GameObject.Find("ScoreInput" + c).transform.FindChild("Pat" + c).gameObject.SetActive(false);
				}
				GameObject.Find("ScoreInput" + c).transform.FindChild("RightButton" + c).gameObject.SetActive(true);
				GameObject.Find("ScoreInput" + c).transform.FindChild("LeftButton" + c).gameObject.SetActive(true);
			}
			else
			{
				//他人が入力した場合は編集不可
				if ((RoundData.ScoreInputFlg[c, RoundScore.Hole] == OwnerData.MemberID) ||
					(int.Parse(RoundData.ScoreInputFlg[c, RoundScore.Hole]) <= 0) ||
					(c == 0) || (int.Parse(RoundData.MemberID[c]) <= 0))
				{
					// Editable entered row. The five-button window is chosen so that it contains
					// the stored score.
					for (int i = 0; i < SCORE_BUTTON_MAX; i++)
					{//スコア
						GameObject.Find("ScoreBgImage" + c + i).transform.FindChild("ScoreButton" + c + i).gameObject.SetActive(true);
						// When score minus par is below -1, the window starts at the score. For
						// par 5 and score 2 the buttons show 2..6. A score of 0 shows "クリア" on
						// button 0 and 1..4 after it. A score of -1 keeps the default par-centred
						// window.
						if (RoundData.Score[c, RoundScore.Hole] - RoundData.Par[RoundScore.Hole] < -1)
						{//指定が-2以下
							if (RoundData.Score[c, RoundScore.Hole] < 0)
							{//未入力(-1)
								GameObject.Find("ScoreText" + c + i).GetComponent<Text>().text = (RoundData.Par[RoundScore.Hole] + (i - 1)).ToString();
								GameObject.Find("ScoreText" + c + i).GetComponent<Text>().color = new Color(0, 0, 0, 1);
							}
							else if ((RoundData.Score[c, RoundScore.Hole] == 0) && (i == 0))
							{//CLEARのみ一番上に
								GameObject.Find("ScoreText" + c + i).GetComponent<Text>().text = "クリア";
								GameObject.Find("ScoreText" + c + i).GetComponent<Text>().fontSize = CLEAR_FONT_SIZE;
							}
							else
							{
								GameObject.Find("ScoreText" + c + i).GetComponent<Text>().text = (RoundData.Score[c, RoundScore.Hole] + i).ToString();
								GameObject.Find("ScoreText" + c + i).GetComponent<Text>().fontSize = DEFAULT_FONT_SIZE;
							}
						}
						else if ((RoundData.Score[c, RoundScore.Hole] - RoundData.Par[RoundScore.Hole] > 3))
						{//指定が+4以上
							// When score minus par exceeds 3, the window ends at the score. For
							// par 3 and score 8 the buttons show 4..8.
							GameObject.Find("ScoreText" + c + i).GetComponent<Text>().text = (RoundData.Score[c, RoundScore.Hole] + i - 4).ToString();
							GameObject.Find("ScoreText" + c + i).GetComponent<Text>().fontSize = DEFAULT_FONT_SIZE;
						}
						else
						{
							// For differences from -1 to 3, the par-centred window already
							// includes the score. For par 4 and score 6 the buttons show 3..7.
							GameObject.Find("ScoreText" + c + i).GetComponent<Text>().text = (RoundData.Par[RoundScore.Hole] + (i - 1)).ToString();
							GameObject.Find("ScoreText" + c + i).GetComponent<Text>().fontSize = DEFAULT_FONT_SIZE;
						}
						// The button whose text equals the stored score gets white text and a fill
						// colour chosen by score minus par. A score of 0 never matches here
						// because its button reads "クリア".
						if (RoundData.Score[c, RoundScore.Hole].ToString() == GameObject.Find("ScoreText" + c + i).GetComponent<Text>().text)
						{
							GameObject.Find("ScoreText" + c + i).GetComponent<Text>().color = new Color(1, 1, 1, 1);
							switch (RoundData.Score[c, RoundScore.Hole] - RoundData.Par[RoundScore.Hole])
							{
								case -1:
									//バーディ
									GameObject.Find("ScoreButton" + c + i).GetComponent<Image>().color = new Color32(255, 192, 0, 255);
									break;
								case 0:
									//パー
									GameObject.Find("ScoreButton" + c + i).GetComponent<Image>().color = new Color32(0, 176, 80, 255);
									break;
								case 1:
									//ボギー
									GameObject.Find("ScoreButton" + c + i).GetComponent<Image>().color = new Color32(0, 176, 240, 255);
									break;
								case 2:
									//ダブルボギー
									GameObject.Find("ScoreButton" + c + i).GetComponent<Image>().color = new Color32(0, 112, 192, 255);
									break;
								case 3:
									//トリプルボギー
									GameObject.Find("ScoreButton" + c + i).GetComponent<Image>().color = new Color32(0, 32, 96, 255);
									break;
								default:
									// Differences of -2 or less are red and +4 or more are purple.
									// Any value outside -1..3 lands here.
									if(RoundData.Score[c, RoundScore.Hole] - RoundData.Par[RoundScore.Hole] < 0) {
										//特殊処理(アルバトロス、イーグル以下)
										GameObject.Find("ScoreButton" + c + i).GetComponent<Image>().color = new Color32(255, 0, 0, 255);
									}else {
										//特殊処理(4ボギー以上)
										GameObject.Find("ScoreButton" + c + i).GetComponent<Image>().color = new Color32(128, 0, 128, 255);
									}
									break;
							}
						}
						else if (GameObject.Find("ScoreText" + c + i).GetComponent<Text>().text == "クリア")
						{
							GameObject.Find("ScoreText" + c + i).GetComponent<Text>().color = new Color(1, 1, 1, 1);
							GameObject.Find("ScoreButton" + c + i).GetComponent<Image>().color = new Color(1, 0, 0, 1);
						}
						else
						{
							GameObject.Find("ScoreText" + c + i).GetComponent<Text>().color = new Color(0, 0, 0, 1);
							GameObject.Find("ScoreButton" + c + i).GetComponent<Image>().color = new Color(1, 1, 1, 1);
						}

						//スコアが無ければ表示
						if (RoundData.Score[c, RoundScore.Hole] < 0)
						{
							GameObject.Find("ScoreBgImage" + c + i).GetComponent<Image>().enabled = true;
						}
						else
						{
							GameObject.Find("ScoreBgImage" + c + i).GetComponent<Image>().enabled = false;
						}
					}
					GameObject.Find("ScoreInput" + c).transform.FindChild("RightButton" + c).gameObject.SetActive(true);
					GameObject.Find("ScoreInput" + c).transform.FindChild("LeftButton" + c).gameObject.SetActive(true);
				}
				else
				{
					// Read-only row, laid out the same way. If any lookup fails, the exception is
					// logged and the loop stops, but the arrow buttons below are still hidden.
					try
					{
						for (int i = 0; i < SCORE_BUTTON_MAX; i++)
						{//スコア
							GameObject.Find("ScoreBgImage" + c + i).transform.FindChild("ScoreButton" + c + i).gameObject.SetActive(true);
							if (RoundData.Score[c, RoundScore.Hole] - RoundData.Par[RoundScore.Hole] < -1)
							{//指定が-2以下
								if (RoundData.Score[c, RoundScore.Hole] < 0)
								{//未入力(-1)
									GameObject.Find("ScoreText" + c + i).GetComponent<Text>().text = (RoundData.Par[RoundScore.Hole] + (i - 1)).ToString();
									GameObject.Find("ScoreText" + c + i).GetComponent<Text>().color = new Color(0, 0, 0, 1);
								}
								else if ((RoundData.Score[c, RoundScore.Hole] == 0) && (i == 0))
								{//CLEARのみ一番上に
									GameObject.Find("ScoreText" + c + i).GetComponent<Text>().text = "クリア";
									GameObject.Find("ScoreText" + c + i).GetComponent<Text>().fontSize = CLEAR_FONT_SIZE;
								}
								else
								{
									GameObject.Find("ScoreText" + c + i).GetComponent<Text>().text = (RoundData.Score[c, RoundScore.Hole] + i).ToString();
									GameObject.Find("ScoreText" + c + i).GetComponent<Text>().fontSize = DEFAULT_FONT_SIZE;
								}
							}
							else if ((RoundData.Score[c, RoundScore.Hole] - RoundData.Par[RoundScore.Hole] > 3))
							{//指定が+4以上
								GameObject.Find("ScoreText" + c + i).GetComponent<Text>().text = (RoundData.Score[c, RoundScore.Hole] + i - 4).ToString();
								GameObject.Find("ScoreText" + c + i).GetComponent<Text>().fontSize = DEFAULT_FONT_SIZE;
							}
							else
							{
								GameObject.Find("ScoreText" + c + i).GetComponent<Text>().text = (RoundData.Par[RoundScore.Hole] + (i - 1)).ToString();
								GameObject.Find("ScoreText" + c + i).GetComponent<Text>().fontSize = DEFAULT_FONT_SIZE;
							}
							if (RoundData.Score[c, RoundScore.Hole].ToString() == GameObject.Find("ScoreText" + c + i).GetComponent<Text>().text)
							{
								GameObject.Find("ScoreText" + c + i).GetComponent<Text>().color = new Color(1, 1, 1, 1);
								switch (RoundData.Score[c, RoundScore.Hole] - RoundData.Par[RoundScore.Hole])
								{
									case -1:
										//バーディ
										GameObject.Find("ScoreButton" + c + i).GetComponent<Image>().color = new Color32(255, 192, 0, 255);
										break;
									case 0:
										//パー
										GameObject.Find("ScoreButton" + c + i).GetComponent<Image>().color = new Color32(0, 176, 80, 255);
										break;
									case 1:
										//ボギー
										GameObject.Find("ScoreButton" + c + i).GetComponent<Image>().color = new Color32(0, 176, 240, 255);
										break;
									case 2:
										//ダブルボギー
										GameObject.Find("ScoreButton" + c + i).GetComponent<Image>().color = new Color32(0, 112, 192, 255);
										break;
									case 3:
										//トリプルボギー
										GameObject.Find("ScoreButton" + c + i).GetComponent<Image>().color = new Color32(0, 32, 96, 255);
										break;
									default:
										if (RoundData.Score[c, RoundScore.Hole] - RoundData.Par[RoundScore.Hole] < 0)
										{
											//特殊処理(アルバトロス、イーグル以下)
											GameObject.Find("ScoreButton" + c + i).GetComponent<Image>().color = new Color32(255, 0, 0, 255);
										}
										else
										{
											//特殊処理(4ボギー以上)
											GameObject.Find("ScoreButton" + c + i).GetComponent<Image>().color = new Color32(128, 0, 128, 255);
										}
										break;
								}
							}
							else if (GameObject.Find("ScoreText" + c + i).GetComponent<Text>().text == "クリア")
							{
								GameObject.Find("ScoreText" + c + i).GetComponent<Text>().color = new Color(1, 1, 1, 1);
								GameObject.Find("ScoreButton" + c + i).GetComponent<Image>().color = new Color(1, 0, 0, 1);
							}
							else
							{
								GameObject.Find("ScoreText" + c + i).GetComponent<Text>().color = new Color(0, 0, 0, 1);
								GameObject.Find("ScoreButton" + c + i).GetComponent<Image>().color = new Color(1, 1, 1, 1);
							}
							// Only the button matching the stored score stays active, so another
							// member's entry can be seen but no alternative can be tapped.
							GameObject.Find("ScoreBgImage" + c + i).transform.FindChild("ScoreButton" + c + i).gameObject.SetActive(
								RoundData.Score[c, RoundScore.Hole].ToString() == GameObject.Find("ScoreText" + c + i).GetComponent<Text>().text);

							if (RoundData.Score[c, RoundScore.Hole] < 0)
							{
								GameObject.Find("ScoreBgImage" + c + i).GetComponent<Image>().enabled = false;
							}
							else
							{
								GameObject.Find("ScoreBgImage" + c + i).GetComponent<Image>().enabled = false;
							}
						}
					}
					catch (System.Exception) {
						Debug.Log("表示されてないのでスルー");
					}
					GameObject.Find("ScoreInput" + c).transform.FindChild("RightButton" + c).gameObject.SetActive(false);
					GameObject.Find("ScoreInput" + c).transform.FindChild("LeftButton" + c).gameObject.SetActive(false);
				}

				//対象のみパット権限がある
				if (OwnerData.InputOtherPuttFlg || c == 0)
				{
					GameObject.Find("ScoreInput" + c).transform.FindChild("Pat" + c).gameObject.SetActive(true);
					if ((RoundData.ScoreInputFlg[c, RoundScore.Hole] == OwnerData.MemberID) ||
						(string.IsNullOrEmpty(RoundData.ScoreInputFlg[c, RoundScore.Hole])) ||
						(int.Parse(RoundData.ScoreInputFlg[c, RoundScore.Hole]) <= 0) ||
						(c == 0) || (int.Parse(RoundData.MemberID[c]) <= 0))
					{
						GameObject.Find("Pat" + c).transform.FindChild("PatLeftButton" + c).gameObject.SetActive(true);
						GameObject.Find("Pat" + c).transform.FindChild("PatRightButton" + c).gameObject.SetActive(true);
					}
					else
					{
						GameObject.Find("Pat" + c).transform.FindChild("PatLeftButton" + c).gameObject.SetActive(false);
						GameObject.Find("Pat" + c).transform.FindChild("PatRightButton" + c).gameObject.SetActive(false);
					}

					// Entered rows show the stored putt with no "2" default. The colour comes from
					// the numeric value, so -1 and anything above 4 are grey.
					if (RoundData.Putt[c, RoundScore.Hole] < 0)
					{
						GameObject.Find("PuttText" + c).GetComponent<Text>().text = "-";
					}
					else
					{
						GameObject.Find("PuttText" + c).GetComponent<Text>().text = RoundData.Putt[c, RoundScore.Hole].ToString();
					}
					switch (RoundData.Putt[c, RoundScore.Hole])
					{
						case 0:
							GameObject.Find("PuttText" + c).GetComponent<Text>().color = new Color32(255, 0, 0, 255);
							break;
						case 1:
							GameObject.Find("PuttText" + c).GetComponent<Text>().color = new Color32(255, 192, 0, 255);
							break;
						case 2:
							GameObject.Find("PuttText" + c).GetComponent<Text>().color = new Color32(0, 176, 80, 255);
							break;
						case 3:
							GameObject.Find("PuttText" + c).GetComponent<Text>().color = new Color32(0, 176, 240, 255);
							break;
						case 4:
							GameObject.Find("PuttText" + c).GetComponent<Text>().color = new Color32(0, 112, 192, 255);
							break;
						default:
							GameObject.Find("PuttText" + c).GetComponent<Text>().color = new Color32(164, 164, 164, 255);
							break;
					}
				}
				else
				{
					GameObject.Find("ScoreInput" + c).transform.FindChild("Pat" + c).gameObject.SetActive(false);
				}
			}
		}
	}

	/*ホール更新*/
	public void OnClickHoleLeft()
	{
		// Only starts the flip; the hole changes in HoleChangeLeft once flipScript calls it back.
		flipScript.OnClickLeft();
	}
	/// <summary>
	/// Before leaving, each negative score on the current hole is set to 0. The hole index is then
	/// decremented, wrapping from 0 to HOLE_MAX, and the screen is repainted.
	/// </summary>
	void HoleChangeLeft()
	{
		//ホール移動完了
		for (int i = 0; i < RoundData.Score.GetLength(0); i++)
		{
			// GetLength(0) is the number of member rows in Score, not the number of holes.
			if (RoundData.Score[i, RoundScore.Hole] < 0)
			{
				RoundData.Score[i, RoundScore.Hole] = 0;
			}
		}
		if (--RoundScore.Hole < 0)
		{
			RoundScore.Hole = HOLE_MAX;
		}
		SetStatus();
	}
	

	/*ホール更新*/
	public void OnClickHoleRight()
	{
		flipScript.OnClickRight();
	}
	void HoleChangeRight()
	{
		//ホール移動完了
		for (int i = 0; i < RoundData.Score.GetLength(0); i++)
		{
			if (RoundData.Score[i, RoundScore.Hole] < 0)
			{
				RoundData.Score[i, RoundScore.Hole] = 0;
			}
		}
		// Wraps from HOLE_MAX back to hole 0.
		if (++RoundScore.Hole > HOLE_MAX)
		{
			RoundScore.Hole = 0;
		}
		SetStatus();
	}

	/*スコア更新*/
	//左
	public void OnClickScoreLeft(int index)
	{
		// Shifts the window one step down. The putt is first committed from the displayed text, so
		// a shown default "2" becomes the stored putt. If the text is "-", parsing throws and -1
		// is stored, but only when the hole is unstamped or stamped by the owner.
		int putt = 0;
		try{
			putt = int.Parse(GameObject.Find("PuttText" + index).GetComponent<Text>().text);
			RoundData.Putt[index, RoundScore.Hole] = putt;
		}catch (System.Exception e){
			putt = -1;
			if ((string.IsNullOrEmpty(RoundData.ScoreInputFlg[index, RoundScore.Hole]) || (RoundData.ScoreInputFlg[index, RoundScore.Hole] == "0") ||
				(RoundData.ScoreInputFlg[index, RoundScore.Hole] == OwnerData.MemberID)))
			{
				RoundData.Putt[index, RoundScore.Hole] = putt;
			}
		}
		int num = 0;
		// The new score is the leftmost button's value minus 1. Outside HISTORY it is clamped at
		// 0, which displays as "クリア"; in HISTORY it is clamped at 1. For example, a leftmost 3
		// gives 2. If the leftmost button already reads "クリア", num stays 0 outside HISTORY and
		// becomes 1 in HISTORY.
		if (RoundData.Status != RoundData.ROUND_STATUS.HISTORY)
		{
			if (GameObject.Find("ScoreText" + index + "0").GetComponent<Text>().text != "クリア")
			{
				num = int.Parse(GameObject.Find("ScoreText" + index + "0").GetComponent<Text>().text) - 1;
				if (num < 0)
				{
					num = 0;
				}
			}
		}
		else
		{
			if (GameObject.Find("ScoreText" + index + "0").GetComponent<Text>().text != "クリア")
				num = int.Parse(GameObject.Find("ScoreText" + index + "0").GetComponent<Text>().text) - 1;
			if (num < 1)
			{
				num = 1;
			}
		}
		// Stamping the owner's MemberID makes the next SetStatus treat this row as entered and
		// editable by this device.
		RoundData.Score[index, RoundScore.Hole] = num;
		RoundData.ScoreInputFlg[index, RoundScore.Hole] = OwnerData.MemberID;
		RoundData.UpdateFlg[RoundScore.Hole] = true;

		if (index == 0)
		{
			// ParOnFlg is set when par minus shots before putting (score - putt) is at least 2 and
			// score exceeds putt. Par 4, score 4, putt 2 gives 4-2=2, so true; score 5, putt 2
			// gives 1, so false. SandSaveFlg is set for putt ≤ 1, which includes -1. A score ≤ 0
			// then forces ParOnFlg false.
			if (RoundData.Par[RoundScore.Hole] - (RoundData.Score[index, RoundScore.Hole] - RoundData.Putt[index, RoundScore.Hole]) >= 2 && RoundData.Score[index, RoundScore.Hole] > RoundData.Putt[index, RoundScore.Hole])
			{
				RoundData.ParOnFlg[RoundScore.Hole] = true;
			}
			else
			{
				RoundData.ParOnFlg[RoundScore.Hole] = false;
			}
			if (RoundData.Putt[index, RoundScore.Hole] <= 1)
			{
				RoundData.SandSaveFlg[RoundScore.Hole] = true;
			}
			else
			{
				RoundData.SandSaveFlg[RoundScore.Hole] = false;
			}
			if (RoundData.Score[index, RoundScore.Hole] <= 0)
			{
				//パーオンして2段階以上スコアがよく、クリアじゃない
				RoundData.ParOnFlg[RoundScore.Hole] = false;
			}
		}
		
		//反映
		Util.SaveScoreData(true);
		// Repaints from the saved RoundData, which also moves the window to the new score.
		SetStatus();
	}

	//右
	public void OnClickScoreRight(int index)
	{
		// Same putt commit as OnClickScoreLeft.
		int putt = 0;
		try
		{
			putt = int.Parse(GameObject.Find("PuttText" + index).GetComponent<Text>().text);
			RoundData.Putt[index, RoundScore.Hole] = putt;
		}
		catch (System.Exception e)
		{
			putt = -1;
			if ((string.IsNullOrEmpty(RoundData.ScoreInputFlg[index, RoundScore.Hole]) || (RoundData.ScoreInputFlg[index, RoundScore.Hole] == "0") ||
				(RoundData.ScoreInputFlg[index, RoundScore.Hole] == OwnerData.MemberID)))
			{
				RoundData.Putt[index, RoundScore.Hole] = putt;
			}
		}
		// The new score is the rightmost button's value plus 1. For par 4 the window is 3..7,
		// giving 8. The next paint sees a difference of 4 and shows 4..8. This text is parsed
		// without a guard.
		int num = int.Parse(GameObject.Find("ScoreText" + index + "4").GetComponent<Text>().text) + 1;
		if (num > SCORE_MAX)
		{
			num = SCORE_MAX;
		}
		RoundData.Score[index, RoundScore.Hole] = num;
		RoundData.ScoreInputFlg[index, RoundScore.Hole] = OwnerData.MemberID;
		RoundData.UpdateFlg[RoundScore.Hole] = true;
			
		if (index == 0)
		{
			// Same ParOnFlg and SandSaveFlg rules as in OnClickScoreLeft, for row 0 only.
			if (RoundData.Par[RoundScore.Hole] - (RoundData.Score[index, RoundScore.Hole] - RoundData.Putt[index, RoundScore.Hole]) >= 2 && RoundData.Score[index, RoundScore.Hole] > RoundData.Putt[index, RoundScore.Hole])
			{
				RoundData.ParOnFlg[RoundScore.Hole] = true;
			}
			else
			{
				RoundData.ParOnFlg[RoundScore.Hole] = false;
			}
			if (RoundData.Putt[index, RoundScore.Hole] <= 1)
			{
				RoundData.SandSaveFlg[RoundScore.Hole] = true;
			}
			else
			{
				RoundData.SandSaveFlg[RoundScore.Hole] = false;
			}
			if (RoundData.Score[index, RoundScore.Hole] <= 0)
			{
				//パーオンして2段階以上スコアがよく、クリアじゃない
				RoundData.ParOnFlg[RoundScore.Hole] = false;
			}
		}
		
		//反映
		Util.SaveScoreData(true);
		SetStatus();
	}

	//スコア
	public void OnClickScore(int index)
	{
		// The button index encodes row*10 + button. For 23 the row is 2, and ToString("D2")
		// rebuilds "23"; row 0, button 3 gives "03", matching "ScoreText03".
		int c = Mathf.FloorToInt(index / 10f); 
		// The same edit rule SetStatus uses for the buttons: a tap on another member's stamped
		// entry is ignored unless this is row 0 or the member id is not positive.
		if ((string.IsNullOrEmpty(RoundData.ScoreInputFlg[c, RoundScore.Hole]) || (RoundData.ScoreInputFlg[c, RoundScore.Hole] == "0") ||
			(RoundData.ScoreInputFlg[c, RoundScore.Hole] == OwnerData.MemberID)) || (c == 0) || (int.Parse(RoundData.MemberID[c]) <= 0))
		{
			int putt = 0;
			try{
				// Commits the shown putt before the score, as the arrow handlers do.
				putt = int.Parse(GameObject.Find("PuttText" + c.ToString()).GetComponent<Text>().text);
				RoundData.Putt[c, RoundScore.Hole] = putt;
			}
			catch (System.Exception e)
			{
				putt = -1;
				if ((string.IsNullOrEmpty(RoundData.ScoreInputFlg[c, RoundScore.Hole]) || (RoundData.ScoreInputFlg[c, RoundScore.Hole] == "0") ||
					(RoundData.ScoreInputFlg[c, RoundScore.Hole] == OwnerData.MemberID)))
				{
					RoundData.Putt[c, RoundScore.Hole] = putt;
				}
			}
			int score = 0;
			try{
				// The "クリア" text does not parse, so tapping it stores a score of 0.
				score = int.Parse(GameObject.Find("ScoreText" + (index.ToString("D2"))).GetComponent<Text>().text);
				
			}catch (System.Exception e){
				score = 0;
			}
			RoundData.Score[c, RoundScore.Hole] = score;
			RoundData.ScoreInputFlg[c, RoundScore.Hole] = OwnerData.MemberID;
			RoundData.UpdateFlg[RoundScore.Hole] = true;
			
			if (c == 0)
			{
				// Same per-hole flag rules as the arrow handlers, recomputed only for row 0.
				if (RoundData.Par[RoundScore.Hole] - (RoundData.Score[c, RoundScore.Hole] - RoundData.Putt[c, RoundScore.Hole]) >= 2 && RoundData.Score[c, RoundScore.Hole] > RoundData.Putt[c, RoundScore.Hole])
				{
					RoundData.ParOnFlg[RoundScore.Hole] = true;
				}
				else
				{
					RoundData.ParOnFlg[RoundScore.Hole] = false;
				}
				if (RoundData.Putt[c, RoundScore.Hole] <= 1)
				{
					RoundData.SandSaveFlg[RoundScore.Hole] = true;
				}
				else
				{
					RoundData.SandSaveFlg[RoundScore.Hole] = false;
				}
				if (RoundData.Score[c, RoundScore.Hole] <= 0)
				{
					//パーオンして2段階以上スコアがよく、クリアじゃない
					RoundData.ParOnFlg[RoundScore.Hole] = false;
				}
			}
			//反映
			Util.SaveScoreData(true);
			SetStatus();
		}
	}
	//パット
	//左
	public void OnClickPuttLeft(int index)
	{
		// When the stored putt is 0 or below, it is first seeded from the displayed text. A shown
		// default "2" over a stored -1 becomes 2, then 1 after the decrement. A failed parse of
		// "-" seeds -1.
		if (RoundData.Putt[index, RoundScore.Hole] <= 0)
		{
			try
			{
				RoundData.Putt[index, RoundScore.Hole] = int.Parse(GameObject.Find("PuttText" + index).GetComponent<Text>().text);
			}
			catch (System.Exception e)
			{
				RoundData.Putt[index, RoundScore.Hole] = -1;
				
			}
		}

		// When other members' putts may not be entered and this is not row 0, the putt is stored
		// as -10 instead of being stepped.
		if (!OwnerData.InputOtherPuttFlg && index != 0) 
		{
			//選択者情報を開いている場合はイレギュラー処理(打数、スコアを変えられない)
			RoundData.Putt[index, RoundScore.Hole] = -10;
		}
		else
		{
			// The decrement is floored at -1, which SetStatus shows as "-".
			if (--RoundData.Putt[index, RoundScore.Hole] < -1)
			{
				RoundData.Putt[index, RoundScore.Hole] = -1;
			}
		}
		// If the flag still reads "0", the score is reset to -1 before the row is stamped. The
		// next paint then shows the par-centred window with nothing selected.
		if(RoundData.ScoreInputFlg[index, RoundScore.Hole] == "0")
		{
			//はじめて入力真の場合はスコアをリセット
			RoundData.Score[index, RoundScore.Hole] = -1;
		}
		RoundData.ScoreInputFlg[index, RoundScore.Hole] = OwnerData.MemberID;
		RoundData.UpdateFlg[RoundScore.Hole] = true;
			
		// Flags are recomputed from the new putt. Dropping putt to 1 sets SandSaveFlg even with no
		// change to the score.
		if (index == 0)
		{
			if (RoundData.Par[RoundScore.Hole] - (RoundData.Score[index, RoundScore.Hole] - RoundData.Putt[index, RoundScore.Hole]) >= 2 && RoundData.Score[index, RoundScore.Hole] > RoundData.Putt[index, RoundScore.Hole])
			{
				RoundData.ParOnFlg[RoundScore.Hole] = true;
			}
			else
			{
				RoundData.ParOnFlg[RoundScore.Hole] = false;
			}
			if (RoundData.Putt[index, RoundScore.Hole] <= 1)
			{
				RoundData.SandSaveFlg[RoundScore.Hole] = true;
			}
			else
			{
				RoundData.SandSaveFlg[RoundScore.Hole] = false;
			}
			if (RoundData.Score[index, RoundScore.Hole] <= 0)
			{
				//パーオンして2段階以上スコアがよく、クリアじゃない
				RoundData.ParOnFlg[RoundScore.Hole] = false;
			}
		}
		
		//反映
		Util.SaveScoreData(true);
		SetStatus();
	}

	//右
	public void OnClickPuttRight(int index)
	{
		// Same seeding as OnClickPuttLeft, so the first tap on a shown "2" gives 3.
		if (RoundData.Putt[index, RoundScore.Hole] <= 0)
		{
			try
			{
				RoundData.Putt[index, RoundScore.Hole] = int.Parse(GameObject.Find("PuttText" + index).GetComponent<Text>().text);
			}
			catch (System.Exception e)
			{
				RoundData.Putt[index, RoundScore.Hole] = -1;
			}
		}
		if (!OwnerData.InputOtherPuttFlg && index != 0)
		{
			//選択者情報を開いている場合はイレギュラー処理(打数、スコアを変えられない)
			RoundData.Putt[index, RoundScore.Hole] = -10;
		}
		else
		{
			// The increment is capped at 9.
			if (++RoundData.Putt[index, RoundScore.Hole] > 9)
			{
				RoundData.Putt[index, RoundScore.Hole] = 9;
			}
		}
		// Same first-entry score reset as OnClickPuttLeft.
		if(RoundData.ScoreInputFlg[index, RoundScore.Hole] == "0")
		{
			//はじめて入力真の場合はスコアをリセット
			RoundData.Score[index, RoundScore.Hole] = -1;
		}
		RoundData.ScoreInputFlg[index, RoundScore.Hole] = OwnerData.MemberID;
		RoundData.UpdateFlg[RoundScore.Hole] = true;

		// Same per-hole flag rules, for row 0 only.
		if (index == 0)
		{
			if (RoundData.Par[RoundScore.Hole] - (RoundData.Score[index, RoundScore.Hole] - RoundData.Putt[index, RoundScore.Hole]) >= 2 && RoundData.Score[index, RoundScore.Hole] > RoundData.Putt[index, RoundScore.Hole])
			{
				RoundData.ParOnFlg[RoundScore.Hole] = true;
			}
			else
			{
				RoundData.ParOnFlg[RoundScore.Hole] = false;
			}
			if (RoundData.Putt[index, RoundScore.Hole] <= 1)
			{
				RoundData.SandSaveFlg[RoundScore.Hole] = true;
			}
			else
			{
				RoundData.SandSaveFlg[RoundScore.Hole] = false;
			}
			if (RoundData.Score[index, RoundScore.Hole] <= 0)
			{
				//パーオンして2段階以上スコアがよく、クリアじゃない
				RoundData.ParOnFlg[RoundScore.Hole] = false;
			}
		}
		
		//反映
		Util.SaveScoreData(true);
		SetStatus();
	}

	//決定
	public void OnClickEnter()
	{
		//全ホールで確定された者を設定
		for(int x = 0;x < RoundData.MemberID.Length;x++) {
			// For each present member, a 0 score on every hole 0..HOLE_MAX is turned back into -1
			// before the update list is built. This includes 0s written by the hole-change
			// callbacks.
			if (!string.IsNullOrEmpty(RoundData.MemberID[x]))
			{
				for (int y = 0; y <= HOLE_MAX; y++)
				{
					if (RoundData.Score[x, y] == 0)
					{
						//クリアをマイナス1へ
						RoundData.Score[x, y] = -1;
					}
				}
			}
		}
		// If the returned list is empty, the screen goes back without a request.
		System.Collections.Generic.List<object> updateList = RoundData.GetUpdateScoreMemberList();
		if (updateList.Count > 0)
		{
			// Only ROUND and HISTORY statuses send scores; any other status just goes back to
			// RoundScore.
			if (RoundData.Status == RoundData.ROUND_STATUS.ROUND || RoundData.Status == RoundData.ROUND_STATUS.HISTORY)
			{
				// The indicator is started before the request. Every callback passed below
				// navigates back to RoundScore.
				Popup.StartIndicator();
				IDictionary iDictionary = new System.Collections.Hashtable
                {
                    {"mem_no", OwnerData.MemberID},
                    {"device_id", Util.GetDeviceID()},
                    {"compe_seq", RoundData.CompeSeq},
                    {"group_id", RoundData.GroupID},
                    {"member_list", updateList}
                };
				// SendSkip is passed for three of the outcomes; success goes to InputScoreSuccess
				// and failure to Fail.
				API.InputScoreJson(this, iDictionary, SendSkip, SendSkip, SendSkip, InputScoreSuccess, Fail);
			}
			else
			{
				Shutter.BackPrevScene("RoundScore");
			}
		}
		else
		{
			Shutter.BackPrevScene("RoundScore");
		}
	}


	/// <summary>
	/// Shared by three API outcomes and by Fail; each simply returns to RoundScore.
	/// </summary>
	void SendSkip()
	{
		//キャンセルと違いエラー表示無
		Shutter.BackPrevScene("RoundScore");
	}

	/// <summary>
	/// Applies the server response to RoundData through SetUpdateScore before leaving, so
	/// RoundScore sees the updated values.
	/// </summary>
	void InputScoreSuccess(WWW www)
	{
		RoundData.SetUpdateScore(www);
		Shutter.BackPrevScene("RoundScore");
	}

	/// <summary>
	/// A failed send leaves the screen the same way as a skip; the response is not used.
	/// </summary>
	void Fail(WWW www)
	{
		SendSkip();
	}
}
