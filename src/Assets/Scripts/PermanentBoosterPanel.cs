/*
 * Shows a permanent booster offer and buys it over AMF. DressMe slides the panel in, looks the
 * booster up by name in AppModel's item library, and fills in the icon, texts and price. The buy
 * button appears only when the item's quantity is zero or less. Buy checks cash locally and sends
 * a purchase request through a RemoteManager that is configured on first use; the success or fail
 * handler then closes the panel. CloseMe, OnSuccess and OnFail each remove the close and buy
 * handlers that DressMe added.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Amf;

public class PermanentBoosterPanel : MonoBehaviour
{
    public GameObject pop_ups_controller;

    public GameObject label_txt;
    public GameObject close_btn;
    public GameObject play_btn;

    public GameObject name;
    public GameObject description;
    public GameObject price;

    public UISprite booster_icon;

    private PopUpsController _pop_ups_controller;

    private RemoteManager _remote_manager;
    private ItemVO _selected_booster;



    private IEnumerator ShowIE()
    {
        // The panel slides in from half a screen width to the right and a frame later tweens to
        // the centre at z -20 over 0.2 s.
        transform.localPosition = new Vector3(Screen.width * 0.5f * AppConfig.Instance.pixelSize, 0f, -20f);
        yield return new WaitForEndOfFrame();

        Hashtable settings = new Hashtable();
        settings.Add("position", new Vector3(0f, 0f, -20f));
        settings.Add("islocal", true);
        settings.Add("time", 0.2f);
        settings.Add("easetype", iTween.EaseType.linear);
        iTween.MoveTo(gameObject, settings);
    }

    public void DressMe(string booster_name)
    {

        StartCoroutine(ShowIE());


        _pop_ups_controller = pop_ups_controller.GetComponent<PopUpsController>();

        // Kept for Buy and OnSuccess, which read its name, quantity and price.
        _selected_booster = AppModel.Instance.items_library[booster_name];

        UILabel _Label;

        _Label = label_txt.GetComponent<UILabel>();
        _Label.text = TextUtil.Instance.GetText("label_permanent");

        ClickSender btn = close_btn.GetComponent<ClickSender>();
        btn.MouseClick += CloseMe;

        // booster_name keys the icon sprite and both text lookups, as permanent_booster_<name>,
        // powerup_<name> and info_<name>.
        booster_icon.spriteName = "permanent_booster_" + booster_name;

        // A positive quantity means no buy button is offered.
        if (_selected_booster.quantity > 0)
        {
            NGUITools.SetActive(play_btn, false);
        }
        else
        {
            NGUITools.SetActive(play_btn, true);
            btn = play_btn.GetComponent<ClickSender>();

            btn.SetLabel(TextUtil.Instance.GetText("btn_buyNow"));
            btn.MouseClick -= Buy; // dressed again while open (a new level offers its boosters): one purchase a click
            btn.MouseClick += Buy;
        }

        _Label = name.GetComponent<UILabel>();
        _Label.text = TextUtil.Instance.GetText("powerup_" + booster_name);

        _Label = description.GetComponent<UILabel>();
        _Label.text = TextUtil.Instance.GetText("info_" + booster_name);

        _Label = price.GetComponent<UILabel>();
        // Concatenating with an empty string turns the numeric price into text.
        _Label.text = "" + _selected_booster.price;
    }

    void CloseMe(ClickSenderEvent cse)
    {

        if (_pop_ups_controller.Audio_Source)
        {
            _pop_ups_controller.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("button-click"));
        }

        NGUITools.SetActive(gameObject, false);

        ClickSender btn = close_btn.GetComponent<ClickSender>();
        btn.MouseClick -= CloseMe;

        btn = play_btn.GetComponent<ClickSender>();
        btn.MouseClick -= Buy;
    }

    void Buy(ClickSenderEvent cse)
    {
        // For example, cash 500 and price 300 sends the request, while cash 200 opens the cash
        // panel instead.
        if (PlayerModel.Instance.player.cash >= _selected_booster.price)
        {
            ShowWaiting();

            // The RemoteManager on this object gets its AMF headers and gateway URL once, then is
            // reused for later purchases.
            if (_remote_manager == null)
            {
                _remote_manager = gameObject.GetComponent<RemoteManager>();
                _remote_manager.AddHeader("Content-Type", "application/x-amf");
                _remote_manager.AddHeader("Accept-Encoding", "gzip,deflate,sdch");
                _remote_manager.url = AppConfig.Instance.GATEWAY_URL;
            }

            Amf3Array myMessage = new Amf3Array();
            Amf3Array element = new Amf3Array();

            _selected_booster.quantity = 1;

            // The payload is a dense array holding one associative array that maps the booster
            // name to quantity 1.
            element.AssociativeArray.Add(_selected_booster.name, _selected_booster.quantity);
            myMessage.DenseArray.Add(element);

            AMFRequest request = new AMFRequest(AppConfig.Instance.STORE_SERVICE, AppConfig.Instance.PURCHASE_ITEMS_METHOD, myMessage);
            request.successHandler += OnSuccess;
            request.failHandler += OnFail;
            _remote_manager.Call(request);
        }
        else
        {
            _pop_ups_controller.ShowAdditionalPanel("cash");
            if (_pop_ups_controller.Audio_Source)
            {
                _pop_ups_controller.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("button-click"));
            }
        }

    }

    void OnSuccess(object data)
    {
        if (_pop_ups_controller.Audio_Source)
        {
            _pop_ups_controller.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("buy"));
        }

        object response = null;
        if (data != null)
        {
            response = ((AMFResponse)data).body.Content;
        }

        // Cash is deducted locally only after the server reports success, and then both models
        // announce the change.
        PlayerModel.Instance.player.cash -= _selected_booster.price;
        PlayerModel.Instance.Updated();
        _pop_ups_controller.waiting.FadeOutNoBack(0.04f, 0f);
        AppModel.Instance.Updated();

        AppModel.Instance.SendStats_post_helper_perm(_selected_booster.name);


        NGUITools.SetActive(gameObject, false);

        ClickSender btn = close_btn.GetComponent<ClickSender>();
        btn.MouseClick -= CloseMe;

        btn = play_btn.GetComponent<ClickSender>();
        btn.MouseClick -= Buy;
    }

    void OnFail(object data)
    {
        NGUITools.SetActive(gameObject, false);
        ClickSender btn = close_btn.GetComponent<ClickSender>();
        btn.MouseClick -= CloseMe;

        btn = play_btn.GetComponent<ClickSender>();
        btn.MouseClick -= Buy;

        // Failure is reported through AppConfig's popups controller rather than the one cached in
        // DressMe.
        AppConfig.Instance.popupsController.ShowPanel("connection_problem");
    }

    void ShowWaiting()
    {
        // Covers the panel while the request is pending; OnSuccess fades it out.
        _pop_ups_controller.waiting.FadeInNoBack();
    }
}
