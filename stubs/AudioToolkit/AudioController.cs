// Stand-in for the AudioToolkit sound manager: plays nothing, keeps category volumes, the last music played and whether it is paused.
using System.Collections.Generic;

public static class AudioController
{
    private static readonly Dictionary<string, float> CategoryVolumes = new Dictionary<string, float>();

    /// <summary>Name of the last music played with PlayMusic (null if none).</summary>
    public static string LastMusic { get; private set; }

    /// <summary>True after PauseAll until the next Play or PlayMusic.</summary>
    public static bool IsPaused { get; private set; }

    public static AudioObject Play(string audioID)
    {
        return Play(audioID, 1f, 0f, 0f);
    }

    public static AudioObject Play(string audioID, float volume, float delay, float startTime)
    {
        IsPaused = false;
        return new AudioObject();
    }

    public static AudioObject PlayMusic(string audioID)
    {
        LastMusic = audioID;
        return Play(audioID);
    }

    public static void PauseAll(float fadeOut)
    {
        IsPaused = true;
    }

    public static void SetCategoryVolume(string category, float volume)
    {
        CategoryVolumes[category] = volume;
    }

    /// <summary>The category's volume; 1 for a category never set.</summary>
    public static float GetCategoryVolume(string category)
    {
        float volume;
        return CategoryVolumes.TryGetValue(category, out volume) ? volume : 1f;
    }

    /// <summary>For tests: forgets all volumes and what was played.</summary>
    public static void Reset()
    {
        CategoryVolumes.Clear();
        LastMusic = null;
        IsPaused = false;
    }
}
