/*
 * Keeps a single long money balance, loaded from PlayerPrefs key "Bank" when the singleton
 * initialises, with 1000 as the default. Every change is saved immediately and broadcast through
 * MoneyValueChanged with the new balance.
 */
namespace KWGameplay
{
    using UnityEngine;
    using KWCore.Utils;

    public class SimpleBank : MonoSingleton<SimpleBank>
    {
        // Delegates and events
        //------------------------------------------------
        public delegate void LongDelegate(long longInteger);
        public static LongDelegate MoneyValueChanged;

        // Constants
        //-----------------------------------------------------
        public const string PREFS_BANK = "Bank";

        // Define variables
        //------------------------------------------------
        long m_money;

        // Properties
        //-------------------------------------------------
        public long Money { get { return m_money; } }

        // Static methods
        //---------------------------------------------------
        public static void SendMoneyValueChanged(long newValue)
        {
            if(MoneyValueChanged != null)
            {
                MoneyValueChanged(newValue);
            }
        }

        // Overriden Methods
        //-------------------------------------------------
        protected override void Init()
        {
            // A fresh install with no saved balance starts with 1000.
            m_money = PlayerPrefsExtension.GetLong(PREFS_BANK, 1000);

            // Raised during initialisation, so only listeners already subscribed get the loaded
            // balance.
            SendMoneyValueChanged(m_money);
        }

        // Methods
        //------------------------------------------------
        public void AddMoney(long money)
        {
            // Accepts negative amounts and does not check for a balance below zero.
            m_money += money;

            PlayerPrefsExtension.SetLong(PREFS_BANK, m_money);

            SendMoneyValueChanged(m_money);
        }

        public void OverrideMoney(long money)
        {
            m_money = money;

            PlayerPrefsExtension.SetLong(PREFS_BANK, m_money);

            SendMoneyValueChanged(m_money);
        }
            
        // Purchasing
        //------------------------------------------------------
        public bool Purchase(long cost)
        {
            // With 1000 money, a cost of 250 leaves 750, saves it and returns true; a cost of 1200
            // changes nothing and returns false.
            if (m_money >= cost )
            {
                m_money -= cost;
                PlayerPrefsExtension.SetLong(PREFS_BANK, m_money);

                SendMoneyValueChanged(m_money);
                
                return true;
            }

            return false;
        }

        public bool CanAfford(long cost)
        {
            // Same check as Purchase, without spending.
            if (m_money >= cost)
            {
                return true;
            }

            return false;
        }
    }

}
