/// <summary>
/// Lists the sixteen command kinds; None is zero, so it is the default value.
/// </summary>
public enum Command
{
    None,
    Move,
    JumpUp,
    JumpDown,
    Crawl,
    TurnAround,
    Kick,
    Push,
    Bark,
    HoverUp,
    HoverDown,
    Roll,
    Activate,
    Loop,
    Scratch,
    Beg
}
