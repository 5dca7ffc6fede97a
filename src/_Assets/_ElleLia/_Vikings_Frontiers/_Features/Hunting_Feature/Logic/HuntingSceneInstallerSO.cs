/*
 * Zenject asset installer that binds one hunting scene manager, built with the serialized scene
 * config, for the whole container.
 */
using ElleLia.VF.Hunting.Data;
using UnityEngine;
using Zenject;

namespace ElleLia.VF.Hunting.Logic
{
    [CreateAssetMenu(menuName = "Installers/Hunting/Hunting Scene Installer")]
    public class HuntingSceneInstallerSO : ScriptableObjectInstaller
    {
        [SerializeField] private HuntingSceneConfig _config;

        public override void InstallBindings()
        {
            // NonLazy makes Zenject create the manager when the container starts instead of on
            // first injection.
            Container.Bind<IHuntingSceneManager>().To<HuntingSceneManager>().AsSingle()
                .WithArguments(_config)
                .NonLazy();
        }
    }
}
