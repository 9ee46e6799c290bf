/// <summary>
/// A food pack is whole until its hp falls to half, then bad.
/// </summary>
public enum GoodsState
{
    Good,
    Bad
}
