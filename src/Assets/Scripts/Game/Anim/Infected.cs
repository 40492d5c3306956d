using UnityEngine;


// Moss infecting a card; Card places it on the card's corner, uses infected_pf as the obstacle sprite and destroys
// this object when cured.
public class Infected : MonoBehaviour
{
	public UISprite infected_pf;

	void Start()
	{
		// Sized to its sprite's native pixel size.
		infected_pf.MakePixelPerfect();
	}
}
