/*
 * Waits one frame, then loads the scene named by a one-shot PlayerPrefs key, or the serialized
 * default when the key is absent.
 */
using Cysharp.Threading.Tasks;
using TorneMex.Core.Utils;
using UnityEngine;

namespace TorneMex.Core.SceneManagement
{
    public sealed class BootstrapSceneLoader : MonoBehaviour
    {
        [SerializeField] private string _defaultScene = "MainMenu";

        private async UniTaskVoid Start()
        {
            // Yield one frame before SceneLoader.Instance is accessed
            await UniTask.Yield(destroyCancellationToken);

            string targetScene = PlayerPrefs.GetString(
                "EditorBootstrap_TargetScene", _defaultScene);
            // Deleting the key limits the override to this launch.
            PlayerPrefs.DeleteKey("EditorBootstrap_TargetScene");
            SceneLoader.Instance.LoadScene(targetScene);
        }
    }
}
