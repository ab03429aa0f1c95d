/*
 * Runs the game's main canvas. It shows and hides the panel sets for the start menu, play, game
 * over, settings, store, sharing, quests and rewards. It listens to static events from
 * QuestManager, GameManager, PlayerController, SkillTreeController and ShareUIController, attached
 * in OnEnable and removed in OnDisable. Every frame Update rewrites the coin and score counters,
 * the quest countdown and the daily-reward button. While the tutorial flag is set, it also pulses
 * the hint arrows chosen by the static step counter teachIntStep. Coroutines animate the HP flash,
 * the XP bar filling across levels and the zoom of the share image, using the colour and position
 * that Start caches.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using WellaZo;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Random = UnityEngine.Random;

/// <summary>
/// Start reads a CameraController from Camera.main and an Animator from dailyRewardBtn, and Update
/// reads several singletons every frame, so all of these and every inspector reference must exist
/// in the scene.
/// </summary>
public class UIManager : MonoBehaviour
{
    [Header("Object References")]
    public GameObject mainCanvas;
    public GameObject characterSelectionUI;
    public GameObject header;
    public GameObject title;

    public Text coinText;
    public GameObject playBtn;
    public GameObject restartBtn;
    public GameObject menuButtons;
    public GameObject dailyRewardBtn;
    public Text dailyRewardBtnText;
    public GameObject rewardUI;
    public GameObject settingsUI;
    public GameObject soundOnBtn;
    public GameObject soundOffBtn;
    public GameObject musicOnBtn;
    public GameObject musicOffBtn;

    #region Quest and Stats
    public GameObject topGroup;
    public GameObject botGroup;
    public GameObject upgradeBtn;
    public GameObject questBtn;
    public GameObject questBoard;
    public GameObject playerBoard;
    public GameObject acceptQuestBtn;
    public GameObject declineQuestBtn;
    public GameObject teachUI;
    public Text headQuestBoard;
    public Text questText;
    public Text distanceText;
    public Text streakText;
    public Text xpText;
    public Text bestDistanceText;
    public Text bestStreakText;
    public Text bestXPText;
    public Image recordDistanceImg;
    public Image recordStreakImg;
    public Image recordXPImg;
    public Image playerIconImg;
    public Text levelText;
    public Text currentXPText;
    public Image expBar;
    public Image HPImg;
    public Image MPImg;
    public Image newQuestIcon;
    public Image completeQuestIcon;
    #endregion

    #region Skill and Buff
    [Header("Skill and Buff")]
    public Image skillLImg;
    public Image skillRImg;

    /// <summary>
    /// Raised by the DoSkillLeft and DoSkillRight button handlers. The events are static, so skill
    /// code can subscribe without holding a reference to this component.
    /// </summary>
    public static event Action ActiveSkillLeft;
    public static event Action ActiveSkillRight;
    /// <summary>
    /// Raised by ShowQuestBoard just before questBoard is activated, so listeners can refresh the
    /// quest text while the board is still hidden.
    /// </summary>
    public static event Action LoadNewQuestText;
    #endregion


    #region Billing
    [Header("Premium Features Buttons")]
    public GameObject watchRewardedAdBtn;
    public GameObject leaderboardBtn;
    public GameObject achievementBtn;
    public GameObject iapPurchaseBtn;
    public GameObject removeAdsBtn;
    public GameObject restorePurchaseBtn;
    //新手指引箭头
    public GameObject leftText;
    /// <summary>
    /// leftText is shown at tutorial step 1, and step 5 swaps it for rightText. Step 9 hides both.
    /// </summary>
    public GameObject rightText;
    //新手指引下载页的箭头
    public GameObject leftSmallText;
    /// <summary>
    /// leftSmallText is shown at step 9 and rightSmallText at step 10. Any later step hides both.
    /// </summary>
    public GameObject rightSmallText;
    #endregion

    #region InAppPurchase
    [Header("In-App Purchase Store")]
    public GameObject storeUI;
    #endregion

    #region Sharing
    [Header("Sharing-Specific")]
    public GameObject shareUI;
    public GameObject container;
    public ShareUIController shareUIController;
    #endregion

    /// <summary>
    /// Fetched once in Start and used only to switch the background blur on and off around
    /// character selection.
    /// </summary>
    private CameraController camController;
    private Animator dailyRewardAnimator;

    /// <summary>
    /// Direction of the next share-image animation: true zooms to 3x toward the screen centre,
    /// false returns to 1x.
    /// </summary>
    private bool IsZoomState = false;
    /// <summary>
    /// True only while no zoom coroutine is running. Start sets it so the first tap is accepted,
    /// and each coroutine clears it while animating.
    /// </summary>
    private bool IszoomFinish = false;
    private bool isWatchAdsForCoinBtnActive;
    private Color hpImgColor;
    /// <summary>
    /// Cached in Start before any zoom, because the zoom-out speed is measured from this resting
    /// position rather than from the current one.
    /// </summary>
    private Vector3 containerOrginalPos;

    /// <summary>
    /// Every handler added here is removed in OnDisable. The events are static, so a handler left
    /// attached would keep this component referenced and still be called after it is disabled.
    /// </summary>
    private void OnEnable() 
    {
        QuestManager.RenewQuestEvent += RenewQuestInfo;
        QuestManager.LoadQuestText += UpdateQuestText;
        QuestManager.UpdateCompleteIcon += UI_UpdateCompleteIcon;
        QuestManager.UpdateNewIcon += UI_UpdateNewIcon;
        GameManager.GameStateChanged += GameManager_GameStateChanged;

        PlayerController.UpdateLife += UpdateHealthPoint;
        PlayerController.PlusHP += DoPlusEffect;
        PlayerController.UpdateExpBar += ShowExpBar;
        SkillTreeController.AddImgSkill += UIManager_AddImageSkill;
        SkillTreeController.AddPlayerIcon += UIManager_AddPlayerIcon;

        ShareUIController.TouchShareUI += ScaleShareUI;
        
    }

    private void OnDisable() 
    {
        QuestManager.RenewQuestEvent -= RenewQuestInfo;
        QuestManager.LoadQuestText -= UpdateQuestText;
        QuestManager.UpdateCompleteIcon -= UI_UpdateCompleteIcon;
        QuestManager.UpdateNewIcon -= UI_UpdateNewIcon;
        GameManager.GameStateChanged -= GameManager_GameStateChanged;

        PlayerController.UpdateLife -= UpdateHealthPoint;
        PlayerController.PlusHP -= DoPlusEffect;
        PlayerController.UpdateExpBar -= ShowExpBar;
        SkillTreeController.AddImgSkill -= UIManager_AddImageSkill;
        SkillTreeController.AddPlayerIcon -= UIManager_AddPlayerIcon;

        ShareUIController.TouchShareUI -= ScaleShareUI;
    }

    /// <summary>
    /// Taps that arrive while an animation is running are dropped, because the direction flips and
    /// a new coroutine starts only once IszoomFinish is true.
    /// </summary>
    private void ScaleShareUI()
    {
        if (IszoomFinish)
        {
            IsZoomState = !IsZoomState;
            StartCoroutine(ScaleShareUI_IEnum());
        }
    }

    private IEnumerator ScaleShareUI_IEnum()
    {
        RectTransform rect = container.GetComponent<RectTransform>();
        float timeComplete = 0.5f;

        // The scale changes by (3 - 1) / 0.5 = 4 units per second, so a full zoom takes about 0.5
        // s (roughly 30 frames at 60 fps).
        float speedScale = (3f - 1f)/timeComplete;

        if (IsZoomState)
        {
            // The velocity that carries the container from where it is now to the screen centre in
            // the same 0.5 s, in pixels. For example, a 1080-wide screen gives a centre x of 540.
            float speedMoveX = (Screen.width/2 - rect.transform.position.x)/timeComplete;
            float speedMoveY = (Screen.height/2 - rect.transform.position.y)/timeComplete;

            IszoomFinish = false;

            // Frame steps overshoot, so the scale is snapped to exactly 3 after the loop ends.
            while (container.transform.localScale.x < 3f)
            {
                container.transform.localScale += Vector3.one * Time.deltaTime * speedScale;
                rect.transform.position += new Vector3(speedMoveX, speedMoveY, 0f) * Time.deltaTime;
                yield return null;
            }

            container.transform.localScale = Vector3.one * 3f;
            IszoomFinish = true;
        }
        else
        {
            IszoomFinish = false;

            // The return velocity is based on the cached original position, so subtracting it each
            // frame for the same duration walks the container back toward where it started.
            float speedMoveX = (Screen.width/2 - containerOrginalPos.x)/timeComplete;
            float speedMoveY = (Screen.height/2 - containerOrginalPos.y)/timeComplete;

            while (container.transform.localScale.x > 1f)
            {
                container.transform.localScale -= Vector3.one * Time.deltaTime * speedScale;
                rect.transform.position -= new Vector3(speedMoveX, speedMoveY, 0f) * Time.deltaTime;
                yield return null;
            }

            // Snap to exactly 1 in case the last frame stepped below it.
            container.transform.localScale = Vector3.one;
            IszoomFinish = true;
        }
    }

    #region skillShow

    /// <summary>
    /// Each bar is stretched along x to the current/max fraction, keeping its y and z scale. For
    /// example, 30 HP of 120 gives x = 0.25. The float numerator keeps the division fractional.
    /// </summary>
    private void UpdateHealthPoint(float hpPlayer, int maxHP, float mpPlayer, int maxMP)
    {
        Vector3 hpScale = HPImg.rectTransform.localScale;
        hpScale.x = hpPlayer / maxHP;

        HPImg.rectTransform.localScale = hpScale;

        Vector3 mpScale = MPImg.rectTransform.localScale;
        mpScale.x = mpPlayer / maxMP;

        MPImg.rectTransform.localScale = mpScale;
    }

    /// <summary>
    /// Each call starts its own RunExpBar coroutine.
    /// </summary>
    private void ShowExpBar(int minLevel, int maxLevel, int startExp, int endExp)
    {
        StartCoroutine(RunExpBar(minLevel, maxLevel, startExp, endExp));
    }

    /// <summary>
    /// Blocks until playerBoard is active, which happens in ShowGameOverUI, so the fill plays on a
    /// visible board.
    /// </summary>
    private IEnumerator RunExpBar(int minLevel, int maxLevel, int startExp, int endExp)
    {
        while (playerBoard.activeSelf == false)
        {
            yield return null;
        }

        levelText.text = "等级 " + minLevel.ToString();

        // A level's capacity is level * experienceUp. Worked example with experienceUp 100, levels
        // 2 to 3, startExp 50 and endExp 80: the bar fills 50 to 200, then resets to 0 and fills 0
        // to 80 of 300.
        int maxExp = minLevel * GameManager.Instance.experienceUp;
        float currentExp = startExp;
        currentXPText.text = startExp + " / " + maxExp;

        // Lerp(0, maxExp, 0.7) is 0.7 * maxExp per second, so an empty-to-full bar takes about
        // 1.43 s at any level. In the example above, level 2 fills at 140/s.
        float speedRun = Mathf.Lerp(0.0f, maxExp, 0.7f);

        while (minLevel <= maxLevel)
        {
            // Every level below the last is filled to its full capacity before moving on.
            if (minLevel < maxLevel)
            {
                while (currentExp < maxExp)
                {
                    currentExp += Time.deltaTime*speedRun;
                    Vector3 scale = Vector3.one;
                    scale.x = currentExp / (minLevel * GameManager.Instance.experienceUp);
                    expBar.transform.localScale = scale;

                    currentXPText.text = (int)currentExp + " / " + (minLevel * GameManager.Instance.experienceUp );
                    yield return null;
                }

                // After a full bar the level label goes up and the bar restarts from zero against
                // the next, larger capacity.
                minLevel++;
                currentExp = 0;
                maxExp = minLevel * GameManager.Instance.experienceUp;

                levelText.text = "等级 " + minLevel.ToString();
                speedRun = Mathf.Lerp(0.0f, maxExp, 0.7f);
            }
            else
            {
                // On the final level the speed comes from that level's capacity, so in the example
                // the bar fills at 210/s up to 80.
                speedRun = Mathf.Lerp(0.0f, maxLevel * GameManager.Instance.experienceUp, 0.7f);

                while(currentExp <  endExp)
                {
                    currentExp += Time.deltaTime*speedRun;
                    Vector3 scale = Vector3.one;
                    scale.x = currentExp / (maxLevel * GameManager.Instance.experienceUp);
                    expBar.transform.localScale = scale;

                    currentXPText.text = (int)currentExp + " / " + (minLevel * GameManager.Instance.experienceUp );
                    yield return null;
                }

                // Pushing minLevel past maxLevel is what ends the outer loop after the final level
                // is drawn.
                minLevel++;
            }

            yield return null;

        }

        // Per-frame steps overshoot the target, so text and bar are snapped to the exact endExp.
        // The float cast stops integer division from giving 0 whenever endExp is below capacity.
        currentXPText.text = endExp + " / " + (maxLevel * GameManager.Instance.experienceUp);
        Vector3 finalScale = Vector3.one;
        finalScale.x = (float)endExp / (maxLevel * GameManager.Instance.experienceUp);
        expBar.transform.localScale = finalScale;
    }

    private void DoPlusEffect(float hpPlayer, int maxHP)
    {
        StartCoroutine(PlusHPEffect(hpPlayer, maxHP));
    }

    /// <summary>
    /// Sets the HP bar at once, then flashes it three times. Each flash waits 0.1 s, tints the bar
    /// halfway toward white, waits 0.1 s, then restores the colour cached in Start, for about 0.6 s
    /// in total.
    /// </summary>
    private IEnumerator PlusHPEffect(float hpPlayer, int maxHP)
    {
        Vector3 hpScale = HPImg.rectTransform.localScale;
        hpScale.x = hpPlayer / maxHP;
        HPImg.rectTransform.localScale = hpScale;

        Color effectColor = Color.Lerp(hpImgColor, Color.white, 0.5f);
        float stack = 3;
        while (stack > 0)
        {
            stack--;

            float time = 0.1f;
            while (time > 0)
            {
                time -= Time.deltaTime;
                yield return null;
            }
             
            HPImg.color = effectColor;

            time = 0.1f;
            while (time > 0)
            {
                time -= Time.deltaTime;
                yield return null;
            }

            HPImg.color = hpImgColor;

            yield return null;
        }
    }
    #endregion


    /// <summary>
    /// Moves by 0.01 per frame between 0.1 and 0.5, about 40 frames each way, so the pulse speed
    /// follows the frame rate.
    /// </summary>
    private float arrowAlpha = 0.1f;
    private bool isArrowAlphaRising = true;
    public  Image _leftsmall;
    public  Image _rightsmall;
    /// <summary>
    /// Static so other classes can read it. Start loads it from PlayerPrefs, and Update clears it
    /// once teachIntStep passes 10.
    /// </summary>
    public  static bool isTeaching = true;

    // Use this for initialization
    void Start()
    {
        // The stored int becomes 1 when the tutorial is finished, so a missing key (read as 0)
        // means the tutorial still runs.
        int isTeachOver = PlayerPrefs.GetInt("isTeaching", 0);
        if (isTeachOver == 0)
        {
            isTeaching = true;
        }
        else
        {
            isTeaching = false;
        }
        Debug.Log("isTeaching:" + isTeaching);



        camController = Camera.main.GetComponent<CameraController>();

        dailyRewardAnimator = dailyRewardBtn.GetComponent<Animator>();

        headQuestBoard.text = "New Quest!";
        // Lets the first tap on the share image start a zoom.
        IszoomFinish = true;

        // Captured before any flash coroutine tints the bar, so restoring it gives the true base
        // colour.
        hpImgColor = HPImg.color;
        // Captured before any zoom moves the container.
        containerOrginalPos = container.transform.position;
        // Reset hides every panel first, then ShowStartUI turns on just the start-menu set, so the
        // order matters.
        Reset();
        ShowStartUI();

        // SDK.show is cleared as soon as the call is scheduled, so the delayed showad1 runs once
        // per time the flag is set. Invoke finds showad1 by its name string, so renaming the
        // method breaks the call.
        if (SDK.show)
        {
            Invoke("showad1", 1);
            SDK.show = false;
        }

    }
    void showad1() {
        SDK.OnShowAd(1);
    }
    private Image _leftImage = null;
    private Image _rightImage = null;
    public static int teachIntStep = 0;
    /// <summary>
    /// Needs children named "left" and "right" under teachUI. It sets step 1 so Update begins with
    /// the left hint.
    /// </summary>
    void initTeach() {
        Transform leftImg = teachUI.transform.Find("left");
        _leftImage = leftImg.GetComponent<Image>();
        _leftImage.color = new Color(255, 255, 255, 0.5f);
        Transform rightImg = teachUI.transform.Find("right");
        _rightImage = rightImg.GetComponent<Image>();
        _rightImage.color = new Color(255, 255, 255, 0);

        teachIntStep = 1;
    }
    /// <summary>
    /// The tutorial block runs only during Playing, and teachIntStep is advanced by code outside
    /// this class. Steps 1 to 4 pulse the left arrow and hide the right one, steps 5 to 8 do the
    /// reverse, 9 and 10 move to the small arrows, and any other value ends the tutorial.
    /// </summary>
    void Update()
    {
        if (isTeaching && GameManager.Instance.GameState == GameState.Playing)
        {
            if (isArrowAlphaRising)
            {
                arrowAlpha = arrowAlpha + 0.01f;
                if (arrowAlpha >= 0.5f)
                {
                    isArrowAlphaRising = false;
                }
            }
            else
            {
                arrowAlpha -= 0.01f;
                if (arrowAlpha <= 0.1f)
                {
                    isArrowAlphaRising = true;
                }
            }
            // initTeach must set the step to 1 before the state becomes Playing. If Update saw
            // step 0 here, it would fall to the default branch and mark the tutorial as done.
            switch (teachIntStep)
            {
                case 1:
                    leftText.SetActive(true);
                    if (_leftImage != null)
                    {
                        _leftImage.color = new Color(255, 255, 255, arrowAlpha);
                    }

                    break;
                case 5:
                    leftText.SetActive(false);
                    rightText.SetActive(true);
                    if (_leftImage != null)
                    {
                        _leftImage.color = new Color(255, 255, 255, 0);
                    }
                    if (_rightImage != null)
                    {
                        _rightImage.color = new Color(255, 255, 255, arrowAlpha);
                    }

                    break;
                case 2:
                    if (_rightImage != null)
                    {
                        _rightImage.color = new Color(255, 255, 255, 0);
                    }
                    if (_leftImage != null )
                    {
                        _leftImage.color = new Color(255, 255, 255, arrowAlpha);
                    }

                    break;
                case 6:
                    if (_leftImage != null)
                    {
                        _leftImage.color = new Color(255, 255, 255, 0);
                    }
                    if (_rightImage != null )
                    {
                        _rightImage.color = new Color(255, 255, 255, arrowAlpha);
                    }
                    break;
                case 3:
                    if (_rightImage != null)
                    {
                        _rightImage.color = new Color(255, 255, 255, 0);
                    }
                    if (_leftImage != null)
                    {
                        _leftImage.color = new Color(255, 255, 255, arrowAlpha);
                    }

                    break;
                case 7:
                    if (_leftImage != null)
                    {
                        _leftImage.color = new Color(255, 255, 255, 0);
                    }
                    if (_rightImage != null)
                    {
                        _rightImage.color = new Color(255, 255, 255, arrowAlpha);
                    }

                    break;
                case 4:
                    if (_rightImage != null)
                    {
                        _rightImage.color = new Color(255, 255, 255, 0);
                    }
                    if (_leftImage != null)
                    {
                        _leftImage.color = new Color(255, 255, 255, arrowAlpha);
                    }

                    break;
                case 8:
                    if (_leftImage != null)
                    {
                        _leftImage.color = new Color(255, 255, 255, 0);
                    }
                    if (_rightImage != null)
                    {
                        _rightImage.color = new Color(255, 255, 255, arrowAlpha);
                    }

                    break;
                case 9:
                    teachUI.SetActive(false);
                    leftText.SetActive(false);
                    rightText.SetActive(false);
                    leftSmallText.SetActive(true);
                    // Hides the large right arrow left over from step 8 once the small-arrow phase
                    // begins.
                    _rightImage.color = new Color(255, 255, 255, 0);
                    if (_leftsmall != null)
                    {
                        _leftsmall.color = new Color(255, 255, 255, arrowAlpha);
                    }
                    break;
                case 10:
                    leftSmallText.SetActive(false);
                    rightSmallText.SetActive(true);
                    // Leaves the left small arrow at an opaque dark grey after its hint step is
                    // passed. The default branch does the same for the right small arrow.
                    _leftsmall.color = new Color(41f / 255f, 41f / 255f, 41f / 255f, 1f);
                    if (_rightsmall != null)
                    {
                        _rightsmall.color = new Color(255, 255, 255, arrowAlpha);
                    }
                    break;
                // Reached for any step other than 1 to 10. It saves the finished flag and calls
                // Save so the tutorial does not repeat on the next launch, and clearing isTeaching
                // stops this block on later frames.
                default:
                    _rightsmall.color = new Color(41f / 255f, 41f / 255f, 41f / 255f, 1f);
                    leftSmallText.SetActive(false);
                    rightSmallText.SetActive(false);
                    isTeaching = false;
                    PlayerPrefs.SetInt("isTeaching", 1);
                    PlayerPrefs.Save();
                    break;
            }
        }

        // Counters are rewritten from the singletons every frame rather than on change events.
        coinText.text = CoinManager.Instance.Coins.ToString();
        distanceText.text = ScoreManager.Instance.Distance.ToString();
        xpText.text = ScoreManager.Instance.Exp.ToString();
        streakText.text = ScoreManager.Instance.Streak.ToString();

        if (QuestManager.Instance.IsQuestEnable)
        {
            // TimeSpan parts are joined without zero padding, so 1 h 5 min 9 s shows as 1:5:9.
            headQuestBoard.text = "Time Remaining: " + QuestManager.Instance.TimeRemain.Hours.ToString() + ":" + QuestManager.Instance.TimeRemain.Minutes.ToString() + ":"
            + QuestManager.Instance.TimeRemain.Seconds.ToString();
        }

        // While the button is visible, a trigger is set every frame. The countdown pads each part
        // to two digits, for example 01:05:09.
        if (!DailyRewardController.Instance.disable && dailyRewardBtn.gameObject.activeInHierarchy)
        {
            if (DailyRewardController.Instance.CanRewardNow())
            {
                dailyRewardBtnText.text = "专属奖励";
                dailyRewardAnimator.SetTrigger("activate");
            }
            else
            {
                TimeSpan t = DailyRewardController.Instance.TimeUntilReward;
                dailyRewardBtnText.text = string.Format("下次奖励 {0:00}:{1:00}:{2:00}", t.Hours, t.Minutes, t.Seconds);

                dailyRewardAnimator.SetTrigger("deactivate");
            }
        }

        // The on/off button pairs are refreshed only while settings are open, so a toggle shows up
        // on the next frame.
        if (settingsUI.activeSelf)
        {
            UpdateMuteButtons();
            UpdateMusicButtons();
        }
    }
    
    #region QUEST AND SKILL

    private void UI_UpdateCompleteIcon(bool isComplete)
    {
        if (isComplete)
        {
            completeQuestIcon.enabled = true;
        }
        else
        {
            completeQuestIcon.enabled = false;
        }
    }

    private void UI_UpdateNewIcon(bool isNew)
    {
        if (isNew)
        {
            newQuestIcon.enabled = true;
        }
        else
        {
            newQuestIcon.enabled = false;
        }
    }

    /// <summary>
    /// Index 0 fills the left skill slot and index 1 the right. Other indexes are ignored, and a
    /// null sprite is logged with the slot left unchanged.
    /// </summary>
    private void UIManager_AddImageSkill(Sprite spriteSkill, int index)
    {
        if (index == 0)
        {
            if (spriteSkill != null)
            {
                skillLImg.sprite = spriteSkill;
            }
            else
            {
                print("miss spriteSkill");
            }
        }

        if (index == 1)
        {
            if (spriteSkill != null)
            {
                skillRImg.sprite = spriteSkill;
            }
            else
            {
                print("miss spriteSkill");
            }
        }
    }

    private void UIManager_AddPlayerIcon(Sprite sprite)
    {
        playerIconImg.sprite = sprite;
    }

    #endregion

    #region DO SKILL EVENT

    /// <summary>
    /// The null check lets the button be pressed with no subscribers without throwing.
    /// </summary>
    public void DoSkillLeft()
    {
        if (ActiveSkillLeft != null)
        {
            ActiveSkillLeft();
        }
    }

    public void DoSkillRight()
    {
        if (ActiveSkillRight != null)
        {
            ActiveSkillRight();
        }
    }

    #endregion

    /// <summary>
    /// Playing switches to the game HUD at once. GameOver shows its UI after 1 s through Invoke by
    /// method name. Other states leave the UI as it is.
    /// </summary>
    private void GameManager_GameStateChanged(GameState newState, GameState oldState)
    {
        if (newState == GameState.Playing)
        {
            ShowGameUI();
        }
        else if (newState == GameState.GameOver)
        {
            Invoke("ShowGameOverUI", 1.0f);
        }
    }

    private void OnScoreUpdated(int newScore)
    {
    }

    /// <summary>
    /// Hides every panel and button except the main canvas.
    /// </summary>
    private void Reset()
    {
        mainCanvas.SetActive(true);
        characterSelectionUI.SetActive(false);
        header.SetActive(false);
        title.SetActive(false);
        playBtn.SetActive(false);
        menuButtons.SetActive(false);
        dailyRewardBtn.SetActive(false);
        
        bool isPremiumFeaturesEnabled = IsPremiumFeaturesEnabled();
        leaderboardBtn.SetActive(false);
        iapPurchaseBtn.SetActive(false);
        removeAdsBtn.SetActive(false);
        restorePurchaseBtn.SetActive(false);

        storeUI.SetActive(false);
        settingsUI.SetActive(false);
        shareUI.SetActive(false);

        watchRewardedAdBtn.gameObject.SetActive(false);
    }

    /// <summary>
    /// initTeach runs before GameManager.StartGame so the tutorial step is already 1 when the
    /// Playing state reaches Update.
    /// </summary>
    public void StartGame()
    {
        if (isTeaching == true)
        {

            teachUI.SetActive(true);
            initTeach();

        }
        GameManager.Instance.StartGame();
    }

    public void EndGame()
    {
        GameManager.Instance.GameOver();
    }

    public void RestartGame()
    {
        GameManager.Instance.RestartGame(0.2f);
    }

    /// <summary>
    /// The record badges are switched off so badges from an earlier round do not carry over. The
    /// daily-reward and watch-for-coins buttons are offered here only while GameManager.GameCount
    /// is 0.
    /// </summary>
    public void ShowStartUI()
    {
        settingsUI.SetActive(false);
        playerBoard.SetActive(false);

        recordDistanceImg.enabled = false;
        recordStreakImg.enabled = false;
        recordXPImg.enabled = false;
        topGroup.SetActive(false);
        botGroup.SetActive(false);

        questBoard.SetActive(false);
        questBtn.SetActive(false);

        header.SetActive(true);
        title.SetActive(true);
        playBtn.SetActive(true);
        upgradeBtn.SetActive(true);
        restartBtn.SetActive(false);
        menuButtons.SetActive(true);
        recordDistanceImg.enabled = false;
        recordStreakImg.enabled = false;
        recordXPImg.enabled = false;

        if (GameManager.GameCount == 0)
        {
            ShowWatchForCoinsBtn();
            ShowDailyRewardBtn();
        }
    }

    /// <summary>
    /// A completed quest is paid out and renewed first, then marked as new, so it falls into the
    /// new-quest branch below. The accept button is shown only for a new quest, while decline is
    /// always available.
    /// </summary>
    public void ShowQuestBoard()
    {
        if (QuestManager.Instance.IsQuestComplete)
        {
            ShowRewardUI(QuestManager.Instance.Reward());
            QuestManager.Instance.RenewQuest();
            QuestManager.Instance.IsNewQuest = true;
            newQuestIcon.enabled = true;
            acceptQuestBtn.SetActive(true);
            declineQuestBtn.SetActive(true);
        }

        if (QuestManager.Instance.IsNewQuest)
        {
            headQuestBoard.text = "New Quest!";
            acceptQuestBtn.SetActive(true);
            declineQuestBtn.SetActive(true);
        }
        else
        {
            acceptQuestBtn.SetActive(false);
            declineQuestBtn.SetActive(true);
        }

        if (LoadNewQuestText != null)
        {
            LoadNewQuestText();
        }

        questBoard.SetActive(true);
    }

    private void RenewQuestInfo()
    {
        newQuestIcon.enabled = true;
        completeQuestIcon.enabled = false;
        headQuestBoard.text = "New Quest!";
    }

    private void UpdateQuestText(string text)
    {
        questText.text = text;
    }

    public void HideQuestBoard()
    {
        questBoard.SetActive(false);
    }

    /// <summary>
    /// Accepting works only when no quest is active; it clears the new and complete flags, sets the
    /// quest active and saves. Otherwise the board just closes.
    /// </summary>
    public void AcceptQuest()
    {
        if (!QuestManager.Instance.IsQuestEnable)
        {
            QuestManager.Instance.IsNewQuest = false;
            QuestManager.Instance.IsQuestComplete = false;
            QuestManager.Instance.IsQuestEnable = true;

            newQuestIcon.enabled = false;
            completeQuestIcon.enabled = false;

            SaveLoadManager.SaveQuest();
        }

        HideQuestBoard();
    }

    public void ShowGameUI()
    {
        header.SetActive(true);
        title.SetActive(false);
        playBtn.SetActive(false);
        menuButtons.SetActive(false);
        dailyRewardBtn.SetActive(false);

        watchRewardedAdBtn.SetActive(false);
        upgradeBtn.SetActive(false);

        topGroup.SetActive(true);
        botGroup.SetActive(true);
        questBoard.SetActive(false);
        questBtn.SetActive(false);

        recordDistanceImg.enabled = false;
        recordStreakImg.enabled = false;
        recordXPImg.enabled = false;
    }

    /// <summary>
    /// Activating playerBoard releases any RunExpBar coroutine waiting for it. Each record badge is
    /// shown only when ScoreManager reports a new high for that stat.
    /// </summary>
    public void ShowGameOverUI()
    {
        header.SetActive(true);
        title.SetActive(false);
        playBtn.SetActive(false);
        restartBtn.SetActive(true);
        menuButtons.SetActive(true);
        settingsUI.SetActive(false);
        playerBoard.SetActive(true);
        SDK.OnShowAd(7);
        #region Records
        upgradeBtn.SetActive(true);
        topGroup.SetActive(false);
        botGroup.SetActive(false);
        questBoard.SetActive(false);
        questBtn.SetActive(false);

        bestDistanceText.text = ScoreManager.Instance.HighDistance.ToString();
        if (ScoreManager.Instance.IsNewHighDis)
        {
            recordDistanceImg.enabled = true;
        }

        bestXPText.text = ScoreManager.Instance.HighExp.ToString();
        if (ScoreManager.Instance.IsNewHighExp)
        {
            recordXPImg.enabled = true;
        }

        bestStreakText.text = ScoreManager.Instance.HighStreak.ToString();
        if (ScoreManager.Instance.IsNewHighStr)
        {
            recordStreakImg.enabled = true;
        }
        #endregion
        ShowDailyRewardBtn();

        // The share panel and watch-for-coins button are offered only when PremiumFeaturesManager
        // exists and its features are enabled.
        if (IsPremiumFeaturesEnabled())
        {
            ShowShareUI();
            ShowWatchForCoinsBtn();
        }
    }

    private void ShowWatchForCoinsBtn()
    {
    }

    /// <summary>
    /// The button stays hidden whenever the daily-reward controller is disabled.
    /// </summary>
    private void ShowDailyRewardBtn()
    {
        if (!DailyRewardController.Instance.disable)
        {
            dailyRewardBtn.SetActive(true);
        }
    }

    public void ShowSettingsUI()
    {
        settingsUI.SetActive(true);
    }

    public void HideSettingsUI()
    {
        settingsUI.SetActive(false);
        SDK.OnShowAd(1);
    }

    public void ShowStoreUI()
    {
        storeUI.SetActive(true);
    }

    public void HideStoreUI()
    {
        storeUI.SetActive(false);
    }

    /// <summary>
    /// Hides the main canvas and blurs the camera behind the character-selection panel.
    /// CloseCharacterSelectionScene reverses both.
    /// </summary>
    public void ShowCharacterSelectionScene()
    {
        mainCanvas.SetActive(false);
        camController.EnableBlur();
        characterSelectionUI.SetActive(true);
        SDK.OnShowAd(6);
    }

    public void CloseCharacterSelectionScene()
    {
        mainCanvas.SetActive(true);
        camController.DisableBlur();
        characterSelectionUI.SetActive(false);
        SDK.OnShowAd(1);
    }

    public void WatchRewardedAd()
    {
    }

 
    private void OnCompleteRewardedAdToEarnCoins()
    {
     
    }

    /// <summary>
    /// Does nothing until a reward is available. Integer division rounds the reward down to a
    /// multiple of 5 (23 becomes 20, 4 becomes 0) before the reward UI is shown and the timer
    /// restarts.
    /// </summary>
    public void GrabDailyReward()
    {
        if (DailyRewardController.Instance.CanRewardNow())
        { 
            int unroundedReward = DailyRewardController.Instance.GetRandomReward();
            int newReward = (unroundedReward / 5) * 5;
            
            ShowRewardUI(newReward);

            DailyRewardController.Instance.ResetNextRewardTime();
        }
    }

    /// <summary>
    /// The panel is activated before Reward is called on its controller, so that call runs on an
    /// active object.
    /// </summary>
    public void ShowRewardUI(int reward)
    {
        rewardUI.SetActive(true);
        rewardUI.GetComponent<RewardUIController>().Reward(reward);
    }

    #region Upgrade
    public void LoadSceneUpgrade()
    {
        // The scene is loaded by the enum member's name, so a scene with exactly that name must be
        // in the build.
        SceneManager.LoadScene(SceneName.SkillUpgrade.ToString());
    }
    #endregion

    public void HideRewardUI()
    {
        rewardUI.GetComponent<RewardUIController>().Close();
    }

    public void ShowLeaderboardUI()
    {
    }

    public void ShowAchievementsUI()
    {
    }

    public void PurchaseRemoveAds()
    {
    }

    public void RestorePurchase()
    {
    }

    /// <summary>
    /// The captured screenshot is handed to the share controller before the panel is activated.
    /// Nothing happens when sharing is disabled.
    /// </summary>
    public void ShowShareUI()
    {
        if (!ScreenshotSharer.Instance.disableSharing)
        {
            Texture2D tex = ScreenshotSharer.Instance.CapturedScreenshot;
            shareUIController.ImgTex = tex;

            shareUI.SetActive(true);
        }
    }

    public void HideShareUI()
    {
        shareUI.SetActive(false);
    }

    public void ToggleSound()
    {
        SoundManager.Instance.ToggleMute();
    }

    public void ToggleMusic()
    {
        SoundManager.Instance.ToggleMusic();
    }

    public void RateApp()
    {
        Utilities.RateApp();
    }

    public void OpenTwitterPage()
    {
        Utilities.OpenTwitterPage();
    }

    public void OpenFacebookPage()
    {
        Utilities.OpenFacebookPage();
    }

    public void ButtonClickSound()
    {
        Utilities.ButtonClickSound();
    }

    /// <summary>
    /// Keeps exactly one of the two sound buttons visible, matching the current mute state.
    /// </summary>
    private void UpdateMuteButtons()
    {
        if (SoundManager.Instance.IsMuted())
        {
            soundOnBtn.gameObject.SetActive(false);
            soundOffBtn.gameObject.SetActive(true);
        }
        else
        {
            soundOnBtn.gameObject.SetActive(true);
            soundOffBtn.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Keeps exactly one of the two music buttons visible, matching whether music is off.
    /// </summary>
    private void UpdateMusicButtons()
    {
        if (SoundManager.Instance.IsMusicOff())
        {
            musicOffBtn.gameObject.SetActive(true);
            musicOnBtn.gameObject.SetActive(false);
        }
        else
        {
            musicOffBtn.gameObject.SetActive(false);
            musicOnBtn.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// A missing PremiumFeaturesManager counts as premium features being off.
    /// </summary>
    private bool IsPremiumFeaturesEnabled()
    {
        return PremiumFeaturesManager.Instance != null && PremiumFeaturesManager.Instance.enablePremiumFeatures;
    }
}
