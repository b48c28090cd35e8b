// Stand-in for the 2D Toolkit UI base control: the common base of buttons, toggles and drag items.
using UnityEngine;

public class tk2dUIBaseItemControl : MonoBehaviour
{
}
