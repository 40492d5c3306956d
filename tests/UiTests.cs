using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class UiTests : GameTest
{
	/// <summary>
	/// Creates a new object with the given component, parenting it first when a parent is given, so
	/// labels become children of the widget that holds them.
	/// </summary>
	static T Widget<T>(string name, GameObject parent = null) where T : Component
	{
		GameObject go = new GameObject(name);
		if (parent != null)
			go.transform.parent = parent.transform;
		return go.AddComponent<T>();
	}

	[Fact]
	public void AButtonIsClickedOrHeld()
	{
		Play.Fresh();
		GameObject ui = Make.Root("ui");
		ClickSender button = Make.Sender(ui, "buy");
		button.id_int = 3;
		button.click_sender_event.id = "extra_cards";
		Make.Wake(ui);
		Engine.Step(0.1f);
		List<string> heard = new List<string>();
		// Handlers are attached only after the wake and first step, so the list records only
		// events from the calls below.
		button.MouseClick += cse => heard.Add("click " + cse.id + " " + cse.id_int + " " + cse.clicked_game_object.name);
		button.MouseHold += cse => heard.Add("hold " + cse.id + (cse.action == "up" ? " up" : ""));

		UICamera.Click(button.gameObject);
		UICamera.Press(button.gameObject, true);
		// 25 steps of 1/30 s hold the press for about 0.83 s before release, long enough for the
		// hold event to fire.
		for (int i = 0; i < 25; i++)
			Engine.Step(1f / 30f);
		UICamera.Press(button.gameObject, false);

		// The click comes first, then the hold with no action suffix, then a second hold whose
		// action is "up" after release.
		Assert.Equal(new[] { "click extra_cards 3 buy", "hold extra_cards", "hold extra_cards up" }, heard);
	}

	[Fact]
	public void ATooltipShowsItsTextsAndItsCurrency()
	{
		Play.Fresh();
		GameObject button = new GameObject("wizard");
		button.transform.localPosition = new Vector3(100f, 20f, 0f);
		TipPrice tip = Widget<TipPrice>("tooltip");
		tip.label_1_go = Widget<UILabel>("title", tip.gameObject).gameObject;
		tip.label_2_go = Widget<UILabel>("price", tip.gameObject).gameObject;
		tip.label_3_go = Widget<UILabel>("description", tip.gameObject).gameObject;
		tip.bg_go = new GameObject("bg");
		tip.cash_icon_go = new GameObject("cash");
		tip.coin_icon_go = new GameObject("coin");
		TooltipManager tooltip = tip.gameObject.AddComponent<TooltipManager>();

		// The arguments give the title, the currency "coins", the price, the description and two
		// floats; the asserts expect the coin icon on, the cash icon off and the tooltip placed
		// above the button.
		tooltip.Init(button.transform, "Wizard", "coins", "12", "Changes the open card", 0f, 60f);

		Assert.Equal("Wizard", tip.label_1_go.GetComponent<UILabel>().text);
		Assert.Equal("12", tip.label_2_go.GetComponent<UILabel>().text);
		Assert.Equal("Changes the open card", tip.label_3_go.GetComponent<UILabel>().text);
		Assert.True(tip.coin_icon_go.activeSelf);
		Assert.False(tip.cash_icon_go.activeSelf);
		Assert.True(tip.transform.localPosition.y > button.transform.localPosition.y);

		// Calling ShowIcon afterwards turns the coin icon off again.
		tip.ShowIcon();
		Assert.False(tip.coin_icon_go.activeSelf);
	}

	[Fact]
	public void ATipFitsItsBackgroundToItsText()
	{
		Play.Fresh();
		Tip tip = Widget<Tip>("tip");
		tip.label_go = Widget<UILabel>("label", tip.gameObject).gameObject;
		tip.bg_go = new GameObject("bg");
		tip.DressMe("a short text", new Vector3(5f, 6f, 0f));
		// The background width is taken after the short text so the longer text can be shown to
		// widen it.
		float shortWidth = tip.bg_go.transform.localScale.x;
		tip.DressMe("a much longer text than that", new Vector3(5f, 6f, 0f));

		Assert.Equal("a much longer text than that", tip.label_go.GetComponent<UILabel>().text);
		Assert.True(tip.bg_go.transform.localScale.x > shortWidth);
		Assert.Equal(new Vector3(5f, 6f, 0f), tip.transform.localPosition);
	}

	[Fact]
	public void TextsComeInTheCurrentLanguage()
	{
		// The {0} placeholder takes the extra argument, and a key that is absent from the table
		// comes back unchanged.
		TextUtil.Instance.lang = new Dictionary<string, string> { { "text_unlock", "Unlocks at level {0}" }, { "btn_quit", "Quit" } };
		Assert.Equal("Unlocks at level 12", TextUtil.Instance.GetText("text_unlock", "12"));
		Assert.Equal("Quit", TextUtil.Instance.GetText("btn_quit"));
		Assert.Equal("btn_missing", TextUtil.Instance.GetText("btn_missing"));
	}

	[Fact]
	public void TheTurnOffButtonsDoTheirWork()
	{
		Play.Fresh();
		TextUtil.Instance.lang = new Dictionary<string, string> { { "btn_quit", "Quit" } };
		// These values are set before the buttons exist so the email composer can pick them up.
		AppConfig.Instance.SUPPORT_EMAIL = "help@solitaire.test";
		PlayerModel.Instance.player.user_id = "u7";
		PlayerModel.Instance.player.username = "Ann";
		QuitButtonManager quit = Widget<QuitButtonManager>("quit");
		quit.label = Widget<UILabel>("label", quit.gameObject);
		RateButtonManager rate = Widget<RateButtonManager>("rate");
		rate.label = Widget<UILabel>("label", rate.gameObject);
		ContactUsButtonManager contact = Widget<ContactUsButtonManager>("contact");
		contact.label = Widget<UILabel>("label", contact.gameObject);
		Engine.Step(0.1f);
		Assert.Equal("Quit", quit.label.text);

		UICamera.Click(rate.gameObject);
		// lastDialog holds the last platform call: its name first, then its arguments, such as
		// recipient and body.
		Assert.Equal("askForReviewNow", EtceteraAndroid.lastDialog[0]);
		UICamera.Click(contact.gameObject);
		Assert.Equal(new[] { "showEmailComposer", "help@solitaire.test" }, new[] { EtceteraAndroid.lastDialog[0], EtceteraAndroid.lastDialog[1] });
		Assert.Contains("Ann (u7)", EtceteraAndroid.lastDialog[2]);
		// The quit flag is checked as false first, so its change can only come from the quit
		// click.
		Assert.False(Engine.quitRequested);
		UICamera.Click(quit.gameObject);
		Assert.True(Engine.quitRequested);
	}
}
