/*
 * Drives the skinning interaction panel. Initialize looks up the interaction definition, the
 * hunting, equipment and interaction managers, caches the UI references and builds one loot slot
 * per Skin_Items child; Setup depends on all of these, so it must run after Initialize. Setup
 * fills the prompt texts and loot slots for an ISkinnable target and subscribes to equipment
 * events, which Disable removes. CheckKnife and ShowRequirement show or hide the required-tool row
 * as the held item changes.
 */
using ElleLia.VF.Interaction.Presentation;
using UnityEngine;
using UnityEngine.UI;
using ElleLia.Core.UI.Data;
using ElleLia.VF.Interaction.Logic;
using ElleLia.VF.Items.Data;
using ElleLia.Core.Architecture.Data;
using ElleLia.VF.Interaction.Data;
using ElleLia.VF.Hunting.Logic;
using ElleLia.VF.Items.Inventory.Equipment.Logic;
using ElleLia.VF.Items.Inventory.Equipment.Data;

namespace ElleLia.VF.Hunting.Presentation
{
    public class SkinningUISubcontroller : IInteractionSubcontroller
    {
        public uint InteractionUIPanelIndex => 6;
        /// <summary>
        /// The ID is looked up in the interactions database during Initialize.
        /// </summary>
        public uint InteractionDefinitionID => 458770;

        private IInteractionSceneManager _interactionSceneManager;
        private InteractionDefinitionSO _interactionDefinition;

        private TMPro.TextMeshProUGUI _interactionText;
        private TMPro.TextMeshProUGUI _inputTextFirstPart, _inputTextSecondPart;
        private TMPro.TextMeshProUGUI _interactionKeybind;
        private TMPro.TextMeshProUGUI _requirementToolName;
        private TMPro.TextMeshProUGUI _requirementToolLabel;
        private HorizontalLayoutGroup _requirement, _skinItems;
        private Image _interactionToolRequirementIcon;
        /// <summary>
        /// Holds one entry per child of the Skin_Items layout, in child order, built in Initialize.
        /// </summary>
        private SkinItemUIData[] _skinItemUIDatas;

        private IHuntingSceneManager _hunting;
        private IEquipmentPlayerManager _playerEq;

        public void Initialize(UiElement p_uiElement, ISceneContainer p_container)
        {
            _interactionDefinition = p_container.Project.Databases
                .GetElement<InteractionsDatabaseSO>(true)
                .GetElementByID(InteractionDefinitionID, true);

            _hunting = p_container.GetElement<IHuntingSceneManager>(true);
            _playerEq = p_container.Project.Player.GetElement<IEquipmentPlayerManager>(true);
            _interactionSceneManager = p_container.GetElement<IInteractionSceneManager>(true);

            _interactionText = p_uiElement.GetReference<TMPro.TextMeshProUGUI>("Interaction_Text");
            _inputTextFirstPart = p_uiElement.GetReference<TMPro.TextMeshProUGUI>("Interaction_First_Part");
            _inputTextSecondPart = p_uiElement.GetReference<TMPro.TextMeshProUGUI>("Interaction_Second_Part");
            _interactionKeybind = p_uiElement.GetReference<TMPro.TextMeshProUGUI>("Interaction_Keybind");

            _skinItems = p_uiElement.GetReference<HorizontalLayoutGroup>("Skin_Items");
            _requirement = p_uiElement.GetReference<HorizontalLayoutGroup>("Requirements");
            _interactionToolRequirementIcon = p_uiElement.GetReference<Image>("Required_Tool");
            _requirementToolName = p_uiElement.GetReference<TMPro.TextMeshProUGUI>("Required_Tool_Name");
            _requirementToolLabel = p_uiElement.GetReference<TMPro.TextMeshProUGUI>("Required_Tool_Label");


            // The arrays are sized by the child count of Skin_Items, so adding a child to that
            // layout adds a loot slot.
            var skinItemUIDataImage = new Image[_skinItems.transform.childCount];
            _skinItemUIDatas = new SkinItemUIData[skinItemUIDataImage.Length];
            var i = 0;
            foreach (Transform child in _skinItems.transform)
            {
                skinItemUIDataImage[i] = child.GetComponent<Image>();
                _skinItemUIDatas[i] = new SkinItemUIData();
                _skinItemUIDatas[i].Parent = skinItemUIDataImage[i].gameObject;
                // Index 1 skips the slot's own Image, because GetComponentsInChildren includes the
                // component on the object itself, so each slot needs a second Image below it.
                _skinItemUIDatas[i].Image = skinItemUIDataImage[i].gameObject.GetComponentsInChildren<Image>()[1];
                _skinItemUIDatas[i].Amount = skinItemUIDataImage[i].GetComponentInChildren<TMPro.TextMeshProUGUI>();
                // Icons stay hidden until Setup assigns them.
                _skinItemUIDatas[i].Image.gameObject.SetActive(false);
                i++;
            }
        }

        public void Setup(IInteractableObjectManager p_interactable, RaycastHit p_raycastHit)
        {
            // If the target is not an ISkinnable, nothing is filled and no handlers are
            // subscribed.
            var skinnable = p_interactable as ISkinnable;
            if (skinnable == null)
                return;
            _interactionText.text = _interactionDefinition.GetInteractionText(0) + " " + skinnable.InteractableName;
            _inputTextFirstPart.text = _interactionDefinition.GetInteractionText(2);
            _inputTextSecondPart.text = _interactionDefinition.GetInteractionText(3);
            _interactionKeybind.text = _interactionSceneManager.GetInputBindingString(_interactionDefinition.Input);


            // Each Setup adds these handlers and only Disable removes them, so two Setup calls
            // without a Disable between them make each handler run twice.
            _playerEq.OnEquipped += CheckKnife;
            _playerEq.OnBeforeUnequipped += ShowRequirement;

            // Loot is read with the same index as SkinItems, so Config.Loot needs at least as many
            // entries as SkinItems.
            var skinItemsCount = skinnable.SkinItems.Length;
            var loot = skinnable.Config.Loot;

            for (int i = 0; i < _skinItemUIDatas.Length; i++)
            {
                // Slots beyond the skin item count are hidden, and skin items beyond the slot
                // count are not shown.
                if (i < skinItemsCount)
                {
                    _skinItemUIDatas[i].Parent.SetActive(true);
                    _skinItemUIDatas[i].Image.gameObject.SetActive(true);
                    // With a min of 2 and a max of 4 this shows "2-4"; when min and max are both 3
                    // it shows "3".
                    _skinItemUIDatas[i].Amount.text =
                        !Mathf.Approximately(loot[i].GetMinLootAmount(), loot[i].GetMaxLootAmount())
                            ? string.Format("{0}-{1}", loot[i].GetMinLootAmount(), loot[i].GetMaxLootAmount())
                            : string.Format("{0}", loot[i].GetMaxLootAmount());
                    _skinItemUIDatas[i].Image.sprite = skinnable.SkinItems[i].Data.Icon;
                }
                else
                {
                    _skinItemUIDatas[i].Parent.SetActive(false);
                }
            }

            // This sets the requirement row at once, before any equipment event fires.
            CheckKnife();
        }

        public void Disable()
        {
            _playerEq.OnEquipped -= CheckKnife;
            _playerEq.OnBeforeUnequipped -= ShowRequirement;
        }

        /// <summary>
        /// Matches the OnEquipped signature and ignores the slot.
        /// </summary>
        private void CheckKnife(EquipmentSlot p_slot)
        {
            CheckKnife();
        }

        /// <summary>
        /// Shows the requirement row when the hand is empty or holds an item outside the config's
        /// knife category, and hides it otherwise.
        /// </summary>
        private void CheckKnife()
        {
            var item = _playerEq.GetItemInHand();
            // Check if there is a knife in hand
            if (item == null || item.ItemCategory != _hunting.Config.KnifeItemCategory)
            {
                // The ?? operator turns a null text into an empty label.
                _requirementToolLabel.text = _interactionDefinition.GetInteractionText(1) ?? "";
                _requirementToolName.text = _hunting.Config.KnifeItemCategory.LocalizedName;
                _interactionToolRequirementIcon.sprite = _hunting.Config.KnifeItemCategory.Icon;
                _requirement.gameObject.SetActive(true);
            }
            else
                _requirement.gameObject.SetActive(false);
        }

        /// <summary>
        /// Shows the row before any unequip, whatever the slot. Only visibility changes here; the
        /// label, name and icon keep what CheckKnife last wrote, and a later OnEquipped runs
        /// CheckKnife again.
        /// </summary>
        private void ShowRequirement(EquipmentSlot p_slot)
        {
            _requirement.gameObject.SetActive(true);
        }
    }
}
