/*
 * Tracks this run's distance, streak and XP. Distance is set directly, while streak and XP
 * accumulate. Each change passes through Record, which writes the stored best only when the new
 * value beats it. The result is ORed into an IsNewHigh flag, so a flag stays true for the rest of
 * the run even if the value falls again. The High properties read PlayerPrefs on each access, so
 * once beaten they equal the current value.
 */
using UnityEngine;

namespace WellaZo
{
    /// <summary>
    /// This run's distance, streak and XP, and the best of each kept in PlayerPrefs; IsNewHigh*
    /// tell whether this run beat the best.
    /// </summary>
    public class ScoreManager : MonoBehaviour
    {
        public static ScoreManager Instance { get; private set; }

        private const string HIGH_DISTANCE = "HIGH_DISTANCE";
        private const string HIGH_STREAK = "HIGH_STREAK";
        private const string HIGH_EXP = "HIGH_EXP";

        private int streak;

        public int Distance { get; private set; }

        public int Exp { get; private set; }

        public int Streak
        {
            get { return streak; }
            set
            {
                streak = value;
                // For example, with a stored best of 4, a streak going from 4 to 5 saves 5 and
                // sets IsNewHighStr. Setting the streak back to 0 later leaves the flag set.
                IsNewHighStr |= Record(HIGH_STREAK, streak);
            }
        }

        public int HighDistance { get { return PlayerPrefs.GetInt(HIGH_DISTANCE, 0); } }

        public int HighStreak { get { return PlayerPrefs.GetInt(HIGH_STREAK, 0); } }

        public int HighExp { get { return PlayerPrefs.GetInt(HIGH_EXP, 0); } }

        public bool IsNewHighDis { get; private set; }

        public bool IsNewHighStr { get; private set; }

        public bool IsNewHighExp { get; private set; }

        private void Awake()
        {
            Instance = this;
        }

        public void UpdateDistance(int row)
        {
            Distance = row;
            IsNewHighDis |= Record(HIGH_DISTANCE, Distance);
        }

        public void AddStreak(int amount)
        {
            Streak += amount;
        }

        public void AddExp(int amount)
        {
            Exp += amount;
            IsNewHighExp |= Record(HIGH_EXP, Exp);
        }

        private static bool Record(string key, int value)
        {
            // An equal value does not count. With no key stored, the best is 0, so only a positive
            // value records.
            if (value <= PlayerPrefs.GetInt(key, 0))
                return false;
            PlayerPrefs.SetInt(key, value);
            PlayerPrefs.Save();
            return true;
        }
    }
}
