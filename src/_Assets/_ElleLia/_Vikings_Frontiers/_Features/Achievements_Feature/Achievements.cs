/*
 * Builds and holds the scene's achievement logic. Each scheme asset creates one controller through
 * its subclass factory. On InitializeElement, AchievementsSceneManager gives each controller args
 * carrying the scene container and an unlock callback, initializes it, attaches its events and
 * lists it. Controllers report completion through the protected Unlock, which lands in the
 * manager's Unlocked set; the Controllers list is what saving walks.
 */
using System;
using System.Collections.Generic;
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Architecture.Logic;
using ElleLia.Core.Save.Logic;
using ElleLia.VF.Achievements.Logic;
using UnityEngine;

namespace ElleLia.VF.Achievements.Data
{
    public abstract class AchievementSchemeSO : ScriptableObject
    {
        /// <summary>
        /// This public entry only delegates to the subclass factory.
        /// </summary>
        public AchievementController CreateController(AchievementControllerArgs p_args) => OnCreateController(p_args);

        protected abstract AchievementController OnCreateController(AchievementControllerArgs p_args);
    }
}

namespace ElleLia.VF.Achievements.Logic
{
    public class AchievementControllerArgs
    {
        public ISceneContainer Container { get; }
        public Action<AchievementController> OnUnlock { get; }

        public AchievementControllerArgs(ISceneContainer p_container, Action<AchievementController> p_onUnlock)
        {
            Container = p_container;
            OnUnlock = p_onUnlock;
        }
    }

    public abstract class AchievementController
    {
        /// <summary>
        /// The scene container is read from the args passed at construction.
        /// </summary>
        protected ISceneContainer Container => _args.Container;

        private readonly AchievementControllerArgs _args;

        protected AchievementController(AchievementControllerArgs p_args)
        {
            _args = p_args;
        }

        public abstract void Initialize();
        public abstract void Dispose();
        public abstract void AttachEvents();
        public abstract void DetachEvents();
        public abstract string GetSaveRegisterID();
        public abstract void Save(ISaveRegisterController p_register);
        public abstract void Load(ILoadRegisterController p_register);

        /// <summary>
        /// Invokes the callback supplied by whoever built the args; with AchievementsSceneManager
        /// that adds this controller to Unlocked.
        /// </summary>
        protected void Unlock() => _args.OnUnlock(this);
    }

    public class AchievementsSceneManager : LogicManager<ISceneContainer>, ILogicManager<ISceneContainer>
    {
        public List<AchievementController> Controllers { get; } = new List<AchievementController>();
        /// <summary>
        /// Unlocked is a set, so a controller that unlocks more than once is counted once.
        /// </summary>
        public HashSet<AchievementController> Unlocked { get; } = new HashSet<AchievementController>();

        private readonly Data.AchievementSchemeSO[] _schemes;

        public AchievementsSceneManager(ISceneContainer p_container, params Data.AchievementSchemeSO[] p_schemes) : base(p_container)
        {
            _schemes = p_schemes;
        }

        public void InitializeElement()
        {
            foreach (var scheme in _schemes)
            {
                // Each controller gets fresh args whose callback captures this manager, so every
                // unlock lands in this manager's Unlocked set.
                var controller = scheme.CreateController(new AchievementControllerArgs(Container, p_controller => Unlocked.Add(p_controller)));
                controller.Initialize();
                controller.AttachEvents();
                // A controller is listed only after Initialize and AttachEvents have run, and
                // controllers are listed in scheme order.
                Controllers.Add(controller);
            }
        }
    }
}
