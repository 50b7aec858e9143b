// Stand-in for the maker's shared library, written for this project from its callers in src/, not the maker's code.
using UnityEngine;

namespace KWCore.Utils
{
    public class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
    {
        protected static T s_instance;

        private bool m_initialised;

        public static T Instance
        {
            get
            {
                if (s_instance == null)
                {
                    s_instance = Object.FindObjectOfType<T>();
                    if (s_instance != null)
                    {
                        s_instance.InitOnce();
                    }
                }
                return s_instance;
            }
        }

        protected virtual void Awake()
        {
            s_instance = (T)this;
            InitOnce();
        }

        protected virtual void Init()
        {
        }

        protected virtual void OnDestroy()
        {
            if (s_instance == this)
            {
                s_instance = null;
            }
        }

        private void InitOnce()
        {
            if (m_initialised)
            {
                return;
            }
            m_initialised = true;
            Init();
        }
    }
}

namespace DradaVia.Utils
{
    public class MonoSingleton<T> : KWCore.Utils.MonoSingleton<T> where T : KWCore.Utils.MonoSingleton<T>
    {
    }
}
