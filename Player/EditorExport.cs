using UnityEngine;

// The Unity editor's part, which can't be had here: its export of the map's placeholders, LevelsPlaceholdersSaver's
// three methods run on the open map as the editor runs them. The files go to Application.persistentDataPath.
public static class EditorExport
{
	public static string Run()
	{
		LevelsPlaceholdersSaver saver = new GameObject("LevelsPlaceholdersSaver").AddComponent<LevelsPlaceholdersSaver>();
		saver.SaveLevels();
		saver.SaveGates();
		saver.SaveChests();
		Object.Destroy(saver.gameObject);
		return Application.persistentDataPath;
	}
}
