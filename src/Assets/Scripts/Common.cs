public static class Common
{
	// text cut to max characters, with suffix after a cut
	public static string StringMaxLength(string text, int max, string suffix)
	{
		if (text == null || text.Length <= max)
			return text;
		return text.Substring(0, max) + suffix;
	}
}
