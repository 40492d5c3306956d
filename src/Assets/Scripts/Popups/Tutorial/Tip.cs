/*
 * Puts text on a tip, widens its background to fit that text, and moves the tip to a given local
 * position.
 */
using UnityEngine;

public class Tip : MonoBehaviour 
{
    public GameObject           label_go;
    public GameObject           bg_go;

    private string              _label_1;

    void Start () 
    {
        // Repeats any earlier DressMe text at the current position; with no earlier call, the text
        // is null.
        DressMe(_label_1, this.gameObject.transform.localPosition);
    }
    
    public void DressMe(string label_1, Vector3 position) {
        _label_1 = label_1;
        UILabel dla = label_go.GetComponent<UILabel>();
        dla.text = _label_1;
        Vector3 scale = bg_go.transform.localScale;
        // For example, a label 100 wide at x scale 2 gives a background 220 wide.
        scale.x = (dla.relativeSize.x * label_go.transform.localScale.x + 20f);
        bg_go.transform.localScale = scale;
        this.gameObject.transform.localPosition = position;
    }
}
