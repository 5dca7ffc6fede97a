/*
 * Achievement asset that holds the kill and skin config lists and builds a
 * SkinAndKillAchievementController from them.
 */
using System.Collections.Generic;
using ElleLia.VF.Achievements.Data;
using ElleLia.VF.Achievements.Logic;
using ElleLia.VF.Fauna.Data;
using ElleLia.VF.Hunting.Data;
using UnityEngine;

namespace ElleLia.VF.Hunting.Logic.Achivements
{
    [CreateAssetMenu(menuName = "Schemes/Hunting/Skin And Kill Fauna Achievement")]
    public class SkinAndKillAchivementSchemeSO : AchievementSchemeSO
    {
        #region Fields

        [SerializeField] private List<FaunaObjectConfigSO> _faunaToKill = new List<FaunaObjectConfigSO>();
        [SerializeField] private List<SkinnableConfigSO> _faunaToSkinned = new List<SkinnableConfigSO>();

        #endregion
        
        #region Protected Methods

        /// <summary>
        /// The controller receives these same list instances, not copies, and saves progress by
        /// their index. Reordering entries after saves exist changes which config each saved flag
        /// refers to.
        /// </summary>
        protected override AchievementController OnCreateController(AchievementControllerArgs p_args)
        {
            return new SkinAndKillAchievementController(p_args, _faunaToKill, _faunaToSkinned);
        }

        #endregion
    }
}
