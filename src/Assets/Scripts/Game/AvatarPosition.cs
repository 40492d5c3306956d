// The side of a map level where the avatar sits.
public enum AvatarPosition
{
	/// <summary>
	/// Declaration order gives Left 0, Right 1, Bottom 2; reordering changes any value cast to int.
	/// </summary>
	Left,
	Right,
	Bottom
}
