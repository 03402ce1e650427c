using UnityEngine;

// 有料会員登録（Google Play の月額課金）の設定
public static class MemberEntry {

	// 月額課金のプロダクトID
	public const string androidMonthlyProductID = "com.dorbetor.golfgear.monthly02";

	// ライセンスキー
	public const string androidPublicKey = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";
}
