using UnityEngine;

// The map's prefabs: the level node (LevelPlaceholder) and the pack of an area's 11 nodes, the avatar on a node,
// the chest, the coins and cash a chest throws, the airship, the tips.
public static class MapPrefabs
{
	// The level node prefab and the pack of an area's 11 nodes (inactive until Intro places them); the nodes share
	// their arrow, "new level" glow and avatar prefabs.
	public static void Nodes(Intro intro)
	{
		GameObject arrow = Arrow(), glow = Make.Prefab("new_level_glow"), avatar = Avatar();
		glow.AddComponent<UISprite>().spriteName = "level_new_glow";
		glow.AddComponent<UISpriteAnimation>().loop = true;
		intro.levelPlaceHolder_pf = Node(Make.Prefab("Level Placeholder"), arrow, glow, avatar);
		GameObject pack = Make.Prefab("Placeholders Pack");
		PlaceholdersPackManager manager = pack.AddComponent<PlaceholdersPackManager>();
		manager.levels = new LevelPlaceholder[11];
		for (int i = 0; i < 11; i++)
			manager.levels[i] = Node(Make.Child(pack, "Level Placeholder " + (i + 1), false), arrow, glow, avatar).GetComponent<LevelPlaceholder>();
		intro.placeholdersPack_pf = pack;
	}

	// A level node on go: background, bottom, number, stars.
	static GameObject Node(GameObject go, GameObject arrow, GameObject glow, GameObject avatar)
	{
		go.AddComponent<BoxCollider>();
		LevelPlaceholder node = go.AddComponent<LevelPlaceholder>();
		go.AddComponent<MapNodeName>();
		node.tr = go.transform;
		node.background = Make.Sprite(go, "background", "level_normal");
		node.bottom = Make.Sprite(go, "bottom", "level_normal_bottom");
		node.ui_label = Make.Label(go, "label");
		node.starSprite = Make.Sprite(go, "stars", "star_1");
		node.arrow = arrow;
		node.placeholderAnimation = glow;
		node.avatarPlaceholder = avatar;
		return go;
	}

	// The avatar beside a node: photo in a holder, and the gift (a life) to send a friend by a click.
	static GameObject Avatar()
	{
		GameObject go = Make.Prefab("avatar");
		LevelPlaceholderAvatar avatar = go.AddComponent<LevelPlaceholderAvatar>();
		avatar.collider = go.AddComponent<BoxCollider>();
		avatar.collider.enabled = false;
		avatar.avatarPhoto = Make.Child<UITexture>(go, "photo", false);
		avatar.avatarHolder = Make.Sprite(go, "holder", "avatar_holder");
		avatar.avatarHolder.gameObject.SetActive(false);
		avatar.gift = Make.Sprite(go, "gift", "gift_life");
		avatar.gift.gameObject.SetActive(false);
		avatar.friendTexture = new Texture2D(64, 64) { name = "default-avatar" };
		return go;
	}

	// The tutorial's arrow over a node ("Touch here!").
	static GameObject Arrow()
	{
		GameObject go = Make.Prefab("arrow");
		TutorialView view = go.AddComponent<TutorialView>();
		view.bg_go = Make.Sprite(go, "bg", "tutorial_bg").gameObject;
		view.bg_decor_top = Make.Sprite(go, "bg_decor_top", "tutorial_decor");
		view.bg_decor_bottom = Make.Sprite(go, "bg_decor_bottom", "tutorial_decor");
		view.arrow_go = Make.Sprite(go, "arrow", "tutorial_arrow").gameObject;
		view.arrow_2_go = Make.Sprite(go, "arrow_2", "tutorial_arrow").gameObject;
		view.label_go = Make.Label(go, "label").gameObject;
		return go;
	}

	public static GameObject Chest()
	{
		GameObject go = Make.Prefab("Chest");
		Chest chest = go.AddComponent<Chest>();
		chest.sprite = Make.Sprite(go, "chest", "chest_closed");
		chest.label_txt = Make.Label(go, "stars");
		return go;
	}

	// A coin or a cash note thrown from a chest: it flies by its tween.
	public static GameObject Award(string name)
	{
		GameObject go = Make.Prefab(name);
		go.AddComponent<UISprite>().spriteName = name;
		go.AddComponent<TweenPosition>().enabled = false;
		return go;
	}

	// The airship that flies to a newly opened level, with the bubbles it leaves.
	public static GameObject Baloon()
	{
		GameObject go = Make.Prefab("baloon");
		BaloonManager baloon = go.AddComponent<BaloonManager>();
		baloon.panel = go.AddComponent<UIPanel>();
		baloon.ship = Make.Child(go, "ship");
		baloon.baloonTop = Make.Sprite(baloon.ship, "top", "ship_side");
		baloon.baloonScrew = Make.Sprite(baloon.ship, "screw", "ship_screw");
		baloon.baloonShadow = Make.Sprite(go, "shadow", "ship_shadow");
		baloon.bubbleGenerator = Make.Child<BubblesGeneratorSubmarineMap>(go, "bubbles");
		GameObject bubble = Make.Prefab("bubble");
		bubble.AddComponent<BubbleManagerMap>().bubbleSprite = bubble.AddComponent<UISprite>();
		baloon.bubbleGenerator.bubble_pf = bubble;
		return go;
	}

	// A booster's tooltip: title, price with its currency, description.
	public static GameObject Tooltip()
	{
		GameObject go = Make.Prefab("tooltip");
		TipPrice tip = go.AddComponent<TipPrice>();
		go.AddComponent<TooltipManager>();
		tip.bg_go = Make.Sprite(go, "bg", "tooltip_bg").gameObject;
		tip.label_1_go = Make.Label(go, "title").gameObject;
		tip.label_2_go = Make.Label(go, "price").gameObject;
		tip.label_3_go = Make.Label(go, "description").gameObject;
		tip.cash_icon_go = Make.Sprite(go, "cash_icon", "cash").gameObject;
		tip.coin_icon_go = Make.Sprite(go, "coin_icon", "coin").gameObject;
		return go;
	}

	// A one-line tip ("Unlocks at level 10").
	public static GameObject Tip()
	{
		GameObject go = Make.Prefab("tip");
		Tip tip = go.AddComponent<Tip>();
		tip.bg_go = Make.Sprite(go, "bg", "tooltip_bg").gameObject;
		tip.label_go = Make.Label(go, "label").gameObject;
		return go;
	}
}

// Not the game's: the Player names each level node "Level N" once the map has given it its level, so that it can
// be clicked by name (the game leaves the nodes of its packs unnamed).
public class MapNodeName : MonoBehaviour
{
	void LateUpdate()
	{
		int level = GetComponent<LevelPlaceholder>().level_id;
		if (level > 0)
			name = "Level " + level;
	}
}
