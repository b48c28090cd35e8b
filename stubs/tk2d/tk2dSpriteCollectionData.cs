// Stand-in for the 2D Toolkit sprite collection (atlas): only used as a field type.
using UnityEngine;

public class tk2dSpriteCollectionData : MonoBehaviour
{
}
