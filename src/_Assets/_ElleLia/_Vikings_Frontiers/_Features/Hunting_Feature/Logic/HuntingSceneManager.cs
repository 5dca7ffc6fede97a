/*
 * Holds the hunting scene config handed over by the installer and, once initialized, the combat
 * scene manager looked up from the scene container.
 */
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Architecture.Logic;
using ElleLia.VF.Hunting.Data;
using ElleLia.VF.Combat.Logic;

namespace ElleLia.VF.Hunting.Logic
{
    public class HuntingSceneManager : LogicManager<ISceneContainer>, IHuntingSceneManager
    {
        public HuntingSceneConfig Config { get; }
        public ICombatSceneManager Combat { get; private set; }

        public HuntingSceneManager(ISceneContainer p_container, HuntingSceneConfig p_config) : base(p_container)
        {
            Config = p_config;
        }

        /// <summary>
        /// Combat stays null until this runs, so read it only after initialization.
        /// </summary>
        public void InitializeElement()
        {
            Combat = Container.GetElement<ICombatSceneManager>(true);
        }
    }
}
