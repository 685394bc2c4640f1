// Stand-in for the ArabicSupport plug-in: plain, returns the text as it is (no reshaping).
// Not the plug-in's code.
namespace ArabicSupport
{
	public static class ArabicFixer
	{
		public static string Fix(string text) { return text; }
	}
}
