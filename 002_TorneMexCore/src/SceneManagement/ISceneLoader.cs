/*
 * Contract for loading a scene by name or going to the main menu, plus string constants naming the
 * project's scenes.
 */
namespace TorneMex.Core.SceneManagement
{
    public interface ISceneLoader
    {
        void LoadScene(string sceneName);
        void LoadMainMenu();
    }

    public static class SceneNames
    {
        public const string Bootstrap = "Bootstrap";
        public const string MainMenu = "MainMenu";
        public const string Game = "Game";
        public const string Corridor = "Corridor";
    }
}
