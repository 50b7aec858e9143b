/*
 * Shows the best distance from DistanceManager as plain text, read once at Start and not updated
 * afterwards.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DistanceDisplay : MonoBehaviour
{
    [SerializeField]
    private Text m_distanceText;
    
    private void Start()
    {
        SetState();
    }
    private void SetState()
    {
        float bestDistance = DistanceManager.Instance.GetBestDistance();
        m_distanceText.text = bestDistance.ToString();
    }
}
