/*
 * Keeps one long balance per resource id, loaded from PlayerPrefs under "Resource_" plus the id
 * when the id is registered. Every change is written back to PlayerPrefs and broadcast through
 * ResourceValueChanged with the new value. RegisterResource must run once per id before any other
 * call; the getters, Add, Purchase and CanAfford index the dictionary and throw
 * KeyNotFoundException for an unregistered id.
 */
namespace KWGameplay
{
    using System.Collections.Generic;
    using UnityEngine;
    using KWCore.Utils;

    public class ResourcesManager : MonoSingleton<ResourcesManager>
    {
        // Delegates and events
        //------------------------------------------------
        public delegate void StringLongDelegate(string name, long longInteger);
        public static StringLongDelegate ResourceValueChanged;

        // Constants
        //-----------------------------------------------------
        public const string PREFS_RESOURCE = "Resource_";
        
        // Define variables
        //------------------------------------------------
        [SerializeField]
        private Dictionary<string, long> m_resourcesValues = new Dictionary<string, long>();

        // Static methods
        //---------------------------------------------------
        public static void SendResourceValueChanged(string resource, long newValue)
        {
            if (ResourceValueChanged != null)
            {
                ResourceValueChanged(resource, newValue);
            }
        }

        // Overriden Methods
        //-------------------------------------------------
        protected override void Init()
        {

        }

        // Methods
        //------------------------------------------------
        public void RegisterResource(string resourceId)
        {
            // A resource with no saved value starts at 0.
            long amount = PlayerPrefsExtension.GetLong(PREFS_RESOURCE + resourceId, 0);
            // Dictionary.Add throws ArgumentException if the id is already registered, so each id
            // can be registered only once.
            m_resourcesValues.Add(resourceId, amount);

            SendResourceValueChanged(resourceId, amount);
        }

        public long GetResource(string resourceId)
        {
            // Throws KeyNotFoundException for an id that was never registered.
            return m_resourcesValues[resourceId];
        }

        public void Add(string resourceId, long value)
        {
            // The amount is not range-checked, so a negative value subtracts and the sum can go
            // below zero.
            long newValue = m_resourcesValues[resourceId];
            newValue += value;

            PlayerPrefsExtension.SetLong(PREFS_RESOURCE + resourceId, newValue);

            m_resourcesValues[resourceId] = newValue;

            SendResourceValueChanged(resourceId, newValue);
        }

        public void OverrideValue(string resourceId, long newValue)
        {
            PlayerPrefsExtension.SetLong(PREFS_RESOURCE + resourceId, newValue);
            // The indexer setter adds the entry if missing, so this call also works for an id that
            // was never registered.
            m_resourcesValues[resourceId] = newValue;

            SendResourceValueChanged(resourceId, newValue);
        }
            
        // Purchasing
        //------------------------------------------------------
        public bool Purchase(string resourceId, long cost)
        {
            long newValue = m_resourcesValues[resourceId];

            // A balance equal to the cost succeeds and leaves 0; with balance 100 and cost 150
            // nothing changes and false is returned.
            if (newValue >= cost )
            {
                newValue -= cost;
                PlayerPrefsExtension.SetLong(PREFS_RESOURCE + resourceId, newValue);
                m_resourcesValues[resourceId] = newValue;

                SendResourceValueChanged(resourceId, newValue);
                
                return true;
            }

            return false;
        }

        public bool CanAfford(string resourceId, long cost)
        {
            // Same test as Purchase, without changing or saving anything.
            long newValue = m_resourcesValues[resourceId];

            if (newValue >= cost)
            {
                return true;
            }

            return false;
        }
    }




}
