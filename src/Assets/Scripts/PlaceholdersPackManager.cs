using UnityEngine;

// The map's pack of level placeholders (one area's levels): Intro instantiates the pack and takes
// levels[local number] for each level of the area. The prefab lists them; if it does not, they are its
// LevelPlaceholder children in hierarchy order.
public class PlaceholdersPackManager : MonoBehaviour
{
	public LevelPlaceholder[] levels;

	void Awake()
	{
		// An array set in the prefab wins. The fallback search also includes inactive children.
		if (levels == null || levels.Length == 0)
			levels = GetComponentsInChildren<LevelPlaceholder>(true);
	}
}
