/*
 * Tracks wildlife objects in a scene. Each FaunaObjectManager adds itself to the scene's
 * FaunaSceneManager in InitializeElement, and that manager lists it and raises OnAddedFaunaObject.
 * Whether a fauna object may be destroyed is decided by asking every subscribed check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Architecture.Logic;
using ElleLia.VF.Fauna.Data;
using UnityEngine;

namespace ElleLia.VF.Fauna.Data
{
    public class FaunaObjectConfigSO : ScriptableObject
    {
    }
}

namespace ElleLia.VF.Fauna.Logic
{
    public interface IFaunaSceneManager
    {
        IEnumerable<IFaunaObjectManager> FaunaObjects { get; }
        event Action<IFaunaObjectManager> OnAddedFaunaObject;
    }

    public interface IFaunaObjectManager : ILogicManager<IObjectContainer>
    {
        FaunaObjectConfigSO Config { get; }
        event Func<bool> OnCanBeDestroyed;
    }

    public class FaunaSceneManager : LogicManager<ISceneContainer>, IFaunaSceneManager
    {
        private readonly List<IFaunaObjectManager> _faunaObjects = new List<IFaunaObjectManager>();

        public IEnumerable<IFaunaObjectManager> FaunaObjects => _faunaObjects;
        public event Action<IFaunaObjectManager> OnAddedFaunaObject;

        public FaunaSceneManager(ISceneContainer p_container) : base(p_container)
        {
        }

        public void Add(IFaunaObjectManager p_fauna)
        {
            _faunaObjects.Add(p_fauna);
            // The event is raised after the list already holds the new object, so handlers see it
            // in FaunaObjects.
            OnAddedFaunaObject?.Invoke(p_fauna);
        }
    }

    public class FaunaObjectManager : LogicManager<IObjectContainer>, IFaunaObjectManager
    {
        public FaunaObjectConfigSO Config { get; }
        public event Func<bool> OnCanBeDestroyed;

        /// <summary>
        /// The result is true with no subscribers; otherwise every check must return true. Each
        /// check is called through GetInvocationList because invoking a multicast Func directly
        /// returns only the last result, and All stops at the first false.
        /// </summary>
        public bool CanBeDestroyed => OnCanBeDestroyed == null ||
                                      OnCanBeDestroyed.GetInvocationList().All(p_check => ((Func<bool>)p_check)());

        public FaunaObjectManager(IObjectContainer p_container, FaunaObjectConfigSO p_config) : base(p_container)
        {
            Config = p_config;
        }

        public void InitializeElement()
        {
            // This needs a FaunaSceneManager in the scene; otherwise GetElement logs an error and
            // the call fails on null.
            Container.Scene.GetElement<FaunaSceneManager>().Add(this);
        }
    }
}
