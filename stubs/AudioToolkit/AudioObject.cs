// Stand-in for the AudioToolkit playing-sound handle: remembers what it was asked to play.
public class AudioObject
{
    public AudioObject(string audioID, float volume)
    {
        this.audioID = audioID;
        this.volume = volume;
    }

    public string audioID { get; private set; }

    public float volume { get; set; }
}
