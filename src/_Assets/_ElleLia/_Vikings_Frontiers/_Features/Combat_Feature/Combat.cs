/*
 * Models damage between objects. HitArgs carry the attacking object's container and an amount.
 * TargetObjectManager holds health: Hit subtracts the damage, raises OnHit, and raises OnDeath
 * when health first falls to zero or below.
 */
using System;
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Architecture.Logic;
using ElleLia.VF.Combat.Data;

namespace ElleLia.VF.Combat.Data
{
    public class HitArgs
    {
        public IObjectContainer Attacker { get; }
        public float Damage { get; }

        public HitArgs(IObjectContainer p_attacker, float p_damage)
        {
            Attacker = p_attacker;
            Damage = p_damage;
        }
    }
}

namespace ElleLia.VF.Combat.Logic
{
    public interface ITarget
    {
        IObjectContainer Container { get; }
        bool IsDead { get; }
        event Action<ITarget, HitArgs> OnHit;
        event Action OnDeath;
    }

    public interface ICombatSceneManager
    {
    }

    public class CombatSceneManager : LogicManager<ISceneContainer>, ICombatSceneManager
    {
        public CombatSceneManager(ISceneContainer p_container) : base(p_container)
        {
        }
    }

    public class TargetObjectManager : LogicManager<IObjectContainer>, ITarget
    {
        public float Health { get; private set; }
        /// <summary>
        /// A target is dead at zero or below, so one created with health 0 starts dead and ignores
        /// every hit.
        /// </summary>
        public bool IsDead => Health <= 0;
        public event Action<ITarget, HitArgs> OnHit;
        public event Action OnDeath;

        public TargetObjectManager(IObjectContainer p_container, float p_health) : base(p_container)
        {
            Health = p_health;
        }

        public void Hit(HitArgs p_args)
        {
            // The early return makes OnDeath fire at most once. For example, with health 10 a hit
            // of 15 leaves -5 and raises OnHit then OnDeath, and later hits do nothing.
            if (IsDead)
            {
                return;
            }
            Health -= p_args.Damage;
            OnHit?.Invoke(this, p_args);
            if (IsDead)
            {
                OnDeath?.Invoke();
            }
        }
    }
}
