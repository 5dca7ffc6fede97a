// Stand-in for Zenject: bindings whose constructor injection is handed on to Microsoft.Extensions.DependencyInjection.
using System;
using System.Collections.Generic;
using Microsoft.Extensions.DependencyInjection;
using UnityEngine;

namespace Zenject;

public abstract class ScriptableObjectInstaller : ScriptableObject
{
    public DiContainer Container { get; set; }

    public abstract void InstallBindings();
}

public class DiContainer
{
    private readonly ServiceCollection _services = new ServiceCollection();
    private readonly List<Type> _roots = new List<Type>();

    public void BindInstance<T>(T p_instance) where T : class => _services.AddSingleton(p_instance);

    /// <summary>
    /// Nothing is registered until AsSingle is called on the binder; in Zenject, a binding given no
    /// scope still counts, as transient.
    /// </summary>
    public ConcreteBinder<T> Bind<T>() => new ConcreteBinder<T>(this);

    public void ResolveRoots()
    {
        var provider = _services.BuildServiceProvider();
        foreach (var root in _roots)
        {
            provider.GetRequiredService(root);
        }
    }

    public class ConcreteBinder<T>
    {
        private readonly DiContainer _container;
        private Type _concrete = typeof(T);
        private object[] _arguments = Array.Empty<object>();

        internal ConcreteBinder(DiContainer p_container) => _container = p_container;

        public ConcreteBinder<T> To<TConcrete>() where TConcrete : T
        {
            _concrete = typeof(TConcrete);
            return this;
        }

        public ConcreteBinder<T> AsSingle()
        {
            _container._services.AddSingleton(typeof(T), p_provider => ActivatorUtilities.CreateInstance(p_provider, _concrete, _arguments));
            return this;
        }

        public ConcreteBinder<T> WithArguments(params object[] p_arguments)
        {
            _arguments = p_arguments;
            return this;
        }

        public void NonLazy() => _container._roots.Add(typeof(T));
    }
}
