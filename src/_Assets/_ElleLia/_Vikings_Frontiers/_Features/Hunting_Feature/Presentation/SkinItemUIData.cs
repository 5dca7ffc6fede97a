/*
 * Holds the parent object, image and amount label of one UI entry.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ElleLia.VF.Hunting.Presentation
{
    internal struct SkinItemUIData
    {
        public GameObject Parent;
        public Image Image;
        public TextMeshProUGUI Amount;
    }
}
