/*
 * Drives the game from text commands. Launch registers the scene builder with Engine, loads the
 * scene by name and steps one frame. Run splits each line on spaces and dispatches on the first
 * word to a touch, a reflected call on a scene component, a prefab placement, a timed run or a
 * state report. Click and Put find their targets by exact name through reflection and the
 * ObjectPool prefab list. Show reads UIManager, PlayerController and the managers into one
 * formatted line. Put depends on ObjectPool.Instance, which exists only once the scene is loaded,
 * so Launch comes first.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using WellaZo;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// The host's part that Unity plays for the scripts: loads the main scene and turns the example's
/// commands into taps, button presses, placed objects and frames.
/// </summary>
public static class Host
{
    public static void Launch()
    {
        // The builder is registered under the same name that LoadScene asks for on the next line,
        // so registration has to come first.
        Engine.AddScene(MainScene.Name, MainScene.Build);
        SceneManager.LoadScene(MainScene.Name);
        // A LoadScene call takes effect at the next frame, so one frame is stepped before any
        // command looks into the scene.
        Engine.Frame(Engine.FrameTime);
    }

    /// <summary>Runs one command; returns what it prints (only show prints), else null.</summary>
    public static string Run(string line)
    {
        // RemoveEmptyEntries keeps repeated spaces from making empty words. A blank line gives an
        // empty array, so FirstOrDefault is null and the null case returns without acting.
        // Arguments are read by index without a length check, so a missing one throws, and the
        // reading loop prints it as an error.
        string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (w.FirstOrDefault())
        {
            case null:
                return null;
            case "tap":
                // Only the exact word "left" taps the left quarter. With a 1920 by 1080 screen,
                // "tap left" presses (480, 540) and any other word presses (1440, 540).
                Input.Press(new Vector2(w[1] == "left" ? Screen.width / 4f : Screen.width * 3 / 4f, Screen.height / 2f), false);
                Engine.Frame(Engine.FrameTime);
                return null;
            case "click":
                Click(w[1], w.Skip(2).ToArray());
                return null;
            case "put":
                Put(w[1], int.Parse(w[2]), int.Parse(w[3]), w.Skip(4).ToArray());
                return null;
            case "wait":
                // The invariant culture makes "0.5" parse the same under every locale.
                Engine.Run(float.Parse(w[1], CultureInfo.InvariantCulture));
                return null;
            case "show":
                return Show();
            default:
                throw new ArgumentException("unknown command: " + line);
        }
    }

    /// <summary>A button press: a touch begins over the UI for a frame, then the button calls the
    /// public method on the scene's component.</summary>
    private static void Click(string target, string[] args)
    {
        // The target has the form Type.Method. For example, "click
        // CharacterScroller.SelectCharacter 1" gives the parts CharacterScroller and
        // SelectCharacter and the argument list ["1"].
        string[] parts = target.Split('.');
        // Searches by simple name the assembly that holds UIManager. First throws when no type has
        // that name.
        Type type = typeof(UIManager).Assembly.GetTypes().First(t => t.Name == parts[0]);
        // Only public instance methods are found. An overloaded name makes GetMethod throw, and an
        // unknown name gives null.
        MethodInfo method = type.GetMethod(parts[1], BindingFlags.Public | BindingFlags.Instance);
        // Each parameter takes the word at its position, converted to its type, so "1" becomes the
        // int 1. Extra words are ignored, and too few words throw.
        object[] values = method.GetParameters().Select((p, i) => Convert.ChangeType(args[i], p.ParameterType, CultureInfo.InvariantCulture)).ToArray();
        // The press and its frame come before the handler is called, in the order a real button
        // tap would follow.
        Input.Press(new Vector2(Screen.width / 2f, Screen.height / 2f), true);
        Engine.Frame(Engine.FrameTime);
        // FindObjectOfType skips inactive objects, so a method on a component inside a hidden
        // panel gets the error below.
        Object component = Object.FindObjectOfType(type);
        if (component == null)
            throw new ArgumentException("no active " + parts[0] + " in the scene");
        // Exceptions thrown by the invoked method come back wrapped, which is why the reading loop
        // prints InnerException's message.
        method.Invoke(component, values);
    }

    /// <summary>Places a board object on a cell: value is an enemy's health (then its kind), a
    /// power-up's kind or a thrown object's target.</summary>
    private static void Put(string kind, int lane, int row, string[] value)
    {
        // The kind must equal a prefab name exactly, for example "put Enemy 1 5 3 Skeleton". First
        // throws for an unknown kind.
        GameObject prefab = ObjectPool.Instance.prefabs.First(p => p.name == kind);
        GameObject obj = Object.Instantiate(prefab);
        // Cells are 3 units apart. Lane 0, 1 and 2 give x of -3, 0 and 3, and row 5 gives z of 15.
        obj.transform.position = new Vector3(-3f + lane * 3, 0f, row * 3);
        // With no value words, the clone keeps its prefab defaults, such as an enemy's HealthPoint
        // of 2.
        if (value.Length == 0)
            return;
        // Each component is checked on its own, so value[0] means health, a power or a tag
        // depending on which component the prefab carries.
        EnemyController enemy = obj.GetComponent<EnemyController>();
        if (enemy != null)
        {
            enemy.HealthPoint = int.Parse(value[0]);
            if (value.Length > 1)
                enemy.typeEnemy = Enum.Parse<TypeEnemy>(value[1]);
        }
        CollectObjectController power = obj.GetComponent<CollectObjectController>();
        if (power != null)
            power.typePower = Enum.Parse<PowerUp>(value[0]);
        FiredObjectController fired = obj.GetComponent<FiredObjectController>();
        if (fired != null)
            fired.TargetTag = value[0];
    }

    /// <summary>One line of state.</summary>
    public static string Show()
    {
        // When either object is missing, for example while another scene is active, only the scene
        // name is reported.
        UIManager ui = Object.FindObjectOfType<UIManager>();
        PlayerController p = Object.FindObjectOfType<PlayerController>();
        if (ui == null || p == null)
            return "scene=" + SceneManager.GetActiveScene().name;
        // The body is the first child tagged "Body". When there is none, the skill points print as
        // 0 and the body as "none".
        GameObject body = Enumerable.Range(0, p.transform.childCount).Select(i => p.transform.GetChild(i).gameObject).FirstOrDefault(c => c.tag == "Body");
        Texture2D shot = ui.shareUIController.ImgTex;
        // A slot is null for each record image that is off. The nulls are dropped at the join, so
        // "records=[]" means no record image is on.
        string[] records = { ui.recordDistanceImg.enabled ? "distance" : null, ui.recordStreakImg.enabled ? "streak" : null, ui.recordXPImg.enabled ? "xp" : null };
        // Lists each public GameObject field of UIManager whose object is active in the hierarchy.
        // An object under an inactive panel is left out even if it is active itself.
        string[] panels = typeof(UIManager).GetFields().Where(f => f.FieldType == typeof(GameObject))
            .Where(f => ((GameObject)f.GetValue(ui)).activeInHierarchy).Select(f => f.Name).ToArray();
        // The invariant culture fixes the decimal point. The bars are the x scales of the images,
        // printed to two places. A missing sprite prints as an empty name.
        return string.Format(CultureInfo.InvariantCulture,
            "scene={0} state={1} lane={2} row={3} hp={4:F1} mp={5:F1} level={6} xp={7} skillPoints={8} shield={9} smash={10} reflect={11} bleed={12} " +
            "coins={13} hud=[coins {14}, distance {15}, xp {16}, streak {17}] bars=[hp {18:F2}, mp {19:F2}, exp {20:F2}] board=[{21}, {22}] records=[{23}] " +
            "quest=[{24} | {25} | new {26}, complete {27}] daily=\"{28}\" reward=\"{29}\" sound={30} music={31} blur={32} zoom={33:F2} share={34} " +
            "body={35} skills=[{36}, {37}] icon={38} tutorial={39} panels=[{40}]",
            SceneManager.GetActiveScene().name, GameManager.Instance.GameState, p.LocalPos[0], p.LocalPos[1], p.CurrentHP, p.CurrentMP,
            p.Level, p.CurrentXP, body == null ? 0 : body.transform.GetChild(0).GetComponent<SkillTreeController>().SkillPoint, p.ShieldNumber, p.IsSmash, p.ISReflect, p.BleedIndex,
            CoinManager.Instance.Coins, ui.coinText.text, ui.distanceText.text, ui.xpText.text, ui.streakText.text,
            ui.HPImg.rectTransform.localScale.x, ui.MPImg.rectTransform.localScale.x, ui.expBar.transform.localScale.x,
            ui.levelText.text, ui.currentXPText.text, string.Join(", ", records.Where(r => r != null)),
            ui.headQuestBoard.text, ui.questText.text, ui.newQuestIcon.enabled, ui.completeQuestIcon.enabled,
            ui.dailyRewardBtnText.text, ui.rewardUI.GetComponent<RewardUIController>().rewardText.text,
            SoundManager.Instance.IsMuted() ? "off" : "on", SoundManager.Instance.IsMusicOff() ? "off" : "on",
            Camera.main.GetComponent<CameraController>().blurEffect.enabled ? "on" : "off", ui.container.transform.localScale.x,
            shot == null ? "none" : shot.width + "x" + shot.height, body == null ? "none" : body.name,
            ui.skillLImg.sprite?.name, ui.skillRImg.sprite?.name, ui.playerIconImg.sprite?.name,
            UIManager.isTeaching ? "step " + UIManager.teachIntStep : "done", string.Join(",", panels));
    }
}
