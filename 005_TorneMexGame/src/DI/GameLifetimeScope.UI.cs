/*
 * Each of the four UI managers is looked up as a component already present in the scope's scene
 * hierarchy. None is created by the container, so each must exist in the scene.
 */
using TorneMex.Game.UI.CardPick;
using TorneMex.Game.UI.GameOver;
using TorneMex.Game.UI.HUD.Managers;
using TorneMex.Game.UI.PauseMenu.Managers;
using VContainer;
using VContainer.Unity;

namespace TorneMex.Game.DI
{
    internal static class GameLifetimeScopeUI
    {
        public static void RegisterUI(this IContainerBuilder builder, GameLifetimeScope scope)
        {
            builder.RegisterComponentInHierarchy<HUDManager>();
            builder.RegisterComponentInHierarchy<PauseMenuManager>();
            builder.RegisterComponentInHierarchy<CardPickManager>();
            builder.RegisterComponentInHierarchy<GameOverManager>();
        }
    }
}
