/*
 * Lets detection code get an object's transform and ask whether it can currently be selected.
 */
using UnityEngine;

namespace ElleLia.Core.Detection.Data
{
    public interface IDetectable
    {
        Transform DetectableTransform { get; }
        bool CanBeSelected { get; }
    }
}
