/*
 * Captures the screen and opens Android's share chooser with an image plus text, or with text
 * alone, through AndroidJavaClass and AndroidJavaObject calls. The API level parsed in Awake picks
 * one of two capture paths. Below 24, ScreenCapture writes a file that is shared by file URI.
 * Otherwise, pixels are read into a Texture2D, inserted into the media store, and the returned
 * content URI is shared. Both paths hide the CanvasGroups of cutObjects for the captured frame,
 * show Cuting, hold isProcessing, and wait for focus to come back before calling OnShareFinish. In
 * the editor the Android calls are skipped and the callback still fires.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class ShareNative : MonoBehaviour
{
    public delegate void ShareFinish();

    /// <summary>
    /// Shown for the whole capture and share run; Awake hides it at startup.
    /// </summary>
    public GameObject Cuting;
    /// <summary>
    /// Invoked once at the end of each share coroutine, including in the editor.
    /// </summary>
    public ShareFinish OnShareFinish;
    /// <summary>
    /// Only entries with a CanvasGroup are hidden; null entries are skipped.
    /// </summary>
    public List<GameObject> cutObjects = new List<GameObject>();

    /// <summary>
    /// Set for the length of each share coroutine; ShareScreenshot drops calls while it is true.
    /// </summary>
    bool isProcessing;
    /// <summary>
    /// Mirrors OnApplicationFocus; the screenshot paths wait for it to turn true after the chooser
    /// opens.
    /// </summary>
    bool isFocus;
    private static string default_sharetext;
    private string sharetext;
    /// <summary>
    /// Android API level, or 0 when the OS string has no level.
    /// </summary>
    private int aos_api;

    void Awake()
    {
        if (Cuting != null)
        {
            Cuting.SetActive(false);
        }

        default_sharetext = "https://play.google.com/store/apps/details?id=" + Application.identifier;
        string operatingSystem = SystemInfo.operatingSystem.ToUpper();
        // The upper-cased OS string is split on "API-". For a string containing "API-29", the
        // second piece starts with "29" and parses to 29. Without the marker there is no second
        // piece and the level stays 0.
        string[] versionString = operatingSystem.Split(new string[] { "API-" }, System.StringSplitOptions.RemoveEmptyEntries);
        if (versionString.Length < 2)
        {
            this.aos_api = 0;
        }
        else
        {
            string temp = versionString[1].Substring(0, 2);
            this.aos_api = int.Parse(temp);
        }
    }

    /// <summary>
    /// Parameterless entry point for a UI button; uses the default text.
    /// </summary>
    public void ShareBtnPress()
    {
        ShareScreenshot();
    }

    public void ShareScreenshot(string text = null)
    {
        // A share already in progress causes the call to be dropped, text and all.
        if (this.isProcessing == true)
        {
            return;
        }
        // Null, empty or whitespace-only text falls back to the default.
        if (text != null && text.Trim().Length > 0)
        {
            this.sharetext = text;
        }
        else
        {
            this.sharetext = ShareNative.default_sharetext;
        }

        // An unknown level of 0 also takes the file-URI path.
        if (this.aos_api < 24)
        {
            StartCoroutine(TakeScreenshotAndroid1());
        }
        else
        {
           StartCoroutine(TakeScreenshotAndroid2());
        }
    }

    public void ShareText(string text = null)
    {
        // Here only null falls back; an empty string is shared as is.
        if (text != null)
        {
            this.sharetext = text;
        }
        else
        {
            this.sharetext = ShareNative.default_sharetext;
        }

        StartCoroutine(IShareText());
    }

    IEnumerator IShareText()
    {
        this.isProcessing = true;
        if (!Application.isEditor)
        {
            // Builds an ACTION_SEND intent of type text/plain, wraps it in a chooser titled "Share
            // To" and starts it from the current activity, then waits 1 s of unscaled time before
            // clearing isProcessing.
            AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
            AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
            intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
            intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), this.sharetext);
            intentObject.Call<AndroidJavaObject>("setType", "text/plain");
            AndroidJavaObject chooser = intentClass.CallStatic<AndroidJavaObject>("createChooser", intentObject, "Share To");
            currentActivity.Call("startActivity", chooser);
            yield return new WaitForSecondsRealtime(1);
        }
        this.isProcessing = false;
        if (this.OnShareFinish != null)
        {
            this.OnShareFinish();
        }
    }

    IEnumerator TakeScreenshotAndroid1()
    {
        this.isProcessing = true;
        if (this.Cuting != null)
        {
            this.Cuting.SetActive(true);
        }
        
        // Alpha 0 hides these objects from the captured frame; they are restored right after the
        // capture call.
        for (int i = 0; i < cutObjects.Count; i++)
        {
            if (cutObjects[i] != null)
            {
                var ca = cutObjects[i].GetComponent<CanvasGroup>();
                if (ca)
                {
                    ca.alpha = 0f;
                }
            }
        }
        // Waiting for the end of the frame lets rendering finish before the capture.
        yield return new WaitForEndOfFrame();
        // A supersize of 2 writes the image at twice the screen resolution. The relative name is
        // expected to land in persistentDataPath, which is where destination points.
        ScreenCapture.CaptureScreenshot("screenshot.png", 2);
        var destination = System.IO.Path.Combine(Application.persistentDataPath, "screenshot.png");

        for (int i = 0; i < cutObjects.Count; i++)
        {
            if (cutObjects[i] != null)
            {
                var ca = cutObjects[i].GetComponent<CanvasGroup>();
                if (ca)
                {
                    ca.alpha = 1f;
                }
            }
        }

        // The capture is written after the current frame, so the intent is built only after a 0.3
        // s unscaled wait.
        yield return new WaitForSecondsRealtime(0.3f);
        if (!Application.isEditor)
        {
            AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
            AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
            intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
            AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");
            AndroidJavaObject uriObject = uriClass.CallStatic<AndroidJavaObject>("parse", "file://" + destination);
            intentObject.Call<AndroidJavaObject>("setType", "image/*");
            intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_STREAM"), uriObject);
            intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), this.sharetext);
            AndroidJavaObject chooser = intentClass.CallStatic<AndroidJavaObject>("createChooser", intentObject, "Share To");
            currentActivity.Call("startActivity", chooser);
            // Opening the chooser takes focus away. The 1 s wait lets that loss register first;
            // otherwise WaitUntil could pass at once on the old true value.
            yield return new WaitForSecondsRealtime(1);
            yield return new WaitUntil(() => this.isFocus);
        }
        if (this.Cuting != null)
        {
            this.Cuting.SetActive(false);
        }
        this.isProcessing = false;
        if (this.OnShareFinish != null)
        {
            this.OnShareFinish();
        }
    }

    IEnumerator TakeScreenshotAndroid2()
    {
        this.isProcessing = true;
        if (this.Cuting != null)
        {
            this.Cuting.SetActive(true);
        }

        for (int i = 0; i < cutObjects.Count; i++)
        {
            if (cutObjects[i] != null)
            {
                var ca = cutObjects[i].GetComponent<CanvasGroup>();
                if (ca)
                {
                    ca.alpha = 0f;
                }
            }
        }

        yield return new WaitForEndOfFrame();
        // Reads the full screen into an RGB24 texture with no alpha and saves it as PNG under
        // persistentDataPath.
        int wid = Screen.width;
        int hei = Screen.height;
        Texture2D tex = new Texture2D(wid, hei, TextureFormat.RGB24, false);
        tex.ReadPixels(new Rect(0, 0, wid, hei), 0, 0);
        tex.Apply();
        var destination = System.IO.Path.Combine(Application.persistentDataPath, "shareAndroid001.png");
        System.IO.File.WriteAllBytes(destination, tex.EncodeToPNG());

        for (int i = 0; i < cutObjects.Count; i++)
        {
            if (cutObjects[i] != null)
            {
                var ca = cutObjects[i].GetComponent<CanvasGroup>();
                if (ca)
                {
                    ca.alpha = 1f;
                }
            }
        }

        if (!Application.isEditor)
        {
            // Reloads the saved file only to get a texture whose name is passed as the media-store
            // title.
            WWW www = new WWW("file://" + destination);
            while (!www.isDone)
            {
                yield return null;
            }
            Texture2D picture = www.texture;

            // The PNG bytes go through Android's Base64.decode with flag 0 to become a Java byte
            // array, which BitmapFactory decodes into a Bitmap.
            string base64 = System.Convert.ToBase64String(tex.EncodeToPNG());
            AndroidJavaClass BASE64 = new AndroidJavaClass("android.util.Base64");
            byte[] bytes = BASE64.CallStatic<byte[]>("decode", base64, 0);

            AndroidJavaClass BitmapFactory = new AndroidJavaClass("android.graphics.BitmapFactory");
            AndroidJavaObject bitmap = BitmapFactory.CallStatic<AndroidJavaObject>("decodeByteArray", bytes, 0, bytes.Length);
            AndroidJavaClass Bitmap_CompressFormat = new AndroidJavaClass("android.graphics.Bitmap$CompressFormat");
            AndroidJavaObject JPEG = Bitmap_CompressFormat.GetStatic<AndroidJavaObject>("JPEG");
            bitmap.Call<bool>("compress", JPEG, 50, new AndroidJavaObject("java.io.ByteArrayOutputStream"));
            AndroidJavaClass stories = new AndroidJavaClass("android.provider.MediaStore$Images$Media");

            AndroidJavaObject contentResolver = currentActivity.Call<AndroidJavaObject>("getContentResolver");
            // insertImage stores the bitmap and returns its content URI as a string, which is
            // parsed for EXTRA_STREAM.
            string path = stories.CallStatic<string>("insertImage", contentResolver, bitmap, picture.name, string.Empty);
            Destroy(picture);
            www.Dispose();
            AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");
            AndroidJavaObject uri = uriClass.CallStatic<AndroidJavaObject>("parse", path);

            AndroidJavaObject sharingIntent = new AndroidJavaObject("android.content.Intent");
            sharingIntent.Call<AndroidJavaObject>("setAction", "android.intent.action.SEND");
            sharingIntent.Call<AndroidJavaObject>("setType", "image/*");
            sharingIntent.Call<AndroidJavaObject>("putExtra", "android.intent.extra.STREAM", uri);
            sharingIntent.Call<AndroidJavaObject>("putExtra", "android.intent.extra.TEXT", this.sharetext);

            AndroidJavaObject createChooser = sharingIntent.CallStatic<AndroidJavaObject>("createChooser", sharingIntent, "Share to");
            currentActivity.Call("startActivity", createChooser);

            // Unlike the other waits here, this one uses scaled time.
            yield return new WaitForSeconds(1);
            yield return new WaitUntil(() => this.isFocus);
        }

        // tex was used both for the saved file and for the bitmap, so it is freed only after
        // sharing.
        Destroy(tex);

        if (this.Cuting != null)
        {
            this.Cuting.SetActive(false);
        }
        this.isProcessing = false;
        if (this.OnShareFinish != null)
        {
            this.OnShareFinish();
        }
    }

    void OnApplicationFocus(bool focus)
    {
        this.isFocus = focus;
    }

    /// <summary>
    /// Fetched anew from UnityPlayer on each access; this only resolves inside an Android player.
    /// </summary>
    static AndroidJavaObject currentActivity
    {
        get
        {
            var player = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            var activity = player.GetStatic<AndroidJavaObject>("currentActivity");
            return activity;
        }
    }
}
