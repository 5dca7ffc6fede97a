/*
 * A scene-level manager with no members of its own; constructing it registers it in the scene
 * container so it can be found by type.
 */
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Architecture.Logic;

namespace ElleLia.Core.Audio.Logic
{
    public interface ISceneAudioManager
    {
    }

    public class SceneAudioManager : LogicManager<ISceneContainer>, ISceneAudioManager
    {
        public SceneAudioManager(ISceneContainer p_container) : base(p_container)
        {
        }
    }
}
