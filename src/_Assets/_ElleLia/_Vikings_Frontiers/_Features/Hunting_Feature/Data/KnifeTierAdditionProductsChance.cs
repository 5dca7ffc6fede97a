/*
 * One inspector row that pairs a tool tier with its percentage bonus for extra items;
 * HuntingSceneConfig searches a list of these rows by tier.
 */
using ElleLia.VF.Construction.Data;
using UnityEngine;

namespace ElleLia.VF.Hunting.Data
{
    [System.Serializable]
    internal class KnifeTierAdditionProductsChance
    {
        #region Inspector fields

        [SerializeField] private ToolData.Tier _tier;
        [SerializeField] private float _percentageBonusForAdditionalItems;

        #endregion
        
        public ToolData.Tier Tier => _tier;
        public float PercentageBonusForAdditionalItems => _percentageBonusForAdditionalItems;

        /// <summary>
        /// A row created in code starts at 0 percent, the same value the lookup returns for a tier
        /// with no row.
        /// </summary>
        public KnifeTierAdditionProductsChance(ToolData.Tier p_tier)
        {
            _tier = p_tier;
            _percentageBonusForAdditionalItems = 0;
        }
    }
}
