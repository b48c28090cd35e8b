/// <summary>
/// The eight phases a tile goes through, two to a season: spring, summer, autumn, winter.
/// </summary>
public enum Phases
{
    First,
    Second,
    Third,
    Fourth,
    Fifth,
    Sixth,
    Seventh,
    Eighth
}
