/*
 * The first instance per derived type to Awake becomes Instance and survives scene loads; later
 * ones destroy their GameObject; Instance clears when its holder is destroyed.
 */
using UnityEngine;

namespace TorneMex.Core.Utils
{
    public abstract class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
    {
        public static T Instance { get; private set; }

        protected virtual void Awake()
        {
            if (Instance != null) { Destroy(gameObject); return; }
            Instance = (T)this;
            DontDestroyOnLoad(gameObject);
        }

        protected virtual void OnDestroy()
        {
            if (Instance == this) Instance = null;
        }
    }
}
