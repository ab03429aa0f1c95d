using System;
using UnityEngine;

namespace WellaZo
{
    /// <summary>
    /// The character selection screen: picking a character selects it and tells the player.
    /// </summary>
    public class CharacterScroller : MonoBehaviour
    {
        public static event Action SelectCharEvent = null;

        public void SelectCharacter(int index)
        {
            CharacterManager.Instance.CurrentCharacterIndex = index;
            if (SelectCharEvent != null)
                SelectCharEvent();
        }
    }
}
