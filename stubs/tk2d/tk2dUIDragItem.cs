// Stand-in for the 2D Toolkit drag item: raises its drag events around a move the host asks for.
using System;
using UnityEngine;

public class tk2dUIDragItem : tk2dUIBaseItemControl
{
    public event Action DragStarted;

    /// <summary>Raised with the world positions before and after the move.</summary>
    public event Action<Vector3, Vector3> Drag;

    public event Action DragEnded;

    /// <summary>
    /// The host's drag: raises DragStarted, moves the object to the given local position,
    /// raises Drag(old world position, new world position), then DragEnded.
    /// </summary>
    public void DragTo(Vector3 newLocalPosition)
    {
        if (DragStarted != null)
            DragStarted();

        Vector3 oldPosition = transform.position;
        transform.localPosition = newLocalPosition;
        if (Drag != null)
            Drag(oldPosition, transform.position);

        if (DragEnded != null)
            DragEnded();
    }
}
