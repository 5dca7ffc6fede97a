/*
 * Writes and reads a scene's save file as JSON. Savables yields an id plus save and load callbacks
 * for three sources: each object's ISavableObjectManager elements that allow saving, the scene's
 * achievement controllers, and the player's quest nodes. Save gives each source a fresh
 * SaveRegister and writes the id-to-register dictionary to the path. Load reads that dictionary
 * back and hands each source the register stored under its id.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Architecture.Logic;
using ElleLia.Core.Quests.Logic;
using ElleLia.Core.Save.Logic;
using ElleLia.VF.Achievements.Logic;

namespace ElleLia.VF.Save.Logic
{
    public interface ISavableObjectManager
    {
        string SaveRegisterID { get; }
        bool CanSaveObject { get; }
        void Save(ISaveRegisterController p_register);
        void Load(ILoadRegisterController p_register);
    }

    /// <summary>
    /// The concrete SceneContainer is required because Savables walks its Objects list.
    /// </summary>
    public class SaveSceneManager : LogicManager<SceneContainer>
    {
        public SaveSceneManager(SceneContainer p_container) : base(p_container)
        {
        }

        public void Save(string p_path)
        {
            var registers = new Dictionary<string, SaveRegister>();
            foreach (var (id, save, _) in Savables())
            {
                // The indexer assignment means two savables with the same id leave only the later
                // register in the file.
                save(registers[id] = new SaveRegister());
            }
            File.WriteAllText(p_path, JsonSerializer.Serialize(registers));
        }

        public void Load(string p_path)
        {
            // SaveRegister's public Values setter lets System.Text.Json fill each register.
            var registers = JsonSerializer.Deserialize<Dictionary<string, SaveRegister>>(File.ReadAllText(p_path));
            foreach (var (id, _, load) in Savables())
            {
                // Savables missing from the file are skipped and keep their current state; file
                // entries matching no current savable are ignored.
                if (registers.TryGetValue(id, out var register))
                {
                    load(register);
                }
            }
        }

        /// <summary>
        /// Sources are yielded in order: objects, achievements, quest nodes. A missing achievement
        /// or quest manager yields nothing for that group through the null-conditional fallbacks,
        /// but Project.Player must still be set.
        /// </summary>
        private IEnumerable<(string, Action<SaveRegister>, Action<SaveRegister>)> Savables()
        {
            foreach (var savableObject in Container.Objects)
            {
                foreach (var savable in savableObject.GetElements<ISavableObjectManager>().Where(p_savable => p_savable.CanSaveObject))
                {
                    // For example, object id Tree01 with register id Health gives the key
                    // Tree01/Health, while achievement and quest ids are used as they are.
                    yield return (savableObject.Id + "/" + savable.SaveRegisterID, savable.Save, savable.Load);
                }
            }
            foreach (var controller in Container.GetElement<AchievementsSceneManager>(false)?.Controllers ?? new List<AchievementController>())
            {
                yield return (controller.GetSaveRegisterID(), controller.Save, controller.Load);
            }
            foreach (var node in Container.Project.Player.GetElement<QuestPlayerManager>(false)?.Nodes ?? new QuestNode[0])
            {
                yield return (node.SaveRegisterID, node.Save, node.Load);
            }
        }
    }
}
