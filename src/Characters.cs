/// <summary>
/// The two characters a dialog animates.
/// </summary>
public enum Characters
{
    Woman,
    Raven
}
