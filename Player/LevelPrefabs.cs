using System.Collections.Generic;
using UnityEngine;

// The level's prefabs: the card with its face and its obstacles, the effects the table plays over the cards,
// the deck with its slots and joker, the tooltip and the tutorial arrow.
public static class LevelPrefabs
{
	// A table, deck or wild card: its back or front, the highlight, a collider for its clicks, the tweens that
	// deal it in and fade it, and the prefabs of what may lie on it.
	public static GameObject Card()
	{
		GameObject go = Make.Prefab("card");
		Card card = go.AddComponent<Card>();
		card.bc = go.AddComponent<BoxCollider>();
		go.AddComponent<TweenPosition>().enabled = false;
		go.AddComponent<TweenAlpha>().enabled = false;
		card.childs_ids = new List<int>();
		card.card_front_pf = Make.Sprite(go, "card_front", "card_back_bg");
		card.card_front_pf.gameObject.AddComponent<CardBody>();
		card.highlight = Make.Sprite(go, "highlight", "card_highlight");
		card.highlight.enabled = false;
		go.AddComponent<CardView>().face = Make.Label(go, "face");
		go.AddComponent<MarksView>().marks = Make.Label(go, "marks");
		card.card_face_cont_pf = Face();

		GameObject goal = Make.Prefab("goal");
		card.goal_cont_pf = goal.AddComponent<Goal>();
		card.goal_cont_pf.goal_pf = Make.Sprite(goal, "goal", "goal_card");
		GameObject wax = Make.Prefab("wax");
		card.wax_cont_pf = wax.AddComponent<Wax>();
		card.wax_cont_pf.wax_pf = Make.Sprite(wax, "wax", "wax");
		card.wax_cont_pf.wax_circle = Make.Sprite(wax, "circle", "wax_circle");
		card.wax_cont_pf.wax_decor_t = Make.Sprite(wax, "decor_t", "wax_decor");
		card.wax_cont_pf.wax_decor_b = Make.Sprite(wax, "decor_b", "wax_decor");
		card.wax_cont_pf.wax_decor_l = Make.Sprite(wax, "decor_l", "wax_decor");
		card.wax_cont_pf.wax_decor_r = Make.Sprite(wax, "decor_r", "wax_decor");
		WaxAnim waxAnim = Effect<WaxAnim>("wax_anim", out UISprite sprite, out UISpriteAnimation anim);
		waxAnim.animSprite = sprite;
		waxAnim.animAnim = anim;
		card.wax_anim_cont_pf = waxAnim;
		card.wax_cure_cont_pf = Mark<WaxCure>("wax_cure", out sprite).gameObject;
		card.wax_cure_cont_pf.GetComponent<WaxCure>().wax_cure_pf = sprite;
		card.infected_cont_pf = Mark<Infected>("infected", out sprite).gameObject;
		card.infected_cont_pf.GetComponent<Infected>().infected_pf = sprite;
		InfectedAnim infectedAnim = Effect<InfectedAnim>("infected_anim", out sprite, out anim);
		infectedAnim.animSprite = sprite;
		infectedAnim.animAnim = anim;
		card.infected_anim_cont_pf = infectedAnim.gameObject;
		card.sand_cont_pf = Mark<Sand>("sand", out sprite).gameObject;
		card.sand_cont_pf.GetComponent<Sand>().sand_pf = sprite;
		SandAnim sandAnim = Effect<SandAnim>("sand_anim", out sprite, out anim);
		sandAnim.animSprite = sprite;
		sandAnim.animAnim = anim;
		card.sand_anim_cont_pf = sandAnim.gameObject;
		card.ice_cont_pf = Mark<Ice>("ice", out sprite).gameObject;
		card.ice_cont_pf.GetComponent<Ice>().ice_pf = sprite;
		card.ice_cure_cont_pf = IceCure();
		card.cobweb_cont_pf = Mark<Cobweb>("cobweb", out sprite).gameObject;
		card.cobweb_cont_pf.GetComponent<Cobweb>().cobweb_pf = sprite;
		CobwebAnim cobwebAnim = Effect<CobwebAnim>("cobweb_anim", out sprite, out anim);
		cobwebAnim.animSprite = sprite;
		cobwebAnim.animAnim = anim;
		card.cobweb_anim_cont_pf = cobwebAnim.gameObject;
		card.knife_anim_cont_pf = Effect<Transform>("knife_anim", out sprite, out anim).gameObject;
		CardDisapAnim disap = Effect<CardDisapAnim>("card_disap_anim", out sprite, out anim);
		disap.animSprite = sprite;
		disap.animAnim = anim;
		card.card_disap_anim = disap;
		CardMatchAnim match = Effect<CardMatchAnim>("card_match_anim", out sprite, out anim);
		match.animSprite = sprite;
		match.animAnim = anim;
		card.card_match_anim = match;
		card.key_pf = Mark<KeyIcon>("key", out sprite).gameObject;
		card.key_pf.GetComponent<KeyIcon>().key_sprite = sprite;
		card.viewfinder_pf = Mark<ViewFinderManager>("viewfinder", out sprite).gameObject;
		card.viewfinder_pf.GetComponent<ViewFinderManager>().sprite = sprite;
		GameObject points = Make.Prefab("flying_points");
		points.AddComponent<FlyingPoints>().label = Make.Label(points, "points");
		card.flying_points_pf = points;
		return go;
	}

	// The rank and suit sprites of a card, the joker's and the wild card's looks, and the wood that may cover it.
	static CardFace Face()
	{
		GameObject go = Make.Prefab("card_face");
		CardFace face = go.AddComponent<CardFace>();
		face.num_front_bg = Make.Sprite(go, "num_front_bg", "num_front_bg");
		face.face_num_big = Make.Sprite(go, "face_num_big");
		face.face_num_small_left = Make.Sprite(go, "face_num_small_left");
		face.face_num_small_right = Make.Sprite(go, "face_num_small_right");
		face.color_left = Make.Sprite(go, "color_left");
		face.color_right = Make.Sprite(go, "color_right");
		face.wild = Make.Sprite(go, "wild", "wild_card");
		face.uncovered_pf = Make.Sprite(go, "uncovered", "card_uncovered");
		GameObject wood = Make.Prefab("card_wood");
		CardWood cardWood = wood.AddComponent<CardWood>();
		cardWood.woods = new UISprite[5];
		for (int i = 0; i < cardWood.woods.Length; i++)
		{
			cardWood.woods[i] = Make.Sprite(wood, "wood_" + (i + 1), "wood_" + (i + 1));
			cardWood.woods[i].enabled = false;
		}
		face.card_wood_pf = wood;
		return face;
	}

	// The ice-cure mark on a card, and the burst over the table when the ice is cured (the table scales it).
	static GameObject IceCure()
	{
		IceCure cure = Mark<IceCure>("ice_cure", out UISprite sprite);
		cure.ice_cure_pf = sprite;
		cure.gameObject.AddComponent<TweenScale>().enabled = false;
		return cure.gameObject;
	}

	// The effects the table flies or grows over the cards when an obstacle is cured, and the frames of the
	// incidental booster that uncovers or hides cards.
	public static void TableEffects(TableWithCards table)
	{
		WaxCureAnim wax = Effect<WaxCureAnim>("cure_wax_anim", out UISprite sprite, out UISpriteAnimation anim);
		wax.anim = sprite;
		wax.animAnim = anim;
		wax.gameObject.AddComponent<TweenPosition>().enabled = false;
		table.cure_wax_anim_cont_pf = wax.gameObject;
		InfectedCure infected = Mark<InfectedCure>("cure_infected", out sprite);
		infected.infected_cure_pf = sprite;
		infected.gameObject.AddComponent<TweenPosition>().enabled = false;
		table.cure_infected_cont_pf = infected.gameObject;
		InfectedCureAnim infectedAnim = Effect<InfectedCureAnim>("cure_infected_anim", out sprite, out anim);
		infectedAnim.sprite = sprite;
		infectedAnim.animAnim = anim;
		table.cure_infected_anim_cont_pf = infectedAnim.gameObject;
		SandCure sand = Mark<SandCure>("cure_sand", out sprite);
		sand.sand_cure_pf = sprite;
		sand.gameObject.AddComponent<TweenPosition>().enabled = false;
		table.cure_sand_cont_pf = sand.gameObject;
		SandCureAnim sandAnim = Effect<SandCureAnim>("cure_sand_anim", out sprite, out anim);
		sandAnim.sprite = sprite;
		sandAnim.animAnim = anim;
		table.cure_sand_anim_cont_pf = sandAnim.gameObject;
		table.cure_ice_cont_pf = IceCure();
		IceCureAnim iceAnim = Effect<IceCureAnim>("cure_ice_anim", out sprite, out anim);
		iceAnim.anim = sprite;
		iceAnim.animAnim = anim;
		table.cure_ice_anim_cont_pf = iceAnim.gameObject;
		WoodCureAnim wood = Effect<WoodCureAnim>("cure_wood_anim", out sprite, out anim);
		wood.anim = sprite;
		wood.animAnim = anim;
		table.cure_wood_pf = wood.gameObject;
		table.show_cards_pf = Mark<TweenContainer>("show_cards_frame", out sprite).gameObject;
		table.show_cards_anim_pf = Anim<AnimContainer>("show_cards_anim");
	}

	// An effect prefab that holds T (Transform for a plain one) and plays a sprite animation once on its child "anim".
	static T Effect<T>(string name, out UISprite sprite, out UISpriteAnimation anim) where T : Component
	{
		GameObject go = Make.Prefab(name);
		T t = go.GetComponent<T>() ?? go.AddComponent<T>();
		sprite = Make.Sprite(go, "anim", name);
		anim = sprite.gameObject.AddComponent<UISpriteAnimation>();
		anim.framesPerSecond = 30;
		return t;
	}

	// A prefab that holds T and one sprite on its child.
	static T Mark<T>(string name, out UISprite sprite) where T : Component
	{
		GameObject go = Make.Prefab(name);
		T t = go.AddComponent<T>();
		sprite = Make.Sprite(go, name, name);
		return t;
	}

	// A booster's animation (AnimContainer or AnimWizardContainer): its "anim" child plays once.
	public static GameObject Anim<T>(string name) where T : Component
	{
		T t = Effect<T>(name, out UISprite sprite, out UISpriteAnimation anim);
		if (t is AnimContainer)
			((AnimContainer)(object)t).anim = sprite.gameObject;
		if (t is AnimWizardContainer)
			((AnimWizardContainer)(object)t).anim = sprite.gameObject;
		return t.gameObject;
	}

	// The deck under parent: the pile takes clicks (a deal), slot 1 is the open card, slots 2 and 3 open in blitz,
	// the save slot waits for its booster, the joker container sells and uses jokers, the counter counts the pile.
	public static Deck Deck(GameObject parent, GameObject card, GameObject tooltip)
	{
		GameObject go = Make.Button(parent, "deck");
		Deck deck = go.AddComponent<Deck>();
		deck.card_cont_pf = card;
		deck.slot_1 = Make.Child(go, "slot_1");
		deck.slot_1.transform.localPosition = new Vector3(110f, 0f, 0f);
		deck.slot_2 = Make.Child(go, "slot_2");
		deck.slot_2.transform.localPosition = new Vector3(220f, 0f, 0f);
		deck.slot_3 = Make.Child(go, "slot_3");
		deck.slot_3.transform.localPosition = new Vector3(330f, 0f, 0f);
		deck.save_slot = Make.Button(go, "save_slot");
		deck.save_slot.AddComponent<DeckSlot>();
		deck.save_slot.transform.localPosition = new Vector3(-110f, 0f, 0f);
		deck.deck_counter_go = Make.Child(go, "deck_counter");
		deck._deck_counter_txt = Make.Label(deck.deck_counter_go, "count");

		GameObject jokers = Make.Child(go, "joker_container");
		jokers.transform.localPosition = new Vector3(-220f, 0f, 0f);
		jokers.AddComponent<RemoteManager>();
		JokerContainer joker = jokers.AddComponent<JokerContainer>();
		joker.card_cont_pf = card;
		joker.quantity_field = Quantity(jokers).gameObject;
		ClickSender button = Make.Sender(jokers, "joker");
		button.colliding_sprite = Make.Sprite(button.gameObject, "joker_bg", "joker_button").gameObject;
		joker.joker_btn_go = button.gameObject;
		joker.buy_icon = Make.Sprite(jokers, "buy_icon", "buy_icon");
		joker.tooltip_pf = tooltip;
		joker.tooltip_phones_pf = tooltip;
		deck.joker_container = jokers;
		return deck;
	}

	// How many of an item the player has: a number on a badge.
	public static QuantityField Quantity(GameObject parent)
	{
		QuantityField field = Make.Child<QuantityField>(parent, "quantity");
		field.badge = Make.Sprite(field.gameObject, "badge", "quantity_badge").gameObject;
		field.label = Make.Label(field.badge, "count");
		return field;
	}

	// The arrow with its hint that the first levels point at a card, the deck or a task with.
	public static GameObject TutorialView()
	{
		GameObject go = Make.Prefab("tutorial_view");
		TutorialView view = go.AddComponent<TutorialView>();
		view.bg_go = Make.Sprite(go, "bg", "tutorial_bg").gameObject;
		view.bg_decor_top = Make.Sprite(go, "decor_top", "tutorial_decor");
		view.bg_decor_bottom = Make.Sprite(go, "decor_bottom", "tutorial_decor");
		view.arrow_go = Make.Sprite(go, "arrow", "tutorial_arrow").gameObject;
		view.arrow_2_go = Make.Sprite(go, "arrow_2", "tutorial_arrow").gameObject;
		view.label_go = Make.Label(go, "hint").gameObject;
		return go;
	}
}

// The Player's view of a card, where nothing is drawn: a table card is named by its place on the table
// ("card_12", for a typed click), the deck's cards "open_card" (the one it holds open on slot 1; "open_card_2" and
// "open_card_3" on the blitz slots) or "deck_card", the player's wild cards by their rank ("wild_J"), and the rank
// of a face-up card shows on its label "face" (with "key" on a blitz key card, face up or down).
public class CardView : MonoBehaviour
{
	public UILabel face;
	Card card;

	void LateUpdate()
	{
		if (card == null)
			card = GetComponent<Card>();
		Deck deck = transform.parent != null ? transform.parent.GetComponent<Deck>() : null;
		CardFace cardFace = GetComponentInChildren<CardFace>();
		if (card.table != null)
			name = "card_" + System.Array.IndexOf(card.table._tcc_cs._cards, card);	// a blitz table gives its cards no id
		else if (deck != null)
			name = card == deck.OpenCard(0) ? "open_card" : card == deck.OpenCard(1) ? "open_card_2" : card == deck.OpenCard(2) ? "open_card_3" : "deck_card";
		else if (cardFace != null && cardFace.wild.gameObject.activeSelf)
			name = "wild_" + cardFace.getFace();
		string text = card.face_visible && cardFace != null ? cardFace.getFace() + (cardFace.wild.gameObject.activeSelf ? " wild" : "") : "";
		face.text = card.Key ? (text + " key").Trim() : text;
	}
}

// The Player's view of what lies on a card, in words on its label "marks": its obstacle ("wax", "sand", "ice",
// "infected", "cobweb", "wood 3" with its planks left), "goal", the cure it carries ("wax cure"...), and the
// incidental booster on it ("bonus: add cards", "danger: hide cards"...).
public class MarksView : MonoBehaviour
{
	public UILabel marks;
	Card card;

	void LateUpdate()
	{
		if (card == null)
			card = GetComponent<Card>();
		CardWood wood = card.IsWoodMode() ? GetComponentInChildren<CardWood>() : null;
		List<string> words = new List<string>();
		foreach (KeyValuePair<string, bool> mark in new Dictionary<string, bool> { { "goal", card.Goal() },
			{ "wax", GetComponentInChildren<Wax>() != null }, { "sand", GetComponentInChildren<Sand>() != null },
			{ "ice", GetComponentInChildren<Ice>() != null }, { "infected", GetComponentInChildren<Infected>() != null },
			{ "cobweb", card.Cobweb() }, { "wood " + (wood != null ? System.Array.FindAll(wood.woods, w => w.enabled).Length : 0), wood != null },
			{ "wax cure", card.Wax_cure() }, { "sand cure", card.Sand_cure() }, { "ice cure", card.Ice_cure() },
			{ "infection cure", card.Infected_cure() }, { Event(), card._ib_mode } })
			if (mark.Value)
				words.Add(mark.Key);
		marks.text = string.Join(", ", words);
	}

	// the incidental booster's event, by the icon its controller shows
	string Event()
	{
		IncidentalBoosterController ib = card.table != null ? card.table.i_b_controller_go.GetComponent<IncidentalBoosterController>() : null;
		if (ib == null || !card._ib_mode)
			return "event";
		return ib.ib_positive_add_p.enabled ? "bonus: add cards" : ib.ib_positive_show_p.enabled ? "bonus: show cards" :
			ib.ib_negative_remove_p.enabled ? "danger: remove cards" : "danger: hide cards";
	}
}
