/*
 * Holds the player's crouch flag and X/Y rotation as plain state; the interface methods let other
 * code clear crouching and overwrite either rotation directly, with no clamping or smoothing.
 */
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Architecture.Logic;

namespace ElleLia.VF.Movement.Logic
{
    public interface IMovementPlayerManager
    {
        void DisableCrouch();
        void OverrideRotationX(float p_rotation);
        void OverrideRotationY(float p_rotation);
    }

    public class MovementPlayerManager : LogicManager<IObjectContainer>, IMovementPlayerManager
    {
        /// <summary>
        /// The public setter allows crouching to be turned on through the class, while the
        /// interface can only turn it off.
        /// </summary>
        public bool IsCrouching { get; set; }
        public float RotationX { get; private set; }
        public float RotationY { get; private set; }

        public MovementPlayerManager(IObjectContainer p_container) : base(p_container)
        {
        }

        public void DisableCrouch() => IsCrouching = false;
        public void OverrideRotationX(float p_rotation) => RotationX = p_rotation;
        public void OverrideRotationY(float p_rotation) => RotationY = p_rotation;
    }
}
