/// <summary>
/// Lists the seven cell kinds; Empty is zero, so it is the default value.
/// </summary>
public enum CellType
{
    Empty,
    Block,
    Crawl,
    Kickable,
    Pushable,
    Activatable,
    Bark
}
