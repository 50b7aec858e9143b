// Stand-in for the maker's shared library, written for this project from its callers in src/, not the maker's code.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace KWCore.UI
{
    public class PopUpBase : MonoBehaviour
    {
        private static List<PopUpBase> s_openPopups = new List<PopUpBase>();

        [SerializeField]
        protected UIAnimator m_uiAnimator;

        private Action m_onClosed;

        public static T ShowPopup<T>(string path, Action onClosed = null) where T : PopUpBase
        {
            GameObject prefab = Resources.Load<GameObject>(path);
            if (prefab == null)
            {
                Debug.LogError("No popup prefab at " + path);
                return null;
            }

            GameObject instance = Instantiate(prefab);
            T popup = instance.GetComponent<T>();
            if (popup == null)
            {
                Debug.LogError("The popup at " + path + " has no " + typeof(T).Name);
                Destroy(instance);
                return null;
            }

            popup.m_onClosed = onClosed;
            s_openPopups.Add(popup);
            return popup;
        }

        public static bool IsTherePopupActive()
        {
            s_openPopups.RemoveAll(popup => popup == null);
            return s_openPopups.Count > 0;
        }

        public void Close()
        {
            s_openPopups.Remove(this);
            Destroy(gameObject);

            Action onClosed = m_onClosed;
            m_onClosed = null;
            onClosed?.Invoke();
        }

        protected virtual void OnDestroy()
        {
            s_openPopups.Remove(this);
        }
    }
}

namespace DradaVia.UI
{
    public class PopUpBase : KWCore.UI.PopUpBase
    {
    }
}
