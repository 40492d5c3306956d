/*
 * Shows numbered story pictures scaled to fit the screen height. DownloadImg first looks for a
 * cached PNG in persistentDataPath. If one is found, it decodes it, scales it and raises
 * ImgDownloaded with the picture number. Otherwise it downloads a JPG from a URL built from the
 * gateway URL, "Story" and the escaped device name, unwraps it through TextureLoadManager, and
 * saves it as PNG. SaveOnDevice then calls DownloadImg again, so the event is raised only on the
 * cached path.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;

public class StoryImg : MonoBehaviour 
{
    public UITexture              ui_texture;
    private string _imageURL;
    private int _width;
    private int _height;
    private string _file_name;
    private int _img_number;
    
    public delegate void SendGameEvent(GameEventArgs gea);
    public event SendGameEvent ImgDownloaded;
    
    void Awake()
    {

    }
    
    public void DownloadImg(int img_number)
    {
        _img_number = img_number;
        string deviceName = retinaProAtlasController.realDeviceName;
        string device_name = "Story";
        // "/gateway.php" in the gateway URL is swapped for the resources path, then "/Story/" and
        // the escaped device name are appended.
        string server_url = AppConfig.Instance.GATEWAY_URL.Replace("/gateway.php", AppConfig.Instance.RESOURCES_PART_URL) + "/" + device_name + "/" + WWW.EscapeURL(deviceName) + "/";
        // Picture 3 is downloaded as story_3.jpg and cached as story_3.png.
        _file_name = "story_" + _img_number.ToString();
        _imageURL = server_url + _file_name + ".jpg";
        
        // The screen size in pixelSize units sets the scale shown while the download runs.
        _width = Mathf.FloorToInt(Screen.width * AppConfig.Instance.pixelSize);
        _height = Mathf.FloorToInt(Screen.height * AppConfig.Instance.pixelSize);
        
        string path = Application.persistentDataPath;
        string fileName = Path.Combine(path, _file_name + ".png");

        // The previous material and its texture are destroyed before they are replaced, so
        // repeated calls release them.
        if (ui_texture.material != null)
        {
            Destroy(ui_texture.material.mainTexture);
            Destroy(ui_texture.material);
        }
        ui_texture.material = new Material(Shader.Find("Unlit/Transparent Colored"));
        ui_texture.transform.localPosition = new Vector3(0f, 0f, 2f);
        ui_texture.transform.localScale = new Vector3(_width, _height, 0f);

        
        if (File.Exists(fileName))
        {
            byte[] bytes = File.ReadAllBytes(fileName);
            // The 256 by 256 size is replaced by the size of the decoded PNG.
            Texture2D texture = new Texture2D(256, 256);
            texture.LoadImage(bytes);

            ui_texture.material.mainTexture = texture;
            
            // Fits the image to the screen height. For example, a 1024 by 768 image on a
            // 1536-pixel-high screen gives a factor of 2, so the image becomes 2048 by 1536 before
            // the pixelSize multiply.
            float scale_koeff = ((float)Screen.height) / ((float)texture.height);
            ui_texture.transform.localScale = new Vector3(texture.width * scale_koeff, texture.height * scale_koeff, 1f) * AppConfig.Instance.pixelSize;
            OnImgCompleted();
        }
        else
        {
            StartCoroutine(LoadImage());
        }
    }
    
    private IEnumerator LoadImage()
    {
        // On a download error or a tiny texture, nothing is cached and ImgDownloaded is not
        // raised.
        string imageURL = _imageURL;
        if (!string.IsNullOrEmpty(_imageURL))
        {
            WWW loadingImage = null;
            try
            {
                loadingImage = new WWW(_imageURL);
            }
            catch (Exception err)
            {
                throw err;
            }
            
            if (loadingImage != null)
            {
                yield return loadingImage;
                if (loadingImage.error == null)
                {
                    TextureLoadManager textureLoadManager = TextureLoadManager.FindTextureLoadManager();
                    TextureLoadManager.TextureUnwrapper textureUnwrapper = textureLoadManager.CreateTextureUnwrapper(loadingImage);
                    yield return StartCoroutine(textureUnwrapper.WaitForUnwrapCompletion());
                    
                    if (textureUnwrapper.Texture.width > 10 && textureUnwrapper.Texture.height > 10 && imageURL == _imageURL)	// else a later page was asked for: not saved under its name
                    {
                        ui_texture.material.mainTexture = textureUnwrapper.Texture;
                        int w = ui_texture.material.mainTexture.width;
                        int h = ui_texture.material.mainTexture.height;

                        float minSide = Mathf.Min(w, h);
                        
                        // Saving leads back into DownloadImg, which finds the new file and
                        // completes the event.
                        SaveOnDevice();
                        
                    }
                }
                loadingImage.Dispose();
                loadingImage = null;
            }
        }
        yield return 0;
    }
    
    /// <summary>
    /// Encodes the current main texture as PNG under the file name that DownloadImg checks, then
    /// calls DownloadImg so the cached branch scales the image and raises ImgDownloaded.
    /// </summary>
    private void SaveOnDevice()
    {
        Texture2D screenshot = new Texture2D(_width, _height, TextureFormat.BGRA32, false);
        screenshot = ui_texture.material.mainTexture as Texture2D;
        
        byte[] pngShot = screenshot.EncodeToPNG();
        
        string path = Application.persistentDataPath;
        string fileName = Path.Combine(path, _file_name + ".png");
        File.WriteAllBytes(fileName, pngShot);
        DownloadImg(_img_number);
    }
    
    /// <summary>
    /// Raises ImgDownloaded only when a subscriber exists, passing the picture number in int_data.
    /// </summary>
    private void OnImgCompleted()
    {
        if (ImgDownloaded != null)
        {
            GameEventArgs gea   = new GameEventArgs();
            gea.int_data = _img_number;
            ImgDownloaded(gea);
        }
    }
}
