// Stand-in for TextMesh Pro: TextMeshProUGUI holds its text and font; TMP_FontAsset is a named asset.
namespace TMPro
{
    public class TMP_FontAsset : UnityEngine.Object { }

    public class TextMeshProUGUI : UnityEngine.UI.Graphic
    {
        public string text = "";
        public TMP_FontAsset font;
    }
}
