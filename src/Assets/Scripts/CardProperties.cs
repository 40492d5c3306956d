/*
 * Serializable record of one card's state: iks, igrek, rot, face_up, depth, childs_ids and flags.
 * Wax, infected, sand and ice each have mode and cure flags plus a child id list; cobweb and wood
 * have only a mode flag.
 */
using System;
using System.Collections.Generic;

[System.Serializable]
public class CardProperties
{
	public float iks;
	public float igrek;
	public float rot;
	public bool face_up;
	public bool activated;
	public List<int> childs_ids;
	public int depth;
	public bool goal;

	public bool wax_mode;
	public bool wax_cure;
	public List<int> wax_childrens = new List<int>();

	public bool infected_mode;
	public bool infected_cure;
	public List<int> infected_childrens = new List<int>();

	public bool sand_mode;
	public bool sand_cure;
	public List<int> sand_childrens = new List<int>();

	public bool ice_mode;
	public bool ice_cure;
	public List<int> ice_childrens = new List<int>();

	public bool cobweb_mode;

	public bool wood_mode;

	public bool wild_card;
}
