// Stand-in for Unity's HDRP (UnityEngine.Rendering.HighDefinition): a decal projector.
namespace UnityEngine.Rendering.HighDefinition;

public class DecalProjector : MonoBehaviour
{
    public Material material { get; set; } = new Material();
}
