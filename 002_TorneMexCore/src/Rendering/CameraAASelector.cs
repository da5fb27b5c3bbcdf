/*
 * On Awake, ensures the camera has URP's additional camera data, turns on post-processing, and
 * picks SMAA with one quality setting on desktop platforms or FXAA with another elsewhere. It runs
 * once, so later changes to the two quality fields don't apply until the next Awake.
 */
using UnityEngine;
using UnityEngine.Rendering.Universal;

namespace TorneMex.Core.Rendering
{
    /// <summary>
    /// Forces the Anti-Aliasing mode per platform.
    /// - SMAA on Desktop (Windows/Mac/Linux)
    /// - FXAA elsewhere
    /// </summary>
    [RequireComponent(typeof(Camera))]
    [DisallowMultipleComponent]
    public sealed class CameraAASelector : MonoBehaviour
    {
        [SerializeField] private AntialiasingQuality desktopQuality = AntialiasingQuality.High;
        [SerializeField] private AntialiasingQuality mobileQuality = AntialiasingQuality.Medium;

        private void Awake()
        {
            // Added only when the camera lacks it, so the settings below always have a target.
            UniversalAdditionalCameraData urpCamera = GetComponent<UniversalAdditionalCameraData>();
            if (urpCamera == null)
            {
                urpCamera = gameObject.AddComponent<UniversalAdditionalCameraData>();
            }

            urpCamera.renderPostProcessing = true;

            // Editor platforms count as desktop, so play mode in a Windows, macOS or Linux editor
            // uses SMAA even when the build target is mobile.
            if (IsDesktopPlatform())
            {
                urpCamera.antialiasing = AntialiasingMode.SubpixelMorphologicalAntiAliasing;
                urpCamera.antialiasingQuality = desktopQuality;
            }
            else
            {
                urpCamera.antialiasing = AntialiasingMode.FastApproximateAntialiasing;
                urpCamera.antialiasingQuality = mobileQuality;
            }
        }

        private static bool IsDesktopPlatform()
        {
            RuntimePlatform platform = Application.platform;
            return platform == RuntimePlatform.WindowsEditor
                || platform == RuntimePlatform.WindowsPlayer
                || platform == RuntimePlatform.OSXEditor
                || platform == RuntimePlatform.OSXPlayer
                || platform == RuntimePlatform.LinuxEditor
                || platform == RuntimePlatform.LinuxPlayer;
        }
    }
}
