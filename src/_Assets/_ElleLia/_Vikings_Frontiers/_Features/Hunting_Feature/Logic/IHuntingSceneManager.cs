/*
 * Gives scene logic access to the shared hunting config and the combat scene manager.
 */
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Architecture.Logic;
using ElleLia.VF.Combat.Logic;
using ElleLia.VF.Hunting.Data;

namespace ElleLia.VF.Hunting.Logic
{
    public interface IHuntingSceneManager : ILogicManager<ISceneContainer>
    {
        HuntingSceneConfig Config { get; }
        ICombatSceneManager Combat { get; }
    }
}
