using UnityEngine;

/// <summary>
/// A tree on a tile; MapController sways it around its initial rotation.
/// </summary>
public class Tree : MonoBehaviour
{
    public tk2dSprite TreeSprite;
    public float InitRotation;
    public float RotateAngle;
    public Vector2 Move;
}
