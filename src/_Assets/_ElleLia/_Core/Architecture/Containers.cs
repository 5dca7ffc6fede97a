/*
 * Lets managers and other elements be registered and looked up by type in three scopes: project,
 * scene and per game object. Each LogicManager adds itself to its container in its constructor.
 * SceneContainer.Install builds managers through Zenject installers, and ObjectContainer.Install
 * builds them through installer components on its GameObject. Both then call InitializeElement on
 * every registered ILogicManager, and because that second pass runs only after all construction,
 * InitializeElement can look up other elements.
 */
using ElleLia.Core.Architecture.Data;
using System.Collections.Generic;
using System.Linq;
using ElleLia.Core.Architecture.Logic;
using UnityEngine;
using Zenject;

namespace ElleLia.Core.Architecture.Data
{
    public interface IContainer
    {
        T GetElement<T>(bool p_required = true);
        void AddElement(object p_element);
    }

    public interface IObjectContainer : IContainer
    {
        ISceneContainer Scene { get; }
        GameObject GameObject { get; }
    }

    public interface ISceneContainer : IContainer
    {
        ProjectContainer Project { get; }
    }

    public class Container : IContainer
    {
        /// <summary>
        /// Elements are kept in insertion order, and lookups return the first one assignable to the
        /// requested type, so with duplicates the earliest registered wins.
        /// </summary>
        private readonly List<object> _elements = new List<object>();

        public void AddElement(object p_element) => _elements.Add(p_element);

        public IEnumerable<T> GetElements<T>() => _elements.OfType<T>();

        /// <summary>
        /// Matching uses OfType, so interfaces and base types match too. For a missing element with
        /// p_required true it logs an error and still returns default (null for reference types);
        /// with false it returns null silently.
        /// </summary>
        public T GetElement<T>(bool p_required = true)
        {
            var element = GetElements<T>().FirstOrDefault();
            if (element == null && p_required)
            {
                Debug.LogError($"{GetType().Name} holds no {typeof(T).Name}");
            }
            return element;
        }

        protected void InitializeElements()
        {
            // ToList snapshots the managers, so an element added during InitializeElement does not
            // break the loop, but it is not initialized in this pass either.
            foreach (var element in GetElements<ILogicManager>().ToList())
            {
                element.InitializeElement();
            }
        }
    }

    /// <summary>
    /// Player is null until assigned; scene code that reads Project.Player needs it set first.
    /// </summary>
    public class ProjectContainer
    {
        public IObjectContainer Player { get; set; }
        public Container Databases { get; } = new Container();
    }

    public class SceneContainer : Container, ISceneContainer
    {
        public ProjectContainer Project { get; }
        public List<ObjectContainer> Objects { get; } = new List<ObjectContainer>();

        public SceneContainer(ProjectContainer p_project)
        {
            Project = p_project;
        }

        public void Install(params ScriptableObjectInstaller[] p_installers)
        {
            var diContainer = new DiContainer();
            // The scene binds itself before the installers run, so their bindings can receive the
            // scene container in manager constructors.
            diContainer.BindInstance<ISceneContainer>(this);
            foreach (var installer in p_installers)
            {
                installer.Container = diContainer;
                installer.InstallBindings();
            }
            // ResolveRoots constructs the non-lazy bindings, whose LogicManager constructors
            // register them here; InitializeElements must come after it or those managers would
            // not be found.
            diContainer.ResolveRoots();
            InitializeElements();
        }
    }

    public class ObjectContainer : Container, IObjectContainer
    {
        public string Id { get; }
        public ISceneContainer Scene { get; }
        public GameObject GameObject { get; }

        public ObjectContainer(SceneContainer p_scene, GameObject p_gameObject, string p_id)
        {
            Scene = p_scene;
            GameObject = p_gameObject;
            Id = p_id;
            // The object registers itself in the scene at construction, so the scene's Objects
            // list (walked when saving) includes it even before Install.
            p_scene.Objects.Add(this);
        }

        public void Install()
        {
            // Installer components run in GetComponents order, each receiving this container just
            // before its Install.
            foreach (var installer in GameObject.GetComponents<ObjectContainerInstaller>())
            {
                installer.Container = this;
                installer.Install();
            }
            InitializeElements();
        }
    }
}

namespace ElleLia.Core.Architecture.Logic
{
    public interface ILogicManager
    {
        void InitializeElement();
    }

    public interface ILogicManager<T> : ILogicManager
    {
        T Container { get; }
    }

    /// <summary>
    /// LogicManager&lt;T&gt; does not implement ILogicManager itself; only subclasses that also
    /// implement it are reached by InitializeElements.
    /// </summary>
    public abstract class LogicManager<T> where T : IContainer
    {
        public T Container { get; }

        protected LogicManager(T p_container)
        {
            Container = p_container;
            // Registration happens in the base constructor, before the subclass constructor body
            // runs, so the manager is findable by GetElement while its own fields are still unset.
            p_container.AddElement(this);
        }
    }

    public abstract class ObjectContainerInstaller : MonoBehaviour
    {
        /// <summary>
        /// This is assigned by ObjectContainer.Install immediately before Install is called, and is
        /// null before that.
        /// </summary>
        public IObjectContainer Container { get; set; }

        public abstract void Install();
    }
}
