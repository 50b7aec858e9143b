// Stand-in for the maker's shared library, written for this project from its callers in src/, not the maker's code.
using System;
using System.Collections;
using UnityEngine;

namespace KWCore.UI
{
    public class UIAnimator : MonoBehaviour
    {
        [SerializeField]
        private Animator m_animator;

        private Coroutine m_waitRoutine;

        protected virtual void Awake()
        {
            if (m_animator == null)
            {
                m_animator = GetComponent<Animator>();
            }
        }

        public void PlayAnimation(string name, Action onFinished = null, float startTime = 0f, bool loop = false)
        {
            if (m_animator == null)
            {
                m_animator = GetComponent<Animator>();
            }
            m_animator.Play(name, 0, startTime);

            if (m_waitRoutine != null)
            {
                StopCoroutine(m_waitRoutine);
                m_waitRoutine = null;
            }

            if (onFinished != null && !loop)
            {
                m_waitRoutine = StartCoroutine(WaitForClip(GetClipLength(name), onFinished));
            }
        }

        private IEnumerator WaitForClip(float length, Action onFinished)
        {
            if (m_animator.updateMode == AnimatorUpdateMode.UnscaledTime)
            {
                yield return new WaitForSecondsRealtime(length);
            }
            else
            {
                yield return new WaitForSeconds(length);
            }
            m_waitRoutine = null;
            onFinished();
        }

        private float GetClipLength(string name)
        {
            RuntimeAnimatorController controller = m_animator.runtimeAnimatorController;
            if (controller == null)
            {
                return 0f;
            }
            foreach (AnimationClip clip in controller.animationClips)
            {
                if (clip != null && clip.name == name)
                {
                    return clip.length;
                }
            }
            return 0f;
        }
    }
}

namespace DradaVia.UI
{
    public class UIAnimator : KWCore.UI.UIAnimator
    {
    }
}
