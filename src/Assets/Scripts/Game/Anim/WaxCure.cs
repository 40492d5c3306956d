using UnityEngine;


// The wax-cure mark on a card that cures a waxed card when played; Card keeps wax_cure_pf as its _cure sprite.
public class WaxCure : MonoBehaviour
{
	public UISprite wax_cure_pf;

	void Start()
	{
		// Sized to its sprite's native pixel size.
		wax_cure_pf.MakePixelPerfect();
	}
}
