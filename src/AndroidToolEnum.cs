/// <summary>
/// The rewarded videos that AndroidTool asks the activity for; each value has a callback slot.
/// </summary>
public enum AndroidToolEnum
{
    None,
    AllVideo
}
