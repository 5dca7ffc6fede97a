/*
 * Turns a dead creature into something an agent can skin. Once the creature's target reports
 * death, an instigator holding a knife-category tool can start a Skinning interaction. That
 * interaction plays the skinning animation, fades in blood decals and spawns blood effects on
 * animation events. When the animation ends, it wears the knife, grants loot scaled by knife tier
 * and marks the body skinned. The _skinning field is the shared state for the one skinning in
 * progress: TryCreateInteraction sets it, AssignToInteraction hooks its start and finish events,
 * and InteractionFinish clears it. For the player, the camera holder is first rotated back to
 * neutral and attached transforms are reparented, and both are undone on finish; only the skinned
 * flag is saved, and it also gates whether the fauna object may be destroyed.
 */
using System;
using System.Collections;
using System.Linq;
using ElleLia.Core.Animator.Data;
using ElleLia.Core.Animator.Logic;
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Architecture.Logic;
using ElleLia.Core.Audio.Logic;
using ElleLia.Core.Management.Logic;
using ElleLia.Core.Save.Logic;
using ElleLia.VF.Combat.Logic;
using ElleLia.VF.Construction.Data;
using ElleLia.VF.Fauna.Logic;
using ElleLia.VF.Hunting.Data;
using ElleLia.VF.Interaction.Data;
using ElleLia.VF.Interaction.Logic;
using ElleLia.VF.Items.Data;
using ElleLia.VF.Items.Inventory.Equipment.Logic;
using ElleLia.VF.Items.Inventory.Logic;
using ElleLia.VF.Movement.Logic;
using ElleLia.VF.Save.Logic;
using ElleLia.VF.Terrain.Logic;
using ElleLia.VF.Visualization.Logic;
using DG.Tweening;
using ElleLia.Helpers;
using ElleLia.Utility;
using KriptoFX.Blood;
using UnityEngine;
using UnityEngine.Rendering.HighDefinition;

namespace ElleLia.VF.Hunting.Logic
{
    public class SkinnableManager : LogicManager<IObjectContainer>, ISkinnable
    {
        public ItemSchemeSO[] SkinItems { get; }
        public InteractionDefinitionSO InteractionDefinition { get; }
        public SkinnableConfigSO Config => _config;
        public string InteractableName => _config.Name;
        public Transform DetectableTransform => Container.GameObject.transform;
        /// <summary>
        /// Same condition as the first guard in TryCreateInteraction, so selection and creation
        /// agree: the body must be dead, not yet skinned and not being skinned.
        /// </summary>
        public bool CanBeSelected => !_skinned && _isDead && _skinning == null;
        public string SaveRegisterID => "95f3a8da-d449-41d8-bdea-b172d87b66bb";
        public bool CanSaveObject => true;
        
        public event Action<ISkinnable> OnSkinned;
        public event Action OnInteractableUpdate;

        private readonly SkinnableConfigSO _config;
        
        private readonly ICoroutinesSceneManager _coroutines;
        private readonly IHuntingSceneManager _huntingManager;
        private readonly ITerrainSceneManager _terrainManager;
        private readonly ISceneAudioManager _audioManager;

        private bool _isDead;
        private bool _skinned;
        /// <summary>
        /// Non-null only between a successful TryCreateInteraction and InteractionFinish; the
        /// handlers below dereference it, so they depend on being called within that window.
        /// </summary>
        private Skinning _skinning;
        private Transform[] _skinningBloodSpawnPoints;
        private DecalProjector[] _skinningDecals;

        /// <summary>
        /// Round-robin cursors into the spawn points and the configured effect prefabs; they
        /// advance independently and wrap in InstantiateBloodSpit.
        /// </summary>
        private int _spawnPointIndex;
        private int _bloodIndex;
        
        public SkinnableManager(IObjectContainer p_container, SkinnableConfigSO p_config, Transform[] p_bloodSpawnPoints, DecalProjector[] p_skinningDecals) : base(p_container)
        {
            _coroutines = p_container.Scene.GetElement<ICoroutinesSceneManager>(true);
            _huntingManager = p_container.Scene.GetElement<IHuntingSceneManager>(true);
            _terrainManager = p_container.Scene.GetElement<ITerrainSceneManager>(true);
            _audioManager = p_container.Scene.GetElement<ISceneAudioManager>(true);
            _config = p_config;
            _skinningBloodSpawnPoints = p_bloodSpawnPoints;
            _skinningDecals = p_skinningDecals;
            
            // One item scheme per loot entry, in the same order as _config.Loot.
            SkinItems = new ItemSchemeSO[_config.Loot.Length];
            for (int i = 0; i < _config.Loot.Length; i++)
            {
                SkinItems[i] = _config.Loot[i].Item.ItemReference.ItemScheme;
            }
            
            InteractionsDatabaseSO interactionsDatabase = Container.Scene.Project.Databases.GetElement<InteractionsDatabaseSO>(true);
            InteractionDefinition = interactionsDatabase.GetElementByID(458770, true);

            // Decals stay hidden until SetBloodDecals shows them when skinning starts.
            for (int i = 0; i < _skinningDecals.Length; i++)
            {
                _skinningDecals[i].gameObject.SetActive(false);
            }
        }
        
        public void InitializeElement()
        {
            ITarget target = Container.GetElement<ITarget>(true);
            if (target != null)
            {
                // Subscribing covers a later death, and copying IsDead covers a target that is
                // already dead when this runs.
                target.OnDeath += SetupSkinnable;
                _isDead = target.IsDead;
            }
            
            IFaunaObjectManager faunaManager = Container.GetElement<IFaunaObjectManager>(false);
            if (faunaManager != null)
            {
                // The fauna manager asks this callback whether the body may be destroyed, and it
                // answers true only once the body is skinned.
                faunaManager.OnCanBeDestroyed += CanBeDestroyed;
            }
        }

        private void SetupSkinnable()
        {
            _isDead = true;
        }
        
        private bool CanBeDestroyed()
        {
            return _skinned;
        }

        public bool TryCreateInteraction(IInteractionObjectManager p_instigator, RaycastHit p_hitData, out Interaction.Logic.Interaction p_interaction)
        {
            p_interaction = null;
            if (_skinned || !_isDead || _skinning != null) return false;

            // The instigator needs animator, inventory and equipment managers; if any is missing,
            // the interaction is refused here instead of failing later in the handlers.
            IAnimatorObjectManager insAnimator = p_instigator.Container.GetElement<IAnimatorObjectManager>(false);
            if(insAnimator == null) return false;
            IInventoryObjectManager insInventory = p_instigator.Container.GetElement<IInventoryObjectManager>(false);
            if(insInventory == null) return false;
            IEquipmentPlayerManager insEquipment = p_instigator.Container.GetElement<IEquipmentPlayerManager>(false);
            if (insEquipment == null) return false;

            if (!CheckTool(insEquipment, out ToolItem knife)) return false;
            
            // Storing the interaction blocks any further ones until InteractionFinish clears it.
            _skinning = new Skinning(p_instigator, this, insEquipment, insInventory, insAnimator, knife);
            p_interaction = _skinning;
            return true;
        }

        private bool CheckTool(IEquipmentPlayerManager p_eq, out ToolItem p_knife)
        {
            p_knife = null;
            ToolItem heldItem = p_eq.GetItemInHand<ToolItem>();
            // A knife is any held ToolItem whose category equals the hunting config's knife
            // category; an empty hand or another tool fails.
            bool result = heldItem != null && heldItem.ItemCategory == _huntingManager.Config.KnifeItemCategory;
            if (result)
            {
                p_knife = heldItem;
            }
            
            return result;
        }

        /// <summary>
        /// Must run after TryCreateInteraction succeeds, because it subscribes to the _skinning
        /// that call created.
        /// </summary>
        public void AssignToInteraction()
        {
            _skinning.OnStartInteraction += InteractionStart;
            _skinning.OnFinishInteraction += InteractionFinish;
        }

        private void InteractionStart()
        {
            // The player path first tweens the camera holder's local rotation to zero over the
            // configured time, and starts the animation in PlayerSkinningStart only when the tween
            // completes; other instigators animate at once.
            if (_skinning.InstigatorInventory.Container.GameObject.CompareTag("Player"))
            {
                Container.Scene.GetElement<ICameraSceneManager>(true)
                    .CameraHolder.transform.DOLocalRotate(
                        Vector3.zero, _huntingManager.Config.PlayerSkinningCameraRotationTime)
                    .onComplete += PlayerSkinningStart;
            }
            else
            {
                _skinning.InstigatorAnimator.OnAnimationEnded += FinishSkinningOnAnimationEnded;
                _skinning.InstigatorAnimator.Play(_huntingManager.Config.SkinningAnimSetDefinition, null);
            }
            // Blood spits are driven by animation events for the whole interaction, until
            // InteractionFinish unsubscribes.
            _skinning.InstigatorAnimator.Events.OnAnimationEvent += HandleAnimEvents;
            
            // Stopping the coroutines owned by this manager before restarting the decal fade keeps
            // two fades from writing _Cutout at the same time.
            _coroutines.StopAllCoroutines(this);
            _coroutines.StartCoroutine(SetBloodDecals(), this);
        }

        private void InteractionFinish()
        {
            // The loot multiplier comes from the knife tier. The player's camera and transforms
            // are restored before the finish event fires and the state is cleared.
            float multiplier = _huntingManager.Config.GetAdditionalProductsChance(_skinning.Knife.Tier);
            _config.Loot.SetLoot(_skinning.InstigatorInventory, true, multiplier);
            if (_skinning.InstigatorInventory.Container.GameObject.CompareTag("Player"))
            {
                PlayerSkinningFinish();
            }
            
            _skinning.InstigatorAnimator.Events.OnAnimationEvent -= HandleAnimEvents;
            OnSkinned?.Invoke(this);
            _skinning = null;
            _skinned = true;
        }

        private void FinishSkinningOnAnimationEnded(string p_anim)
        {
            // The handler removes itself so it runs once per skinning, and LateFinish defers
            // finishing to the end of the frame instead of calling it inside the animator's
            // callback.
            _skinning.Knife.TakeDurability(_config.DurabilityTaken);
            _skinning.InstigatorAnimator.OnAnimationEnded -= FinishSkinningOnAnimationEnded;
            _coroutines.StartCoroutine(LateFinish(), this);
        }
        
        private IEnumerator LateFinish()
        {
            yield return new WaitForEndOfFrame();
            _skinning.FinishInteraction();
        }
        
        private void PlayerSkinningStart()
        {
            // Each TransformReparent stores its current setup and then reparents;
            // PlayerSkinningFinish undoes these in reverse order.
            foreach (var tr in _skinning.InstigatorInventory.Container.GameObject.GetComponents<TransformReparent>())
            {
                tr.Store();
                tr.Reparent();
            }
            _skinning.InstigatorAnimator.OnAnimationEnded += FinishSkinningOnAnimationEnded;
            _skinning.InstigatorAnimator.Play(_huntingManager.Config.SkinningAnimSetDefinition, null);

            // Crouch is turned off only when the instigator has a movement player manager.
            _skinning.InstigatorInventory.Container.GetElement<IMovementPlayerManager>(false)?.DisableCrouch();
        }
        
        private void PlayerSkinningFinish()
        {
            TransformReparent[] reparents = _skinning.InstigatorInventory.Container.GameObject.GetComponents<TransformReparent>();
            
            IMovementPlayerManager pm = _skinning.InstigatorInventory.Container
                .GetElement<IMovementPlayerManager>(true);
            ICameraSceneManager cm = Container.Scene
                .GetElement<ICameraSceneManager>(true);

            // The camera holder's position and rotation are reset, and the body's current X and Y
            // Euler angles are passed to the movement manager as its rotation.
            cm.ResetCameraHolderPosition();
            cm.ResetCameraHolderRotation();
            pm.OverrideRotationX(_skinning.InstigatorInventory.Container.GameObject.transform.eulerAngles.x);
            pm.OverrideRotationY(_skinning.InstigatorInventory.Container.GameObject.transform.eulerAngles.y);

            // Walks the components in the reverse of the order PlayerSkinningStart used, calling
            // Reparent and then Restore on each.
            foreach (TransformReparent tRep in reparents.Reverse())
            {
                tRep.Reparent();
                tRep.Restore();
            }
        }
        
        private void HandleAnimEvents(string p_event)
        {
            // Only the configured blood-spit event name spawns an effect; all other animation
            // events are ignored.
            if (p_event == _huntingManager.Config.SkinningBloodSpitEventDefinition.Name)
            {
                InstantiateBloodSpit();
            }
        }

        private void InstantiateBloodSpit()
        {
            // Both cursors wrap to zero before use. With 3 spawn points and 2 effects, successive
            // spits use the pairs (0,0), (1,1), (2,0), (0,1).
            if (_spawnPointIndex >= _skinningBloodSpawnPoints.Length)
            {
                _spawnPointIndex = 0;
            }
            if (_bloodIndex >= _huntingManager.Config.SkinningEffects.Length)
            {
                _bloodIndex = 0;
            }
            
            Transform bps = _skinningBloodSpawnPoints[_spawnPointIndex];
            var bfx = _huntingManager.Config.SkinningEffects[_bloodIndex];
            
            _spawnPointIndex++;
            _bloodIndex++;
            
            // Horizontal vector from the spawn point to the instigator, with height dropped so the
            // yaw stays flat; it is then negated so it points away from the instigator.
            Vector3 bfxDir = new Vector3(_skinning.Instigator.Container.GameObject.transform.position.x, 0,
                                         _skinning.Instigator.Container.GameObject.transform.position.z) - 
                             new Vector3(bps.position.x, 0, bps.position.z);
            bfxDir = -bfxDir;
            var spawnPosition = bps.position + Config.BloodFxSpawnOffset;
            // Atan2(x, z) gives the yaw of that direction measured from +Z. For a point straight
            // ahead in +Z the result is 0, so rot is 180 and the final yaw is 270 plus the
            // configured Y offset.
            var rot = Mathf.Atan2(bfxDir.x, bfxDir.z) * Mathf.Rad2Deg + 180f;
            var bfxRot = new Vector3(Config.BloodFxRotationOffset.x, rot + 90f + Config.BloodFxRotationOffset.y,
                Config.BloodFxRotationOffset.z);
            GameObject sp = UnityEngine.Object.Instantiate(bfx, spawnPosition, Quaternion.Euler(bfxRot));
            // The effect's ground height is set to the main terrain's Y position.
            sp.GetComponent<BFX_BloodSettings>().GroundHeight = _terrainManager.MainTerrain.transform.position.y;
            sp.transform.localScale *= Config.BloodFxScale;
        }
        
        /// <summary>
        /// Shows every decal at _Cutout 1, then lowers the value toward 0 over BloodDecalShowTime
        /// seconds, one step per frame. With a 2 s show time at 60 fps, each step is about 0.0083,
        /// or roughly 120 frames.
        /// </summary>
        private IEnumerator SetBloodDecals()
        {
            for (int i = 0; i < _skinningDecals.Length; i++)
            {
                _skinningDecals[i].gameObject.SetActive(true);
                _skinningDecals[i].material.SetFloat("_Cutout", 1);
            }
            
            float lerp = 1;
            
            while (lerp >= 0)
            {
                for (int j = 0; j < _skinningDecals.Length; j++)
                {
                    _skinningDecals[j].material.SetFloat("_Cutout", lerp);
                }
                
                yield return null;
                lerp -= Time.deltaTime / _config.BloodDecalShowTime;
            }

            // The loop exits once lerp goes negative, after last writing a small positive value,
            // so 0 is written explicitly to end exactly there.
            for (int i = 0; i < _skinningDecals.Length; i++)
            {
                _skinningDecals[i].material.SetFloat("_Cutout", 0);
            }
        }
                
        public void Save(ISaveRegisterController p_register)
        {
            // Slot 0 holds only the skinned flag; _isDead and any skinning in progress are not
            // stored.
            p_register.SetValue(0, _skinned, true);
        }

        public void Load(ILoadRegisterController p_register)
        {
            _skinned = p_register.GetValue<bool>(0, true);
        }
    }

    /// <summary>
    /// Carries the instigator's managers and knife gathered in TryCreateInteraction, so
    /// SkinnableManager's handlers reach them without new lookups.
    /// </summary>
    public class Skinning : Interaction.Logic.Interaction
    {
        public ISkinnable Skinnable { get; }
        public IAnimatorObjectManager InstigatorAnimator { get; }
        public IInventoryObjectManager InstigatorInventory { get; }
        public IEquipmentObjectManager InstigatorEquipment { get; }

        public ToolItem Knife { get; }

        public Skinning(IInteractionObjectManager p_instigator, ISkinnable p_skinnable, IEquipmentObjectManager p_instigatorEquipment, IInventoryObjectManager p_instigatorInventory, IAnimatorObjectManager p_instigatorAnimator,
            ToolItem p_knife) :
            base(p_instigator, p_skinnable)
        {
            Skinnable = p_skinnable;
            InstigatorEquipment = p_instigatorEquipment;
            InstigatorInventory = p_instigatorInventory;
            InstigatorAnimator = p_instigatorAnimator;
            Knife = p_knife;
        }
    }
}
