using UnityEngine;

/// <summary>
/// Only holds values in public fields. Start and Update are empty, so it has no behaviour.
/// </summary>
public class TweenContainer : MonoBehaviour
{
	public GameObject needed_go;
	public Card needed_card;
	public Vector3 needed_position;
	public bool needed_bool;
	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
}
