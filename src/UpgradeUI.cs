/*
 * Owns the list of upgrade cells: on Start each cell configures itself once, and every
 * UpgradePurchased event refreshes all cells, since a purchase can change what each cell can
 * afford and shows.
 */
using System.Collections.Generic;
using UnityEngine;

public class UpgradeUI : MonoBehaviour
{
    [SerializeField]
    private List<UpgradeUICell> m_cells;

    private void Awake()
    {
        // Subscribed in Awake and removed in OnDestroy, so a destroyed list never receives the
        // static event.
        GameplayEvents.UpgradePurchased += HandleUpgradeDelegate;
    }

    private void CurrencyUpdate()
    {
        Refresh();
    }

    private void HandleGameSettingsUpdated()
    {
        Refresh();
    }

    private void Start()
    {
        ConfigButtons();
    }

    private void OnDestroy()
    {
        GameplayEvents.UpgradePurchased -= HandleUpgradeDelegate;
    }

    private void HandleUpgradeDelegate(UpgradeManager.UpgradeType type)
    {
        Refresh();
    }

    private void ConfigButtons()
    {
        for(int i = 0; i < m_cells.Count; i++)
        {
            UpgradeUICell cell = m_cells[i];
            cell.Config();
        }
    }

    private void Refresh()
    {
        for (int i = 0; i < m_cells.Count; i++)
        {
            UpgradeUICell cell = m_cells[i];
            cell.Refresh();
        }
    }
}
