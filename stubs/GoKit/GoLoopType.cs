// Stand-in for the GoKit tween library's loop types.
public enum GoLoopType
{
    RestartFromBeginning,
    PingPong
}
