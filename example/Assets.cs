using UnityEngine;

/// <summary>
/// Assets that the menu and the game scenes share, made once as assets are: the loading screens' tips per mode.
/// </summary>
public static class Assets
{
    static TipsText[] tips;

    /// <summary>The tips of mode 1 (index 0) and mode 2 (index 1).</summary>
    public static TipsText[] Tips => tips ??= new[]
    {
        Make("Mode1Tips", "Eat to grow: every finished food raises your max hp.",
                          "Stay out of sight: a human who sees you fills the detection meter.",
                          "Some food is poisoned."),
        Make("Mode2Tips", "Land on a human's skin, cling and suck.",
                          "Spend blood to evolve.",
                          "From the third form on, humans near you leave the house."),
    };

    static TipsText Make(string name, params string[] lines)
    {
        var asset = ScriptableObject.CreateInstance<TipsText>();
        asset.name = name;
        asset.text = lines;
        return asset;
    }
}
