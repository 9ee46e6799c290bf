// Stand-in for the TextMesh Pro package: a UI text that holds its text. Not the package's code.
namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.UI.MaskableGraphic
    {
        public string text { get; set; } = "";
    }
}
