/*
 * Saves the screen as a PNG on request. Update or an outside caller only raises a flag, and the
 * capture happens in OnPostRender after the camera has finished drawing, so the finished frame is
 * what gets read.
 */
using System.IO;
using Cat.Localization;
using UnityEngine;

public class HiResScreenShots : MonoBehaviour
{
    int currentImageNumber = 0;
    bool grabScreen = false;
    public string SaveFolder;
    public bool isScreenshotMode = false;
    
    
    public void GrabScreenshot()
    {
        grabScreen = true;
    }
    
    void Update()
    {
        if(GConfig.I.enableScreenshotKeys && Game.I.GameIsStarted() &&
                StaticInput.InputDown(GameInput.takeScreenshot, false))
        {
            GrabScreenshot();
        }
    }

    /// <summary>
    /// The flag is cleared first so that one request writes one file.
    /// </summary>
    void OnPostRender() 
    {
        if(grabScreen) 
        {
            grabScreen = false;
            // According to manual:
            // ReadPixels looks at the active RenderTexture.
            Texture2D image = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
            try
            {
                image.ReadPixels( new Rect(0, 0, Screen.width, Screen.height), 0, 0);
                byte[] bytes = image.EncodeToPNG(); 
            
                Directory.CreateDirectory(SaveFolder);
                // SaveFolder is joined without a separator, so it needs a trailing slash. The
                // counter keeps names distinct when two captures happen in the same second.
                File.WriteAllBytes(SaveFolder + "screenshot_" + System.DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss") +" " + currentImageNumber.ToString() + ".png", bytes);
                currentImageNumber++;
            }
            finally
            {
                // Runs even if reading or writing throws, so the texture is freed; in that case
                // the logs and message below are skipped.
                DestroyImmediate(image);
            }
            Debug.Log("Saving screenshot for "+Screen.width.ToString()+"x"+Screen.height.ToString());
            Debug.Log("Saved screenshot at... " + SaveFolder);
            if (Game.I != null)
            {
                string msg = LocalizationEngine.GetText("msg_screen_captured");
                ShortMessageGUI.AddMessage(msg, "screenshot");
                Game.I.statisticsHandler.Increment(StatisticType.N_SCREENSHOTS);
            }
        }
    }
}
