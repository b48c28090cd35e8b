/// <summary>
/// Side of the dialog bar where the speaker's name stands.
/// </summary>
public enum Sides
{
    Left,
    Right
}
