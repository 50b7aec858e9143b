/*
 * Shows a distance marker that fades in as the player approaches it along z and fades out once the
 * player has passed it. Update measures the player's z distance and starts the fades. Each fade
 * runs one coroutine per sprite and per text, and all of them are tracked in m_coroutine so that
 * ClearFades can stop them before a new fade begins. m_fading blocks new fades while one is
 * running and is cleared when a text fade completes. A game restart hides everything at once by
 * running zero-length fades.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class BestDistanceLine : MonoBehaviour
{
    private const float Z_DISTANCE_TO_SHOW = 80f;
    private const float Z_DISTANCE_TO_FADE = 4f;
    private const float LERP_TIME = 0.75f;

    [SerializeField] private List<SpriteRenderer> m_visuals;
    [SerializeField] private List<Text> m_texts;

    [SerializeField] private GameObject m_vfx;

    private Transform m_target;

    private bool m_fadeIn = true;
    private bool m_fading;

    private List<Coroutine> m_coroutine;
    
    /// <summary>
    /// Everything starts fully transparent, and the player is found once here, so a PlayerCharacter
    /// must already be in the scene when this object awakes.
    /// </summary>
    private void Awake()
    {
        m_coroutine = new List<Coroutine>();

        foreach (var item in m_visuals)
        {
            var color = item.color;
            color.a = 0;
            item.color = color;
        }

        foreach (var text in m_texts)
        {
            var color = text.color;
            color.a = 0;
            text.color = color;
        }
  
        var playerCharacter = FindObjectOfType<PlayerCharacter>();
        m_target = playerCharacter.transform;

        GameplayEvents.RestartedGame += HandleRestartedGame;
    }

    private void OnDestroy()
    {
        GameplayEvents.RestartedGame -= HandleRestartedGame;
    }

    private void FadeIn()
    {
        m_fading = true;

        // Stopping the running fades first keeps an earlier fade-out from fighting this one over
        // the same alpha values.
        ClearFades();

        foreach (var item in m_visuals)
        {
            var coroutine = StartCoroutine(LerpSpriteColour(item, 0, 1, LERP_TIME));
            m_coroutine.Add(coroutine);
        }

        foreach (var text in m_texts)
        {
            var coroutine = StartCoroutine(LerpTextMeshColour(text, 0, 1, LERP_TIME));
            m_coroutine.Add(coroutine);
        }
    }

    private void FadeOut()
    {
        ClearFades();

        foreach (var item in m_visuals)
        {
            var coroutine = StartCoroutine(LerpSpriteColour(item, 1, 0, LERP_TIME));
            m_coroutine.Add(coroutine);
        }

        foreach (var text in m_texts)
        {
            var coroutine = StartCoroutine(LerpTextMeshColour(text, 1, 0, LERP_TIME));
            m_coroutine.Add(coroutine);
        }
    }

    private void ClearFades()
    {
        if (m_coroutine != null)
        {
            foreach (var coroutine in m_coroutine)
            {
                if (coroutine != null)
                {
                    StopCoroutine(coroutine);
                }
            }
        
            m_coroutine.Clear();
        }
    }

    private void Update()
    {
        if (!m_fading)
        {
            // Example: with the player at z 30 and the line at z 100 the distance is 70, inside
            // the 80 show range, so the fade-in starts.
            var distanceFromPlayer = Mathf.Abs(m_target.position.z - transform.position.z);
            if(distanceFromPlayer < Z_DISTANCE_TO_SHOW && m_fadeIn)
            {
                FadeIn();
                m_fadeIn = true;
            }

            if (m_fadeIn)
            {
                // Fade out once the player is more than 4 units past the line, for example beyond
                // z 104 for a line at z 100.
                if (m_target.position.z > transform.position.z + Z_DISTANCE_TO_FADE)
                {
                    FadeOut();
                    m_fadeIn = false;
                }
            }
        }
    }

    IEnumerator LerpSpriteColour(SpriteRenderer target, float alpha, float toAlpha, float duration)
    {
        float counter = 0f;

        var col = target.color;
        col.a = toAlpha;

        while (counter < duration)
        {
            counter += Time.deltaTime;
            // Lerping from the current colour with a growing t eases toward the target and reaches
            // it when counter reaches duration.
            target.color = Color.Lerp(target.color, col, counter / duration);
            yield return null;
        }

        // Snapping to the target guarantees the exact final alpha; with a zero duration the loop
        // is skipped and this line alone applies it.
        target.color = col;

        if(!m_fadeIn)
        {
            m_vfx.SetActive(false);
        }
    }

    IEnumerator LerpTextMeshColour(Text target, float alpha, float toAlpha, float duration)
    {
        float counter = 0f;

        var col = target.color;
        col.a = toAlpha;
        
        while (counter < duration)
        {
            counter += Time.deltaTime;
            target.color = Color.Lerp(target.color, col, counter / duration);
            yield return null;
        }

        target.color = col;

        m_fading = false;
    }

    private void HandleRestartedGame()
    {
        if (m_fadeIn)
        {
            ClearFades();
            foreach (var item in m_visuals)
            {
                var coroutine = StartCoroutine(LerpSpriteColour(item, 1, 0, 0f));
                m_coroutine.Add(coroutine);
            }

            foreach (var text in m_texts)
            {
                var coroutine = StartCoroutine(LerpTextMeshColour(text, 1, 0, 0f));
                m_coroutine.Add(coroutine);
            }
        }
    }
}
