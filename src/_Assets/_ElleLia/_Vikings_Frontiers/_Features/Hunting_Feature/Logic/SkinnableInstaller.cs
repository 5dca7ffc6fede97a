/*
 * Scene installer that builds a skinnable manager from the serialized config, blood spawn points
 * and decal projectors, handing it this installer's Container.
 */
using ElleLia.Core.Architecture.Logic;
using ElleLia.VF.Hunting.Data;
using UnityEngine;
using UnityEngine.Rendering.HighDefinition;

namespace ElleLia.VF.Hunting.Logic
{
    public class SkinnableInstaller : ObjectContainerInstaller
    {
        [SerializeField] private SkinnableConfigSO _config;
        [SerializeField] private Transform[] _skinningBloodSpawnPoints;
        [SerializeField] private DecalProjector[] _skinningDecals;

        public override void Install()
        {
            // The created manager is not kept in a field of this class.
            new SkinnableManager(Container, _config, _skinningBloodSpawnPoints, _skinningDecals);
        }
    }
}
