using UnityEngine;

// APIの接続先（checkDevice の http/host で更新される）
public static class APIData
{
	private static string m_http = "http://";
	private static string m_address = "localhost:5080/";

	public static string Http
	{
		get { return m_http; }
		set { m_http = value; }
	}

	public static string Address
	{
		get { return m_address; }
		set { m_address = value; }
	}
}
