// Make: the scene builders' toolkit (named so that a scene's own Build() method doesn't hide it).
using System;
using UnityEngine;

// What Unity's scene files and the Inspector do: objects, children and prefabs with their components, the fields
// set before the components wake up. A scene's roots are built inactive and woken together by Wake.
public static class Make
{
	public static GameObject Root(string name)
	{
		GameObject go = new GameObject(name);
		go.SetActive(false);
		return go;
	}

	// A prefab: an inactive template whose copies are active.
	public static GameObject Prefab(string name)
	{
		return Engine.Prefab(new GameObject(name));
	}

	public static GameObject Child(GameObject parent, string name, bool active = true)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		go.SetActive(active);
		return go;
	}

	public static T Child<T>(GameObject parent, string name, bool active = true) where T : Component
	{
		return Child(parent, name, active).AddComponent<T>();
	}

	public static UILabel Label(GameObject parent, string name, string text = "")
	{
		UILabel label = Child<UILabel>(parent, name);
		label.text = text;
		return label;
	}

	public static UISprite Sprite(GameObject parent, string name, string spriteName = "")
	{
		UISprite sprite = Child<UISprite>(parent, name);
		sprite.spriteName = spriteName;
		return sprite;
	}

	// A clickable object: NGUI needs a collider on it.
	public static GameObject Button(GameObject parent, string name, bool active = true)
	{
		GameObject go = Child(parent, name, active);
		go.AddComponent<BoxCollider>();
		return go;
	}

	// A button with the game's ClickSender and its label.
	public static ClickSender Sender(GameObject parent, string name, string id = "", bool active = true)
	{
		ClickSender sender = Button(parent, name, active).AddComponent<ClickSender>();
		sender.id = id;
		sender.label_go = Label(sender.gameObject, "label").gameObject;
		return sender;
	}

	// The scene's roots wake up: Awake and OnEnable now, Start on the next frame.
	public static void Wake(params GameObject[] roots)
	{
		foreach (GameObject root in roots)
			root.SetActive(true);
	}
}
