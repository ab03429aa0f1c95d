/*
 * Keeps one kill quest, persisted through SaveLoadManager. Start restores the saved quest or rolls
 * a new one, then pushes the new and complete flags to the icon listeners. Update replaces an
 * incomplete quest once its time has run out. CountKill hears PlayerController.KillEnemy and
 * counts only while the quest is accepted, incomplete and of the matching kind. Each change is
 * saved at once. The UI asks for text through UIManager.LoadNewQuestText and gets it back through
 * LoadQuestText.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// One quest at a time: kill Target enemies of one kind before EndTime, for RewardCoins coins.
/// Kills count only once the quest is accepted. Its state is kept by SaveLoadManager.
/// </summary>
public class QuestManager : MonoBehaviour
{
    public static QuestManager Instance { get; private set; }

    public static event Action RenewQuestEvent = null;
    public static event Action<string> LoadQuestText = null;
    public static event Action<bool> UpdateCompleteIcon = null;
    public static event Action<bool> UpdateNewIcon = null;

    [Header("New quests")]
    public int minKill = 3;
    public int maxKill = 10;
    public int minReward = 50;
    public int maxReward = 150;
    public int questHours = 24;

    public bool IsQuestEnable { get; set; }

    public bool IsNewQuest { get; set; }

    public bool IsQuestComplete { get; set; }

    public TypeEnemy TypeQuest { get; set; }

    public int Target { get; set; }

    public int Killed { get; set; }

    public int RewardCoins { get; set; }

    public DateTime EndTime { get; set; }

    public TimeSpan TimeRemain
    {
        // Measured against the local clock. The value is negative once EndTime has passed.
        get { return EndTime - DateTime.Now; }
    }

    private void Awake()
    {
        Instance = this;
    }

    private void OnEnable()
    {
        PlayerController.KillEnemy += CountKill;
        UIManager.LoadNewQuestText += SendQuestText;
    }

    private void OnDisable()
    {
        PlayerController.KillEnemy -= CountKill;
        UIManager.LoadNewQuestText -= SendQuestText;
    }

    private void Start()
    {
        if (!SaveLoadManager.LoadQuest())
        {
            RenewQuest();
        }
        if (UpdateNewIcon != null)
            UpdateNewIcon(IsNewQuest);
        if (UpdateCompleteIcon != null)
            UpdateCompleteIcon(IsQuestComplete);
    }

    private void Update()
    {
        // A quest not completed by its end time is replaced.
        if (!IsQuestComplete && TimeRemain <= TimeSpan.Zero)
        {
            RenewQuest();
        }
    }

    public int Reward()
    {
        return RewardCoins;
    }

    public void RenewQuest()
    {
        TypeEnemy[] types = (TypeEnemy[])Enum.GetValues(typeof(TypeEnemy));
        // Random.Range with ints excludes its upper bound. With three enemy kinds the index is 0
        // to 2, and the +1 on the next lines makes min and max inclusive: 3 to 10 kills and 50 to
        // 150 coins.
        TypeQuest = types[Random.Range(0, types.Length)];
        Target = Random.Range(minKill, maxKill + 1);
        RewardCoins = Random.Range(minReward, maxReward + 1);
        Killed = 0;
        EndTime = DateTime.Now.AddHours(questHours);
        // A new quest starts not accepted, so kills do not count until something sets
        // IsQuestEnable.
        IsQuestEnable = false;
        IsQuestComplete = false;
        IsNewQuest = true;
        // The quest is saved before listeners hear about it.
        SaveLoadManager.SaveQuest();

        if (RenewQuestEvent != null)
            RenewQuestEvent();
    }

    private void CountKill(TypeEnemy type, int exp, int stepReset)
    {
        if (!IsQuestEnable || IsQuestComplete || type != TypeQuest)
            return;

        Killed++;
        // With a Target of 5, the fifth matching kill completes the quest. Later kills are dropped
        // by the guard above.
        if (Killed >= Target)
        {
            IsQuestComplete = true;
            if (UpdateCompleteIcon != null)
                UpdateCompleteIcon(true);
        }
        SaveLoadManager.SaveQuest();
    }

    private void SendQuestText()
    {
        if (LoadQuestText != null)
            LoadQuestText(string.Format("Kill {0} {1}: {2}/{0}. Reward: {3} coins", Target, TypeQuest, Killed, RewardCoins));
    }
}
