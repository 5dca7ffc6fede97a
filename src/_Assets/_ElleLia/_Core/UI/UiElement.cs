/*
 * Returns component T from the first object in this hierarchy, itself included, whose name matches
 * exactly; First throws when no name matches.
 */
using System.Linq;
using UnityEngine;

namespace ElleLia.Core.UI.Data
{
    public class UiElement : MonoBehaviour
    {
        public T GetReference<T>(string p_name) =>
            gameObject.GetComponentsInChildren<Transform>().First(p_child => p_child.gameObject.name == p_name).GetComponent<T>();
    }
}
