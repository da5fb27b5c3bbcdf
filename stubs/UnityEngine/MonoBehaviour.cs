// Stand-in for UnityEngine.MonoBehaviour / ScriptableObject: script base classes whose messages the registry sends.
using System;
using System.Collections;
using System.Threading;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool m_Awoken, m_EnabledCalled, m_Started;
        private CancellationTokenSource m_DestroyCts;

        // Cancelled when the object is destroyed.
        public CancellationToken destroyCancellationToken
        {
            get
            {
                if (m_DestroyCts == null)
                {
                    m_DestroyCts = new CancellationTokenSource();
                    if (m_Destroyed) m_DestroyCts.Cancel();
                }
                return m_DestroyCts.Token;
            }
        }

        internal void CancelDestroyToken() => m_DestroyCts?.Cancel();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            // Unity logs this as an error and returns null; this stub throws
            // InvalidOperationException.
            if (!isActiveAndEnabled)
                throw new InvalidOperationException($"Coroutine couldn't be started because '{name}' is inactive");
            return Coroutines.Start(this, routine);
        }

    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(Type type) => Make(type, null);

        // Stand-in API: an asset as loading makes it, its serialized fields filled before Awake and OnEnable.
        public static T LoadAsset<T>(Action<T> deserialize) where T : ScriptableObject =>
            (T)Make(typeof(T), so => deserialize((T)so));

        private static ScriptableObject Make(Type type, Action<ScriptableObject> deserialize)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, nonPublic: true);
            so.name = "";
            deserialize?.Invoke(so);
            ObjectRegistry.Awaken(so);
            return so;
        }
    }
}
