using UnityEngine;

public class ScreenshotUtils : MonoBehaviour
{
	// Public variables
	public static Texture2D LastScreenshot;

	// Public static functions
	public static void CaptureScreenshot(string filename)
	{
		// Create a texture the size of the screen, RGB24 format
		int width = Screen.width;
		int height = Screen.height;
        Texture2D tex = new Texture2D(width, height, TextureFormat.RGB24, false);

        // Reads from the currently active render target.
        tex.ReadPixels(new Rect(0f, 0f, width, height), 0, 0);
        tex.Apply();

        // Destroy the previous texture so only the latest capture stays in memory.
        if (LastScreenshot != null)
        {
            Destroy(LastScreenshot);
            LastScreenshot = null;
        }
        LastScreenshot = tex;
        System.IO.File.WriteAllBytes(System.IO.Path.Combine(Application.persistentDataPath, filename), tex.EncodeToPNG());
	}
}
