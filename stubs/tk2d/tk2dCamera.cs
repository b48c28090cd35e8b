// Stand-in for the 2D Toolkit camera: only used as a field type.
using UnityEngine;

public class tk2dCamera : MonoBehaviour
{
}
