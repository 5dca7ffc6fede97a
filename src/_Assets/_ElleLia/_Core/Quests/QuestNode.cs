/*
 * Runs a quest as an ordered list of steps. Each step is a QuestNode asset whose subclasses supply
 * initialization, enabling, saving and objective text. QuestPlayerManager keeps an index into the
 * nodes. On InitializeElement it subscribes to every node's OnProcess and initializes and enables
 * the current one; each OnProcess then disables the reporting node, advances the index and enables
 * the next, until the index passes the end.
 */
using System;
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Architecture.Logic;
using ElleLia.Core.Save.Logic;
using UnityEngine;

namespace ElleLia.Core.Quests.Logic
{
    [AttributeUsage(AttributeTargets.Class)]
    public class NodeGroupAttribute : Attribute
    {
        public NodeGroupAttribute(string p_group)
        {
        }
    }

    public abstract class QuestNode : ScriptableObject
    {
        public event Action<QuestNode> OnUpdate;
        public event Action<QuestNode> OnProcess;

        public string SaveRegisterID => SaveRegisterGuid();

        /// <summary>
        /// Node data is reset before the subclass initialization, so every Initialize starts from
        /// the reset state.
        /// </summary>
        public void Initialize(IObjectContainer p_playerContainer)
        {
            ResetData();
            OnInitialize(p_playerContainer);
        }

        public void Enable(IObjectContainer p_playerContainer) => OnEnabled(p_playerContainer);
        public void Disable(IObjectContainer p_playerContainer) => OnDisabled(p_playerContainer);
        /// <summary>
        /// Save and Load are forwarded unchanged; the save manager keys each node's register by
        /// SaveRegisterID.
        /// </summary>
        public void Save(ISaveRegisterController p_register) => OnSave(p_register);
        public void Load(ILoadRegisterController p_register) => OnLoad(p_register);

        public abstract string GetObjectiveText();

        protected abstract void OnInitialize(IObjectContainer p_playerContainer);
        protected abstract void OnEnabled(IObjectContainer p_playerContainer);
        protected abstract void OnDisabled(IObjectContainer p_playerContainer);
        protected abstract void ResetData();
        protected abstract string SaveRegisterGuid();
        protected abstract void OnSave(ISaveRegisterController p_register);
        protected abstract void OnLoad(ILoadRegisterController p_register);

        protected void PublishOnUpdate() => OnUpdate?.Invoke(this);
        protected void PublishOnProcess() => OnProcess?.Invoke(this);
    }

    public class QuestPlayerManager : LogicManager<IObjectContainer>, ILogicManager<IObjectContainer>
    {
        public QuestNode[] Nodes { get; }
        /// <summary>
        /// Current is null once _index reaches Nodes.Length; for example, with 3 nodes and _index 3
        /// it is null and IsCompleted is true. An empty node list counts as completed from the
        /// start.
        /// </summary>
        public QuestNode Current => _index < Nodes.Length ? Nodes[_index] : null;
        public bool IsCompleted => Current == null;
        private int _index;

        public QuestPlayerManager(IObjectContainer p_container, params QuestNode[] p_nodes) : base(p_container)
        {
            Nodes = p_nodes;
        }

        public void InitializeElement()
        {
            foreach (var node in Nodes)
            {
                // Every node is subscribed, not only the current one, so any node raising
                // OnProcess is disabled and advances the index by one.
                node.OnProcess += ProcessHandler;
            }
            EnableCurrent();
        }

        private void EnableCurrent()
        {
            // Initialize (which resets data) runs before Enable. After the last node, Current is
            // null and both calls are skipped.
            Current?.Initialize(Container);
            Current?.Enable(Container);
        }

        private void ProcessHandler(QuestNode p_node)
        {
            // The reporting node is disabled before the index moves, then the next node is
            // initialized and enabled.
            p_node.Disable(Container);
            _index++;
            EnableCurrent();
        }
    }
}
