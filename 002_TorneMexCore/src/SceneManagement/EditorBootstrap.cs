/*
 * Holds constants naming the bootstrap scene and a string key for an editor target scene.
 */
namespace TorneMex.Core.SceneManagement
{
    public static class EditorBootstrap
    {
        internal const string BootstrapSceneName = SceneNames.Bootstrap;
        internal const string TargetSceneKey = "EditorBootstrap_TargetScene";
    }
}
