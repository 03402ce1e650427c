/*
 * Converts between hiragana and katakana by shifting each character in one script's block by a
 * fixed offset, leaving every other character as it is.
 */
using UnityEngine;
using System.Linq;

// 文字列の変換拡張メソッド
public static class KataHira
{
	//============================================
	// カタカナに変換
	//============================================
	public static string ToKatakana(this string s) {
		// For example, 'か' becomes 'カ'.
		return new string(
			s.Select(c => (c >= 'ぁ' && c <= 'ゖ') ? (char)(c + 'ァ' - 'ぁ') : c).ToArray()
			);
	}

	//============================================
	// ひらがなに変換
	//============================================
	public static string ToHiragana(this string s) {
		return new string(
			s.Select(c => (c >= 'ァ' && c <= 'ヶ') ? (char)(c + 'ぁ' - 'ァ') : c).ToArray()
			);
	}
}
