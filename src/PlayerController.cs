/*
 * Drives the player on a three-lane grid. Taps queue up to three forward hops, and a mana-spending
 * skill queues backward hops. Coroutines play each hop as an arc between grid cells and then
 * commit the landing to LocalPos. Health drains and mana refills every frame in BleedManaRegen;
 * kills restore health and raise XP and streak, while hazards or thrown objects cost a shield or
 * end the run. Die banks the run's experience into levels, saves through SaveLoadManager and
 * raises PlayerDied. The hop, push-back and pull-down coroutines share flags such as IsJump,
 * IsPushBack and IsPull and read them to cut each other short.
 */
using WellaZo;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerController : MonoBehaviour
{
    public static event Action PlayerDied = null;
    public static event Action<int, int, int, int> UpdateExpBar = null;
    /// <summary>
    /// Raised with current HP, max HP, current MP and max MP, in that order, each frame of the
    /// drain loop.
    /// </summary>
    public static event Action<float, int, float, int> UpdateLife = null;
    public static event Action<float, int> PlusHP = null;
    public static event Action FireObject = null;
    public static event Action AttackEnemy = null;
    public static event Action BeAttack = null;
    /// <summary>
    /// Raised on a kill with the enemy type, the XP awarded including BonusXP, and StepReset, which
    /// is zero at that point.
    /// </summary>
    public static event Action<TypeEnemy, int, int> KillEnemy = null;
    public static event Action<PowerUp> CollectItem = null;

    // ----------------------------- Properties -----------------------------

    public int Level { get; set; }

    public int MaxHP { get; set; }

    public int MaxMP { get; set; }

    /// <summary>
    /// Experience carried toward the next level; Die adds the run's Exp and subtracts each level's
    /// cost from it.
    /// </summary>
    public int CurrentXP { get; set; }

    public int CurrentSkillPoint { get; set; }

    public float CurrentHP { get; set; }

    public float CurrentMP { get; set; }


    // ----------------------------- Internal properties -----------------------------
    public int[] LocalPos { get; set; }

    public int BestDistance { get; set; }

    public int BestStreak { get; set; }

    public int BestXP { get; set; }

    // ----------------------------- Component -----------------------------
    public TrailRenderer TrailRender { get; set; }

    public Animator Ani { get; set; }

    /// <summary>
    /// Hops taken since the last kill. A kill resets it to zero; once it passes GameManager's
    /// maxStepReset, the next landing clears the streak and BonusXP.
    /// </summary>
    public int StepReset { get; set; }

    /// <summary>
    /// Peak height added at the middle of each hop arc.
    /// </summary>
    [SerializeField]
    private float jumpHeight = 1f;

    /// <summary>
    /// Seconds that each hop, back-hop or push-back lasts; Start also uses it to set rotateSpeed.
    /// </summary>
    [SerializeField]
    private float timeJump = 0.35f;

    /// <summary>
    /// Scales the spin per hop; at 1 the body turns about 350 degrees over one hop.
    /// </summary>
    [SerializeField]
    private int acrobaticIndex = 1;

    /// <summary>
    /// True while a forward hop is in the air; JumpBack waits for it to clear before its first
    /// back-hop.
    /// </summary>
    public bool IsJump { get; set; }

    public bool IsBack { get; set; }

    /// <summary>
    /// Set while PullDown sinks the player; starting a hop or a push-back clears it, which stops
    /// both the sinking and the death timer.
    /// </summary>
    public bool IsPull { get; set; }

    /// <summary>
    /// Queued forward hops, at most three; element 0 is the hop in progress and is removed only
    /// when it lands.
    /// </summary>
    public List<JumpQuene> JumpList { get; set; }

    public List<JumpQuene> JumpBackList { get; set; }

    /// <summary>
    /// Start position; its y is the ground height every hop starts from and every push-back ends
    /// at.
    /// </summary>
    public Vector3 OriginalPos { get; private set; }

    /// <summary>
    /// Degrees per second of spin during a hop; Start recomputes it.
    /// </summary>
    private float rotateSpeed = 300f;

    /// <summary>
    /// Extra XP added to each kill; it grows by one per kill, up to maxBonusXP.
    /// </summary>
    public int BonusXP { get; set; }

    /// <summary>
    /// True during PushBack; it blocks new taps and makes in-flight hops stop without landing.
    /// </summary>
    public bool IsPushBack { get; set; }

    public int MultiCoin { get; set; }

    /// <summary>
    /// Multiplier on the health drain; 1 is normal, and poison raises it for a while.
    /// </summary>
    public float BleedIndex { get; set; }

    public float ManaRegen { get; set; }

    public float ChanceSmash { get; set; }

    public float ChanceCounter { get; set; }

    public float HPBonus { get; set; }

    public int BlockGrave { get; set; }

    public float CoinBonusFrequency { get; set; }

    public float HPRegen { get; set; }

    /// <summary>
    /// Number of hazard or thrown hits that can be absorbed before one of them kills.
    /// </summary>
    public int ShieldNumber { get; set; }

    /// <summary>
    /// While set, tap input and the skill are blocked, hazards and thrown hits are ignored, and any
    /// enemy contact is a kill.
    /// </summary>
    public bool IsImmortal { get; set; }

    /// <summary>
    /// Makes the next enemy contact a kill whatever the enemy's health; that kill clears it.
    /// </summary>
    public bool IsSmash { get; set; }

    public bool IsEntice { get; set; }

    /// <summary>
    /// Absorbs the next thrown hit at no cost; any thrown hit aimed at the player clears it.
    /// </summary>
    public bool ISReflect { get; set; }

    public int[] SkillIndex { get; set; }

    // ----------------------------- Unity methods -----------------------------

    private void OnEnable()
    {
        // Each subscription here has a matching removal in OnDisable, so a disabled controller
        // gets no skill or character-select calls.
        GameManager.GameStateChanged += OnGameStateChanged;
        UIManager.ActiveSkillLeft += ActionSkill1;
        CharacterScroller.SelectCharEvent += SetCharacter;
    }

    private void OnDisable()
    {
        GameManager.GameStateChanged -= OnGameStateChanged;
        UIManager.ActiveSkillLeft -= ActionSkill1;
        CharacterScroller.SelectCharEvent -= SetCharacter;
    }

    private void Awake()
    {
        // Slots 0 and 1 start at 0 and slots 2 to 4 at -1; Awake sets these, and Level, before any
        // Start method runs.
        SkillIndex = new int[5];
        SkillIndex[2] = SkillIndex[3] = SkillIndex[4] = -1;
        Level = 1;
    }

    private void Start()
    {
        // Loads the selected character body; the body appears slightly later because
        // CreateCharacter waits before building it.
        SetCharacter();

        // Requires a child named Trail with a TrailRenderer; the hop code writes its time
        // directly.
        TrailRender = transform.Find("Trail").GetComponent<TrailRenderer>();

        LocalPos = new int[2];
        JumpList = new List<JumpQuene>();
        JumpBackList = new List<JumpQuene>();

        //----------------- Setup mana active value----------------------
        ManaBoard = new float[3] { 0.2f, 0.5f, 1f };

        BleedIndex = MultiCoin = 1;
        // The player starts in lane 1, the middle of lanes 0 to 2, on row 0, with normal drain and
        // single coins.
        LocalPos[0] = 1;
        LocalPos[1] = 0;
        ShieldNumber = 0;
        MaxHP = MaxMP = 100;
        ManaRegen = HPRegen = 1f;
        HPBonus = 0f;
        CurrentHP = MaxHP;
        CurrentMP = 0f;
        OriginalPos = transform.position;
        IsJump = false;
        // With timeJump 0.35 and acrobaticIndex 1 this gives 1000 degrees per second, about 350
        // degrees of spin over one hop.
        rotateSpeed = 350f / timeJump * acrobaticIndex;

        // The drain loop runs for the whole life of the player; the input gate opens half a second
        // later through Active.
        StartCoroutine(BleedManaRegen());
        StartCoroutine(Active());
    }

    /// <summary>
    /// Opens the tap input gate used in Update after a half-second delay.
    /// </summary>
    IEnumerator Active()
    {
        yield return new WaitForSeconds(0.5f);
        isPlay = true;
    }

    /// <summary>
    /// Destroys the current body and builds the selected character; the character scroller's select
    /// event also calls it.
    /// </summary>
    public void SetCharacter()
    {
        if (bodyPlayer != null)
            Destroy(bodyPlayer);
        StartCoroutine(CreateCharacter());
    }

    /// <summary>
    /// Destroy takes effect at the end of the frame, so the loop below holds until the old body
    /// reads as null before the new one is built.
    /// </summary>
    private IEnumerator CreateCharacter()
    {
        yield return new WaitForSeconds(0.02f);
        while (bodyPlayer != null)
            yield return null;

        // The index comes from CharacterManager's current selection. The new body is parented at
        // the local origin, turned -180 degrees about y, and moved to layer 0 together with its
        // direct children.
        bodyPlayer = Instantiate(CharacterManager.Instance.characters[CharacterManager.Instance.CurrentCharacterIndex]);
        if (bodyPlayer != null)
        {
            bodyPlayer.transform.parent = transform;
            bodyPlayer.transform.rotation = Quaternion.Euler(0f, -180f, 0f);
            bodyPlayer.transform.localPosition = Vector3.zero;
            bodyPlayer.layer = 0;
            for (int i = 0; i < bodyPlayer.transform.childCount; i++)
            {
                bodyPlayer.transform.GetChild(i).gameObject.layer = 0;
            }
        }
        else
        {
            Debug.Log("Miss Char");
        }

        // Re-finds the body as the first child tagged Body; if there is none, bodyPlayer keeps the
        // instance created above.
        for (int i = 0; i < transform.childCount; i++)
        {
            if (transform.GetChild(i).tag.Equals("Body"))
            {
                bodyPlayer = transform.GetChild(i).gameObject;
                break;
            }
            else if (i == transform.childCount - 1)
            {
                Debug.Log("Miss BodyPlayer");
            }
        }

        if (bodyPlayer != null)
        {
            // The SkillTreeController is read from the body's first child and the Character from
            // the body itself; Die uses both for skill points and saving.
            if (bodyPlayer.transform.GetChild(0).GetComponent<SkillTreeController>() != null)
            {
                skillTreeController = bodyPlayer.transform.GetChild(0).GetComponent<SkillTreeController>();
            }
            else
            {
                print("Miss SkillTreeController of body GameObject of Player");
            }

            if (bodyPlayer.GetComponent<Character>() != null)
            {
                character = bodyPlayer.GetComponent<Character>();
            }
            else
            {
                print("Miss Character of body GameObject of Player");
            }
        }
        else
        {
            print("Miss body player");
        }

        // The Animator lives on the body; Ani stays null without one, and the animation calls
        // check for that.
        if (bodyPlayer.GetComponent<Animator>())
        {
            Ani = bodyPlayer.GetComponent<Animator>();
        }
        else
        {
            print("Miss animator");
        }
    }

    /// <summary>
    /// Reports distance only when the row changes; outside the tutorial, it then turns a single new
    /// touch into a queued hop.
    /// </summary>
    private void Update()
    {
        if (LocalPos[1] != currentLocalY)
        {
            ScoreManager.Instance.UpdateDistance(LocalPos[1]);
            currentLocalY = LocalPos[1];
        }
        if (UIManager.isTeaching)
        {
            return;
        }
        // Taps count only while playing, with no back-hops queued, while not immortal and after
        // the start delay; touches flagged by UICast are excluded.
        if (Input.touchCount == 1 && GameManager.Instance.GameState == GameState.Playing &&
            JumpBackList.Count == 0 && !IsImmortal && isPlay)
        {
            Touch touch = Input.GetTouch(0);
            if (touch.phase == TouchPhase.Began && !UICast.IsGlobalTouch)
            {
                if (!IsPushBack)
                {
                    AddJump(touch.position.x);
                }

                // A running JumpForward keeps draining the queue, so a new one starts only when
                // this tap took the queue from empty to one.
                if (JumpList.Count == 1)
                    StartCoroutine(JumpForward());
            }
        }
    }

    /// <summary>
    /// Tutorial-only left hop: it feeds AddJump a point 200 pixels left of screen centre, as a left
    /// tap would. It acts for tutorial steps up to 4 and advances the step each time.
    /// </summary>
    public void leftJump()
    {
        if (UIManager.isTeaching && UIManager.teachIntStep <= 4)
        {
            Debug.Log("左边");
            AddJump(Screen.width / 2 - 200);
            if (JumpList.Count == 1)
                StartCoroutine(JumpForward());
            if (UIManager.teachIntStep == 1)
            {
                SDK.OnShowAd(2);
            }
            UIManager.teachIntStep++;
        }
    }
    /// <summary>
    /// Advances the tutorial step; at step 9 it also calls the SDK's ad method.
    /// </summary>
    public void leftSmall()
    {
        Debug.Log("leftSmall");
        if (UIManager.teachIntStep == 9)
        {
            SDK.OnShowAd(4);
        }
        UIManager.teachIntStep++;
    }
    public void rightSmall()
    {
        Debug.Log("rightSmall");
        UIManager.teachIntStep++;
    }

    /// <summary>
    /// Works like leftJump, but for steps 5 to 8 and with a point right of centre.
    /// </summary>
    public void rightJump()
    {
        if (UIManager.isTeaching && UIManager.teachIntStep > 4 && UIManager.teachIntStep <= 8)
        {
            Debug.Log("右边");
            AddJump(Screen.width / 2 + 200);
            if (JumpList.Count == 1)
                StartCoroutine(JumpForward());
            if (UIManager.teachIntStep == 5)
            {
                SDK.OnShowAd(3);
            }
            UIManager.teachIntStep++;
        }

    }

    /// <summary>
    /// Builds the next hop one row forward and one lane left or right, depending on which half of
    /// the screen was tapped. It starts from the last queued hop, or from LocalPos when the queue
    /// is empty. Taps beyond three queued hops are dropped.
    /// </summary>
    private void AddJump(float posXTouch)
    {
        if (JumpList.Count < 3)
        {
            JumpQuene t_jump = new JumpQuene();

            if (JumpList.Count > 0)
            {
                t_jump.localY = JumpList[JumpList.Count - 1].localY + 1;
                int localx = JumpList[JumpList.Count - 1].localX;
                // A queued lane can be -1 or 3 until its hop runs, so it is wrapped here first.
                // Example: a last queued lane of 3 counts as 0, so a right tap gives lane 1.
                if (localx < 0)
                {
                    localx = 2;
                }
                if (localx > 2)
                {
                    localx = 0;
                }
                if (posXTouch > Screen.width / 2)
                {
                    t_jump.localX = localx + 1;
                    t_jump.dir = 1;
                }
                else
                {
                    t_jump.localX = localx - 1;
                    t_jump.dir = -1;
                }
            }
            else
            {
                t_jump.localY = LocalPos[1] + 1;

                if (posXTouch > Screen.width / 2)
                {
                    t_jump.localX = LocalPos[0] + 1;
                    t_jump.dir = 1;
                }
                else
                {
                    t_jump.localX = LocalPos[0] - 1;
                    t_jump.dir = -1;
                }
            }

            JumpList.Add(t_jump);
        }
    }

    /// <summary>
    /// Plays queued hops one at a time until the queue empties or play stops.
    /// </summary>
    private IEnumerator JumpForward()
    {
        while (GameManager.Instance.GameState != GameState.Playing)
        {
            yield return null;
        }

        while (JumpList.Count > 0 && GameManager.Instance.GameState == GameState.Playing)
        {
            if (Ani != null)
                Ani.SetInteger("animationIndex", 0);

            SoundManager.Instance.PlaySound(SoundManager.Instance.jump, true);

            IsJump = true;
            IsPull = false;
            JumpQuene t_jump = JumpList[0];

            // Snaps back to ground height first, undoing any sinking from PullDown.
            transform.position = new Vector3(transform.position.x, OriginalPos.y, transform.position.z);

            Vector3 startPos = transform.position;
            // Lanes 0, 1 and 2 map to x of -3, 0 and 3, and each row is 3 units along z. Lane -1
            // or 3 lies one lane off the grid, which is where a crossing hop aims.
            Vector3 endPos = new Vector3(-3f + t_jump.localX * 3, transform.position.y, t_jump.localY * 3);

            transform.LookAt(endPos);

            // A right hop from lane 2 lands in lane 0, and a left hop from lane 0 lands in lane 2;
            // isCross marks such a hop. The trail is cut so it doesn't stretch across the jump in
            // x.
            if (t_jump.localX > 2)
            {
                // JumpList[0] and t_jump are the same object, so either write wraps the queued
                // hop.
                JumpList[0].localX = 0;
                isCross = true;
            }
            else if (t_jump.localX < 0)
            {
                t_jump.localX = 2;
                isCross = true;
            }

            if (isCross)
            {
                TrailRender.time = 0f;
            }

            float timeStamp = Time.time;
            Vector3 bending = Vector3.up * jumpHeight;

            while (Time.time < (timeStamp + timeJump))
            {
                // A push-back or game over ends this loop mid-air, leaving the queue as it is; the
                // hop no longer counts as in the air or crossing.
                if (IsPushBack || GameManager.Instance.GameState == GameState.GameOver)
                {
                    isCross = false;
                    IsJump = false;
                    yield break;
                }

                Vector3 currentPos = CalculateCurvyMovement(startPos, endPos, bending, timeJump, Time.time, timeStamp);
                // Halfway through a crossing hop, x shifts by 9 against the direction. Example: a
                // right hop from lane 2 aims at x 6; after the midpoint it reads 6 - 9 = -3, which
                // is lane 0's x.
                if (isCross && (Time.time - timeStamp > timeJump * 0.5f))
                {
                    currentPos.x -= 9 * t_jump.dir;
                }
                transform.Rotate(transform.right, Time.deltaTime * rotateSpeed, Space.World);
                transform.position = currentPos;

                yield return null;
            }

            // Commits the landing: snaps to the wrapped lane, faces 45 degrees toward the hop
            // direction, stores the cell, pops the hop and counts the step.
            if (!IsPushBack)
            {
                transform.position = new Vector3(-3f + t_jump.localX * 3, endPos.y, endPos.z);
                transform.rotation = Quaternion.Euler(0, 0, 0);
                transform.Rotate(transform.up, 45 * t_jump.dir, Space.World);
                LocalPos[0] = t_jump.localX;
                LocalPos[1] = t_jump.localY;
                if (JumpList.Count > 0)
                    JumpList.RemoveAt(0);
                StepReset++;
                if (StepReset > GameManager.Instance.maxStepReset)
                {
                    ScoreManager.Instance.Streak = 0;
                    BonusXP = 0;
                }

                // limitPosY trails the furthest row by 3, which bounds how far back-hops can go.
                // Example: landing on row 10 with a limit of 6 raises the limit to 7.
                if (LocalPos[1] - limitPosY > 3)
                {
                    limitPosY = LocalPos[1] - 3f;
                }
            }

            isCross = false;
            IsJump = false;
            // Restores the trail after any crossing hop.
            TrailRender.time = 0.8f;
        }
    }

    /// <summary>
    /// Bounces back to the last landed cell after hitting an enemy that survives. It empties both
    /// queues, and while IsPushBack is set, running hops stop at their next frame and taps are
    /// ignored.
    /// </summary>
    private IEnumerator PushBack()
    {
        JumpList.Clear();
        JumpBackList.Clear();

        SoundManager.Instance.PlaySound(SoundManager.Instance.rebound, true);

        if (Ani != null)
            Ani.SetInteger("animationIndex", 0);
        IsPull = false;
        IsPushBack = true;

        Vector3 startPos = transform.position;
        // LocalPos still holds the cell from before the interrupted hop, since only a landing
        // updates it.
        Vector3 endPos = new Vector3(-3f + LocalPos[0] * 3, OriginalPos.y, LocalPos[1] * 3);

        float timeStamp = Time.time;
        Vector3 bending = Vector3.up * jumpHeight;

        while (Time.time < (timeStamp + timeJump))
        {
            transform.Rotate(transform.right, Time.deltaTime * rotateSpeed, Space.World);
            transform.position = CalculateCurvyMovement(startPos, endPos, bending, timeJump, Time.time, timeStamp);
            yield return null;
        }

        IsPushBack = false;
        // A push-back counts as a step, so repeated bounces can also clear the streak.
        StepReset++;

        if (StepReset > GameManager.Instance.maxStepReset)
        {
            BonusXP = 0;
            ScoreManager.Instance.Streak = 0;
        }
        transform.LookAt(transform.forward);
        transform.position = endPos;
    }

    /// <summary>
    /// Queues a back-hop one row behind a reference point, keeping its lane. The reference is the
    /// last queued back-hop, else the current cell when no forward hop is queued, else the hop in
    /// progress. A row at or below limitPosY is kept as it is.
    /// </summary>
    private void AddJumpBack()
    {
        JumpQuene t_jump = new JumpQuene();

        if (JumpBackList.Count > 0)
        {
            t_jump.localX = JumpBackList[JumpBackList.Count - 1].localX;
            if (JumpBackList[JumpBackList.Count - 1].localY > limitPosY)
            {
                t_jump.localY = JumpBackList[JumpBackList.Count - 1].localY - 1;
            }
            else
            {
                t_jump.localY = JumpBackList[JumpBackList.Count - 1].localY;
            }
        }
        else if (JumpList.Count == 0)
        {
            t_jump.localX = LocalPos[0];
            if (LocalPos[1] > limitPosY)
            {
                t_jump.localY = LocalPos[1] - 1;
            }
            else
            {
                t_jump.localY = LocalPos[1];
            }
        }
        else
        {
            // Mid-hop, the back-hop is measured from the target of the hop in progress.
            t_jump.localX = JumpList[0].localX;
            if (JumpList[0].localY > limitPosY)
            {
                t_jump.localY = JumpList[0].localY - 1;
            }
            else
            {
                t_jump.localY = JumpList[0].localY;
            }
        }
        JumpBackList.Add(t_jump);
    }

    /// <summary>
    /// Cancels queued forward hops, lets any hop in the air land, then plays the back-hops in
    /// order; each back-hop raises FireObject.
    /// </summary>
    private IEnumerator JumpBack()
    {
        JumpList.Clear();

        while (IsJump)
        {
            yield return null;
        }

        while (JumpBackList.Count > 0 && GameManager.Instance.GameState == GameState.Playing)
        {
            if (Ani != null)
                Ani.SetInteger("animationIndex", 0);

            SoundManager.Instance.PlaySound(SoundManager.Instance.jump, true);

            if (FireObject != null)
            {
                FireObject();
            }

            IsBack = true;
            IsPull = false;

            transform.position = new Vector3(transform.position.x, OriginalPos.y, transform.position.z);
            JumpQuene t_jump = JumpBackList[0];
            Vector3 startPos = transform.position;
            Vector3 endPos = new Vector3(-3f + t_jump.localX * 3, transform.position.y, t_jump.localY * 3);
            transform.LookAt(transform.forward);

            float timeStamp = Time.time;
            Vector3 bending = Vector3.up * jumpHeight;

            while (Time.time < (timeStamp + timeJump))
            {
                if (IsPushBack || GameManager.Instance.GameState == GameState.GameOver)
                {
                    yield break;
                }

                transform.Rotate(transform.right, Time.deltaTime * rotateSpeed, Space.World);
                transform.position = CalculateCurvyMovement(startPos, endPos, bending, timeJump, Time.time, timeStamp);

                yield return null;
            }

            if (!IsPushBack)
            {
                // Landing a back-hop also counts toward StepReset.
                StepReset++;
                if (StepReset > GameManager.Instance.maxStepReset)
                {
                    ScoreManager.Instance.Streak = 0;
                    BonusXP = 0;
                }
                transform.position = new Vector3(-3f + t_jump.localX * 3, endPos.y, endPos.z);
                LocalPos[0] = t_jump.localX;
                LocalPos[1] = t_jump.localY;
                JumpBackList.RemoveAt(0);
            }

            transform.rotation = Quaternion.Euler(0f, 0f, 0f);
            IsBack = false;
        }
    }

    /// <summary>
    /// Sinks the player 0.7 units over the given seconds and calls Die if the player is still
    /// pulled when time runs out. Example: 2 seconds gives 0.35 units per second. Starting any hop
    /// or push-back clears IsPull and ends the loop.
    /// </summary>
    private IEnumerator PullDown(float seconds)
    {
        IsPull = true;
        float t = seconds;
        float distanceDown = 0.7f;
        float speedDown = distanceDown / seconds;
        while (IsPull)
        {
            t -= Time.deltaTime;
            transform.Translate(Vector3.down * Time.deltaTime * speedDown);
            if (t < 0)
            {
                Die();
                break;
            }
            yield return null;
        }
        IsPull = false;
    }

    /// <summary>
    /// Moves along the straight line from start to end and adds bending scaled by sin(pi*t), so the
    /// lift is zero at both ends and full halfway. Here t is elapsed time over timeJump, and the
    /// elapsed time comes from Time.time rather than the time argument.
    /// </summary>
    public static Vector3 CalculateCurvyMovement(Vector3 startPos, Vector3 endPos, Vector3 bending, float timeJump, float time, float timeStamp)
    {
        // Vector3.Lerp clamps t to the range 0 to 1, so calls past the end return endPos.
        Vector3 pos = Vector3.Lerp(startPos, endPos, (Time.time - timeStamp) / timeJump);
        float clampedVal = Mathf.Sin(Mathf.Clamp01((Time.time - timeStamp) / timeJump) * Mathf.PI);
        pos.x += bending.x * clampedVal;
        pos.y += bending.y * clampedVal;
        pos.z += bending.z * clampedVal;

        return pos;
    }

    public void DoPullDown(float seconds)
    {
        StartCoroutine(PullDown(seconds));
    }

    // ----------------------- Skills Methods -----------------------
    public void ActionSkill1()
    {
        // Spends mana by stepping down one ManaBoard level. With MaxMP 100 the levels are 20, 50
        // and 100; the loop finds the highest level reached and drops mana to the level below.
        // Example: 60 MP passes 50 and becomes 20; 30 MP passes 20 and becomes 0; under 20 nothing
        // happens.
        if (!IsImmortal)
        {
            bool isActive = false;

            for (var i = ManaBoard.Length - 1; i >= 0; i--)
            {
                if (CurrentMP >= Mathf.Lerp(0, MaxMP, ManaBoard[i]))
                {
                    if (i > 0)
                    {
                        CurrentMP = Mathf.Lerp(0, MaxMP, ManaBoard[i - 1]);
                    }
                    else
                    {
                        CurrentMP = 0f;
                    }
                    isActive = true;
                    break;
                }
            }
            // Only a paid activation queues a back-hop. JumpBack starts only for the first one,
            // because a running JumpBack drains the rest.
            if (isActive)
            {
                AddJumpBack();
                if (JumpBackList.Count == 1)
                {
                    StartCoroutine(JumpBack());
                }
            }
        }
    }

    public virtual void UseSkill1()
    {
    }

    public virtual void ActionSkill2()
    {
    }

    /// <summary>
    /// Waits for the Playing state, then each frame lowers HP, raises MP up to MaxMP and reports
    /// both through UpdateLife, until HP reaches 0 and Die is called. In the tutorial, mana is held
    /// full and HP doesn't drain.
    /// </summary>
    private IEnumerator BleedManaRegen()
    {
        while (true)
        {
            if (GameManager.Instance.GameState == GameState.Playing)
            {
                while (CurrentHP > 0f)
                {
                    if (UIManager.isTeaching)
                    {
                        CurrentMP = MaxMP;
                        if (UpdateLife != null)
                        {
                            UpdateLife(CurrentHP, MaxHP, CurrentMP, MaxMP);
                        }
                        yield return null;
                    }
                    else
                    {
                        // Each second HP falls by bleedSpeed times BleedIndex times HPRegen; for
                        // example, poison's default BleedIndex of 2 doubles the drain.
                        CurrentHP -= Time.deltaTime * GameManager.Instance.bleedSpeed * BleedIndex * HPRegen;
                        var mana = CurrentMP + Time.deltaTime * GameManager.Instance.manaRegen * ManaRegen;
                        if (mana > MaxMP)
                        {
                            mana = MaxMP;
                        }

                        CurrentMP = mana;
                        if (UpdateLife != null)
                        {
                            UpdateLife(CurrentHP, MaxHP, CurrentMP, MaxMP);
                        }
                        yield return null;
                    }
                }
                Die();
                yield break;
            }
            else
            {
                yield return null;
            }
        }
    }

    private void OnGameStateChanged(GameState newState, GameState oldState)
    {
        if (newState == GameState.Playing)
        {
        }
    }

    /// <summary>
    /// Hides the body 0.05 seconds after Die starts.
    /// </summary>
    private IEnumerator HideBody()
    {
        yield return new WaitForSeconds(0.05f);
        bodyPlayer.SetActive(false);
    }

    /// <summary>
    /// isDie makes this run at most once, and only when PlayerDied has a listener. It spawns the
    /// death effect, keeps the best distance, streak and XP, banks the run's Exp into levels,
    /// saves, and then raises PlayerDied.
    /// </summary>
    public void Die()
    {
        if (PlayerDied != null && !isDie)
        {
            isDie = true;
            TrailRender.time = 0f;
            var effect = ObjectPool.Instance.GetObjectForType("DeadEffect");
            effect.transform.position = new Vector3(transform.position.x, 0, transform.position.z);
            StartCoroutine(HideBody());
            if (ScoreManager.Instance.HighDistance > BestDistance)
            {
                BestDistance = ScoreManager.Instance.HighDistance;
            }
            if (ScoreManager.Instance.HighStreak > BestStreak)
            {
                BestStreak = ScoreManager.Instance.HighStreak;
            }

            var preXP = CurrentXP;

            CurrentXP += ScoreManager.Instance.Exp;
            var preLevel = Level;
            int _level = Level;
            // Each level costs Level times experienceUp. Example with experienceUp 100: a level 2
            // player with 50 XP gains 300 for a total of 350, pays 200 to reach level 3 with 150
            // left, and stops there because level 4 needs 300. Each level gained adds a skill
            // point, and the loop stops at levelMax.
            int expNextLevel = Level * GameManager.Instance.experienceUp;
            if (Level < GameManager.Instance.levelMax)
            {
                while (CurrentXP >= expNextLevel)
                {
                    CurrentXP -= expNextLevel;
                    _level++;
                    expNextLevel = _level * GameManager.Instance.experienceUp;
                    skillTreeController.SkillPoint++;
                    Level++;
                    if (Level == GameManager.Instance.levelMax)
                        break;
                }
                // The bar update is raised only below levelMax; at the cap, XP still accumulates.
                if (UpdateExpBar != null)
                {
                    UpdateExpBar(preLevel, _level, preXP, CurrentXP);
                }
            }
            if (ScoreManager.Instance.HighExp > BestXP)
            {
                BestXP = ScoreManager.Instance.HighExp;
            }
            // Saves this controller together with the skill tree and character read from the body.
            SaveLoadManager.SavePlayer(GetComponent<PlayerController>(), skillTreeController, character);
            PlayerDied();
        }
    }

    /// <summary>
    /// Handles contact by tag, and only while playing. Coins pay MultiCoin and go back to the pool;
    /// hazards cost a shield or kill; enemies are fought in Attack; thrown objects aimed at the
    /// player go to Hitted; power-ups are announced.
    /// </summary>
    private void OnTriggerEnter(Collider other)
    {
        if (GameManager.Instance.GameState == GameState.Playing)
        {
            switch (other.tag)
            {
                case "Gold":
                    SoundManager.Instance.PlaySound(SoundManager.Instance.coin, true);

                    CoinManager.Instance.AddCoins(MultiCoin);

                    var vfx_coin = ObjectPool.Instance.GetObjectForType("CoinEffect");
                    vfx_coin.transform.position = new Vector3(other.transform.position.x,
                                                                other.transform.position.y + posYCoinEfx,
                                                                other.transform.position.z);
                    ObjectPool.Instance.PoolObject(other.gameObject);
                    break;

                case "Hazard":
                    if (!IsImmortal)
                    {
                        if (ShieldNumber <= 0)
                        {
                            Die();
                        }
                        else
                        {
                            var vfx_shield = ObjectPool.Instance.GetObjectForType("ShieldActiveEfx");
                            vfx_shield.transform.position = new Vector3(transform.position.x,
                                                                        transform.position.y + posYShieldActiveEfx,
                                                                        transform.position.z);
                            SoundManager.Instance.PlaySound(SoundManager.Instance.shield, true);
                            ShieldNumber--;
                        }
                    }
                    break;

                case "Enemy":
                    if (AttackEnemy != null)
                    {
                        AttackEnemy();
                    }
                    StartCoroutine(Attack(other));
                    break;

                case "Throwed":
                    var firedObjectController = other.transform.GetComponent<FiredObjectController>();
                    // Only thrown objects whose TargetTag is Player count; others are ignored
                    // here.
                    if (firedObjectController.TargetTag.Equals("Player"))
                    {
                        if (BeAttack != null)
                            BeAttack();
                        StartCoroutine(Hitted());
                    }
                    break;

                case "PowerUp":
                    var collectObjectController = other.transform.GetComponent<CollectObjectController>();
                    if (CollectItem != null)
                        CollectItem(collectObjectController.typePower);
                    break;
            }
        }
    }

    /// <summary>
    /// Resolves an enemy hit at the end of the frame. It is a kill if the enemy has 1 HP or less,
    /// or if the player is immortal or smashing; otherwise the enemy loses 1 HP and the player is
    /// pushed back.
    /// </summary>
    private IEnumerator Attack(Collider other)
    {
        yield return new WaitForEndOfFrame();
        var enemyController = other.transform.GetComponent<EnemyController>();
        if (enemyController.HealthPoint <= 1 || IsImmortal || IsSmash)
        {
            yield return new WaitForEndOfFrame();
            ScoreManager.Instance.AddStreak(1);

            SoundManager.Instance.PlaySound(SoundManager.Instance.kill, true);
            StepReset = 0;
            // The kill animation cycles 1, 2, 3, 1 and so on; 0 is the hop animation that the hop
            // coroutines set.
            aniIndex++;

            if (aniIndex > 3)
            {
                aniIndex = 1;
            }

            if (Ani != null)
                Ani.SetInteger("animationIndex", aniIndex);

            int exp = enemyController.XP + BonusXP;

            ScoreManager.Instance.AddExp(exp);
            // Heals by the enemy's HPRegen plus HPBonus, capped at MaxHP just below.
            CurrentHP = CurrentHP + enemyController.HPRegen + HPBonus;

            var effect = ObjectPool.Instance.GetObjectForType("BloodEffect");
            effect.transform.position = new Vector3(other.transform.position.x,
                                                    other.transform.position.y + 1,
                                                    other.transform.position.z);
            if (CurrentHP > MaxHP)
            {
                CurrentHP = MaxHP;
            }

            if (PlusHP != null)
            {
                PlusHP(CurrentHP, MaxHP);
            }

            // Each kill raises the bonus for the next one, up to maxBonusXP; StepReset passing
            // maxStepReset resets it.
            BonusXP += 1;

            if (BonusXP > GameManager.Instance.maxBonusXP)
            {
                BonusXP = GameManager.Instance.maxBonusXP;
            }

            if (KillEnemy != null)
            {
                KillEnemy(enemyController.typeEnemy, exp, StepReset);
            }
            enemyController.IsDie = true;
            // This kill uses up IsSmash.
            IsSmash = false;
        }
        else
        {
            enemyController.HealthPoint -= 1;
            StepReset += 1;
            // No second push-back starts while one is already running.
            if (!IsPushBack)
            {
                SoundManager.Instance.PlaySound(SoundManager.Instance.rebound, true);
                StartCoroutine(PushBack());
            }
        }
    }

    /// <summary>
    /// A thrown hit is ignored while immortal or reflecting; otherwise it costs a shield or kills.
    /// ISReflect is cleared either way, so it blocks a single hit.
    /// </summary>
    private IEnumerator Hitted()
    {
        yield return new WaitForEndOfFrame();
        if (!IsImmortal && !ISReflect)
        {
            if (ShieldNumber <= 0)
            {
                Die();
            }
            else
            {
                var effect = ObjectPool.Instance.GetObjectForType("ShieldActiveEfx");
                effect.transform.position = new Vector3(transform.position.x,
                                            transform.position.y + posYShieldActiveEfx,
                                            transform.position.z);
                SoundManager.Instance.PlaySound(SoundManager.Instance.shield, true);
                ShieldNumber--;
            }
        }
        ISReflect = false;
    }

    /// <summary>
    /// One queued hop: the target lane and row on the grid, with dir set to +1 for right or -1 for
    /// left, and left at 0 for back-hops.
    /// </summary>
    public class JumpQuene
    {
        public int localX;
        public int localY;
        public int dir;
    }

    // ----------------------------- Product variables -----------------------------
    private bool isDie;
    /// <summary>
    /// True while the current hop wraps across the grid edge.
    /// </summary>
    private bool isCross;
    /// <summary>
    /// Lowest row a back-hop may reach; it is kept 3 rows behind the furthest landing.
    /// </summary>
    private float limitPosY;
    /// <summary>
    /// Mana levels for ActionSkill1 as fractions of MaxMP, in rising order.
    /// </summary>
    private float[] ManaBoard;
    private const float posYShieldActiveEfx = 1f;
    private const float posYCoinEfx = 0.5f;
    private GameObject bodyPlayer;
    private SkillTreeController skillTreeController;
    private Character character;
    private int aniIndex;
    /// <summary>
    /// Last row sent to ScoreManager, so distance updates happen only when the row changes.
    /// </summary>
    private int currentLocalY;
    /// <summary>
    /// False until half a second after Start; Update ignores taps until then.
    /// </summary>
    private bool isPlay;
}
