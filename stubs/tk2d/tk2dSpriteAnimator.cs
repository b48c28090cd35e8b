// Stand-in for the 2D Toolkit sprite animator: plays nothing and keeps nothing.
using UnityEngine;

public class tk2dSpriteAnimator : MonoBehaviour
{
    public void Play(string clip)
    {
    }

    /// <summary>Plays the current clip from the given frame.</summary>
    public void PlayFromFrame(int frame)
    {
    }

    public void Stop()
    {
    }
}
