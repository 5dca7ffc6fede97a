/*
 * Asset that holds the skinning settings for one kind of creature: its display name, the
 * durability taken, the loot table, and the scale, timing and placement of the blood effect.
 */
using ElleLia.VF.Items.Inventory.Data;
using UnityEngine;
using UnityEngine.Localization;

namespace ElleLia.VF.Hunting.Data
{
    [CreateAssetMenu(menuName = "Configs/Hunting/Skinnable Config SO")]
    public class SkinnableConfigSO : ScriptableObject
    {
        #region Inspector

        [SerializeField] private LocalizedString _name;
        /// <summary>
        /// Range only limits the inspector field to 0–10.
        /// </summary>
        [SerializeField, Range(0, 10)] private int _durabilityTaken = 3;
        [SerializeField] private LootData[] _loot;
        [SerializeField, Range(0, 1)]
        private float _bloodFxScale = 0.2f;
        [SerializeField, Range(0, 1)]
        private float _bloodDecalShowTime = 2f;
        [SerializeField]
        private Vector3 _bloodFxSpawnOffset = new Vector3(0f, 0.15f, 0f);
        [SerializeField]
        private Vector3 _bloodFxRotationOffset = new Vector3(0f, 0f, 45f);

        #endregion

        #region Properties

        /// <summary>
        /// Returns "-" when no localized string is assigned; otherwise it resolves the string for
        /// the current locale each time the property is read.
        /// </summary>
        public string Name => _name == null ? "-" : _name.GetLocalizedString();
        public int DurabilityTaken => _durabilityTaken;
        public LootData[] Loot => _loot;

        public float BloodFxScale => _bloodFxScale;
        public float BloodDecalShowTime => _bloodDecalShowTime;
        public Vector3 BloodFxSpawnOffset => _bloodFxSpawnOffset;
        public Vector3 BloodFxRotationOffset => _bloodFxRotationOffset;
        #endregion
    }
}
