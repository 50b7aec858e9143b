/*
 * Shows the bank balance as text and redraws it whenever SimpleBank reports a change. With
 * m_decreaseOverTime set, a drop in the balance counts down frame by frame instead of jumping.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using KWGameplay;
using KWCore.Utils;

public class BankDisplay : MonoBehaviour
{
    [SerializeField]
    private Text m_bankText;
    [SerializeField]
    private bool m_decreaseOverTime;
    private int m_currentValue;
    private int m_decreaseValueTarget;
    private bool m_decrease;

    private void Awake()
    {
        SimpleBank.MoneyValueChanged += HandleCurrencyUpdated;
    }

    private void Start()
    {
        SetState();
    }

    private void HandleCurrencyUpdated(long value)
    {
        Reconfig();
    }

    private void OnDestroy()
    {
        SimpleBank.MoneyValueChanged -= HandleCurrencyUpdated;
    }

    private int GetBalance()
    {
        // The balance is rounded down to a whole number before display.
        int currentBalance = Mathf.FloorToInt(MonoSingleton<SimpleBank>.Instance.Money);
        return currentBalance;
    }

    private void SetState()
    {
        int currentBalance = GetBalance();
        m_currentValue = currentBalance;
        SetStringAmount(currentBalance);
    }

    private void SetStringAmount(int amount)
    {
        m_bankText.text = amount.ToString();
    }

    private void Reconfig()
    {
        if (!m_decreaseOverTime)
        {
            SetState();
            return;
        }
        int currentBalance = GetBalance();
        // Only a fall below the shown value animates; a rise or no change snaps straight to the
        // new balance.
        m_decrease = currentBalance < m_currentValue;
        if (!m_decrease)
        {
            SetState();
        }
        m_decreaseValueTarget = currentBalance;
    }

    private void Update()
    {
        if (m_decrease)
        {
            if(m_decreaseValueTarget < m_currentValue)
            {
                int difference = m_currentValue - m_decreaseValueTarget;
                // Each frame subtracts the largest power of ten not above the gap, so it never
                // overshoots. From 1250 to 1000, the gap of 250 gives steps of 100 down to 1050;
                // the gap of 50 then gives steps of 10 down to 1000.
                int divisor = (int)Mathf.Pow(10f, (int)Mathf.Log10(difference));
                m_currentValue -= divisor;
                SetStringAmount(m_currentValue);

            }
            else
            {
                // Once the target is reached, the exact value is written and counting stops.
                SetStringAmount(m_decreaseValueTarget);
                m_decrease = false;
            }
        }
    }
}
