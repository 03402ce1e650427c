/*
 * Static store for the three addresses the support screen opens. Support's button handlers read
 * them; each stays null until something assigns it.
 */
using UnityEngine;

/// <summary>
/// サポートページ制御用データ
/// </summary>
public static class SupportData
{
	//アンケートURL
	static string			m_strQuestionnaireURL;
	//ヘルプページURL
	static string			m_strHelpURL		;
	/// <summary>
	/// Read by Support.OnClickAgreement when the terms button is pressed.
	/// </summary>
	static string			m_termsofserviceURL	;

	public static string	QuestionnaireURL				//アンケートURL
	{
		get { return m_strQuestionnaireURL;		}
		set { m_strQuestionnaireURL = value;	}
	}
	public static string	HelpURL					//ヘルプページURL
	{
		get { return m_strHelpURL;				}
		set { m_strHelpURL = value;				}
	}
	public static string	TermsofserviceURL					//利用規約URL
	{
		get { return m_termsofserviceURL;				}
		set { m_termsofserviceURL = value;				}
	}
}
