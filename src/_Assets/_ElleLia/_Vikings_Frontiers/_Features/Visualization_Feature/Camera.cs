/*
 * Keeps the camera holder's local position and rotation as they were at construction and restores
 * either one on request, so code that moves the holder can return it to that pose.
 */
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Architecture.Logic;
using UnityEngine;

namespace ElleLia.VF.Visualization.Logic
{
    public interface ICameraSceneManager
    {
        Transform CameraHolder { get; }
        void ResetCameraHolderPosition();
        void ResetCameraHolderRotation();
    }

    public class CameraSceneManager : LogicManager<ISceneContainer>, ICameraSceneManager
    {
        public Transform CameraHolder { get; }

        private readonly Vector3 _defaultPosition;
        private readonly Quaternion _defaultRotation;

        public CameraSceneManager(ISceneContainer p_container, Transform p_cameraHolder) : base(p_container)
        {
            CameraHolder = p_cameraHolder;
            // The default pose is captured once, relative to the holder's parent; later changes to
            // the holder do not update it.
            _defaultPosition = p_cameraHolder.localPosition;
            _defaultRotation = p_cameraHolder.localRotation;
        }

        public void ResetCameraHolderPosition() => CameraHolder.localPosition = _defaultPosition;
        public void ResetCameraHolderRotation() => CameraHolder.localRotation = _defaultRotation;
    }
}
