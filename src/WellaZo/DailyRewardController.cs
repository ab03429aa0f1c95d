/*
 * Stores the next reward moment as a ticks string in PlayerPrefs. TimeUntilReward measures from
 * now to that moment, and CanRewardNow is true once it is zero or less.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

namespace WellaZo
{
    /// <summary>
    /// A coin reward every rewardIntervalHours; the next reward time is kept in PlayerPrefs, and on
    /// the first launch the reward is ready.
    /// </summary>
    public class DailyRewardController : MonoBehaviour
    {
        public static DailyRewardController Instance { get; private set; }

        private const string NEXT_REWARD_TIME = "NEXT_REWARD_TIME";

        public bool disable;
        public int rewardIntervalHours = 24;
        public int minRewardValue = 20;
        public int maxRewardValue = 50;

        public TimeSpan TimeUntilReward
        {
            get
            {
                long ticks;
                // When the key is absent or unparsable, ticks stays 0, which is year 1. The
                // difference is then hugely negative, so the reward is ready on first launch.
                long.TryParse(PlayerPrefs.GetString(NEXT_REWARD_TIME, ""), out ticks);
                return new DateTime(ticks) - DateTime.Now;
            }
        }

        private void Awake()
        {
            Instance = this;
        }

        public bool CanRewardNow()
        {
            return TimeUntilReward <= TimeSpan.Zero;
        }

        public int GetRandomReward()
        {
            // The +1 makes the range inclusive, 20 to 50 with the defaults.
            return Random.Range(minRewardValue, maxRewardValue + 1);
        }

        public void ResetNextRewardTime()
        {
            // Sets the next reward to now plus the interval, 24 hours by default. Until this is
            // called, CanRewardNow stays true.
            PlayerPrefs.SetString(NEXT_REWARD_TIME, DateTime.Now.AddHours(rewardIntervalHours).Ticks.ToString());
            PlayerPrefs.Save();
        }
    }
}
