/*
 * Checks menus and panels by clicking methods of UIManager, PlayerController, CharacterScroller
 * and ShareUIController through the same scripted runner, then reads which panels are active, HUD
 * texts, saved preferences and the lines the game writes to the console. The base class captures
 * console output per test, so ad requests ("SDK: ad N requested"), sounds ("audio: ...") and
 * opened links ("open ...") are checked as text. Timing matters: several checks sit on either side
 * of a delay, such as the one-second ad request or results panel, and restarts reload the scene,
 * after which UI finds a new UIManager.
 */
using System;
using System.Linq;
using WellaZo;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

public class UITests : GameTest
{
    /// <summary>
    /// Names of the given panels that are active in the hierarchy, in argument order, so one
    /// assertion pins both which panels show and which stay hidden.
    /// </summary>
    private static string[] Active(params GameObject[] panels) => panels.Where(p => p.activeInHierarchy).Select(p => p.name).ToArray();

    [Fact]
    public void J13_LaunchShowsTheStartMenuAndAsksForAdOneAfterASecondOnTheFirstStartOnly()
    {
        Launch();
        // On the start menu, restartBtn, topGroup and settingsUI are hidden.
        Assert.Equal(new[] { "header", "title", "playBtn", "upgradeBtn", "menuButtons", "dailyRewardBtn" },
            Active(UI.header, UI.title, UI.playBtn, UI.upgradeBtn, UI.menuButtons, UI.dailyRewardBtn, UI.restartBtn, UI.topGroup, UI.settingsUI));
        // The first ad is requested between 0.9 and 1.1 s after launch; a second launch in the
        // same test adds no request.
        Run("wait 0.9");
        Assert.DoesNotContain("SDK: ad 1 requested", Output.ToString());
        Run("wait 0.2");
        Assert.Contains("SDK: ad 1 requested", Output.ToString());
        Launch();
        Run("wait 1.2");
        Assert.Single(Output.ToString().Split('\n'), l => l.StartsWith("SDK: ad 1"));
    }

    [Fact]
    public void J14_TheFirstGameTeachesLeftHopsRightHopsAndTheSmallArrowsThenIsDone()
    {
        Launch(tutorialDone: false);
        Run("click UIManager.StartGame");
        // The tutorial starts with the game Playing and shows only the top, bottom and teaching
        // panels.
        Assert.Equal(GameState.Playing, GameManager.Instance.GameState);
        Assert.Equal(new[] { "topGroup", "botGroup", "teachUI" }, Active(UI.playBtn, UI.topGroup, UI.botGroup, UI.teachUI));
        // In each round the right jump, sent first, is not taken and the left one is: four left
        // hops run 1 → 0 → 2 → 1 → 0 over rows 1 to 4.
        for (int i = 0; i < 4; i++)
            Run("click PlayerController.rightJump", "click PlayerController.leftJump", "wait 0.4");
        Assert.Equal(new[] { 0, 4 }, Player.LocalPos);
        // Now right jumps count: 0 → 1 → 2 → 0 → 1, reaching {1, 8}.
        for (int i = 0; i < 4; i++)
            Run("click PlayerController.rightJump", "wait 0.4");
        Assert.Equal(new[] { 1, 8 }, Player.LocalPos);
        // Only the left small-arrow hint remains; pressing both small arrows ends the tutorial and
        // saves that it is done.
        Assert.Equal(new[] { "leftSmallText" }, Active(UI.teachUI, UI.leftSmallText, UI.rightSmallText));
        Run("click PlayerController.leftSmall", "click PlayerController.rightSmall", "wait 0.1");
        Assert.False(UIManager.isTeaching);
        Assert.Equal(1, PlayerPrefs.GetInt("isTeaching"));
        // The tutorial steps request ads 2, 3 and 4 in that order; Substring keeps just "SDK: ad
        // N".
        Assert.Equal(new[] { "SDK: ad 2", "SDK: ad 3", "SDK: ad 4" },
            Output.ToString().Split('\n').Where(l => l.StartsWith("SDK: ad") && !l.StartsWith("SDK: ad 1")).Select(l => l.Substring(0, 9)));

        // After the restart reloads the scene, starting again shows no teaching panel.
        Run("click UIManager.RestartGame", "wait 0.3", "click UIManager.StartGame");
        Assert.False(UI.teachUI.activeSelf);
    }

    [Fact]
    public void J15_TheHUDFollowsTheGameEveryFrame()
    {
        Play();
        // Coin on {2, 1} and a 1-health enemy on {0, 2}: two right hops show 1 coin, distance 2,
        // 10 XP and streak 1.
        Run("put Gold 2 1", "put Enemy 0 2 1", "tap right", "tap right", "wait 0.8");
        Assert.Equal(new[] { "1", "2", "10", "1" }, new[] { UI.coinText.text, UI.distanceText.text, UI.xpText.text, UI.streakText.text });
        Assert.Equal(Player.CurrentHP / Player.MaxHP, UI.HPImg.rectTransform.localScale.x, 3);
    }

    [Fact]
    public void J16_GameOverShowsTheResultsASecondLaterAndRunsTheXPBarThroughTheLevels()
    {
        Play();
        Run("tap right", "wait 0.4");
        ScoreManager.Instance.AddExp(250);
        Player.Die();
        // The board is still hidden at 0.9 s and shown by 1.1 s, with the restart button, topGroup
        // hidden and ad 7 requested.
        Run("wait 0.9");
        Assert.False(UI.playerBoard.activeSelf);
        Run("wait 0.2");
        Assert.Equal(new[] { "restartBtn", "playerBoard" }, Active(UI.restartBtn, UI.playerBoard, UI.topGroup));
        Assert.Contains("SDK: ad 7 requested", Output.ToString());
        Assert.Equal(new[] { "1", "0", "250" }, new[] { UI.bestDistanceText.text, UI.bestStreakText.text, UI.bestXPText.text });
        // Distance 1 and XP 250 are new records and get record marks; streak 0 gets none.
        Assert.Equal(new[] { true, false, true }, new[] { UI.recordDistanceImg.enabled, UI.recordStreakImg.enabled, UI.recordXPImg.enabled });
        // The label starts at the old level and the XP bar animates: level 2 after 1.5 s, then
        // after another 1.5 s it reads 150 / 200 with the bar scaled to 150 / 200 = 0.75.
        Assert.Equal("等级 1", UI.levelText.text);
        Run("wait 1.5");
        Assert.Equal("等级 2", UI.levelText.text);
        Run("wait 1.5");
        Assert.Equal("150 / 200", UI.currentXPText.text);
        Assert.Equal(0.75f, UI.expBar.transform.localScale.x);
    }

    [Fact]
    public void J17_RestartBringsBackTheStartMenuWithoutTheDailyRewardButtonAndEndGameEnds()
    {
        Play();
        // EndGame ends the run at once and counts one game.
        Run("click UIManager.EndGame");
        Assert.Equal(GameState.GameOver, GameManager.Instance.GameState);
        Assert.Equal(1, GameManager.GameCount);
        UIManager before = UI;
        // At 0.1 s the reload has not happened (same UIManager); by 0.3 s it has, and the daily
        // reward button stays hidden, unlike on first launch.
        Run("click UIManager.RestartGame", "wait 0.1");
        Assert.Same(before, UI);
        Run("wait 0.2");
        Assert.NotSame(before, UI);
        Assert.Equal(GameState.Prepare, GameManager.Instance.GameState);
        Assert.Equal(new[] { "playBtn" }, Active(UI.playBtn, UI.dailyRewardBtn, UI.restartBtn, UI.teachUI));
    }

    [Fact]
    public void J18_AnAcceptedQuestCountsDownCompletesByKillsAndPaysOnOpeningTheBoard()
    {
        Play();
        QuestManager quest = QuestManager.Instance;
        // A fresh board offers a new quest worded with its target and enemy type; a matching kill
        // before accepting does not count.
        Run("click UIManager.ShowQuestBoard");
        Assert.Equal("New Quest!", UI.headQuestBoard.text);
        Assert.StartsWith("Kill " + quest.Target + " " + quest.TypeQuest, UI.questText.text);
        Run("put Enemy 2 1 1 " + quest.TypeQuest, "tap right", "wait 0.4");
        Assert.Equal(0, quest.Killed);

        // Accepting starts a countdown just under 24 hours and saves the quest.
        Run("click UIManager.AcceptQuest", "wait 0.1");
        Assert.StartsWith("Time Remaining: 23:59:", UI.headQuestBoard.text);
        Assert.Contains("|True|False|False", PlayerPrefs.GetString("QUEST"));
        quest.Target = 1;
        // Target is cut to 1; killing the next of three enemy types at {1, 2} does not complete
        // it, killing the quest type at {0, 3} does and lights the complete icon.
        Run("put Enemy 1 2 1 " + (TypeEnemy)(((int)quest.TypeQuest + 1) % 3), "tap left", "wait 0.4");
        Assert.False(quest.IsQuestComplete);
        Run("put Enemy 0 3 1 " + quest.TypeQuest, "tap left", "wait 0.4");
        Assert.True(quest.IsQuestComplete);
        Assert.True(UI.completeQuestIcon.enabled);

        // No coins were picked up, so the balance after opening the board equals the reward; the
        // quest then resets to a new, unaccepted one.
        int reward = quest.RewardCoins;
        Run("click UIManager.ShowQuestBoard");
        Assert.Equal(reward, CoinManager.Instance.Coins);
        Assert.True(UI.rewardUI.activeSelf);
        Assert.True(quest.IsNewQuest && !quest.IsQuestEnable && !quest.IsQuestComplete);
        Assert.Equal(new[] { true, false }, new[] { UI.newQuestIcon.enabled, UI.completeQuestIcon.enabled });
    }

    [Fact]
    public void J18_TheQuestOutlivesARestartAndIsRenewedWhenExpired()
    {
        Launch();
        // Accepted on the menu, the quest survives the reload; an EndTime in the past makes it
        // lapse within 0.1 s, and a new one with over 23 hours is set.
        Run("click UIManager.AcceptQuest", "click UIManager.RestartGame", "wait 0.3");
        Assert.True(QuestManager.Instance.IsQuestEnable);
        QuestManager.Instance.EndTime = DateTime.Now.AddSeconds(-1);
        Run("wait 0.1");
        Assert.False(QuestManager.Instance.IsQuestEnable);
        Assert.True(QuestManager.Instance.TimeRemain > TimeSpan.FromHours(23));
    }

    [Fact]
    public void J19_TheDailyRewardPaysARoundedRewardOnceThenCountsDown()
    {
        Launch();
        // Before grabbing, the button shows its ready label.
        Assert.Equal("专属奖励", UI.dailyRewardBtnText.text);
        // The reward is between 20 and 50 coins and a multiple of 5; afterwards the button counts
        // down from just under 24 hours, and a second grab pays nothing.
        Run("click UIManager.GrabDailyReward", "wait 0.1");
        int coins = CoinManager.Instance.Coins;
        Assert.InRange(coins, 20, 50);
        Assert.Equal(0, coins % 5);
        Assert.StartsWith("下次奖励 23:59:", UI.dailyRewardBtnText.text);
        Run("click UIManager.GrabDailyReward");
        Assert.Equal(coins, CoinManager.Instance.Coins);
        Run("click UIManager.HideRewardUI");
        Assert.False(UI.rewardUI.activeSelf);
    }

    [Fact]
    public void J20_SettingsToggleSoundAndMusicAndTheStateOutlivesARestart()
    {
        Launch();
        // Turning both off shows the two off buttons and stops the music; the click sound is then
        // silent. Both settings survive the reload, and music on starts the music again.
        Run("click UIManager.ShowSettingsUI", "click UIManager.ToggleSound", "click UIManager.ToggleMusic", "wait 0.1");
        Assert.Equal(new[] { "settingsUI", "soundOffBtn", "musicOffBtn" }, Active(UI.settingsUI, UI.soundOnBtn, UI.soundOffBtn, UI.musicOnBtn, UI.musicOffBtn));
        Assert.False(SoundManager.Instance.bgmSource.isPlaying);
        Run("click UIManager.ButtonClickSound", "click UIManager.HideSettingsUI");
        Assert.DoesNotContain("audio: button", Output.ToString());
        Assert.False(UI.settingsUI.activeSelf);
        Run("click UIManager.RestartGame", "wait 0.3");
        Assert.True(SoundManager.Instance.IsMuted() && SoundManager.Instance.IsMusicOff());
        Run("click UIManager.ToggleMusic");
        Assert.True(SoundManager.Instance.bgmSource.isPlaying);
    }

    [Fact]
    public void J21_TheStoreOpensAndCloses()
    {
        Launch();
        Run("click UIManager.ShowStoreUI");
        Assert.True(UI.storeUI.activeSelf);
        Run("click UIManager.HideStoreUI");
        Assert.False(UI.storeUI.activeSelf);
    }

    [Fact]
    public void J22_CharacterSelectionHidesTheCanvasBehindABlur()
    {
        Launch();
        var blur = Camera.main.GetComponent<CameraController>().blurEffect;
        // Opening character selection hides the main canvas, enables the camera blur and leaves ad
        // 6 as the last output line; closing reverses both and ends with ad 1 requested.
        Run("click UIManager.ShowCharacterSelectionScene");
        Assert.Equal(new[] { "characterSelectionUI" }, Active(UI.mainCanvas, UI.characterSelectionUI));
        Assert.True(blur.enabled);
        Assert.EndsWith("SDK: ad 6 requested", Output.ToString().Trim());
        Run("click UIManager.CloseCharacterSelectionScene");
        Assert.Equal(new[] { "mainCanvas" }, Active(UI.mainCanvas, UI.characterSelectionUI));
        Assert.False(blur.enabled);
        Assert.EndsWith("SDK: ad 1 requested", Output.ToString().Trim());
    }

    [Fact]
    public void J23_UpgradeLoadsTheSkillUpgradeScene()
    {
        Launch();
        // The SkillUpgrade scene holds no UIManager, so UI is null.
        Run("click UIManager.LoadSceneUpgrade", "wait 0.1");
        Assert.Equal("SkillUpgrade", SceneManager.GetActiveScene().name);
        Assert.Null(UI);
    }

    [Fact]
    public void J24_TheGameOverPictureReachesTheSharePanelAndATapZoomsIt()
    {
        Play();
        Player.Die();
        // The share panel shows 1.1 s after death, holding a 1080 x 1920 picture.
        Run("wait 1.1");
        Assert.True(UI.shareUI.activeSelf);
        Assert.Equal(new[] { 1080, 1920 }, new[] { UI.shareUIController.ImgTex.width, UI.shareUIController.ImgTex.height });
        // A touch zooms the container toward 3, between 1.5 and 2.5 at 0.25 s and at 3 by 0.55 s;
        // a second touch returns it to 1 within 0.55 s.
        Run("click ShareUIController.OnTouch", "wait 0.25");
        Assert.InRange(UI.container.transform.localScale.x, 1.5f, 2.5f);
        Run("wait 0.3");
        Assert.Equal(3f, UI.container.transform.localScale.x);
        Run("click ShareUIController.OnTouch", "wait 0.55");
        Assert.Equal(1f, UI.container.transform.localScale.x);
    }

    [Fact]
    public void J24_NoSharePanelWithoutPremiumFeatures()
    {
        Play();
        // Turning premium features off after play has started is enough to keep the share panel
        // hidden.
        PremiumFeaturesManager.Instance.enablePremiumFeatures = false;
        Player.Die();
        Run("wait 1.1");
        Assert.False(UI.shareUI.activeSelf);
    }

    [Fact]
    public void J25_TheRightSkillButtonRaisesItsEventAndTheSkillIconsComeFromTheCharacter()
    {
        Launch();
        int raised = 0;
        Action count = () => raised++;
        // ActiveSkillRight is static, so the handler is removed again before the asserts to keep
        // it out of later tests.
        UIManager.ActiveSkillRight += count;
        Run("click UIManager.DoSkillRight");
        UIManager.ActiveSkillRight -= count;
        Assert.Equal(1, raised);
        Run("wait 0.1");
        // The SkillTreeController is on the first child of the player's second child; its first
        // two sprites are the very objects shown as the left and right skill icons.
        var tree = Player.transform.GetChild(1).GetChild(0).GetComponent<SkillTreeController>();
        Assert.Same(tree.skillSprites[0], UI.skillLImg.sprite);
        Assert.Same(tree.skillSprites[1], UI.skillRImg.sprite);
    }

    [Fact]
    public void J26_LinksOpenTheirAddressesAndTheClickSoundPlays()
    {
        Launch();
        // Each link writes "open " plus its Utilities address to the output, and the click sound
        // logs "audio: button".
        Run("click UIManager.RateApp", "click UIManager.OpenTwitterPage", "click UIManager.OpenFacebookPage", "click UIManager.ButtonClickSound");
        string output = Output.ToString();
        Assert.Contains("open " + Utilities.RateAppUrl, output);
        Assert.Contains("open " + Utilities.TwitterUrl, output);
        Assert.Contains("open " + Utilities.FacebookUrl, output);
        Assert.Contains("audio: button", output);
    }
}
