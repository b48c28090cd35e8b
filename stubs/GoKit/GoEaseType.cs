// Stand-in for the GoKit tween library's ease types (the ones the game uses).
public enum GoEaseType
{
    Linear,
    SineIn,
    SineOut,
    SineInOut,
    BackIn,
    ElasticOut,
    ExpoInOut
}
