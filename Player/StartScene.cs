/*
 * Builds the first scene from two roots. The UI root holds the popups, with their waiting overlay
 * and connection problem panel, and the login screen, with its loader, background, fonts and
 * register box. A separate ApplicationInitCommand root holds both remote managers and the music
 * source. The login screen shares the command's waiting overlay and music source, and AppConfig's
 * sound list is set before either exists. Make.Wake gets both roots at the end.
 */
using UnityEngine;

// "Start", the game's first scene: the login screen (Login with its register box, loading bar and waiting
// overlay), ApplicationInitCommand with its REST and AMF managers, and the popups ("connection_problem").
public static class StartScene
{
	public static void Build()
	{
		GameObject ui = Make.Root("UI Root (2D)");
		// AppConfig.Instance makes the persistent AppConfig on first use. The clips are named but
		// silent, so GetClipByName finds them by name.
		AppConfig.Instance.clips = Sounds;

		PopUpsController popups = Make.Child<PopUpsController>(ui, "Pop ups panel");
		popups.audioSource = popups.gameObject.AddComponent<AudioSource>();
		popups.waiting = Waiting(popups.gameObject);
		GameObject problem = Make.Child(popups.gameObject, "connection_problem", false);
		Make.Label(problem, "message", "No connection to the server. Please try again later.");
		// The connection problem panel is the only popup this scene has.
		popups.panels = new[] { problem };

		GameObject commandGo = Make.Root("ApplicationInitCommand");
		commandGo.AddComponent<RemoteManagerSimple>();
		commandGo.AddComponent<RemoteManager>();
		ApplicationInitCommand command = commandGo.AddComponent<ApplicationInitCommand>();
		command.popUpsController = popups;
		// The command and the login screen use this one waiting overlay.
		command.wManager = popups.waiting;
		command.music = commandGo.AddComponent<AudioSource>();

		Login login = Make.Child<Login>(ui, "Login");
		login.command = command;
		login.pop_ups_controller_go = popups.gameObject;
		login.wManager = popups.waiting;
		login.music = command.music;
		login.login_txt = Make.Label(login.gameObject, "login_txt");
		login.login_txt.gameObject.SetActive(false);
		login.loaderCapsule = Make.Child<LoaderCapsuleManager>(login.gameObject, "loader", false);
		login.loaderCapsule.fill = Make.Sprite(login.loaderCapsule.gameObject, "fill", "loader_fill");
		login.background = Make.Child<UITexture>(login.gameObject, "background");
		// These are blank background textures in three sizes: 960x640, 1280x800 and 1920x1200.
		login.android640 = new Texture2D(960, 640);
		login.android800 = new Texture2D(1280, 800);
		login.android1200 = new Texture2D(1920, 1200);
		// Two fonts sit under the UI root, with sizes 24 and 36 set through DefSizeOfFont.
		login.fonts = new[] { Font(ui, "font_regular", 24), Font(ui, "font_title", 36) };

		// The register box starts inactive, as do the loader and the login text.
		RegisterUser register = Make.Child<RegisterUser>(login.gameObject, "register", false);
		register.fb_register_go = Make.Sender(register.gameObject, "Play on Facebook").gameObject;
		register.register_btn_go = Make.Sender(register.gameObject, "Play as Guest").gameObject;
		register.input_name_txt_go = Make.Label(register.gameObject, "name").gameObject;
		register.coinsBonus = Make.Label(register.gameObject, "coins_bonus", "+1000").gameObject;
		login.registerUser = register;

		Make.Wake(ui, commandGo);
	}

	// The game's sounds, which AppConfig holds (silent here).
	static readonly AudioClip[] Sounds = System.Array.ConvertAll(new[] { "baloon", "booster-selection", "button-click", "buy", "chest",
		"click-wrong-card", "cobweb", "deal-cards-one", "dragon", "dwarf", "elf", "event_action_add_cards_positive",
		"event_action_flip_cards_negative_02", "event_action_flip_cards_positive_02", "event_action_remove_cards_negative",
		"event_appear_negative_01", "event_appear_posotive_01", "goblin", "goldcard", "icebreak", "joker-use", "locationClick",
		"locationUnlock", "match-card", "missed-move", "moss-cure", "sand-clear", "task-complete", "undo", "viking", "wax-cure",
		"wildcard", "wizard", "wood-break", "wood-repair" }, name => new AudioClip { name = name });

	// The waiting overlay: a dark background under a panel that fades.
	public static WaitingManager Waiting(GameObject parent)
	{
		// It starts inactive; StoryScene builds the same overlay for its own screen.
		WaitingManager waiting = Make.Child<WaitingManager>(parent, "waiting", false);
		waiting.panel = waiting.gameObject.AddComponent<UIPanel>();
		waiting.back = Make.Sprite(waiting.gameObject, "back", "black").gameObject;
		Make.Label(waiting.gameObject, "please_wait", "Please wait...");
		return waiting;
	}

	static UIFont Font(GameObject parent, string name, int size)
	{
		UIFont font = Make.Child<UIFont>(parent, name);
		font.gameObject.AddComponent<DefSizeOfFont>().size = size;
		return font;
	}
}
