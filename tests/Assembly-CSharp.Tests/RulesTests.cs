using Xunit;

namespace AppTests
{
	/// <summary>Rules the jobs rest on, called directly.</summary>
	public class RulesTests
	{
		[Fact]
		public void InputCheckStripsEmojiAndKeepsJapanese()
		{
			Assert.Equal("山田たろう", Util.CheckInputString("山田\U0001F600たろう\u2600"));
			Assert.Equal("A", Util.CheckInputString("A1\u20E3\uFE0F"));
		}

		[Fact]
		public void KanaSearchMatchesEitherScript()
		{
			Assert.Equal("ゴルフクラブ", "ごるふくらぶ".ToKatakana());
			Assert.Equal("ごるふ", "ゴルフ".ToHiragana());
		}
	}
}
