/*
 * Loads the coin count once in Awake, and AddCoins writes the new total back to PlayerPrefs after
 * each change.
 */
using UnityEngine;

namespace WellaZo
{
    /// <summary>
    /// The player's coins, kept in PlayerPrefs.
    /// </summary>
    public class CoinManager : MonoBehaviour
    {
        public static CoinManager Instance { get; private set; }

        private const string COINS = "COINS";

        public int Coins { get; private set; }

        private void Awake()
        {
            Instance = this;
            Coins = PlayerPrefs.GetInt(COINS, 0);
        }

        public void AddCoins(int amount)
        {
            // A negative amount subtracts, with no lower bound applied.
            Coins += amount;
            PlayerPrefs.SetInt(COINS, Coins);
            PlayerPrefs.Save();
        }
    }
}
