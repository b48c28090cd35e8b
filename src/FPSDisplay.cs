/*
 * Smooths the frame time and draws it, with the frame rate derived from it, in the top-left
 * corner: red at 25 fps or below, yellow up to 45, green above.
 */
using UnityEngine;

public class FPSDisplay : MonoBehaviour
{
    private float deltaTime = 0.0f;

    void Update()
    {
        // This is a moving average that gives the new frame 10% weight, e.g. an average of 0.020
        // and a frame of 0.030 give 0.021.
        deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
    }

    void OnGUI()
    {
        int w = Screen.width, h = Screen.height;

        GUIStyle style = new GUIStyle();

        // The label height and font size are 2% of the screen height, using integer division: 1080
        // pixels gives 21.
        Rect rect = new Rect(0, 0, w, h * 2 / 100);
        style.alignment = TextAnchor.UpperLeft;
        style.fontSize = h * 2 / 100;

        float msec = deltaTime * 1000.0f;
        float fps = 1.0f / deltaTime;

        if (fps <= 25)
        {
            style.normal.textColor = new Color(1.0f, 0f, 0f, 1.0f);
        }
        else
        {
            style.normal.textColor = new Color(1.0f, 1.0f, 0.0f, 1.0f);

            if (fps > 45)
            {
                style.normal.textColor = new Color(0.0f, 1.0f, 0.0f, 1.0f);
            }
        }

        var text = string.Format("{0:0.0} ms ({1:0.} fps)", msec, fps);

        GUI.Label(rect, text, style);
    }
}
