/*
 * Base class for UI screens: each carries a ScreenID and a UIAnimator for subclasses, and both
 * OnBackPressed and OnBlackClicked pop the top screen from ScreenManager unless a subclass
 * overrides them.
 */
using UnityEngine;
using KWCore.UI;
using KWCore.Utils;

namespace UI
{
    public class Screen : MonoBehaviour
    {
        [SerializeField]
        private GameScreenManager.ScreenID m_screenID;
        [SerializeField]
        protected UIAnimator m_uiAnimator;

        public GameScreenManager.ScreenID GetScreenID()
        {
            return m_screenID;
        }

        public virtual void OnBackPressed()
        {
            ScreenManager.Instance.PopScreen();
        }

        public virtual void OnBlackClicked()
        {
            ScreenManager.Instance.PopScreen();
        }
    }
}
