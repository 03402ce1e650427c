/*
 * Converts the device's GPS latitude and longitude into plane rectangular coordinates with a
 * transverse Mercator series, and publishes the raw and converted values through static
 * properties. SetBaseData picks one row of the origin tables, which fixes radLambda0 and kSP0.
 * Start also fills the series coefficients kAlpha from kN. On each frame in which Unity's location
 * service reports Running, Update copies the last fix and calls Gps2WorldData, which writes GpsX
 * and GpsY. The conversion state is static, so every instance shares it and the last SetBaseData
 * call wins.
 */
using System;
using UnityEngine;

public class GpsControl : MonoBehaviour
{
	private const double RECIPROCAL_FLATTENING = 298.257222101;	// [１]　地球楕円体(世界測地系:RecipRocal=298.257222101)

	// 39.3.9.2 関係諸係数 (ｱ)
	private const double kN = 0.0016792203946287445;
	private const double k_A = 6366.812400856471;

	//
	// [6]734.座標系原点の経度テーブル
	//
	private static double[,] lambdaTable = new double[,] {
		{  0,  0 },		// No0   定数ない
		{129, 30 },		// No1
		{131,  0 },		// No2
		{132, 10 },		// No3
		{133, 30 },		// No4
		{134, 20 },		// No5
		{136,  0 },		// No6
		{137, 10 },		// No7
		{138, 30 },		// No8
		{139, 50 },		// No9
		{140, 50 },		// No10
		{140, 15 },		// No11
		{142, 15 },		// No12
		{144, 15 },		// No13
		{142,  0 },		// No14
		{ 127, 30 },	// No15
		{ 124, 0 },		// No16
		{ 131, 0 },		// No17
		{ 136, 0 },		// No18
		{ 154, 0 },		// No19
	};

	/// <summary>
	/// This is the per-table value subtracted from the scaled meridian term in Gps2WorldData. Row 0
	/// is zero.
	/// </summary>
	private static double[] kSPhi0Table = new double[] {
		0,				// No0   定数ない
		3652.382768270787,		// No1
		3652.382768270787,		// No2
		3985.144116029222,		// No3
		3652.382768270787,		// No4
		3985.144116029222,		// No5
		3985.144116029222,		// No6
		3985.144116029222,		// No7
		3985.144116029222,		// No8
		3985.144116029222,		// No9
		4429.086077333565,		// No10
		4873.334987359201,		// No11
		4873.334987359201,		// No12
		4873.334987359201,		// No13
		2876.546889061122,		// No14
		2876.546889061122,		// No15
		2876.546889061122,		// No16
		2876.546889061122,		// No17
		2212.145017477571,		// No18
		2876.546889061122,		// No19
	};

	private static double kSP0 = 3985.144116029222;

	private static LocationServiceStatus s_status;						// Gpsステータス
	private static double s_latitude;									// Gps 緯度
	private static double s_longitude;									// Gps 経度
	private static double s_gpsX;										// Gps->座標系 X
	private static double s_gpsY;										// Gps->座標系 Y
	private static bool s_running = false;

	private int m_worldNumber;											// 使用する測地系テーブルナンバー
	
	//計算式で使う定数
	private static double[] kAlpha;
	private static double radLambda0;

	public static LocationServiceStatus Status {
		get { return s_status; }
	}

	public static double Latitude {
		set { s_latitude = value; }
		get { return s_latitude; }
	}
	public static double Longitude {
		set { s_longitude = value; }
		get { return s_longitude; }
	}
	public static double GpsX {
		get { return s_gpsX; }
	}
	public static double GpsY {
		get { return s_gpsY; }
	}
	
	public static bool GpsRunning {
		get { return s_running; }
	}

	void Start()
	{
		s_status = Input.location.status;
		if(Input.location.status == LocationServiceStatus.Running)
		{
			s_running = true;
		}
		else
		{
			s_running = false;
		}
		// A value of -1 marks that no fix has been converted yet. The values stay at -1 until the
		// first frame in which the service is Running.
		s_latitude = -1.0d;
		s_longitude = -1.0d;
		s_gpsX = -1.0d;
		s_gpsY = -1.0d;

		// 39.3.9.4 基礎元.
		SetBaseData(MapData.WorldNumber);
		
		// 39.3.9.3 関係諸量.(2)
		kAlpha = new double[6];
		// Only indices 1 to 5 are filled, matching the j loop in Gps2WorldData, so index 0 stays
		// zero.
		kAlpha[1] = 1.0/2.0 * kN - 2.0/3.0 * Math.Pow(kN, 2.0) + 5.0/16.0 * Math.Pow(kN, 3.0) + 41.0/180.0 *Math.Pow(kN, 4.0) - 127.0/288.0 * Math.Pow(kN, 5.0);
		kAlpha[2] =                13.0/48.0 * Math.Pow(kN, 2.0) - 3.0/5.0 * Math.Pow(kN, 3.0) + 557.0/1440.0 * Math.Pow(kN, 4.0)+ 281.0/630.0 * Math.Pow(kN, 5.0);
		kAlpha[3] =                          61.0/240.0 * Math.Pow(kN, 3.0) - 103.0/140.0 * Math.Pow(kN, 4.0) + 15061.0/26880.0 * Math.Pow(kN, 5.0);
		kAlpha[4] =                                      49561.0/161280.0 * Math.Pow(kN, 4.0)- 179.0/168.0 * Math.Pow(kN, 5.0);
		kAlpha[5] =                                                          34729.0/80640.0 * Math.Pow(kN, 5.0);
	}
	
	void Update()
	{
		s_status = Input.location.status;
		if(Input.location.status == LocationServiceStatus.Running)
		{
			s_running = true;
			// GPSが動いてたら入力値を座標値に変えて格納する
 			s_latitude = Input.location.lastData.latitude;
 			s_longitude = Input.location.lastData.longitude;
			// Any value written through the Latitude and Longitude setters is overwritten here on
			// every Running frame.
			Gps2WorldData(s_latitude, s_longitude);
		}
		else
		{
			s_running = false;
		}
	}
	
	// デストラクタっぽいもん
	void OnDestroy()
	{
		// Stops Unity's location service when this component is destroyed.
		StopGps();
	}
	
	public static void StopGps()
	{
		// GPSの機能を停止する
		Input.location.Stop();
	}
		
	/// <summary>
	/// This overload asks Unity for a 1 m desired accuracy and a 1 m update distance.
	/// </summary>
	public void StartGps(int world)
	{
		// GPSを開始する
		Input.location.Start(1.0f, 1.0f);
		// Gpsの情報を座標値に変換する基準値を入力する
		SetBaseData(world);
	}

	public void StartGps(int world, float accuracy, float update)	// 精度、更新距離指定起動
	{
		// GPSを開始する
		Input.location.Start(accuracy, update);
		SetBaseData(world);
	}
	
	// カスタム関数
	double arTanh(double x)
	{
		double res;				// 戻り値
		
		// Uses artanh(x) = ln((1+x)/(1-x)) / 2, so x = 0.5 gives ln 3 / 2 ≈ 0.549. An x of exactly
		// 1 logs an error and returns -1 instead of dividing by zero.
		if(x != 1.0)
		{
			double a = (1.0 + x) / (1.0 - x);	//以下の式を利用し簡易化
			res = Math.Log(a) / 2.0;
		}
		else
		{
			// エラー捕捉
			Debug.LogError("arTanh(1)!");
			res = -1;
		}
		return res;	// 計算結果を返却
	}

	//
	// [5]734.座標系の原点
	// 使用する測地系を決定し、それに合った座標系原点用の定数を作る
	//
	public void SetBaseData(int world)
	{
		m_worldNumber = world;

		// Each lambdaTable row holds degrees and minutes, which become degrees plus minutes/60 and
		// then radians. Row 9 {139, 50} gives 139.8333° ≈ 2.4406 rad. Only table numbers 0 to 19
		// exist, and row 0 is all zero.
		radLambda0 = ((double)lambdaTable[m_worldNumber, 0] + (double)lambdaTable[m_worldNumber, 1] / 60.0) * Math.PI / 180.0;	// 原点の経度.

		//
		// 緯度方向の定数
		kSP0 = kSPhi0Table[m_worldNumber];
	}

	//
	// [7]734.座標系への変換
	// 緯度・経度（度）と経度基準値を元にして、座標値（メートル）に変換する
	//

	public void Gps2WorldData (double lati, double longi)	// 緯度、経度(deg)
	{
		double radPhi = lati * Math.PI / 180.0;
		double radLambda = longi * Math.PI / 180.0;

		// $(ｴ)
		double 	a = Math.Sinh(arTanh(Math.Sin(radPhi)) - 2.0 * Math.Sqrt(kN) /
			(1.0 + kN) * arTanh(2.0 * Math.Sqrt(kN) / (1.0 + kN) * Math.Sin(radPhi)));
		// (39.67)
		double bytemp = Math.Sqrt(1.0 + a * a);
		// b and c are the cosine and sine of the longitude difference from the selected origin, so
		// SetBaseData must have run first.
		double b = Math.Cos(radLambda - radLambda0);
		double c = Math.Sin(radLambda - radLambda0);

		// $(ｵ)
		double  Xs = Math.Atan(a / b);
		double Eta = arTanh(c / bytemp);
		double Xi = 0.0;
		double EtaBefore = 0.0;

		// Adds the five kAlpha correction terms at multiples 2, 4, 6, 8 and 10 of Xs and Eta.
		for(int j = 1; j <= 5; ++j)
		{
			Xi       += kAlpha[j] * Math.Sin(2.0 * j * Xs) * Math.Cosh(2.0 * j * Eta);
			EtaBefore += kAlpha[j] * Math.Cos(2.0 * j * Xs) * Math.Sinh(2.0 * j * Eta);
		}

		// (39.68)
		double  X = k_A * (Xs + Xi) - kSP0;
		double Eta1 = k_A * (Eta + EtaBefore);

		// The east-west term becomes GpsX and the north-south term becomes GpsY. Both are
		// multiplied by 1000 to give the metres stated for this method.
		s_gpsX = Eta1 * 1000;
		s_gpsY = X * 1000;
	}
}
