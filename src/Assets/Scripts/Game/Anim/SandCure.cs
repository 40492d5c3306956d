using UnityEngine;
using System.Collections.Generic;


// The whirlwind that grows over the table when sand is cured (TableWithCards.CureSand scales it up, then
// OnFinishedCureSand hands sand_cards to a SandCureAnim and destroys it); it spins while it lives.
public class SandCure : MonoBehaviour
{
	public UISprite sand_cure_pf;

	[HideInInspector]
	public List<Card> sand_cards = new List<Card>();

	private float angle;

	void Start()
	{
		sand_cure_pf.MakePixelPerfect();
	}

	void Update()
	{
		// One full turn per second, clockwise; the angle keeps growing while the whirlwind lives.
		angle -= 360f * Time.deltaTime;
		sand_cure_pf.transform.localRotation = Quaternion.Euler(0f, 0f, angle);
	}
}
