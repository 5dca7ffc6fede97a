// Stand-in for Unity's UI package (UnityEngine.UI): images and layout groups as plain components.
namespace UnityEngine.UI;

public class Image : MonoBehaviour
{
    public Sprite sprite { get; set; }
}

public class HorizontalLayoutGroup : MonoBehaviour
{
}
