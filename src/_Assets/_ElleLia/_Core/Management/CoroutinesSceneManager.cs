/*
 * Runs coroutines on behalf of any owner object, giving each owner its own runner GameObject,
 * created on first use and reused afterwards. StopAllCoroutines by owner stops only that owner's
 * routines; an owner that never started one is ignored. Runners stay in the dictionary for the
 * manager's lifetime.
 */
using System.Collections;
using System.Collections.Generic;
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Architecture.Logic;
using UnityEngine;

namespace ElleLia.Core.Management.Logic
{
    public interface ICoroutinesSceneManager
    {
        void StartCoroutine(IEnumerator p_routine, object p_owner);
        void StopAllCoroutines(object p_owner);
    }

    public class CoroutinesSceneManager : LogicManager<ISceneContainer>, ICoroutinesSceneManager
    {
        private readonly Dictionary<object, MonoBehaviour> _runners = new Dictionary<object, MonoBehaviour>();

        public CoroutinesSceneManager(ISceneContainer p_container) : base(p_container)
        {
        }

        public void StartCoroutine(IEnumerator p_routine, object p_owner)
        {
            // A null owner makes the dictionary lookup throw ArgumentNullException.
            if (!_runners.TryGetValue(p_owner, out var runner))
            {
                _runners[p_owner] = runner = new GameObject("Coroutines").AddComponent<CoroutinesRunner>();
            }
            runner.StartCoroutine(p_routine);
        }

        public void StopAllCoroutines(object p_owner) => _runners.GetValueOrDefault(p_owner)?.StopAllCoroutines();
    }

    public class CoroutinesRunner : MonoBehaviour
    {
    }
}
