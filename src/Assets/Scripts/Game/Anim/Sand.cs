using UnityEngine;


// Sand covering a card; Card uses sand_pf as the obstacle sprite and destroys this object when cured.
public class Sand : MonoBehaviour
{
	public UISprite sand_pf;

	void Start()
	{
		// Sized to its sprite's native pixel size.
		sand_pf.MakePixelPerfect();
	}
}
