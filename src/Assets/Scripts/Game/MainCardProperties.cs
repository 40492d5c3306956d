// What a card shows: its face, its suit colour and whether it is highlighted (Card.GetMainProperties /
// SetMainProperties; TableWithCards.ShuffleVisibleCards deals these out again among the visible cards).
public class MainCardProperties
{
	/// <summary>
	/// Public fields with no checks; the colour code, face string and highlight flag are stored as
	/// given.
	/// </summary>
	public int color;
	public string face;
	public bool highlight_mode;
}
