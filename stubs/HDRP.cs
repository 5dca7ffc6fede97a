// Stand-in for Unity's High Definition Render Pipeline (UnityEngine.Rendering.HighDefinition): a decal projector with its material.
namespace UnityEngine.Rendering.HighDefinition
{
    public class DecalProjector : MonoBehaviour
    {
        public Material material { get; set; } = new Material();
    }
}
