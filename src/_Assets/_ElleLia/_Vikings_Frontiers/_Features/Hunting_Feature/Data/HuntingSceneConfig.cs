/*
 * Serializable settings for the skinning scene: effect prefabs, the animation and blood-spit event
 * definitions, the camera rotation time, the knife item category, and a per-tier bonus chance for
 * extra products that is looked up by knife tier.
 */
using System.Collections.Generic;
using ElleLia.Core.Animator.Data;
using ElleLia.VF.Construction.Data;
using ElleLia.VF.Items.Data;
using UnityEngine;

namespace ElleLia.VF.Hunting.Data
{
    [System.Serializable]
    public class HuntingSceneConfig
    {
        [SerializeField] private GameObject[] _skinningEffects;
        [SerializeField] private AnimationActionSO _skinningAnimSetDefinition;
        [SerializeField] private AnimationEventDefinitionSO _skinningBloodSpitEventDefinition;

        /// <summary>
        /// The Range attribute only limits the inspector slider to 0–2 seconds; it does not clamp
        /// values set from code.
        /// </summary>
        [SerializeField, Range(0, 2f)]
        private float _playerSkinningCameraRotationTime = 0.4f;
        
        [SerializeField] private ItemCategorySO _knifeItemCategory;
        
        [SerializeField] private List<KnifeTierAdditionProductsChance> _additionBonusPerTier;

        public float PlayerSkinningCameraRotationTime => _playerSkinningCameraRotationTime;
        public GameObject[] SkinningEffects => _skinningEffects;
        public AnimationActionSO SkinningAnimSetDefinition => _skinningAnimSetDefinition;
        public AnimationEventDefinitionSO SkinningBloodSpitEventDefinition => _skinningBloodSpitEventDefinition;
        public ItemCategorySO KnifeItemCategory => _knifeItemCategory;
        

        /// <summary>
        /// Scans the list in order and returns the first entry whose Tier matches, so if a tier
        /// appears twice the later entries are ignored. A tier with no entry logs an error and
        /// returns 0, which means no bonus.
        /// </summary>
        public float GetAdditionalProductsChance(ToolData.Tier p_tier)
        {
            foreach (var tierChance in _additionBonusPerTier)
            {
                if (tierChance.Tier == p_tier)
                {
                    return tierChance.PercentageBonusForAdditionalItems;
                }
            }

            Debug.LogError($"Failed to get additional chance to tier \"{p_tier}\"");
            return 0;
        }
    }
}
