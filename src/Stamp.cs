using UnityEngine;

/// <summary>
/// One stamp: its shape as rows of 0 and 1, turned with the stamp's rotation.
/// </summary>
public class Stamp : MonoBehaviour
{
    public Stamps StampType;

    /// <summary>
    /// Rows of the shape at the current rotation, top row first.
    /// </summary>
    public int[][] Mask;

    /// <summary>
    /// Rotation in degrees: 0, 90, 180 or 270.
    /// </summary>
    public int Rotation;

    public void SetRotation(int rotation)
    {
        while (Rotation != (rotation % 360 + 360) % 360)
        {
            RotateRight();
        }
    }

    /// <summary>
    /// Turns the shape a quarter clockwise.
    /// </summary>
    public void RotateRight()
    {
        var mask = new int[Mask[0].Length][];
        for (int y = 0; y < mask.Length; y++)
        {
            mask[y] = new int[Mask.Length];
            for (int x = 0; x < Mask.Length; x++)
            {
                mask[y][x] = Mask[Mask.Length - 1 - x][y];
            }
        }

        Mask = mask;
        Rotation = (Rotation + 90) % 360;
    }

    /// <summary>
    /// Turns the shape a quarter anticlockwise.
    /// </summary>
    public void RotateLeft()
    {
        RotateRight();
        RotateRight();
        RotateRight();
    }
}
