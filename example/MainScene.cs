/*
 * Builds the main scene in code when Engine loads it. Build adds the camera with a blur behaviour
 * that starts off, an EventSystem, one Managers object holding every manager, the character bodies
 * and pool prefabs under an inactive holder, and the tagged player. It builds the canvas last.
 * BuildCanvas fills each unset public UnityEngine.Object field of UIManager with a new object
 * named after the field. The object goes under the panel that Parents names, otherwise under
 * mainCanvas. Then the panels the scripts open themselves are hidden.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using WellaZo;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Builds in code what the main scene file would hold: camera, managers, player, prefabs and the
/// canvas with UIManager and every object its fields name. Prefabs sit under an inactive holder,
/// as assets do: only their clones wake.
/// </summary>
public static class MainScene
{
    /// <summary>
    /// Host both registers and loads the scene under this name, so the two uses always agree.
    /// </summary>
    public const string Name = "Main";

    // UIManager's objects that sit inside another of its panels; the rest are on the main canvas.
    private static readonly Dictionary<string, string> Parents = new Dictionary<string, string>
    {
        { "dailyRewardBtnText", "dailyRewardBtn" },
        { "soundOnBtn", "settingsUI" }, { "soundOffBtn", "settingsUI" },
        { "musicOnBtn", "settingsUI" }, { "musicOffBtn", "settingsUI" },
        { "acceptQuestBtn", "questBoard" }, { "declineQuestBtn", "questBoard" },
        { "headQuestBoard", "questBoard" }, { "questText", "questBoard" },
        { "container", "shareUI" },
    };

    public static void Build()
    {
        // The MainCamera tag lets Camera.main find this camera, and Show reads the blur state
        // through it.
        var camera = new GameObject("Main Camera", typeof(Camera), typeof(CameraController)) { tag = "MainCamera" };
        // CameraController only switches blurEffect.enabled, so any Behaviour serves. It starts
        // disabled, so Show first reports blur=off.
        var blur = camera.AddComponent<Behaviour>();
        blur.enabled = false;
        camera.GetComponent<CameraController>().blurEffect = blur;
        // An EventSystem makes EventSystem.current non-null, and UICast needs that to tell UI
        // touches apart from other touches.
        new GameObject("EventSystem", typeof(EventSystem));

        var prefabs = new GameObject("Prefabs");
        // The holder is deactivated before any child is added, so no prefab component's Awake runs
        // on the prefab itself.
        prefabs.SetActive(false);
        GameObject Prefab(string name, string tag, params Type[] components)
        {
            var go = new GameObject(name, components) { tag = tag };
            go.transform.parent = prefabs.transform;
            return go;
        }
        GameObject WithModel(GameObject go)
        {
            // CollectObjectController derives from FixedObjectController, whose Awake takes child
            // 0 as the model, so a power-up clone needs a first child.
            new GameObject("Model").transform.parent = go.transform;
            return go;
        }
        // Each body's characterName prefixes its save keys, such as "Knight_LEVEL". Its SkillTree
        // is child 0, which is where Show looks for skill points. The sprite names let Show print,
        // for example, "KnightSkill1" and "KnightIcon".
        GameObject Body(string name)
        {
            var body = Prefab(name, "Body", typeof(Character), typeof(Animator));
            body.GetComponent<Character>().characterName = name;
            var tree = new GameObject("SkillTree", typeof(SkillTreeController)).GetComponent<SkillTreeController>();
            tree.transform.parent = body.transform;
            tree.skillSprites = new[] { new Sprite { name = name + "Skill1" }, new Sprite { name = name + "Skill2" } };
            tree.playerIcon = new Sprite { name = name + "Icon" };
            return body;
        }

        // Every manager sits on one object, and each one sets its static Instance in its own
        // Awake.
        var managers = new GameObject("Managers", typeof(GameManager), typeof(ScoreManager), typeof(CoinManager),
            typeof(SoundManager), typeof(ObjectPool), typeof(QuestManager), typeof(DailyRewardController),
            typeof(CharacterManager), typeof(ScreenshotSharer), typeof(PremiumFeaturesManager));
        var sound = managers.GetComponent<SoundManager>();
        sound.bgmSource = managers.AddComponent<AudioSource>();
        sound.bgmSource.clip = new AudioClip { name = "music" };
        sound.sfxSource = managers.AddComponent<AudioSource>();
        // Each public AudioClip field of SoundManager gets a clip named after that field.
        foreach (var f in typeof(SoundManager).GetFields().Where(f => f.FieldType == typeof(AudioClip)))
            f.SetValue(sound, new AudioClip { name = f.Name });
        managers.GetComponent<PremiumFeaturesManager>().enablePremiumFeatures = true;
        // Two bodies, so CurrentCharacterIndex 0 selects Knight and 1 selects Ninja.
        managers.GetComponent<CharacterManager>().characters = new[] { Body("Knight"), Body("Ninja") };
        // These names are the keys that Host.Put and ObjectPool.GetObjectForType look up.
        managers.GetComponent<ObjectPool>().prefabs = new[]
        {
            Prefab("DeadEffect", "Untagged"), Prefab("CoinEffect", "Untagged"),
            Prefab("ShieldActiveEfx", "Untagged"), Prefab("BloodEffect", "Untagged"),
            Prefab("Gold", "Gold", typeof(Collider)), Prefab("Hazard", "Hazard", typeof(Collider)),
            Prefab("Enemy", "Enemy", typeof(Collider), typeof(EnemyController)),
            Prefab("Throwed", "Throwed", typeof(Collider), typeof(FiredObjectController)),
            WithModel(Prefab("PowerUp", "PowerUp", typeof(Collider), typeof(CollectObjectController))),
            WithModel(Prefab("Poison", "Untagged", typeof(Collider), typeof(PoisionController))),
        };

        // CollectObjectController's trigger checks for the "Player" tag.
        var player = new GameObject("Player", typeof(Collider), typeof(PlayerController)) { tag = "Player" };
        new GameObject("Trail", typeof(TrailRenderer)).transform.parent = player.transform;

        BuildCanvas();
    }

    private static GameObject Ui(string name, GameObject parent, params Type[] components)
    {
        // Putting RectTransform first makes each UI object get a RectTransform in place of a plain
        // Transform.
        var go = new GameObject(name, components.Prepend(typeof(RectTransform)).ToArray());
        go.transform.parent = parent.transform;
        return go;
    }

    private static void BuildCanvas()
    {
        var canvas = new GameObject("Canvas", typeof(RectTransform), typeof(UIManager));
        var ui = canvas.GetComponent<UIManager>();
        // These two fields are set before the loop, so the loop skips them, and mainCanvas already
        // exists as the default parent.
        ui.mainCanvas = Ui("mainCanvas", canvas);
        ui.characterSelectionUI = Ui("characterSelectionUI", canvas, typeof(CharacterScroller));
        foreach (var f in typeof(UIManager).GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            // Fields that are already set, and fields that hold no UnityEngine.Object (strings,
            // numbers), are left alone.
            if (f.GetValue(ui) != null || !typeof(UnityEngine.Object).IsAssignableFrom(f.FieldType))
                continue;
            // The parent panel is read from its own field, so that field must already be filled
            // when the child is reached in the loop.
            var parent = Parents.TryGetValue(f.Name, out var p) ? (GameObject)typeof(UIManager).GetField(p).GetValue(ui) : ui.mainCanvas;
            // A GameObject field gets a bare object. Any other field gets an object carrying that
            // component type, and the next line stores the component, for example a Text.
            var go = f.FieldType == typeof(GameObject) ? Ui(f.Name, parent) : Ui(f.Name, parent, f.FieldType);
            f.SetValue(ui, f.FieldType == typeof(GameObject) ? go : go.GetComponent(f.FieldType));
            // shareUI also gets the ShareUIController whose ImgTex Show reports as share=none or a
            // size.
            if (f.Name == "shareUI")
                ui.shareUIController = go.AddComponent<ShareUIController>();
        }
        // Shown by the scripts when needed: hidden in the scene.
        foreach (var hidden in new[] { "rewardUI", "teachUI", "leftText", "rightText", "leftSmallText", "rightSmallText" })
            ((GameObject)typeof(UIManager).GetField(hidden).GetValue(ui)).SetActive(false);
        ui.HPImg.color = new Color(0.8f, 0.1f, 0.1f, 1f);
        // The teach panel gets two Image children, left and right.
        Ui("left", ui.teachUI, typeof(Image));
        Ui("right", ui.teachUI, typeof(Image));
        ui.dailyRewardBtn.AddComponent<Animator>();
        // The reward panel gets its controller and a child Text, which Show reads as reward.
        ui.rewardUI.AddComponent<RewardUIController>().rewardText = Ui("rewardText", ui.rewardUI, typeof(Text)).GetComponent<Text>();
    }
}
