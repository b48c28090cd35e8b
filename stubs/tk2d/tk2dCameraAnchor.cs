// Stand-in for the 2D Toolkit camera anchor: keeps its pixel offset.
using UnityEngine;

public class tk2dCameraAnchor : MonoBehaviour
{
    public Vector2 AnchorOffsetPixels { get; set; }
}
