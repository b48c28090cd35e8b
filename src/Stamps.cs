/// <summary>
/// Stamp shapes; the sprite of each is "p" + (value + 1).
/// </summary>
public enum Stamps
{
    Stamp1,
    Stamp2,
    Stamp3,
    Stamp4,
    Stamp5,
    Stamp6,
    Stamp7,
    Stamp8,
    Stamp9
}
