// Stand-in for Unity UI (UnityEngine.UI): graphics that only hold their colour and text.
namespace UnityEngine.UI;

public class Graphic : Behaviour
{
    public Color color = Color.white;
}

public class MaskableGraphic : Graphic { }

public class Image : MaskableGraphic { }

public class Text : MaskableGraphic
{
    public string text;
}
