/*
 * Unity component exposing four GameObject references in the Inspector, with no logic.
 */
using UnityEngine;

public class RegisterUser : MonoBehaviour {
	public GameObject fb_register_go;
	public GameObject input_name_txt_go;
	public GameObject register_btn_go;
	
	public GameObject coinsBonus;
}
