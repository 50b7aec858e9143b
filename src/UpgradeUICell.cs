/*
 * One upgrade button: it reads level, cost and affordability from UpgradeManager and shows them,
 * enabling the button only when the next level is affordable. Config is the single entry point and
 * Refresh calls it in refresh mode. Subclasses override IsMaxLevel to lock the button at the cap.
 */
using UnityEngine;
using KWGameplay;
using UnityEngine.UI;
using KWCore.Utils;

public class UpgradeUICell : MonoBehaviour
{
    [SerializeField]
    private const string REWARD_AD = "upgrade";
    [SerializeField]
    protected UpgradeManager.UpgradeType m_upgradeType;

    [Header("Visual Parent")]
    [SerializeField]
    protected Button m_button;
    [SerializeField]
    protected Text m_costText;
    [SerializeField]
    protected Text m_level;
    [SerializeField]
    protected GameObject m_videoIcon;
    [SerializeField]
    protected GameObject m_ftueObject;

    private void Awake()
    {
        // Hidden until ConfigVisual decides, so the hint never shows before the cell is
        // configured.
        m_ftueObject.SetActive(false);
    }

    protected virtual bool IsMaxLevel()
    {
        return false;
    }

    public virtual bool Config(bool checkForVideoReward = true, bool isRefresh = false)
    {
        if(checkForVideoReward)
        {
            var canAfford = CanAfford();
            if(!canAfford && !isRefresh)
            {
                var timesNotSeenBefore = TimesNotSeen();
                bool displayReward = timesNotSeenBefore >= GetTimesNotSeenFreeTarget();
            }
        }

        // Order matters: ConfigVisual runs after this and, at max level, sets interactable back to
        // false even when the next level is affordable.
        SetButtonInteractable();
        ConfigVisual();

        return true;
    }

    protected virtual int GetTimesNotSeenFreeTarget()
    {
        return 0;
    }

    protected virtual string GetLevelText()
    {
        // GetLevel is one-based, so an upgrade level of 0 in the manager reads "Level 1".
        string levelString = string.Format("Level {0}", GetLevel());
        return levelString;
    }

    private int TimesNotSeen()
    {
        // The count is stored in PlayerPrefs under the upgrade type's name and reads as 0 when
        // nothing was saved.
        var key = m_upgradeType.ToString();
        var timesNotSeenBefore = PlayerPrefs.GetInt(key, 0);
        return timesNotSeenBefore;
    }

    public virtual bool Refresh(bool checkForVideoReward = true)
    {
        return Config(checkForVideoReward, true);
    }

    protected virtual void ConfigVisual()
    {
        m_costText.text = MonoSingleton<UpgradeManager>.Instance.GetCostForNextUpgrade(m_upgradeType).ToString();
        m_videoIcon.SetActive(false);

        m_level.text = GetLevelText();
        TryShowFTUE();
        if (IsMaxLevel())
        {
            m_button.interactable = false;
            m_videoIcon.SetActive(false);
            // At the cap this fixed string replaces the level text.
            m_level.text = "Upgrades.Max";
        }
    }

    private void SetButtonInteractable()
    {
        bool canAfford = CanAfford();
        m_button.interactable = canAfford;
    }

    public virtual void OnPress()
    {
        SimpleHaptics.Trigger(SimpleHaptics.Type.LIGHT, 15, 0.1f);
        // Only requests the purchase with a light haptic; the cell does not refresh itself here.
        MonoSingleton<UpgradeManager>.Instance.HandlePurchaseUpgrade(m_upgradeType, false);
    }

    protected bool CanAfford()
    {
        return MonoSingleton<UpgradeManager>.Instance.CanAffordNextLevel(m_upgradeType);
    }

    protected int GetLevel()
    {
        return MonoSingleton<UpgradeManager>.Instance.GetUpgradeLevel(m_upgradeType) + 1;
    }

    private void TryShowFTUE()
    {
        bool canAfford = CanAfford();
        bool isFirstLevel = GetLevel() == 1;
        // The hint appears only at level 1, before anything is bought, and only while that first
        // upgrade is affordable.
        m_ftueObject.SetActive(canAfford && isFirstLevel);
    }
}
