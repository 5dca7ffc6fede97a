/*
 * Builds a complete hunting scene in code and plays a scripted sequence on it, printing one line
 * per observed result for the tests to match. HuntingWorld creates every asset with
 * ScriptableObject.CreateInstance and fills its fields through chained Set calls. It then
 * registers the scene managers and creates and installs a player, a hunter and five animals. Time
 * moves only through Run, which steps the engine in 0.05-second frames and lets PlayClips advance
 * playing animations by hand. Main skins with both characters and saves, then loads that save into
 * a fresh world.
 */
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
using UnityEngine.UI;

namespace Example;

/// <summary>
/// Records its GameObject in the Spawned list when Awake runs; if no list has been assigned by
/// then, nothing is recorded.
/// </summary>
public class SpawnRecorder : MonoBehaviour
{
    public List<GameObject> Spawned;

    private void Awake() => Spawned?.Add(gameObject);
}

// The project's assets and the hunting scene as Unity loads them, and the frames Unity runs.
public class HuntingWorld
{
    /// <summary>
    /// Static, so it is shared by every HuntingWorld: the second world built in Main starts with
    /// the first world's blood still listed, and nothing here clears it.
    /// </summary>
    public static readonly List<GameObject> SpawnedBlood = new List<GameObject>();
    /// <summary>
    /// Static initializers run in textual order, so KnifeCategory must precede Knife, and Hide and
    /// Meat must precede DeerSkin; a field used before its line would be read as null.
    /// </summary>
    public static readonly ItemCategorySO KnifeCategory = Category("knife");
    public static readonly ItemSchemeSO Knife = Scheme("Knife", KnifeCategory), Axe = Scheme("Axe", Category("axe")), Hide = Scheme("Hide", Category("hide")), Meat = Scheme("Meat", Category("meat"));
    public static readonly SkinnableConfigSO DeerSkin = Skin("deer", Loot(Hide, 1, 3), Loot(Meat, 2, 2)), BoarSkin = Skin("boar", Loot(Hide, 1, 2));
    public static readonly FaunaObjectConfigSO DeerFauna = Asset<FaunaObjectConfigSO>("Deer"), BoarFauna = Asset<FaunaObjectConfigSO>("Boar");
    /// <summary>
    /// Only Stone and Bronze get a bonus entry, Bronze at 100 percent, so the player's Bronze knife
    /// adds one item to each loot line. The hunter's Iron knife has no entry, which the tests
    /// expect to be reported as an error while skinning still gives loot.
    /// </summary>
    public static readonly HuntingSceneConfig Config = new HuntingSceneConfig()
        .Set("_skinningEffects", new[] { Blood("BloodSpray"), Blood("BloodDrip") })
        .Set("_skinningAnimSetDefinition", Asset<AnimationActionSO>("Skinning"))
        .Set("_skinningBloodSpitEventDefinition", Asset<AnimationEventDefinitionSO>("BloodSpit"))
        .Set("_knifeItemCategory", KnifeCategory)
        .Set("_additionBonusPerTier", new List<KnifeTierAdditionProductsChance>
        {
            new KnifeTierAdditionProductsChance(ToolData.Tier.Stone),
            new KnifeTierAdditionProductsChance(ToolData.Tier.Bronze).Set("_percentageBonusForAdditionalItems", 100f)
        });
    public static readonly HuntingSceneInstallerSO Installer = Asset<HuntingSceneInstallerSO>("Installer").Set("_config", Config);
    /// <summary>
    /// The single interaction uses input Interact, which the InteractionSceneManager maps to E, and
    /// four texts from the Interactions string table.
    /// </summary>
    private static readonly InteractionsDatabaseSO _interactions = Asset<InteractionsDatabaseSO>("Interactions").Set("_elements", new[]
    {
        Asset<InteractionDefinitionSO>("Skinning").Set("_elementID", new ElementID(458770)).Set("_input", "Interact")
            .Set("_interactionTexts", new[] { "skin", "requires", "hold", "to_skin" }.Select(p_key => new LocalizedString("Interactions", p_key)).ToArray())
    });

    /// <summary>
    /// Length of one simulated frame in seconds: Run(2) runs 40 frames, and the 24-frame skinning
    /// clip takes 1.2 seconds.
    /// </summary>
    private const float FrameTime = 0.05f;

    public readonly SceneContainer Scene;
    public readonly Transform CameraHolder = new GameObject("CameraHolder").transform;
    public readonly AchievementsSceneManager Achievements;
    public readonly SaveSceneManager Save;
    public readonly ObjectContainer Player, Hunter;
    public readonly Dictionary<string, ObjectContainer> Animals = new Dictionary<string, ObjectContainer>();
    public readonly QuestPlayerManager Quest;
    /// <summary>
    /// Registered under key 6 with the InteractionUIController; BuildPanel creates its children,
    /// and Text and Shown read them back by name.
    /// </summary>
    public readonly UiElement Panel = new GameObject("InteractionPanel6").AddComponent<UiElement>();

    /// <summary>
    /// Frames played so far of each animator's current clip; the entry is dropped at frame 24 so
    /// the next clip counts from 1 again.
    /// </summary>
    private readonly Dictionary<AnimatorObjectManager, int> _clipFrames = new Dictionary<AnimatorObjectManager, int>();

    /// <summary>
    /// Most managers are created with their container and not kept; they are reached later through
    /// GetElement, as Main does for equipment and interaction. The two TransformReparent components
    /// are added before Player.Install and Scene.Install run.
    /// </summary>
    public HuntingWorld()
    {
        var project = new ProjectContainer();
        project.Databases.AddElement(_interactions);
        Scene = new SceneContainer(project);
        new CoroutinesSceneManager(Scene);
        new SceneAudioManager(Scene);
        new TerrainSceneManager(Scene, new GameObject("Terrain").AddComponent<Terrain>());
        CameraHolder.localRotation = Quaternion.Euler(new Vector3(30, 15, 0));
        new CameraSceneManager(Scene, CameraHolder);
        new CombatSceneManager(Scene);
        new FaunaSceneManager(Scene);
        new InteractionSceneManager(Scene, new Dictionary<string, string> { { "Interact", "E" } });
        // Lists both kinds of animal to kill and the deer to skin; the tests show that the
        // hunter's kills and a non-lethal hit do not unlock it.
        Achievements = new AchievementsSceneManager(Scene, ScriptableObject.CreateInstance<SkinAndKillAchivementSchemeSO>()
            .Set("_faunaToKill", new List<FaunaObjectConfigSO> { DeerFauna, BoarFauna })
            .Set("_faunaToSkinned", new List<SkinnableConfigSO> { DeerSkin }));
        Save = new SaveSceneManager(Scene);

        project.Player = Player = Character("player", "Player", new Vector3(0, 1.5f, 0));
        new MovementPlayerManager(Player);
        // Asks for two deer skinnings; the tests show that the hunter's deer and the player's boar
        // leave the count unchanged.
        Quest = new QuestPlayerManager(Player, ScriptableObject.CreateInstance<SkinningQuestNode>()
            .Set("_skinnableConfig", DeerSkin).Set("_amount", 2));
        // The knife model starts under RightHand; each loop pass adds one TransformReparent
        // targeting it, with LeftHand or SkinningPivot as the new parent.
        var knifeModel = Child<Transform>(Child<Transform>(Player.GameObject.transform, "RightHand"), "KnifeModel");
        foreach (var parent in new[] { "LeftHand", "SkinningPivot" })
        {
            Player.GameObject.AddComponent<TransformReparent>()
                .Set("_target", knifeModel).Set("_newParent", Child<Transform>(Player.GameObject.transform, parent));
        }
        Player.Install();
        Scene.Install(Installer);
        BuildPanel();
        // BuildPanel runs first, so the panel already has its named children and is inactive when
        // it is handed to the controller.
        new InteractionUIController(Scene, new Dictionary<uint, UiElement> { { 6, Panel } }, new SkinningUISubcontroller());

        Hunter = Character("hunter", "Untagged", new Vector3(10, 1.5f, 0));
        Hunter.Install();
        foreach (var (id, x, isDeer) in new[] { ("deer", 2, true), ("deer2", 12, true), ("deer3", -3, true), ("boar", 11, false), ("boar2", -2, false) })
        {
            Animals[id] = Animal(id, isDeer ? DeerFauna : BoarFauna, isDeer ? DeerSkin : BoarSkin, new Vector3(x, 1.5f, 1));
        }
    }

    public T Get<T>(string p_animal) => Animals[p_animal].GetElement<T>();

    /// <summary>
    /// The default damage of 100 equals the value every animal's TargetObjectManager is built with;
    /// Main hits boar2 for 40 first to leave it alive.
    /// </summary>
    public void Hit(string p_animal, ObjectContainer p_attacker, float p_damage = 100) =>
        Get<TargetObjectManager>(p_animal).Hit(new HitArgs(p_attacker, p_damage));

    public string Text(string p_reference) => Panel.GetReference<TextMeshProUGUI>(p_reference).text;
    public bool Shown(string p_reference) => Panel.GetReference<Transform>(p_reference).gameObject.activeSelf;
    public bool CanBeCleared(string p_animal) => Get<FaunaObjectManager>(p_animal).CanBeDestroyed;

    /// <summary>
    /// Time runs whether or not the interaction started; the default 2 seconds is 40 frames, enough
    /// for the 24-frame clip.
    /// </summary>
    public bool Skin(string p_animal, ObjectContainer p_instigator, float p_seconds = 2)
    {
        var started = p_instigator.GetElement<InteractionPlayerManager>().TryInteract(Get<ISkinnable>(p_animal), default);
        Run(p_seconds);
        return started;
    }

    public void Run(float p_seconds)
    {
        // Rounding rather than truncating keeps 1.3 seconds at 26 frames even if the float
        // division lands just under 26; zero or negative durations run no frame.
        for (var frames = (int)System.MathF.Round(p_seconds / FrameTime); frames > 0; frames--)
        {
            Engine.Step(FrameTime, PlayClips);
        }
    }

    // The skinning clip lasts 24 frames, with a BloodSpit event on frames 4, 12 and 20.
    private void PlayClips()
    {
        // ToList snapshots the playing animators first, so the events and AnimationEnded calls
        // below cannot change the sequence being enumerated; lookups that give null are skipped.
        foreach (var animator in Scene.Objects.Select(p_object => p_object.GetElement<AnimatorObjectManager>(false)).Where(p_animator => p_animator?.Playing != null).ToList())
        {
            var frame = _clipFrames[animator] = _clipFrames.GetValueOrDefault(animator) + 1;
            if (frame % 8 == 4)
            {
                animator.Events.AnimationEvent("BloodSpit");
            }
            if (frame == 24)
            {
                // Removed before AnimationEnded, so a clip started from that call counts from
                // frame 1 on the next step.
                _clipFrames.Remove(animator);
                animator.AnimationEnded();
            }
        }
    }

    /// <summary>
    /// Gives the player and the hunter the same four managers; the caller runs Install after adding
    /// anything else.
    /// </summary>
    private ObjectContainer Character(string p_id, string p_tag, Vector3 p_position)
    {
        var character = new ObjectContainer(Scene, new GameObject(p_id) { tag = p_tag }, p_id);
        character.GameObject.transform.position = p_position;
        new AnimatorObjectManager(character);
        new InventoryObjectManager(character);
        new EquipmentPlayerManager(character);
        new InteractionPlayerManager(character);
        return character;
    }

    /// <summary>
    /// Animals are installed at once; the blood points sit at local offsets Neck (0.6, 0.8, 0) and
    /// Belly (0, 0.4, 0.3) from the body.
    /// </summary>
    private ObjectContainer Animal(string p_id, FaunaObjectConfigSO p_fauna, SkinnableConfigSO p_skin, Vector3 p_position)
    {
        var animal = new ObjectContainer(Scene, new GameObject(p_id), p_id);
        var body = animal.GameObject.transform;
        body.position = p_position;
        new TargetObjectManager(animal, 100);
        new FaunaObjectManager(animal, p_fauna);
        animal.GameObject.AddComponent<SkinnableInstaller>().Set("_config", p_skin)
            .Set("_skinningBloodSpawnPoints", new[] { Child<Transform>(body, "Neck", new Vector3(0.6f, 0.8f, 0)), Child<Transform>(body, "Belly", new Vector3(0, 0.4f, 0.3f)) })
            .Set("_skinningDecals", new[] { Child<DecalProjector>(body, "DecalA"), Child<DecalProjector>(body, "DecalB") });
        animal.Install();
        return animal;
    }

    /// <summary>
    /// Child names must match those used by Text, Shown and Main. Each slot has one text child,
    /// Amount, which is what Main reads through GetComponentInChildren.
    /// </summary>
    private void BuildPanel()
    {
        foreach (var text in new[] { "Interaction_Text", "Interaction_First_Part", "Interaction_Second_Part", "Interaction_Keybind" })
        {
            Child<TextMeshProUGUI>(Panel.transform, text);
        }
        var skinItems = Child<HorizontalLayoutGroup>(Panel.transform, "Skin_Items").transform;
        for (var i = 0; i < 3; i++)
        {
            var slot = Child<Image>(skinItems, "Slot" + i).transform;
            Child<Image>(slot, "Icon");
            Child<TextMeshProUGUI>(slot, "Amount");
        }
        var requirements = Child<HorizontalLayoutGroup>(Panel.transform, "Requirements").transform;
        Child<Image>(requirements, "Required_Tool");
        Child<TextMeshProUGUI>(requirements, "Required_Tool_Name");
        Child<TextMeshProUGUI>(requirements, "Required_Tool_Label");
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

    /// <summary>
    /// Each effect prefab carries a SpawnRecorder pointing at SpawnedBlood; this is how Main lists
    /// the blood with its position and scale.
    /// </summary>
    private static GameObject Blood(string p_name)
    {
        var prefab = new GameObject(p_name);
        prefab.AddComponent<BFX_BloodSettings>();
        prefab.AddComponent<SpawnRecorder>().Spawned = SpawnedBlood;
        return prefab;
    }

    /// <summary>
    /// GetComponent returns a component the new object already has, so Child&lt;Transform&gt; gives
    /// the object's own transform instead of adding one.
    /// </summary>
    private static T Child<T>(Transform p_parent, string p_name, Vector3 p_position = default) where T : Component, new()
    {
        var child = new GameObject(p_name);
        child.transform.SetParent(p_parent);
        child.transform.localPosition = p_position;
        return child.GetComponent<T>() ?? child.AddComponent<T>();
    }
}

/// <summary>
/// _world is static and replaced halfway through Main; Unlocked and Requirement always read
/// whichever world is current.
/// </summary>
public static class Program
{
    private static HuntingWorld _world = new HuntingWorld();

    public static void Main()
    {
        var deer = _world.Get<ISkinnable>("deer");
        var player = _world.Player.GetElement<InteractionPlayerManager>();
        var equipment = _world.Player.GetElement<EquipmentPlayerManager>();
        var knife = new ToolItem(HuntingWorld.Knife, ToolData.Tier.Bronze, 50);
        Say($"knife category: {_world.Scene.GetElement<IHuntingSceneManager>().Config.KnifeItemCategory.LocalizedName}; skinnable: {deer.InteractableName}, skin items: {string.Join(", ", deer.SkinItems.Select(p_item => p_item.name))}");
        Say($"[quest] {_world.Quest.Current.GetObjectiveText()}");
        _world.Hit("boar", _world.Hunter);
        Say($"[achievement] boar killed by the hunter: unlocked {Unlocked()}");
        player.LookAt(_world.Animals["deer"]);
        Say($"[prompt] living deer, panel shown: {_world.Panel.gameObject.activeSelf}; refused, alive: {!player.TryInteract(deer, default)}");
        _world.Hit("deer", _world.Player);
        player.LookAt(_world.Animals["deer"]);
        var texts = new[] { "Interaction_Text", "Interaction_First_Part", "Interaction_Second_Part", "Interaction_Keybind" }.Select(_world.Text);
        // Enumerating a Transform yields its children, so this walks the three slots; a slot left
        // unused by the deer's two loot lines is inactive and prints hidden.
        var slots = _world.Panel.GetReference<Transform>("Skin_Items").Cast<Transform>().Select(p_slot => p_slot.gameObject.activeSelf ? p_slot.GetComponentInChildren<TextMeshProUGUI>().text : "hidden");
        Say($"[prompt] dead deer, panel shown: {_world.Panel.gameObject.activeSelf}: {string.Join(" | ", texts)}; amounts: {string.Join(", ", slots)}");
        Say($"[prompt] empty hand, requirement: {Requirement()}; refused: {!player.Interact()}");
        equipment.Equip(new ToolItem(HuntingWorld.Axe, ToolData.Tier.Iron, 60));
        Say($"[prompt] axe in hand, requirement: {Requirement()}; refused: {!player.Interact()}");
        equipment.Equip(knife);
        // Write without a newline keeps the knife and unequipped results on one output line, which
        // one test matches as a whole.
        Console.Write($"[prompt] knife equipped, requirement: {Requirement()}; ");
        equipment.Unequip();
        Say($"unequipped: {Requirement()}");
        equipment.Equip(knife);
        Say($"before: {Items(_world.Player)}, knife durability {knife.Durability}, corpse can be cleared {_world.CanBeCleared("deer")}");
        deer.OnSkinned += p_skinnable => Say($"OnSkinned: {p_skinnable.InteractableName}");
        _world.Skin("deer", _world.Player);
        foreach (var blood in HuntingWorld.SpawnedBlood)
        {
            Say($"blood {blood.name} at {blood.transform.position}, scale {blood.transform.localScale}");
        }
        var cutout = _world.Animals["deer"].GameObject.GetComponentInChildren<DecalProjector>().material.GetFloat("_Cutout");
        Say($"after: {Items(_world.Player)}, knife durability {knife.Durability}, decal cutout {cutout}, corpse can be cleared {_world.CanBeCleared("deer")}, refused: {!player.TryInteract(deer, default)}");
        var path = Path.Combine(Path.GetTempPath(), "hunting-save.json");
        _world.Save.Save(path);
        player.LookAt(_world.Animals["deer"]);
        Say($"[prompt] skinned deer, panel shown: {_world.Panel.gameObject.activeSelf}; [quest] {_world.Quest.Current.GetObjectiveText()}; [achievement] a boar left: unlocked {Unlocked()}");
        var hunterKnife = new ToolItem(HuntingWorld.Knife, ToolData.Tier.Iron, 40);
        _world.Hunter.GetElement<EquipmentPlayerManager>().Equip(hunterKnife);
        _world.Hit("deer2", _world.Hunter);
        // One 0.05-second frame, so the next line sees the Skinning clip still playing; Run(1.3)
        // then adds 26 frames, past the clip's 24.
        _world.Skin("deer2", _world.Hunter, 0.05f);
        Say($"hunter: animation {_world.Hunter.GetElement<AnimatorObjectManager>().Playing?.name} at once, camera holder rotation {_world.CameraHolder.localRotation.eulerAngles}");
        _world.Run(1.3f);
        Say($"hunter: {Items(_world.Hunter)}, knife durability {hunterKnife.Durability}");
        _world.Hit("boar2", _world.Player, 40);
        Say($"[achievement] boar2 hit, alive: unlocked {Unlocked()}");
        _world.Hit("boar2", _world.Player);
        Say($"[achievement] boar2 killed by the player: unlocked {Unlocked()}");
        _world.Skin("boar2", _world.Player);
        Say($"[quest] boar skinned: {_world.Quest.Current.GetObjectiveText()}");
        // Kept so the objective text is read from this node even if Current changes once the quest
        // completes.
        var node = _world.Quest.Current;
        _world.Hit("deer3", _world.Player);
        _world.Skin("deer3", _world.Player);
        Say($"[quest] deer3 skinned: {node.GetObjectiveText()}, complete {_world.Quest.IsCompleted}");

        // A fresh world; SpawnedBlood and the knife object, with its lowered durability, carry
        // over because neither belongs to a HuntingWorld instance.
        _world = new HuntingWorld();
        _world.Save.Load(path);
        _world.Player.GetElement<EquipmentPlayerManager>().Equip(knife);
        // In this world the hunter's kill only makes the deer dead; the tests expect the refusal,
        // the clearable corpse and the 1/2 count to come from the loaded save.
        _world.Hit("deer", _world.Hunter);
        Say($"[save] fresh scene, save of the first deer loaded; skinned deer refused: {!_world.Skin("deer", _world.Player)}, corpse can be cleared {_world.CanBeCleared("deer")}; unskinned boar: {_world.CanBeCleared("boar")}; [quest] {_world.Quest.Current.GetObjectiveText()}");
        _world.Hit("boar", _world.Player);
        Say($"[save] deer kill and skin loaded: a boar kill unlocks {Unlocked()}");
    }

    private static void Say(string p_line) => Console.WriteLine(p_line);
    private static bool Unlocked() => _world.Achievements.Unlocked.Count > 0;
    private static string Items(ObjectContainer p_character) => "inventory [" + string.Join(", ", p_character.GetElement<InventoryObjectManager>().Items.Select(p_item => $"{p_item.Key.name} x{p_item.Value}")) + "]";
    private static string Requirement() => _world.Shown("Requirements") ? $"{_world.Text("Required_Tool_Label")} {_world.Text("Required_Tool_Name")}" : "hidden";
}
