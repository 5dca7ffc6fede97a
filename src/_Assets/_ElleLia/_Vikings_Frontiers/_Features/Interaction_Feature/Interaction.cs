/*
 * Handles the player selecting and using interactable objects, and the matching UI.
 * InteractionDefinitionSO assets pair an ElementID with localized texts and an input name, and a
 * database finds them by id. InteractionPlayerManager turns what the player looks at into a
 * selection and starts interactions that the interactable itself creates. InteractionUIController
 * listens to selection changes and shows the panel of the subcontroller registered for the
 * selected definition's id. InteractionSceneManager maps input names to binding strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Architecture.Logic;
using ElleLia.Core.Detection.Data;
using ElleLia.Core.UI.Data;
using ElleLia.VF.Interaction.Data;
using ElleLia.VF.Interaction.Logic;
using UnityEngine;
using UnityEngine.Localization;

namespace ElleLia.VF.Interaction.Data
{
    [Serializable]
    public struct ElementID
    {
        /// <summary>
        /// SerializeField lets Unity save the private id, while code can only read it through
        /// Value.
        /// </summary>
        [SerializeField] private uint _value;

        public ElementID(uint p_value)
        {
            _value = p_value;
        }

        public uint Value => _value;
    }

    public class InteractionDefinitionSO : ScriptableObject
    {
        [SerializeField] private ElementID _elementID;
        [SerializeField] private LocalizedString[] _interactionTexts;
        [SerializeField] private string _input;

        public ElementID ElementID => _elementID;
        public string Input => _input;

        /// <summary>
        /// An index past the end gives null; for example, with two texts index 2 returns null,
        /// while a negative index is not checked.
        /// </summary>
        public string GetInteractionText(int p_index) =>
            p_index < _interactionTexts.Length ? _interactionTexts[p_index].GetLocalizedString() : null;
    }

    public class InteractionsDatabaseSO : ScriptableObject
    {
        [SerializeField] private InteractionDefinitionSO[] _elements;

        public InteractionDefinitionSO GetElementByID(uint p_id, bool p_required)
        {
            // If ids repeat, the first matching definition wins; p_required only controls logging,
            // and null is returned either way.
            var element = _elements.FirstOrDefault(p_element => p_element.ElementID.Value == p_id);
            if (element == null && p_required)
            {
                Debug.LogError($"No interaction definition {p_id}");
            }
            return element;
        }
    }
}

namespace ElleLia.VF.Interaction.Logic
{
    public interface IInteractableObjectManager
    {
        InteractionDefinitionSO InteractionDefinition { get; }
        string InteractableName { get; }
        event Action OnInteractableUpdate;
        bool TryCreateInteraction(IInteractionObjectManager p_instigator, RaycastHit p_hitData, out Interaction p_interaction);
        void AssignToInteraction();
    }

    public interface IInteractionObjectManager
    {
        IObjectContainer Container { get; }
    }

    public interface IInteractionPlayerManager
    {
        event Action<IInteractableObjectManager, RaycastHit> OnStartInteraction;
        event Action<IInteractableObjectManager, RaycastHit> OnFinishInteraction;
    }

    public interface IInteractionSceneManager
    {
        string GetInputBindingString(string p_input);
    }

    public class Interaction
    {
        public IInteractionObjectManager Instigator { get; }
        public event Action OnStartInteraction;
        public event Action OnFinishInteraction;

        public Interaction(IInteractionObjectManager p_instigator, IInteractableObjectManager p_interactable)
        {
            Instigator = p_instigator;
        }

        public void StartInteraction() => OnStartInteraction?.Invoke();
        public void FinishInteraction() => OnFinishInteraction?.Invoke();
    }

    public class InteractionSceneManager : LogicManager<ISceneContainer>, IInteractionSceneManager
    {
        private readonly Dictionary<string, string> _bindings;

        public InteractionSceneManager(ISceneContainer p_container, Dictionary<string, string> p_bindings) : base(p_container)
        {
            _bindings = p_bindings;
        }

        /// <summary>
        /// The indexer throws KeyNotFoundException for an input name with no binding.
        /// </summary>
        public string GetInputBindingString(string p_input) => _bindings[p_input];
    }

    public class InteractionPlayerManager : LogicManager<IObjectContainer>, IInteractionObjectManager, IInteractionPlayerManager
    {
        public IInteractableObjectManager Selected { get; private set; }
        public event Action<IInteractableObjectManager> OnSelectionChanged;
        public event Action<IInteractableObjectManager, RaycastHit> OnStartInteraction;
        public event Action<IInteractableObjectManager, RaycastHit> OnFinishInteraction;

        public InteractionPlayerManager(IObjectContainer p_container) : base(p_container)
        {
        }

        public void LookAt(IObjectContainer p_target)
        {
            // A null target, or one without an interactable, gives null without logging because
            // the lookup is not required.
            var interactable = p_target?.GetElement<IInteractableObjectManager>(false);
            // An interactable that also implements IDetectable and reports CanBeSelected false is
            // treated as no selection.
            if (interactable is IDetectable detectable && !detectable.CanBeSelected)
            {
                interactable = null;
            }
            // The event fires only on change: looking at the same interactable every frame raises
            // nothing, and looking away raises it once with null.
            if (interactable != Selected)
            {
                Selected = interactable;
                OnSelectionChanged?.Invoke(interactable);
            }
        }

        /// <summary>
        /// Returns false when nothing is selected; otherwise passes a default RaycastHit, since no
        /// hit data exists for a selection.
        /// </summary>
        public bool Interact() => Selected != null && TryInteract(Selected, default);

        public bool TryInteract(IInteractableObjectManager p_interactable, RaycastHit p_hit)
        {
            // The interactable decides whether an interaction can start; on false nothing is
            // assigned and no event fires.
            if (!p_interactable.TryCreateInteraction(this, p_hit, out Interaction interaction))
            {
                return false;
            }
            p_interactable.AssignToInteraction();
            // The finish handler is wired before StartInteraction, so an interaction that finishes
            // during its own start still raises OnFinishInteraction. The player's start event
            // fires before the interaction's own start listeners.
            interaction.OnFinishInteraction += () => OnFinishInteraction?.Invoke(p_interactable, p_hit);
            OnStartInteraction?.Invoke(p_interactable, p_hit);
            interaction.StartInteraction();
            return true;
        }
    }
}

namespace ElleLia.VF.Interaction.Presentation
{
    public interface IInteractionSubcontroller
    {
        /// <summary>
        /// This index is a key into the controller's panel dictionary.
        /// </summary>
        uint InteractionUIPanelIndex { get; }
        uint InteractionDefinitionID { get; }
        void Initialize(UiElement p_uiElement, ISceneContainer p_container);
        void Setup(IInteractableObjectManager p_interactable, RaycastHit p_raycastHit);
        void Disable();
    }

    public class InteractionUIController
    {
        private readonly Dictionary<uint, UiElement> _panels;
        private readonly IInteractionSubcontroller[] _subcontrollers;
        private IInteractionSubcontroller _active;

        public InteractionUIController(ISceneContainer p_container, Dictionary<uint, UiElement> p_panels, params IInteractionSubcontroller[] p_subcontrollers)
        {
            _panels = p_panels;
            _subcontrollers = p_subcontrollers;
            foreach (var subcontroller in _subcontrollers)
            {
                // Every subcontroller's panel index must exist in p_panels, or the dictionary
                // indexer throws.
                subcontroller.Initialize(_panels[subcontroller.InteractionUIPanelIndex], p_container);
            }
            // Project.Player must be set and hold an InteractionPlayerManager before this
            // controller is built.
            p_container.Project.Player.GetElement<InteractionPlayerManager>().OnSelectionChanged += SelectionChangedHandler;
        }

        private void SelectionChangedHandler(IInteractableObjectManager p_interactable)
        {
            // Every change, including to null, disables the previous subcontroller and hides all
            // panels before choosing again.
            _active?.Disable();
            foreach (var panel in _panels.Values)
            {
                panel.gameObject.SetActive(false);
            }
            // With a null interactable the compared id is null, which no uint equals, so nothing
            // becomes active and all panels stay hidden. Otherwise the first subcontroller with
            // the matching definition id wins.
            _active = _subcontrollers.FirstOrDefault(p_subcontroller => p_subcontroller.InteractionDefinitionID == p_interactable?.InteractionDefinition.ElementID.Value);
            if (_active != null)
            {
                // The selection carries no hit data, so setup receives a default RaycastHit.
                _active.Setup(p_interactable, default);
                _panels[_active.InteractionUIPanelIndex].gameObject.SetActive(true);
            }
        }
    }
}
