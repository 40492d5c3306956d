/*
 * Shows a user picture on a UITexture. Assigning the URL it already has does nothing. A null or
 * empty URL loads the default avatar for the current resolution suffix and raises onLoaded at
 * once. Any other URL starts a download unless it ends in "gif". A finished download is applied
 * only if the URL has not changed meanwhile and the image is larger than 10 pixels on each side;
 * it is cropped to a square through mainTextureScale, then onLoaded is raised. Coroutines stop
 * when the object is destroyed.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class Avatar : MonoBehaviour {
    public UITexture        ui_texture;

    private string          _imageURL   = string.Empty;

    public delegate void OnLoadedDelegate();
    public event OnLoadedDelegate onLoaded;

    private void OnDestroy() {
        StopAllCoroutines();
    }

    public string imageURL {
        get {
            return _imageURL;
        }
        set {
            if (_imageURL == value) {
                return;
            }
            _imageURL = value;

            if (string.IsNullOrEmpty(_imageURL)) {
                string res  = AppConfig.Instance.resolution_suffix;
                Texture2D tex_def = (Texture2D)Resources.Load("Textures/default-avatar" + res, typeof(Texture2D));
                if (tex_def != null) {
                    ui_texture.material.mainTexture = tex_def;
                    ui_texture.material.mainTextureScale = new Vector2(1,1);
                }
                if (onLoaded != null) {
                    onLoaded();
                }
            } else {
                // "photo.gif" is skipped, keeping the old texture and raising no onLoaded; the
                // comparison is case-sensitive, so "photo.GIF" still loads.
                string[] parts  = _imageURL.Split('.');
                if (parts.Length > 0 && parts[parts.Length - 1] != "gif") {
                    StartCoroutine(LoadImage());
                }
                
            }
        }
    }
    private IEnumerator LoadImage() {
        if (!string.IsNullOrEmpty(_imageURL)) {
            // The URL is captured before the download, so a download that is overtaken by a newer
            // URL is discarded.
            string url = _imageURL;
            WWW loadingImage = null;
            try {
                loadingImage = new WWW(_imageURL);
            } catch (Exception err) {
                throw err;
            }

            if (loadingImage != null) {
                yield return loadingImage;
                if (loadingImage.error == null) {
                    TextureLoadManager textureLoadManager = TextureLoadManager.FindTextureLoadManager();
                    TextureLoadManager.TextureUnwrapper textureUnwrapper = textureLoadManager.CreateTextureUnwrapper(
                        loadingImage);
                    yield return StartCoroutine(textureUnwrapper.WaitForUnwrapCompletion());
                    if (url == _imageURL && textureUnwrapper.Texture.width > 10 && textureUnwrapper.Texture.height > 10) {
                        ui_texture.material.mainTexture = textureUnwrapper.Texture;
                        int w = ui_texture.material.mainTexture.width;
                        int h = ui_texture.material.mainTexture.height;

                        float minSide = Mathf.Min(w, h);
                        // For example, 200 by 100 gives a minSide of 100 and a scale of (0.5, 1),
                        // showing half the width; 100 by 200 gives (1, 0.5).
                        if (h == minSide) {
                            ui_texture.material.mainTextureScale = new Vector2(minSide / w, 1);
                        } else {
                            ui_texture.material.mainTextureScale = new Vector2(1, minSide / h);
                        }
                        if (onLoaded != null) {
                            onLoaded();
                        }
                    }
                }
                // The request is disposed whether it failed, was discarded, or was applied.
                loadingImage.Dispose();
                loadingImage = null;
            }
        }
        yield return 0;
    }
}
