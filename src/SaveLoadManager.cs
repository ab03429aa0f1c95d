/*
 * Writes progress to PlayerPrefs. Player values go under keys prefixed with the character's name,
 * such as "Knight_XP". The quest goes as one "|"-joined string of eight fields under QUEST, which
 * LoadQuest reads back in the same order.
 */
using System;
using WellaZo;
using UnityEngine;

/// <summary>
/// Keeps the player's progress for each character, and the quest, in PlayerPrefs.
/// </summary>
public static class SaveLoadManager
{
    private const string QUEST = "QUEST";

    public static void SavePlayer(PlayerController player, SkillTreeController skillTree, Character character)
    {
        string key = character.characterName + "_";
        PlayerPrefs.SetInt(key + "LEVEL", player.Level);
        PlayerPrefs.SetInt(key + "XP", player.CurrentXP);
        PlayerPrefs.SetInt(key + "BEST_DISTANCE", player.BestDistance);
        PlayerPrefs.SetInt(key + "BEST_STREAK", player.BestStreak);
        PlayerPrefs.SetInt(key + "BEST_XP", player.BestXP);
        PlayerPrefs.SetInt(key + "SKILL_POINT", skillTree.SkillPoint);
        PlayerPrefs.Save();
    }

    public static void SaveQuest()
    {
        QuestManager quest = QuestManager.Instance;
        // The field order is: kind as int, target, killed, reward, EndTime ticks, then three bools
        // written as "True" or "False", which bool.Parse accepts.
        PlayerPrefs.SetString(QUEST, string.Join("|", (int)quest.TypeQuest, quest.Target, quest.Killed, quest.RewardCoins,
            quest.EndTime.Ticks, quest.IsQuestEnable, quest.IsNewQuest, quest.IsQuestComplete));
        PlayerPrefs.Save();
    }

    /// <summary>Puts the saved quest into QuestManager; false when none was saved.</summary>
    public static bool LoadQuest()
    {
        string[] parts = PlayerPrefs.GetString(QUEST, "").Split('|');
        // With no saved key the string is empty and splits into one part. The method then returns
        // false, and QuestManager rolls a new quest.
        if (parts.Length < 8)
            return false;

        QuestManager quest = QuestManager.Instance;
        quest.TypeQuest = (TypeEnemy)int.Parse(parts[0]);
        quest.Target = int.Parse(parts[1]);
        quest.Killed = int.Parse(parts[2]);
        quest.RewardCoins = int.Parse(parts[3]);
        // Rebuilt from raw ticks, so the same clock time comes back, with no time zone conversion.
        quest.EndTime = new DateTime(long.Parse(parts[4]));
        quest.IsQuestEnable = bool.Parse(parts[5]);
        quest.IsNewQuest = bool.Parse(parts[6]);
        quest.IsQuestComplete = bool.Parse(parts[7]);
        return true;
    }
}
