/*
 * Keeps the open screens as a stack under the root canvas: a pushed screen hides the one below it,
 * a replaced screen takes the top one's place, and popping the top one shows the one beneath.
 */
using System.Collections.Generic;
using UnityEngine;

namespace UI
{
    public class ScreenManager : KWCore.Utils.MonoSingleton<ScreenManager>
    {
        private Canvas m_rootCanvas;
        private List<Screen> m_screens = new List<Screen>();

        protected override void Init()
        {
        }

        public void SetRootCanvas(Canvas canvas)
        {
            m_rootCanvas = canvas;
        }

        public void PushScreen(Screen prefab, bool animate)
        {
            Screen top = GetTopScreen();
            if (top != null)
            {
                top.gameObject.SetActive(false);
            }
            m_screens.Add(CreateScreen(prefab));
        }

        public void ReplaceScreen(Screen prefab, bool animate)
        {
            Screen top = GetTopScreen();
            if (top != null)
            {
                Destroy(top.gameObject);
            }
            if (m_screens.Count > 0)
            {
                m_screens.RemoveAt(m_screens.Count - 1);
            }
            m_screens.Add(CreateScreen(prefab));
        }

        public void PopScreen()
        {
            if (m_screens.Count <= 1)
            {
                return;
            }
            Screen top = GetTopScreen();
            if (top != null)
            {
                Destroy(top.gameObject);
            }
            m_screens.RemoveAt(m_screens.Count - 1);

            Screen below = GetTopScreen();
            if (below != null)
            {
                below.gameObject.SetActive(true);
            }
        }

        private Screen GetTopScreen()
        {
            if (m_screens.Count == 0)
            {
                return null;
            }
            return m_screens[m_screens.Count - 1];
        }

        private Screen CreateScreen(Screen prefab)
        {
            return Instantiate(prefab, m_rootCanvas.transform);
        }
    }
}
