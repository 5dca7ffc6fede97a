// Stand-in for KriptoFX's blood effects (KriptoFX.Blood): the settings component of a blood effect prefab.
using UnityEngine;

namespace KriptoFX.Blood;

public class BFX_BloodSettings : MonoBehaviour
{
    public float GroundHeight;
}
