/*
 * Gives scene code access to the main Unity terrain, passed in at construction and registered in
 * the scene container so it can be looked up by type.
 */
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Architecture.Logic;

namespace ElleLia.VF.Terrain.Logic
{
    public interface ITerrainSceneManager
    {
        UnityEngine.Terrain MainTerrain { get; }
    }

    public class TerrainSceneManager : LogicManager<ISceneContainer>, ITerrainSceneManager
    {
        public UnityEngine.Terrain MainTerrain { get; }

        public TerrainSceneManager(ISceneContainer p_container, UnityEngine.Terrain p_mainTerrain) : base(p_container)
        {
            MainTerrain = p_mainTerrain;
        }
    }
}
