/*
 * Shows the flag that matches the current UI language. Start maps language codes to the materials
 * array. A coroutine then applies the material, sizes the texture and shows it.
 */
using System.Collections.Generic;
using System.Collections;

using UnityEngine;

public class FlagButtonManager : MonoBehaviour {
	
	public UITexture flagTexture;

	public Material[] materials;

	Dictionary<string, Material> localeToMaterial;

	void Start () {
		
		localeToMaterial = new Dictionary<string, Material>();
		// Indices are fixed, so materials needs at least 11 entries in exactly this language
		// order.
		localeToMaterial.Add("en", materials[0]);
		localeToMaterial.Add("de", materials[1]);
		localeToMaterial.Add("fr", materials[2]);
		localeToMaterial.Add("pt", materials[3]);
		localeToMaterial.Add("it", materials[4]);
		localeToMaterial.Add("el", materials[5]);
		localeToMaterial.Add("es", materials[6]);
		localeToMaterial.Add("tr", materials[7]);
		localeToMaterial.Add("sv", materials[8]);
		localeToMaterial.Add("nl", materials[9]);
		localeToMaterial.Add("nb", materials[10]);
		
		StartCoroutine(InitFlag());
	}
	
	private IEnumerator InitFlag() {
		yield return new WaitForEndOfFrame();
		
		// A language code outside the 11 keys makes the dictionary lookup throw
		// KeyNotFoundException.
		flagTexture.material = localeToMaterial[TextUtil.Instance.current_language];
		flagTexture.enabled = false;
		
		// MakePixelPerfect sets the scale from the texture's pixel size. After the one-second wait
		// that scale is multiplied by 0.13*dialogsMulty, and the texture stays hidden until then.
		flagTexture.MakePixelPerfect();
		
		Vector3 _s = flagTexture.transform.localScale;
		
		yield return new WaitForSeconds(1);
		
		flagTexture.transform.localScale = _s*0.13f*AppConfig.Instance.dialogsMulty;
		
		flagTexture.enabled = true;
		
	}
	
}
