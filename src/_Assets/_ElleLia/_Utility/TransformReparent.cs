/*
 * Moves a target under another parent and back. Store records the target's parent and local pose,
 * Reparent attaches it to _newParent, and Restore reattaches it to the recorded parent with that
 * local position and rotation.
 */
using UnityEngine;

namespace ElleLia.Utility
{
    public class TransformReparent : MonoBehaviour
    {
        [SerializeField] private Transform _target;
        [SerializeField] private Transform _newParent;

        private Transform _storedParent;
        private Vector3 _storedPosition;
        private Quaternion _storedRotation;

        public void Store()
        {
            _storedParent = _target.parent;
            _storedPosition = _target.localPosition;
            _storedRotation = _target.localRotation;
        }

        public void Reparent() => _target.SetParent(_newParent);

        /// <summary>
        /// Without a prior Store, this detaches the target and applies zero position and a default
        /// rotation.
        /// </summary>
        public void Restore()
        {
            _target.SetParent(_storedParent);
            _target.localPosition = _storedPosition;
            _target.localRotation = _storedRotation;
        }
    }
}
