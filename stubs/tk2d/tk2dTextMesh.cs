// Stand-in for the 2D Toolkit text mesh: keeps its text, character limit and color.
using UnityEngine;

public class tk2dTextMesh : MonoBehaviour
{
    private string _text = "";
    private Color _color = new Color(1f, 1f, 1f, 1f);

    public string text
    {
        get { return _text; }
        set { _text = value ?? ""; }
    }

    public int maxChars { get; set; }

    public Color color
    {
        get { return _color; }
        set { _color = value; }
    }
}
