/*
 * Tracks which animation action an object is playing and relays animation callbacks. Play only
 * records the action and a completion callback; nothing here starts playback. AnimationEnded is
 * called from outside: it clears Playing, runs the stored callback, then raises OnAnimationEnded
 * with the ended action's name. AnimatorEvents separately forwards named animation events to its
 * subscribers.
 */
using System;
using ElleLia.Core.Animator.Data;
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Architecture.Logic;
using UnityEngine;

namespace ElleLia.Core.Animator.Data
{
    public class AnimationActionSO : ScriptableObject
    {
    }

    public class AnimationEventDefinitionSO : ScriptableObject
    {
        public string Name => name;
    }
}

namespace ElleLia.Core.Animator.Logic
{
    public interface IAnimatorObjectManager
    {
        AnimatorEvents Events { get; }
        event Action<string> OnAnimationEnded;
        void Play(AnimationActionSO p_action, Action p_onEnded);
    }

    public class AnimatorEvents
    {
        public event Action<string> OnAnimationEvent;

        public void AnimationEvent(string p_name) => OnAnimationEvent?.Invoke(p_name);
    }

    public class AnimatorObjectManager : LogicManager<IObjectContainer>, IAnimatorObjectManager
    {
        public AnimatorEvents Events { get; } = new AnimatorEvents();
        public AnimationActionSO Playing { get; private set; }
        public event Action<string> OnAnimationEnded;

        private Action _onEnded;

        public AnimatorObjectManager(IObjectContainer p_container) : base(p_container)
        {
        }

        public void Play(AnimationActionSO p_action, Action p_onEnded)
        {
            Playing = p_action;
            _onEnded = p_onEnded;
        }

        public void AnimationEnded()
        {
            // The action is captured before Playing is cleared, so the event still reports the
            // right name even if the callback starts another Play. A prior Play with a non-null
            // action is required, since ended.name is read.
            var ended = Playing;
            Playing = null;
            _onEnded?.Invoke();
            OnAnimationEnded?.Invoke(ended.name);
        }
    }
}
