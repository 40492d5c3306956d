/*
 * Once a frame has ended after Start, sets every listed sprite to its native pixel size and then
 * shrinks it to 70 percent.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GiftGiveTab : MonoBehaviour {
    public UISprite[] sprites;

    private void Start() {
        StartCoroutine(Init());
    }
    private IEnumerator Init() {
        yield return new WaitForEndOfFrame();
        for (int i = 0; i < sprites.Length; i++) {
            sprites[i].MakePixelPerfect();
            sprites[i].transform.localScale *= 0.7f;
        }
    }
}
