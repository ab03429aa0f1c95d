/*
 * Drives the game with scripted lines (taps, clicks, waits and "put" commands that place pieces on
 * board cells) and checks hopping, the back skill and its mana, bleeding, death, pickups, hazards,
 * enemies, poison, pull-down and character swaps. Each test begins from the fresh install the base
 * class builds; most call Play, which leaves the player on column 1, row 0 ready for taps. Cells
 * are given as column then row, and the asserted positions show three columns that wrap, with
 * world x = (column - 1) * 3 and world z = row * 3.
 */
using System.Linq;
using WellaZo;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class PlayTests : GameTest
{
    /// <summary>
    /// The single child of the player tagged Body; Single throws on none or on more than one, so a
    /// body left over after a swap also fails the test.
    /// </summary>
    private static GameObject Body => Enumerable.Range(0, Player.transform.childCount)
        .Select(i => Player.transform.GetChild(i).gameObject).Single(c => c.tag == "Body");

    [Fact]
    public void J1_TapsHopForwardTowardTheTappedSideAndWrapAtTheEdge()
    {
        Play();
        // From {1, 0} a right tap lands on {2, 1}; the next one wraps past column 2 to {0, 2},
        // which is world (-3, 0, 6) and a distance of 2.
        Run("tap right", "wait 0.4");
        Assert.Equal(new[] { 2, 1 }, Player.LocalPos);
        Run("tap right", "wait 0.4");
        Assert.Equal(new[] { 0, 2 }, Player.LocalPos);
        Assert.Equal(new Vector3(-3f, 0f, 6f).ToString(), Player.transform.position.ToString());
        Assert.Equal(2, ScoreManager.Instance.Distance);
    }

    [Fact]
    public void J1_ThreeHopsQueueAndTheRestOfTheTapsAreDropped()
    {
        Play();
        // Four left taps in one frame: columns 1 → 0 → 2 → 1 over rows 1 to 3; only three hops
        // queue, so the fourth leaves no trace in {1, 3}.
        Run("tap left", "tap left", "tap left", "tap left", "wait 1.5");
        Assert.Equal(new[] { 1, 3 }, Player.LocalPos);
    }

    [Fact]
    public void J1_TapsAreIgnoredEarlyInTheTutorialOverTheUIWhileImmortalOrHoppingBack()
    {
        Launch();
        // This tap comes in the same frame as the start click, before the half-second wait, and
        // must be ignored.
        Run("click UIManager.StartGame", "tap right", "wait 0.6");
        Assert.Equal(new[] { 1, 0 }, Player.LocalPos);

        // The store click must not also count as a tap.
        Run("click UIManager.ShowStoreUI", "wait 0.4");
        Assert.Equal(new[] { 1, 0 }, Player.LocalPos);

        Player.IsImmortal = true;
        Run("tap right", "wait 0.4");
        Assert.Equal(new[] { 1, 0 }, Player.LocalPos);
        Player.IsImmortal = false;

        Run("tap right", "wait 0.4");
        Player.CurrentMP = 100f;
        // The back skill takes {2, 1} to {2, 0}; the tap sent in the same frame is dropped, or the
        // player would end elsewhere.
        Run("click UIManager.DoSkillLeft", "tap right", "wait 0.4");
        Assert.Equal(new[] { 2, 0 }, Player.LocalPos);
    }

    [Fact]
    public void J1_TapsAreIgnoredDuringTheTutorial()
    {
        // With the tutorial unfinished, plain taps do nothing even after the start delay.
        Launch(tutorialDone: false);
        Run("click UIManager.StartGame", "wait 0.6", "tap right", "wait 0.4");
        Assert.Equal(new[] { 1, 0 }, Player.LocalPos);
    }

    [Fact]
    public void J2_LeftSkillSpendsTheHighestManaTierAndHopsBack()
    {
        Play();
        // Two left hops leave the player on {2, 2}.
        Run("tap left", "wait 0.4", "tap left", "wait 0.4");
        Player.CurrentMP = 60f;
        // 60 mana drops to 20 and the player hops back one row, keeping the column.
        Run("click UIManager.DoSkillLeft");
        Assert.Equal(20f, Player.CurrentMP);
        Run("wait 0.5");
        Assert.Equal(new[] { 2, 1 }, Player.LocalPos);

        Player.CurrentMP = 25f;
        // With 25 mana the skill still fires and leaves 0.
        Run("click UIManager.DoSkillLeft");
        Assert.Equal(0f, Player.CurrentMP);
        Run("wait 0.5");
        Assert.Equal(new[] { 2, 0 }, Player.LocalPos);

        Player.CurrentMP = 19f;
        // Below 20 nothing is spent, so the value can only grow by regeneration.
        Run("click UIManager.DoSkillLeft");
        Assert.True(Player.CurrentMP > 19f);
    }

    [Fact]
    public void J3_HPBleedsAndManaRegeneratesWhilePlayingAndHPZeroKills()
    {
        Play();
        float hp = Player.CurrentHP, mp = Player.CurrentMP;
        Run("wait 1");
        // One second costs one bleedSpeed of HP and adds one manaRegen of mana, compared to one
        // decimal; both bars scale as value / 100.
        Assert.Equal(hp - GameManager.Instance.bleedSpeed, Player.CurrentHP, 1);
        Assert.Equal(mp + GameManager.Instance.manaRegen, Player.CurrentMP, 1);
        Assert.Equal(Player.CurrentHP / 100f, UI.HPImg.rectTransform.localScale.x, 3);
        Assert.Equal(Player.CurrentMP / 100f, UI.MPImg.rectTransform.localScale.x, 3);

        // Mana near full must stop at 100, and 0.05 HP runs out within 0.1 s, ending the game.
        Player.CurrentMP = 99.9f;
        Player.CurrentHP = 0.05f;
        Run("wait 0.1");
        Assert.Equal(100f, Player.CurrentMP);
        Assert.Equal(GameState.GameOver, GameManager.Instance.GameState);
    }

    [Fact]
    public void J4_DeathHappensOnceTurnsXPIntoLevelsAndSavesThePlayer()
    {
        Play();
        Run("tap left", "wait 0.4");
        // Levels cost 100 then 200 (see the next test): 250 - 100 = 150 is left at level 2, short
        // of the next 200, and one skill point is earned.
        ScoreManager.Instance.AddExp(250);
        // A second Die must do nothing: GameCount stays 1.
        Player.Die();
        Player.Die();
        Run("wait 0.1");

        Assert.Equal(GameState.GameOver, GameManager.Instance.GameState);
        Assert.Equal(1, GameManager.GameCount);
        Assert.Equal(2, Player.Level);
        Assert.Equal(150, Player.CurrentXP);
        // Best distance 1 comes from the single hop; level, XP and skill points are saved under
        // keys prefixed with the selected character's name.
        Assert.Equal(1, Player.BestDistance);
        Assert.Equal(250, Player.BestXP);
        Assert.False(Body.activeSelf);
        Assert.Equal(0f, Player.transform.Find("Trail").GetComponent<TrailRenderer>().time);
        Assert.Equal(2, PlayerPrefs.GetInt("Knight_LEVEL"));
        Assert.Equal(150, PlayerPrefs.GetInt("Knight_XP"));
        Assert.Equal(1, PlayerPrefs.GetInt("Knight_SKILL_POINT"));
    }

    [Fact]
    public void J4_LevelsStopAtLevelMax()
    {
        Play();
        // With levelMax 3, 10000 XP pays 100 for level 2 and 200 for level 3 and keeps 9700; no
        // wait is needed, as the level change happens within Die.
        GameManager.Instance.levelMax = 3;
        ScoreManager.Instance.AddExp(10000);
        Player.Die();
        Assert.Equal(3, Player.Level);
        Assert.Equal(10000 - 100 - 200, Player.CurrentXP);
    }

    [Fact]
    public void J5_ACoinOnTheLandingCellIsCountedAndLeavesTheBoard()
    {
        Play();
        // The coin sits on {2, 1}, where the right tap lands; it is counted, saved under COINS,
        // logs its sound and is removed.
        Run("put Gold 2 1", "tap right", "wait 0.4");
        Assert.Equal(1, CoinManager.Instance.Coins);
        Assert.Equal(1, PlayerPrefs.GetInt("COINS"));
        Assert.Contains("audio: coin", Output.ToString());
        Assert.Null(GameObject.FindWithTag("Gold"));
    }

    [Fact]
    public void J6_AHazardKillsUnlessAShieldTakesTheHit()
    {
        Play();
        // The shield absorbs the first hazard and play goes on; the second hop, wrapping to {0,
        // 2}, meets a hazard with no shield left.
        Player.ShieldNumber = 1;
        Run("put Hazard 2 1", "tap right", "wait 0.4");
        Assert.Equal(0, Player.ShieldNumber);
        Assert.Equal(GameState.Playing, GameManager.Instance.GameState);
        Run("put Hazard 0 2", "tap right", "wait 0.4");
        Assert.Equal(GameState.GameOver, GameManager.Instance.GameState);
    }

    [Fact]
    public void J7_AWeakEnemyDiesForStreakXPAndHPAndAStrongOneBouncesThePlayerBack()
    {
        Play();
        // The quest tracks Archers, and bleeding is zeroed so the HP checks are exact.
        QuestManager.Instance.IsQuestEnable = true;
        QuestManager.Instance.TypeQuest = TypeEnemy.Archer;
        GameManager.Instance.bleedSpeed = 0f;
        Player.CurrentHP = 50f;
        Color bar = UI.HPImg.color;
        // The third number is the enemy's health: 1 here, so one landing kills it.
        Run("put Enemy 2 1 1 Archer", "tap right");
        // Eighty frames are stepped one by one to sample the HP bar colour, which must pass
        // exactly halfway to white and end on its own colour.
        var colors = Enumerable.Range(0, 80).Select(i => { Engine.Frame(Engine.FrameTime); return UI.HPImg.color; }).ToList();
        Assert.Contains(Color.Lerp(bar, Color.white, 0.5f), colors);
        Assert.Equal(bar, colors.Last());
        // The kill gives streak 1, 10 XP, 10 HP (50 → 60) and one quest kill, removes the enemy
        // and leaves the player on its cell.
        Assert.Equal(1, ScoreManager.Instance.Streak);
        Assert.Equal(10, ScoreManager.Instance.Exp);
        Assert.Equal(60f, Player.CurrentHP);
        Assert.Equal(1, QuestManager.Instance.Killed);
        Assert.Null(GameObject.FindWithTag("Enemy"));
        Assert.Equal(new[] { 2, 1 }, Player.LocalPos);

        // An enemy with 2 health survives the hit with 1 and sends the player back to {2, 1},
        // world (3, 0, 3), instead of onto {0, 2}.
        Run("put Enemy 0 2 2", "tap right", "wait 0.8");
        Assert.Equal(1, Object.FindObjectOfType<EnemyController>().HealthPoint);
        Assert.Equal(new[] { 2, 1 }, Player.LocalPos);
        Assert.Equal(new Vector3(3f, 0f, 3f).ToString(), Player.transform.position.ToString());
        // The bounce ended a hop across the edge mid-air: the back skill and the next hops still run, uncrossed.
        Player.CurrentMP = 25f;
        // A quarter second into the left hop from {2, 0} the player is still registered there,
        // with x between column 2 (3) and column 1 (0).
        Run("click UIManager.DoSkillLeft", "wait 0.5", "tap left", "wait 0.25");
        Assert.Equal(new[] { 2, 0 }, Player.LocalPos);
        Assert.InRange(Player.transform.position.x, 0f, 3f);
        Player.CurrentHP = 95f;
        // From {1, 1} the next left hop lands on {0, 2} and finishes the wounded enemy: the second
        // kill pays 11 XP, and 95 + 10 HP stops at 100.
        Run("wait 0.15", "tap left", "wait 0.4");
        Assert.Equal(10 + 11, ScoreManager.Instance.Exp);
        Assert.Equal(100f, Player.CurrentHP, 0);
    }

    [Fact]
    public void J7_TheKillBonusStopsAtMaxBonusXPAndStepsWithoutAKillResetTheStreak()
    {
        Play();
        // With maxBonusXP 1 the kills on {2, 1}, {0, 2} and {1, 3} pay 10, 11 and 11; with
        // maxStepReset 1, two hops without a kill clear the streak.
        GameManager.Instance.maxBonusXP = 1;
        GameManager.Instance.maxStepReset = 1;
        Run("put Enemy 2 1 1", "put Enemy 0 2 1", "put Enemy 1 3 1", "tap right", "tap right", "tap right", "wait 1.5");
        Assert.Equal(10 + 11 + 11, ScoreManager.Instance.Exp);
        Assert.Equal(3, ScoreManager.Instance.Streak);
        Run("tap right", "wait 0.4", "tap right", "wait 0.4");
        Assert.Equal(0, ScoreManager.Instance.Streak);
    }

    [Fact]
    public void J8_AThrownObjectAimedAtThePlayerKillsUnlessAShieldOrAReflectTakesIt()
    {
        Play();
        // An object thrown with the Enemy argument leaves the game running; each later one at {1,
        // 0} uses up the shield, then the reflect, then ends the game.
        Run("put Throwed 1 0 Enemy", "wait 0.1");
        Player.ShieldNumber = 1;
        Run("put Throwed 1 0", "wait 0.1");
        Assert.Equal(0, Player.ShieldNumber);
        Player.ISReflect = true;
        Run("put Throwed 1 0", "wait 0.1");
        Assert.False(Player.ISReflect);
        Assert.Equal(GameState.Playing, GameManager.Instance.GameState);
        Run("put Throwed 1 0", "wait 0.1");
        Assert.Equal(GameState.GameOver, GameManager.Instance.GameState);
    }

    [Theory]
    [InlineData("Shield")]
    [InlineData("Smash")]
    [InlineData("Reflect")]
    public void J9_APowerUpGrantsItsPowerAndLeavesTheBoard(string kind)
    {
        Play();
        // Each kind sets only its own power; the other two stay off.
        Run("put PowerUp 2 1 " + kind, "tap right", "wait 0.4");
        Assert.Equal(kind == "Shield" ? 1 : 0, Player.ShieldNumber);
        Assert.Equal(kind == "Smash", Player.IsSmash);
        Assert.Equal(kind == "Reflect", Player.ISReflect);
        Assert.Null(GameObject.FindWithTag("PowerUp"));
    }

    [Fact]
    public void J10_ThePoisonTrapRaisesTheBleedForAWhileButNotWhileImmortal()
    {
        Play();
        // Landing on poison raises BleedIndex from 1 to 2; it is back to 1 within 4 s and the
        // poison is gone, and an immortal player on new poison stays at 1.
        Run("put Poison 2 1", "tap right", "wait 0.4");
        Assert.Equal(2f, Player.BleedIndex);
        Run("wait 4");
        Assert.Equal(1f, Player.BleedIndex);
        Assert.Null(Object.FindObjectOfType<PoisionController>());

        Player.IsImmortal = true;
        Run("put Poison 2 1", "wait 0.1");
        Assert.Equal(1f, Player.BleedIndex);
    }

    [Fact]
    public void J11_PullDownSinksAndKillsUnlessAHopClearsIt()
    {
        Play();
        // Half a second of pull-down sinks the player to between -0.3 and -0.4; a hop restores y 0
        // and play goes on, while 1.1 s without a hop ends the game.
        Run("click PlayerController.DoPullDown 1", "wait 0.5");
        Assert.InRange(Player.transform.position.y, -0.4f, -0.3f);
        Run("tap right", "wait 1");
        Assert.Equal(GameState.Playing, GameManager.Instance.GameState);
        Assert.Equal(0f, Player.transform.position.y);
        Run("click PlayerController.DoPullDown 1", "wait 1.1");
        Assert.Equal(GameState.GameOver, GameManager.Instance.GameState);
    }

    [Fact]
    public void J12_TheBodyIsBuiltFromTheSelectedCharacterAndReplacedOnSelection()
    {
        Launch();
        Run("wait 0.1");
        GameObject knight = Body;
        Assert.Equal("Knight(Clone)", knight.name);
        Assert.Equal("KnightIcon", UI.playerIconImg.sprite.name);
        Run("click UIManager.ShowCharacterSelectionScene", "click CharacterScroller.SelectCharacter 1", "wait 0.1");
        // The old body is destroyed; Unity's overloaded == reports destroyed objects as null.
        Assert.True(knight == null);
        Assert.Equal("Ninja(Clone)", Body.name);
        // The new body sits at the player's position, and the skill and portrait sprites follow
        // the chosen character.
        Assert.Equal(Player.transform.position.ToString(), Body.transform.position.ToString());
        Assert.Equal(new[] { "NinjaSkill1", "NinjaSkill2", "NinjaIcon" },
            new[] { UI.skillLImg.sprite.name, UI.skillRImg.sprite.name, UI.playerIconImg.sprite.name });
    }
}
