public static class Formatter
{
	// a time left in seconds, as "dd" (days), "hh:mm:ss" or "mm:ss"
	public static string TimeToDate(int seconds, string format)
	{
		if (format == "dd")
			return (seconds / 86400).ToString();
		string mmss = (seconds / 60 % 60).ToString("00") + ":" + (seconds % 60).ToString("00");
		return format == "hh:mm:ss" ? (seconds / 3600).ToString("00") + ":" + mmss : mmss;
	}
}
