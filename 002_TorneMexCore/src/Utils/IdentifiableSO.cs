/*
 * Gives each asset a persistent GUID id, created in OnValidate when empty; until then, Id falls
 * back to the asset name.
 */
using TorneMex.Core.Interfaces;
using UnityEngine;

namespace TorneMex.Core.Utils
{
    public abstract class IdentifiableSO : ScriptableObject, IIdentifiable
    {
        [HideInInspector] [SerializeField] private string _id = "";

        public string Id => !string.IsNullOrEmpty(_id) ? _id : name;

        protected virtual void OnValidate()
        {
            if (string.IsNullOrEmpty(_id)) _id = System.Guid.NewGuid().ToString();
        }
    }
}
