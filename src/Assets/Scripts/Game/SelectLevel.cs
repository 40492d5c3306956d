/*
 * A level button that raises MouseClick with its level_id when clicked and does nothing without a
 * subscriber. SetDepth reserves four depths; for example, 5 gives min 5 and max 8.
 */
using UnityEngine;

public class SelectLevel : MonoBehaviour
{
    public GameObject label_go;
    public int min_depth;
    public int max_depth;
    public int level_id;
    public UILabel   ui_label;

	public delegate void SendClick(int level_id);
	public event SendClick MouseClick;
    
	void Awake()
    {
		UILabel label = label_go.GetComponent<UILabel>();
	}
	
	// Use this for initialization
	void Start ()
    {
	
	}
	
    // Update is called once per frame
    void Update ()
    {
        
	}
    
	void OnClick()
    {
		if(MouseClick!=null)
		{
			MouseClick(this.level_id);
			return; 
		}
	}
    
    public void SetDepth(int my_depth)
    {
        
        this.min_depth = my_depth;
        this.max_depth = this.min_depth+3;
        
    }
    
}
