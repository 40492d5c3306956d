using System.Collections.Generic;
using System.Text;
using UnityEngine;

// The screen, in words: the active labels with their texts, and the objects that take a click.
public static class View
{
	// The active objects with an enabled collider, as NGUI's camera finds them under a touch.
	public static List<GameObject> Clickables()
	{
		List<GameObject> found = new List<GameObject>();
		foreach (Object o in Object.FindSceneObjectsOfType(typeof(Collider)))
			if (((Collider)o).enabled && !found.Contains(((Collider)o).gameObject))
				found.Add(((Collider)o).gameObject);
		return found;
	}

	// Clicks the first clickable object of that name (or path's end: "Parent/Child").
	public static bool Click(string name)
	{
		foreach (GameObject go in Clickables())
			if (go.name == name || Path(go).EndsWith("/" + name))
				return UICamera.Click(go);
		return false;
	}

	public static string Show()
	{
		StringBuilder screen = new StringBuilder();
		foreach (Object o in Object.FindSceneObjectsOfType(typeof(UILabel)))
		{
			UILabel label = (UILabel)o;
			if (label.enabled && label.alpha > 0f && !string.IsNullOrEmpty(label.text))
				screen.AppendLine(Path(label.gameObject) + ": " + label.text.Replace("\n", " "));
		}
		List<string> names = new List<string>();
		foreach (GameObject go in Clickables())
			names.Add(go.name);
		screen.Append("clickable: " + string.Join(", ", names));
		return screen.ToString();
	}

	static string Path(GameObject go)
	{
		string path = go.name;
		for (Transform t = go.transform.parent; t != null; t = t.parent)
			path = t.name + "/" + path;
		return path;
	}
}
