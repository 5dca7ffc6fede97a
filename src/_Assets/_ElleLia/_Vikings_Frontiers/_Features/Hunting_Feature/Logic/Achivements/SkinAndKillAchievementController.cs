/*
 * Tracks which listed fauna configs the player has killed and which skinnable configs have been
 * skinned. It unlocks the achievement once every non-null entry of both lists is covered.
 * Initialize must run before AttachEvents, which subscribes to the fauna scene manager and replays
 * the fauna already present, so every fauna's hit and skin events feed the two hash sets. Save and
 * Load store these sets as bool arrays whose indexes match the configured lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Save.Logic;
using ElleLia.VF.Achievements.Logic;
using ElleLia.VF.Combat.Data;
using ElleLia.VF.Combat.Logic;
using ElleLia.VF.Fauna.Data;
using ElleLia.VF.Fauna.Logic;
using ElleLia.VF.Hunting.Data;
using UnityEngine;

namespace ElleLia.VF.Hunting.Logic.Achivements
{
    public class SkinAndKillAchievementController : AchievementController
    {
        #region Fields

        private readonly List<FaunaObjectConfigSO> _faunaToKill;
        private readonly List<SkinnableConfigSO> _faunaToSkin;
        private IFaunaSceneManager _faunaSceneManager;
        /// <summary>
        /// Any kill by the player adds its config here, not only listed ones. When HashSet.Add
        /// returns false it is a repeat kill or skin of the same config, and that is what filters
        /// it out.
        /// </summary>
        private readonly HashSet<FaunaObjectConfigSO> _killedFauna = new HashSet<FaunaObjectConfigSO>();
        private readonly HashSet<SkinnableConfigSO> _skinnedFauna = new HashSet<SkinnableConfigSO>();

        #endregion

        #region Constructor

        public SkinAndKillAchievementController(AchievementControllerArgs p_args, List<FaunaObjectConfigSO> p_faunaToKill, List<SkinnableConfigSO> p_faunaToSkin) : base(p_args)
        {
            _faunaToKill = p_faunaToKill;
            _faunaToSkin = p_faunaToSkin;
        }

        #endregion

        #region Public Methods

        public override void Initialize()
        {
            _faunaSceneManager = Container.GetElement<IFaunaSceneManager>();
        }

        public override void Dispose()
        {
        }

        /// <summary>
        /// Needs _faunaSceneManager from Initialize. Replaying the current FaunaObjects covers
        /// fauna that were added before this subscription.
        /// </summary>
        public override void AttachEvents()
        {
            _faunaSceneManager.OnAddedFaunaObject += AddedFaunaObjectHandler;

            foreach (var fauna in _faunaSceneManager.FaunaObjects)
            {
                AddedFaunaObjectHandler(fauna);
            }
        }

        public override void DetachEvents()
        {
            _faunaSceneManager.OnAddedFaunaObject -= AddedFaunaObjectHandler;
        }

        #region SaveSystem

        public override string GetSaveRegisterID()
        {
            return "f3783ed0-fce2-402a-b39f-3d5ca54735f2";
        }

        /// <summary>
        /// Each array has one flag per list element. Null entries are saved as false, and configs
        /// that are not in the lists are not stored. Example: the kill list [wolf, null, deer] with
        /// only deer killed saves [false, false, true].
        /// </summary>
        public override void Save(ISaveRegisterController p_register)
        {
            var killedFauna = _faunaToKill.Select((FaunaObjectConfigSO fauna) =>
            {
                if (fauna == null)
                {
                    return false;
                }

                return _killedFauna.Contains(fauna);
            }).ToArray();
            
            var skinnedFauna = _faunaToSkin.Select((SkinnableConfigSO fauna) =>
            {
                if (fauna == null)
                {
                    return false;
                }

                return _skinnedFauna.Contains(fauna);
            }).ToArray();
            
            p_register.SetValue(0, killedFauna);
            p_register.SetValue(1, skinnedFauna);
        }

        public override void Load(ILoadRegisterController p_register)
        {
            var killedFauna = p_register.GetValue<bool[]>(0);
            var skinnedFauna = p_register.GetValue<bool[]>(1);
            
            // Stops at the shorter of the saved array and the current list, so a list that grew or
            // shrank since saving still loads without index errors. Entries are matched by
            // position only.
            for (var i = 0; i < killedFauna.Length && i < _faunaToKill.Count; i++)
            {
                if (!killedFauna[i])
                {
                    continue;
                }
                
                _killedFauna.Add(_faunaToKill[i]);
            }
            
            for (var i = 0; i < skinnedFauna.Length && i < _faunaToSkin.Count; i++)
            {
                if (!skinnedFauna[i])
                {
                    continue;
                }
                
                _skinnedFauna.Add(_faunaToSkin[i]);
            }
        }

        #endregion

        #endregion

        #region Private Methods

        private void AddedFaunaObjectHandler(IFaunaObjectManager p_fauna)
        {
            // The null checks below let fauna that lack either element subscribe only to the one
            // they have.
            var target = p_fauna.Container.GetElement<ITarget>(false);
            var skinnable = p_fauna.Container.GetElement<ISkinnable>(false);

            if (target != null)
            {
                target.OnHit += FaunaHitHandler;
            }

            if (skinnable != null)
            {
                skinnable.OnSkinned += SkinnedHandler;
            }
        }

        private void FaunaHitHandler(ITarget p_target, HitArgs p_args)
        {
            // Only a hit by the player that leaves the target dead counts. Later hits on the same
            // dead target are dropped by the duplicate check below.
            if (p_args.Attacker != Container.Project.Player || !p_target.IsDead)
            {
                return;
            }

            var fauna = p_target.Container.GetElement<IFaunaObjectManager>(false);

            if (fauna == null || !_killedFauna.Add(fauna.Config))
            {
                return;
            }

            TryUnlock();
        }

        private void SkinnedHandler(ISkinnable p_skinnable)
        {
            if (!_skinnedFauna.Add(p_skinnable.Config))
            {
                return;
            }
            
            TryUnlock();
        }

        private void TryUnlock()
        {
            // Null list entries count as done. If both lists are empty, All returns true, so the
            // first new kill or skin of any config unlocks.
            if (!_faunaToKill.All((FaunaObjectConfigSO fauna) => fauna == null || _killedFauna.Contains(fauna)))
            {
                return;
            }
            
            if (!_faunaToSkin.All((SkinnableConfigSO fauna) => fauna == null || _skinnedFauna.Contains(fauna)))
            {
                return;
            }
            
            Unlock();
        }

        #endregion
    }
}
