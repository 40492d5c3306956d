using UnityEngine;


// Wax seal on a card. Card uses wax_pf as the obstacle sprite (a direct child of this object: Card.SetDepth finds
// this component from its parent) and puts the circle and the decor above the face.
public class Wax : MonoBehaviour
{
	/// <summary>
	/// Must stay a direct child of this object, since the Wax is found from its parent.
	/// </summary>
	public UISprite wax_pf;
	public UISprite wax_circle;
	public UISprite wax_decor_t;
	public UISprite wax_decor_b;
	public UISprite wax_decor_l;
	public UISprite wax_decor_r;

	void Start()
	{
		// wax_pf keeps its own size; only the circle and the decor are made pixel perfect.
		wax_circle.MakePixelPerfect();
		wax_decor_t.MakePixelPerfect();
		wax_decor_b.MakePixelPerfect();
		wax_decor_l.MakePixelPerfect();
		wax_decor_r.MakePixelPerfect();
	}
}
