// Stand-in for the AudioToolkit playing-sound handle: only handed back by Play.
public class AudioObject
{
}
