/*
 * Holds inspector data only: a disable flag and an array of achievement names, each paired with
 * the score that unlocks it; the class has no methods that read them.
 */
using System.Collections.Generic;
using UnityEngine;

namespace WellaZo
{
    public class AchievementUnlocker : MonoBehaviour
    {
        [System.Serializable]
        public struct ScoreAchievement
        {
            public string achievementName;
            public int scoreToUnlock;
        }

        [Header("Check to disable automatic achievement unlocking")]
        public bool disable;

        [Header("List of achievements to unlock")]
        public ScoreAchievement[] achievements;
    }
}
