/*
 * Builds a tutorial tip box with three labels and an optional cash or coin icon. DressMe writes
 * the labels, stretches the background to fit the third label, and places the box at the given
 * position with z set to -35. Start applies the stored labels again at the current position.
 */
using UnityEngine;

public class TipPrice : MonoBehaviour 
{
    public GameObject           label_1_go;
    public GameObject           label_2_go;
    public GameObject           label_3_go;
    public GameObject           bg_go;

    public GameObject           cash_icon_go;
    public GameObject           coin_icon_go;

    private string              _label_1;
    private string              _label_2;
    private string              _label_3;

    void Start () 
    {
        DressMe(_label_1, _label_2, _label_3, this.gameObject.transform.localPosition);
    }
    
    public void DressMe(string label_1, string label_2, string label_3, Vector3 position) {
        _label_1 = label_1;
        _label_2 = label_2;
        _label_3 = label_3;
        UILabel dla = label_1_go.GetComponent<UILabel>();
        dla.text = _label_1;
        dla = label_2_go.GetComponent<UILabel>();
        dla.text = _label_2;
        dla = label_3_go.GetComponent<UILabel>();
        dla.text = _label_3;
        Vector3 scale = bg_go.transform.localScale;
        // For example, a third label with relativeSize.y 2 and scale.y 20 gives a background
        // height of 2 × 20 + 34 = 74.
        scale.y = (dla.relativeSize.y * label_3_go.transform.localScale.y + 34f);
        bg_go.transform.localScale = scale;
        position.z = -35f;
        this.gameObject.transform.localPosition = position;
    }
    /// <summary>
    /// Both icons are hidden first; any value other than "cash" or "coin" leaves them hidden.
    /// </summary>
    public void ShowIcon(string icon_type = "none") {
        NGUITools.SetActive(cash_icon_go, false);
        NGUITools.SetActive(coin_icon_go, false);
        if (icon_type == "cash")
        {
            NGUITools.SetActive(cash_icon_go, true);
        }
        else if(icon_type == "coin")
        {
            NGUITools.SetActive(coin_icon_go, true);
        }
    }
}
