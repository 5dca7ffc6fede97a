/*
 * An interactable, detectable, savable object that exposes its skin items and its config, and
 * raises OnSkinned; the achievement controller records that config when the event fires.
 */
using System;
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Architecture.Logic;
using ElleLia.Core.Detection.Data;
using ElleLia.VF.Hunting.Data;
using ElleLia.VF.Interaction.Logic;
using ElleLia.VF.Items.Data;
using ElleLia.VF.Save.Logic;

namespace ElleLia.VF.Hunting.Logic
{
    public interface ISkinnable : IInteractableObjectManager, ILogicManager<IObjectContainer>, IDetectable, ISavableObjectManager
    {
        ItemSchemeSO[] SkinItems { get; }
        SkinnableConfigSO Config { get; }

        event Action<ISkinnable> OnSkinned;
    }
}
