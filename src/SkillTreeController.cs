using System;
using UnityEngine;

/// <summary>
/// On the first child of a character's body: its skill points, and the skill sprites and icon it
/// hands to the HUD when it starts.
/// </summary>
public class SkillTreeController : MonoBehaviour
{
    public static event Action<Sprite, int> AddImgSkill = null;
    public static event Action<Sprite> AddPlayerIcon = null;

    public Sprite[] skillSprites;
    public Sprite playerIcon;

    public int SkillPoint { get; set; }

    private void Start()
    {
        for (int i = 0; i < skillSprites.Length; i++)
        {
            if (AddImgSkill != null)
                AddImgSkill(skillSprites[i], i);
        }
        if (AddPlayerIcon != null)
            AddPlayerIcon(playerIcon);
    }
}
