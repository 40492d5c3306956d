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
		GameObject go = Find(name);
		return go != null && UICamera.Click(go);
	}

	// Presses and holds it (pressed true), or lets it go.
	public static bool Press(string name, bool pressed)
	{
		GameObject go = Find(name);
		return go != null && UICamera.Press(go, pressed);
	}

	static GameObject Find(string name)
	{
		foreach (GameObject go in Clickables())
			if (go.name == name || Path(go).EndsWith("/" + name))
				return go;
		return null;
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
		// each name once, with how many there are when there are several
		List<string> names = new List<string>();
		Dictionary<string, int> counts = new Dictionary<string, int>();
		foreach (GameObject go in Clickables())
		{
			if (!counts.ContainsKey(go.name))
				names.Add(go.name);
			counts[go.name] = counts.ContainsKey(go.name) ? counts[go.name] + 1 : 1;
		}
		screen.Append("clickable: " + string.Join(", ", names.ConvertAll(n => counts[n] > 1 ? n + " (" + counts[n] + ")" : n)));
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
