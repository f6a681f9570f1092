/*
 * Holds a cash balance and reports each change made through SetBalance, AddCash or SubstractCash
 * by invoking onBalanceChanged with the new balance and the signed amount moved. Setting the
 * balance directly reports a change of zero.
 */
using System;
using UnityEngine;

namespace TankMerger {
    [Serializable]
    public class Wallet {
        public delegate void OnBalanceChanged( HInt newBalance, HInt amountChanged );

        [SerializeField] private HInt cash;

        public OnBalanceChanged onBalanceChanged;

        /// <summary>
        /// Neither constructor invokes onBalanceChanged.
        /// </summary>
        public Wallet() {
            cash = new HInt( 0 );
        }

        public Wallet( HInt balance ) {
            cash = balance;
        }

        public void SetBalance( HInt balance ) {
            cash = balance;
            NotifyBalanceChanged( (HInt)0 );
        }

        public HInt GetBalance() {
            return cash;
        }

        public void SubstractCash( HInt amount ) {
            cash -= amount;
            // The change is reported as a negative amount, so subtracting 50 reports -50 and
            // listeners can tell spending from earning.
            NotifyBalanceChanged( (HInt)0 - amount );
        }

        public void AddCash( HInt amount ) {
            cash += amount;
            NotifyBalanceChanged( amount );
        }

        private void NotifyBalanceChanged( HInt amountChanged ) {
            onBalanceChanged?.Invoke( GetBalance(), amountChanged );
        }
    }
}
