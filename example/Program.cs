using System.Collections.Generic;
using System.Linq;
using ElleLia.Core.Animator.Logic;
using ElleLia.Core.Architecture.Data;
using ElleLia.VF.Combat.Logic;
using ElleLia.VF.Construction.Data;
using ElleLia.VF.Fauna.Logic;
using ElleLia.VF.Hunting.Data;
using ElleLia.VF.Hunting.Logic;
using ElleLia.VF.Interaction.Logic;
using ElleLia.VF.Items.Data;
using ElleLia.VF.Items.Inventory.Equipment.Logic;
using ElleLia.VF.Items.Inventory.Logic;
using ElleLia.VF.Movement.Logic;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering.HighDefinition;
using ElleLia.Core.Animator.Data;
using ElleLia.Core.Audio.Logic;
using ElleLia.Core.Management.Logic;
using ElleLia.Core.Quests.Logic;
using ElleLia.Core.UI.Data;
using ElleLia.Utility;
using ElleLia.VF.Achievements.Logic;
using ElleLia.VF.Combat.Data;
using ElleLia.VF.Fauna.Data;
using ElleLia.VF.Hunting.Logic.Achivements;
using ElleLia.VF.Hunting.Presentation;
using ElleLia.VF.Interaction.Data;
using ElleLia.VF.Interaction.Presentation;
using ElleLia.VF.Items.Inventory.Data;
using ElleLia.VF.Save.Logic;
using ElleLia.VF.Terrain.Logic;
using ElleLia.VF.Visualization.Logic;
using KriptoFX.Blood;
using UnityEngine.Localization;
using System;
using System.IO;
using System.Text.Json;
using UnityEngine.UI;

namespace Example
{
    // Lets the host see the blood effects in the scene: each clone records itself on Awake.
    public class SpawnRecorder : MonoBehaviour
    {
        public List<GameObject> Spawned;

        private void Awake() => Spawned.Add(gameObject);
    }

    // The assets that Unity loads from the project (definitions, configs, prefabs), then the hunting scene as Unity
    // loads it, and the frames that Unity runs with the skinning clip's events.
    public class HuntingWorld
    {
        public static readonly List<GameObject> SpawnedBlood = new List<GameObject>();
        public static readonly ItemCategorySO KnifeCategory = Category("knife");
        public static readonly ItemSchemeSO Knife = Scheme("Knife", KnifeCategory), Axe = Scheme("Axe", Category("axe")), Hide = Scheme("Hide", Category("hide")), Meat = Scheme("Meat", Category("meat"));
        public static readonly SkinnableConfigSO DeerSkin = Skin("deer", Loot(Hide, 1, 3), Loot(Meat, 2, 2)), BoarSkin = Skin("boar", Loot(Hide, 1, 2));
        public static readonly FaunaObjectConfigSO DeerFauna = Asset<FaunaObjectConfigSO>("Deer"), BoarFauna = Asset<FaunaObjectConfigSO>("Boar");
        public static readonly HuntingSceneInstallerSO Installer = Asset<HuntingSceneInstallerSO>("HuntingSceneInstaller").Set("_config", new HuntingSceneConfig()
            .Set("_skinningEffects", new[] { Blood("BloodSpray"), Blood("BloodDrip") })
            .Set("_skinningAnimSetDefinition", Asset<AnimationActionSO>("Skinning"))
            .Set("_skinningBloodSpitEventDefinition", Asset<AnimationEventDefinitionSO>("BloodSpit"))
            .Set("_knifeItemCategory", KnifeCategory)
            .Set("_additionBonusPerTier", new List<KnifeTierAdditionProductsChance>
            {
                new KnifeTierAdditionProductsChance(ToolData.Tier.Stone),
                new KnifeTierAdditionProductsChance(ToolData.Tier.Bronze).Set("_percentageBonusForAdditionalItems", 100f)
            }));
        private static readonly InteractionsDatabaseSO _interactions = Asset<InteractionsDatabaseSO>("Interactions").Set("_elements", new[]
        {
            Asset<InteractionDefinitionSO>("Skinning").Set("_elementID", new ElementID(458770)).Set("_input", "Interact")
                .Set("_interactionTexts", new[] { "skin", "requires", "hold", "to_skin" }.Select(p_key => new LocalizedString("Interactions", p_key)).ToArray())
        });

        private const float FrameTime = 0.05f, ClipLength = 1.2f;
        private static readonly (float Time, string Name)[] _clipEvents = { (0.2f, "BloodSpit"), (0.4f, "Slash"), (0.6f, "BloodSpit"), (1f, "BloodSpit") };

        public readonly SceneContainer Scene;
        public readonly Transform CameraHolder = new GameObject("CameraHolder").transform;
        public readonly AchievementsSceneManager Achievements;
        public readonly SaveSceneManager Save;
        public readonly ObjectContainer Player, Hunter;
        public readonly Dictionary<string, ObjectContainer> Animals = new Dictionary<string, ObjectContainer>();
        public readonly QuestPlayerManager Quest;
        public readonly Transform KnifeModel;
        public readonly UiElement Panel = new GameObject("InteractionPanel6").AddComponent<UiElement>();

        private readonly Dictionary<AnimatorObjectManager, float> _clipTimes = new Dictionary<AnimatorObjectManager, float>();

        public HuntingWorld()
        {
            var project = new ProjectContainer();
            project.Databases.AddElement(_interactions);
            Scene = new SceneContainer(project);
            new CoroutinesSceneManager(Scene);
            new SceneAudioManager(Scene);
            var terrain = new GameObject("Terrain").AddComponent<Terrain>();
            terrain.transform.position = new Vector3(0, 1.5f, 0);
            new TerrainSceneManager(Scene, terrain);
            CameraHolder.localPosition = new Vector3(0, 1.7f, 0);
            CameraHolder.localRotation = Quaternion.Euler(new Vector3(30, 15, 0));
            new CameraSceneManager(Scene, CameraHolder);
            new CombatSceneManager(Scene);
            new FaunaSceneManager(Scene);
            new InteractionSceneManager(Scene, new Dictionary<string, string> { { "Interact", "E" } });
            Achievements = new AchievementsSceneManager(Scene, ScriptableObject.CreateInstance<SkinAndKillAchivementSchemeSO>()
                .Set("_faunaToKill", new List<FaunaObjectConfigSO> { DeerFauna, BoarFauna })
                .Set("_faunaToSkinned", new List<SkinnableConfigSO> { DeerSkin }));
            Save = new SaveSceneManager(Scene);

            project.Player = Player = Character("player", "Player", new Vector3(0, 1.5f, 0));
            new MovementPlayerManager(Player);
            Quest = new QuestPlayerManager(Player, ScriptableObject.CreateInstance<SkinningQuestNode>()
                .Set("_skinnableConfig", DeerSkin).Set("_amount", 2));
            KnifeModel = Child(Child(Player.GameObject.transform, "RightHand").transform, "KnifeModel").transform;
            foreach (var parent in new[] { "LeftHand", "SkinningPivot" })
            {
                Player.GameObject.AddComponent<TransformReparent>()
                    .Set("_target", KnifeModel).Set("_newParent", Child(Player.GameObject.transform, parent).transform);
            }
            Player.Install();
            Scene.Install(Installer);
            BuildPanel();
            new InteractionUIController(Scene, new Dictionary<uint, UiElement> { { 6, Panel } }, new SkinningUISubcontroller());

            Hunter = Character("hunter", "Untagged", new Vector3(10, 1.5f, 0));
            Hunter.Install();
            foreach (var (id, x, isDeer) in new[] { ("deer", 2, true), ("deer2", 12, true), ("deer3", -3, true), ("boar", 11, false), ("boar2", -2, false) })
            {
                Animals[id] = Animal(id, isDeer ? DeerFauna : BoarFauna, isDeer ? DeerSkin : BoarSkin, new Vector3(x, 1.5f, 1));
            }
        }

        public T Get<T>(string p_animal) => Animals[p_animal].GetElement<T>();

        public void Hit(string p_animal, ObjectContainer p_attacker, float p_damage = 100) =>
            Get<TargetObjectManager>(p_animal).Hit(new HitArgs(p_attacker, p_damage));

        public string Text(string p_reference) => Panel.GetReference<TextMeshProUGUI>(p_reference).text;

        public void Run(float p_seconds)
        {
            for (var frames = (int)System.MathF.Round(p_seconds / FrameTime); frames > 0; frames--)
            {
                Engine.Step(FrameTime, PlayClips);
            }
        }

        private void PlayClips()
        {
            foreach (var animator in Scene.Objects.Select(p_object => p_object.GetElement<AnimatorObjectManager>(false)).Where(p_animator => p_animator?.Playing != null).ToList())
            {
                var from = _clipTimes.GetValueOrDefault(animator);
                var to = _clipTimes[animator] = from + Time.deltaTime;
                foreach (var clipEvent in _clipEvents.Where(p_event => p_event.Time > from && p_event.Time <= to))
                {
                    animator.Events.AnimationEvent(clipEvent.Name);
                }
                if (to >= ClipLength - 1e-4f)
                {
                    _clipTimes.Remove(animator);
                    animator.AnimationEnded();
                }
            }
        }

        private ObjectContainer Character(string p_id, string p_tag, Vector3 p_position)
        {
            var character = new ObjectContainer(Scene, new GameObject(p_id) { tag = p_tag }, p_id);
            character.GameObject.transform.position = p_position;
            character.GameObject.transform.localRotation = Quaternion.Euler(new Vector3(0, 120, 0));
            new AnimatorObjectManager(character);
            new InventoryObjectManager(character);
            new EquipmentPlayerManager(character);
            new InteractionPlayerManager(character);
            return character;
        }

        private ObjectContainer Animal(string p_id, FaunaObjectConfigSO p_fauna, SkinnableConfigSO p_skin, Vector3 p_position)
        {
            var animal = new ObjectContainer(Scene, new GameObject(p_id), p_id);
            var body = animal.GameObject.transform;
            body.position = p_position;
            new TargetObjectManager(animal, 100);
            new FaunaObjectManager(animal, p_fauna);
            var neck = Child(body, "Neck").transform;
            neck.localPosition = new Vector3(0.6f, 0.8f, 0);
            var belly = Child(body, "Belly").transform;
            belly.localPosition = new Vector3(0, 0.4f, 0.3f);
            animal.GameObject.AddComponent<SkinnableInstaller>().Set("_config", p_skin).Set("_skinningBloodSpawnPoints", new[] { neck, belly })
                .Set("_skinningDecals", new[] { Child(body, "DecalA").AddComponent<DecalProjector>(), Child(body, "DecalB").AddComponent<DecalProjector>() });
            animal.Install();
            return animal;
        }

        private void BuildPanel()
        {
            foreach (var text in new[] { "Interaction_Text", "Interaction_First_Part", "Interaction_Second_Part", "Interaction_Keybind" })
            {
                Child(Panel.transform, text).AddComponent<TextMeshProUGUI>();
            }
            var skinItems = Child(Panel.transform, "Skin_Items");
            skinItems.AddComponent<HorizontalLayoutGroup>();
            for (var i = 0; i < 3; i++)
            {
                var slot = Child(skinItems.transform, "Slot" + i);
                slot.AddComponent<Image>();
                Child(slot.transform, "Icon").AddComponent<Image>();
                Child(slot.transform, "Amount").AddComponent<TextMeshProUGUI>();
            }
            var requirements = Child(Panel.transform, "Requirements");
            requirements.AddComponent<HorizontalLayoutGroup>();
            Child(requirements.transform, "Required_Tool").AddComponent<Image>();
            Child(requirements.transform, "Required_Tool_Name").AddComponent<TextMeshProUGUI>();
            Child(requirements.transform, "Required_Tool_Label").AddComponent<TextMeshProUGUI>();
            Panel.gameObject.SetActive(false);
        }

        private static T Asset<T>(string p_name) where T : ScriptableObject, new()
        {
            var asset = ScriptableObject.CreateInstance<T>();
            asset.name = p_name;
            return asset;
        }

        private static ItemCategorySO Category(string p_key) =>
            Asset<ItemCategorySO>(p_key).Set("_localizedName", new LocalizedString("Items", p_key)).Set("_icon", new Sprite());

        private static ItemSchemeSO Scheme(string p_name, ItemCategorySO p_category) =>
            Asset<ItemSchemeSO>(p_name).Set("_data", new ItemSchemeData().Set("_icon", new Sprite())).Set("_category", p_category);

        private static LootData Loot(ItemSchemeSO p_item, int p_min, int p_max) =>
            new LootData().Set("_item", new Item(p_item)).Set("_minAmount", p_min).Set("_maxAmount", p_max);

        private static SkinnableConfigSO Skin(string p_key, params LootData[] p_loot) =>
            Asset<SkinnableConfigSO>(p_key).Set("_name", new LocalizedString("Fauna", p_key)).Set("_loot", p_loot).Set("_bloodDecalShowTime", 1f);

        private static GameObject Blood(string p_name)
        {
            var prefab = new GameObject(p_name);
            prefab.AddComponent<BFX_BloodSettings>();
            prefab.AddComponent<SpawnRecorder>().Spawned = SpawnedBlood;
            return prefab;
        }

        private static GameObject Child(Transform p_parent, string p_name)
        {
            var child = new GameObject(p_name);
            child.transform.SetParent(p_parent);
            return child;
        }
    }

    internal static class Program
    {
        private static HuntingWorld _world = new HuntingWorld();

        private static void Main()
        {
            var deer = _world.Get<ISkinnable>("deer");
            var player = _world.Player.GetElement<InteractionPlayerManager>();
            var equipment = _world.Player.GetElement<EquipmentPlayerManager>();
            var inventory = _world.Player.GetElement<InventoryObjectManager>();
            var knife = new ToolItem(HuntingWorld.Knife, ToolData.Tier.Bronze, 50);
            Console.WriteLine($"knife category: {_world.Scene.GetElement<IHuntingSceneManager>().Config.KnifeItemCategory.LocalizedName}; deer: {deer.InteractableName}, skin items: {string.Join(", ", deer.SkinItems.Select(p_item => p_item.name))}");
            Console.WriteLine($"[quest] {_world.Quest.Current.GetObjectiveText()}");
            _world.Hit("boar", _world.Hunter);
            Console.WriteLine($"[achievement] boar killed by the hunter: unlocked {Unlocked()}");
            player.LookAt(_world.Animals["deer"]);
            Console.WriteLine($"[prompt] living deer: panel shown {_world.Panel.gameObject.activeSelf}; refused, alive: {!player.TryInteract(deer, default)}");
            _world.Hit("deer", _world.Player);
            player.LookAt(_world.Animals["deer"]);
            var slots = _world.Panel.GetReference<Transform>("Skin_Items").Cast<Transform>();
            Console.WriteLine($"[prompt] dead deer: panel shown {_world.Panel.gameObject.activeSelf}, \"{_world.Text("Interaction_Text")}\", \"{_world.Text("Interaction_First_Part")}\" [{_world.Text("Interaction_Keybind")}] \"{_world.Text("Interaction_Second_Part")}\", skin items: {string.Join(", ", slots.Select(p_slot => p_slot.gameObject.activeSelf ? p_slot.GetComponentInChildren<TextMeshProUGUI>().text : "hidden"))}");
            Requirement("empty hand", !player.Interact());
            equipment.Equip(new ToolItem(HuntingWorld.Axe, ToolData.Tier.Iron, 60));
            Requirement("axe in hand", !player.Interact());
            equipment.Equip(knife);
            Requirement("knife equipped", false);
            equipment.Unequip();
            Requirement("knife unequipped", false);
            equipment.Equip(knife);
            Console.WriteLine($"before: inventory [{Items(inventory)}], knife durability {knife.Durability}, corpse can be cleared {_world.Get<FaunaObjectManager>("deer").CanBeDestroyed}");
            deer.OnSkinned += p_skinnable => Console.WriteLine($"OnSkinned: {p_skinnable.InteractableName}");
            player.Interact();
            _world.Run(2f);
            foreach (var blood in HuntingWorld.SpawnedBlood)
            {
                Console.WriteLine($"blood {blood.name} at {blood.transform.position}, ground height {blood.GetComponent<BFX_BloodSettings>().GroundHeight}, scale {blood.transform.localScale}");
            }
            Console.WriteLine($"after: inventory [{Items(inventory)}], knife durability {knife.Durability}, decal cutout {_world.Animals["deer"].GameObject.GetComponentInChildren<DecalProjector>().material.GetFloat("_Cutout")}, corpse can be cleared {_world.Get<FaunaObjectManager>("deer").CanBeDestroyed}, refused again {!player.TryInteract(deer, default)}");
            player.LookAt(_world.Animals["deer"]);
            Console.WriteLine($"[prompt] skinned deer: panel shown {_world.Panel.gameObject.activeSelf}");
            Console.WriteLine($"[quest] {_world.Quest.Current.GetObjectiveText()}");
            Console.WriteLine($"[achievement] deer killed and skinned, a boar left: unlocked {Unlocked()}");
            var hunterKnife = new ToolItem(HuntingWorld.Knife, ToolData.Tier.Iron, 40);
            _world.Hunter.GetElement<EquipmentPlayerManager>().Equip(hunterKnife);
            _world.Hit("deer2", _world.Hunter);
            _world.Hunter.GetElement<InteractionPlayerManager>().TryInteract(_world.Get<ISkinnable>("deer2"), default);
            Console.WriteLine($"hunter skinning: animation {_world.Hunter.GetElement<AnimatorObjectManager>().Playing?.name}, camera holder rotation {_world.CameraHolder.localRotation.eulerAngles}");
            _world.Run(1.3f);
            Console.WriteLine($"hunter after: inventory [{Items(_world.Hunter.GetElement<InventoryObjectManager>())}], knife durability {hunterKnife.Durability}");
            _world.Hit("boar2", _world.Player, 40);
            Console.WriteLine($"[achievement] boar2 hit by the player, alive: unlocked {Unlocked()}");
            _world.Hit("boar2", _world.Player, 60);
            Console.WriteLine($"[achievement] boar2 killed by the player: unlocked {Unlocked()}");
            Skin("boar2");
            Console.WriteLine($"[quest] boar skinned: {_world.Quest.Current.GetObjectiveText()}");
            var node = _world.Quest.Current;
            _world.Hit("deer3", _world.Player);
            Skin("deer3");
            Console.WriteLine($"[quest] second deer skinned: {node.GetObjectiveText()}, quest complete {_world.Quest.IsCompleted}; [achievement] unlocks recorded: {_world.Achievements.Unlocked.Count}");

            var path = Path.Combine(Path.GetTempPath(), "hunting-save.json");
            _world.Save.Save(path);
            _world = new HuntingWorld();
            _world.Save.Load(path);
            _world.Player.GetElement<EquipmentPlayerManager>().Equip(knife);
            _world.Hit("deer", _world.Hunter);
            Console.WriteLine($"[save] loaded {path} in a fresh scene; skinned deer: refused {!_world.Player.GetElement<InteractionPlayerManager>().TryInteract(_world.Get<ISkinnable>("deer"), default)}, corpse can be cleared {_world.Get<FaunaObjectManager>("deer").CanBeDestroyed}; unskinned boar: corpse can be cleared {_world.Get<FaunaObjectManager>("boar").CanBeDestroyed}");
            _world.Save.Save(path);
            var registers = JsonDocument.Parse(File.ReadAllText(path)).RootElement;
            Console.WriteLine($"[save] achievement killed (deer, boar) and skinned (deer): {registers.GetProperty("f3783ed0-fce2-402a-b39f-3d5ca54735f2").GetProperty("Values")}; quest counter {registers.GetProperty("b3178da7-9fbf-4b16-89ef-90e10b95af71").GetProperty("Values")}, {_world.Quest.Current.GetObjectiveText()}");
        }

        private static bool Unlocked() => _world.Achievements.Unlocked.Count > 0;
        private static string Items(InventoryObjectManager p_inventory) => string.Join(", ", p_inventory.Items.Select(p_item => $"{p_item.Key.name} x{p_item.Value}"));

        private static void Requirement(string p_case, bool p_refused)
        {
            var shown = _world.Panel.GetReference<Transform>("Requirements").gameObject.activeSelf;
            Console.WriteLine($"[prompt] {p_case}: requirement shown {shown} \"{_world.Text("Required_Tool_Label")} {_world.Text("Required_Tool_Name")}\"" + (p_refused ? "; refused" : ""));
        }

        private static void Skin(string p_animal)
        {
            var player = _world.Player.GetElement<InteractionPlayerManager>();
            player.LookAt(_world.Animals[p_animal]);
            player.Interact();
            _world.Run(2f);
        }
    }
}
