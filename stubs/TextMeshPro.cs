// Stand-in for TextMeshPro (TMPro): a UI text component.
using UnityEngine;

namespace TMPro;

public class TextMeshProUGUI : MonoBehaviour
{
    public string text { get; set; }
}
