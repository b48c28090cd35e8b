// Stand-in for the 2D Toolkit sprite animator: keeps the clip and frame it was asked to play.
using UnityEngine;

public class tk2dSpriteAnimator : MonoBehaviour
{
    public string CurrentClipName { get; private set; }

    public int CurrentFrame { get; private set; }

    public bool IsPlaying { get; private set; }

    public void Play(string clip)
    {
        CurrentClipName = clip;
        CurrentFrame = 0;
        IsPlaying = true;
    }

    /// <summary>Plays the current clip from the given frame.</summary>
    public void PlayFromFrame(int frame)
    {
        CurrentFrame = frame;
        IsPlaying = true;
    }

    public void Stop()
    {
        IsPlaying = false;
    }
}
