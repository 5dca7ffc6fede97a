/*
 * Quest objective that counts finished skinnings of one specific skinnable config by the player
 * and completes after the configured amount. It watches the player's interaction starts. Only when
 * a matching skinning begins does it listen for the next finish, which it counts and then stops
 * listening to.
 */
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Quests.Logic;
using ElleLia.Core.Save.Logic;
using ElleLia.VF.Hunting.Data;
using ElleLia.VF.Interaction.Logic;
using UnityEngine;

namespace ElleLia.VF.Hunting.Logic
{
    [NodeGroup("Hunting")]
    class SkinningQuestNode : QuestNode
    {
        [SerializeField] private SkinnableConfigSO _skinnableConfig;
        [SerializeField] private int _amount = 1;
        
        private IInteractionPlayerManager _interactionManager;
        
        private int _counter;
        
        /// <summary>
        /// The same interaction ID that SkinnableManager uses to load its InteractionDefinition;
        /// starts with any other ID are ignored.
        /// </summary>
        private static uint _interactionId = 458770;
        /// <summary>
        /// Localization key in the Quests table for the objective text.
        /// </summary>
        private static readonly string _key = "skinning";

        protected override void OnInitialize(IObjectContainer p_playerContainer)
        {
            _interactionManager = p_playerContainer.GetElement<IInteractionPlayerManager>(true);
        }

        protected override void OnEnabled(IObjectContainer p_playerContainer)
        {
            _interactionManager.OnStartInteraction += InteractionStartedHandler;
        }

        protected override void OnDisabled(IObjectContainer p_playerContainer)
        {
            _interactionManager.OnStartInteraction -= InteractionStartedHandler;
        }

        protected override void ResetData()
        {
            _counter = 0;
        }

        private void InteractionStartedHandler(IInteractableObjectManager p_interactable, RaycastHit p_raycastHit)
        {
            if (p_interactable.InteractionDefinition.ElementID.Value != _interactionId) return; // Skinnable
            SkinnableManager skinnableManager = p_interactable as SkinnableManager;
            if(skinnableManager == null) return;
            if(skinnableManager.Config != _skinnableConfig) return;
            // Removing before adding keeps a single subscription if several matching skinnings
            // start before one finishes.
            _interactionManager.OnFinishInteraction -= InteractionFinishedHandler;
            _interactionManager.OnFinishInteraction += InteractionFinishedHandler;
        }

        private void InteractionFinishedHandler(IInteractableObjectManager p_interactable, RaycastHit p_raycastHit)
        {
            // The finish handler is one-shot: it removes itself, counts once, publishes progress,
            // and publishes completion when the counter reaches _amount.
            if((p_interactable as SkinnableManager)?.Config != _skinnableConfig) return;
            _interactionManager.OnFinishInteraction -= InteractionFinishedHandler;
            _counter++;
            this.PublishOnUpdate();
            if (_counter >= _amount)
            {
                this.PublishOnProcess();
            }
        }

        public override string GetObjectiveText()
        {
            // Min clamps the shown count, so with _amount 3 and _counter 5 the format receives 3
            // and 3.
            return string.Format(LocalizationManager.GetLocalizedText("Quests", _key), 
                _skinnableConfig.Name, Mathf.Min(_amount, _counter), _amount);
        }

        protected override string SaveRegisterGuid()
        {
            return "b3178da7-9fbf-4b16-89ef-90e10b95af71";
        }
        
        protected override void OnSave(ISaveRegisterController p_register)
        {
            // Slot 0 holds the counter, so progress is carried through save and load.
            p_register.SetValue(0, _counter, true);
        }

        protected override void OnLoad(ILoadRegisterController p_register)
        {
            _counter = p_register.GetValue<int>(0, true);
        }
    }
}
