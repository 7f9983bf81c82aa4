/*
 * Captures the board view to a JPG when K is pressed and records where it went. Update arms a
 * flag. LateUpdate sizes the capture from the shared boardScale, renders the main camera into an
 * offscreen texture and writes the file. It then stores the file's path and the running count in
 * PlayerPrefs.
 */
using System.IO;
using UnityEngine;

public class SaveDrawings : MonoBehaviour
{
    public int resWidth;
    public int resHeight;
    public LayerMask mask;
    public static float boardScale;
    bool takeHiResShot = false;
    public int drawCount;
    public static string ScreenShotName(int width, int height, int count)
    {
        // if the directory doesn't exist create it
        if (!Directory.Exists(Application.persistentDataPath + "/screenshots"))
        {
            Directory.CreateDirectory(Application.persistentDataPath
            + "/screenshots");
        }
        // Width 640, height 540 and count 3 give screen_640x540_3.jpg, so a later shot with the
        // same size and count overwrites it.
        return string.Format("{0}/screenshots/screen_{1}x{2}_{4}.jpg",
        Application.persistentDataPath,
        width, height,
        System.DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss"),
        count);
    }
    public void TakeHiResShot()
    {
        takeHiResShot = true;
    }
    private void Start()
    {
        drawCount = PlayerPrefs.GetInt("drawCount");
    }
    void Update()
    {
        // The wrap runs before LateUpdate increments the count, so saved counts run from 1 to 10.
        if (drawCount > 9)
            drawCount = 0;
        if (CnControls.CnInputManager.GetButtonDown("K"))
        {
            TakeHiResShot();
        }
    }
    void LateUpdate()
    {

        if (boardScale > 0)
        {
            // A boardScale of 3 gives divisors RoundToInt(2.9)=3 and RoundToInt(2)=2, so a
            // 1920x1080 screen becomes 640x540. Max keeps small scales from dividing by zero.
            resWidth = Screen.width / Mathf.Max(1, Mathf.RoundToInt(boardScale - 0.1f));
            resHeight = Screen.height / Mathf.Max(1, Mathf.RoundToInt(boardScale - 1f));
        }

        if (takeHiResShot)
        {
            // Cancels a pending ChangeMask so the black background lasts two full seconds after
            // the latest shot.
            CancelInvoke();
            drawCount++;
            Camera.main.cullingMask = mask;
            Camera.main.backgroundColor = Color.black;
            Camera.main.clearFlags = CameraClearFlags.SolidColor;
            RenderTexture rt = new RenderTexture(resWidth, resHeight, 24);
            Camera.main.targetTexture = rt;
            Texture2D screenShot = new Texture2D(resWidth, resHeight, TextureFormat.RGB24, false);
            Camera.main.Render();
            RenderTexture.active = rt;
            screenShot.ReadPixels(new Rect(0, 0, resWidth, resHeight), 0, 0);
            Camera.main.targetTexture = null;
            RenderTexture.active = null;
            Destroy(rt);
            byte[] bytes = screenShot.EncodeToJPG();
            Destroy(screenShot);
            string filename = ScreenShotName(resWidth, resHeight, drawCount);
            File.WriteAllBytes(filename, bytes);
            Debug.Log(string.Format("Took screenshot to: {0}", filename));
            PlayerPrefs.SetString("path" + drawCount, filename);
            PlayerPrefs.SetInt("drawCount", drawCount);
            takeHiResShot = false;
            Invoke("ChangeMask", 2f);
        }
    }
    void ChangeMask()
    {
        Camera.main.clearFlags = CameraClearFlags.Skybox;
    }
}
