/*
 * Drives the pause popup in a game scene. Start fills the title and description from TextUtil and
 * sends both the close and resume buttons to CloseMe. ShowIE slides the panel in from the right,
 * and CloseMe hides it and resumes the level through LevelModel.
 */
using UnityEngine;
using System.Collections;

public class PauseGame : MonoBehaviour
{

    public GameObject pop_ups_controller_go;
    public GameObject label_txt;
    public GameObject close_btn;
    public GameObject resume_btn;
    public GameObject description_txt_go;



    private PopUpsControllerGame _pop_ups_controller;
    void Start()
    {
        _pop_ups_controller = pop_ups_controller_go.GetComponent<PopUpsControllerGame>();
        UILabel Label;

        Label = label_txt.GetComponent<UILabel>();
        Label.text = TextUtil.Instance.GetText("label_pause");

        Label = description_txt_go.GetComponent<UILabel>();
        Label.text = TextUtil.Instance.GetText("info_pause");
        

        ClickSender btn = close_btn.GetComponent<ClickSender>();
        btn.MouseClick += CloseMe;

        btn = resume_btn.GetComponent<ClickSender>();

        btn.SetLabel(TextUtil.Instance.GetText("btn_resume"));
        btn.MouseClick += CloseMe;
    }

    void Show()
    {
        StartCoroutine(ShowIE());
    }

    IEnumerator ShowIE()
    {
        // The panel starts half a screen width to the right, in pixelSize units, and a frame later
        // tweens to the centre at z -10 over 0.3 s.
        transform.localPosition = new Vector3(Screen.width * 0.5f * AppConfig.Instance.pixelSize, 0f, -10f);
        yield return new WaitForEndOfFrame();

        Hashtable settings = new Hashtable();
        settings.Add("position", new Vector3(0f, 0f, -10f));
        settings.Add("islocal", true);
        settings.Add("time", 0.3f);
        settings.Add("easetype", iTween.EaseType.linear);
        iTween.MoveTo(gameObject, settings);
    }

    void CloseMe(ClickSenderEvent cse = null)
    {

        // Audio_Source is a Unity object, so this checks that it exists before playing the click.
        if (_pop_ups_controller.Audio_Source)
        {
            _pop_ups_controller.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("button-click"));
        }

        NGUITools.SetActive(gameObject, false);

        LevelModel.Instance.PauseLevel(false);
    }

}
