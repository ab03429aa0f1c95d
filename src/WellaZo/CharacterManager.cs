/*
 * Holds the character prefabs and the selected index. Every read and write of the index goes
 * straight to PlayerPrefs. Awake publishes the instance.
 */
using UnityEngine;

namespace WellaZo
{
    /// <summary>
    /// The character prefabs, and the one selected, kept in PlayerPrefs.
    /// </summary>
    public class CharacterManager : MonoBehaviour
    {
        public static CharacterManager Instance { get; private set; }

        private const string CURRENT_CHARACTER = "CURRENT_CHARACTER";

        public GameObject[] characters;

        public int CurrentCharacterIndex
        {
            // Returns 0, the first character, when nothing is saved. The value is not checked
            // against characters.Length.
            get { return PlayerPrefs.GetInt(CURRENT_CHARACTER, 0); }
            set
            {
                PlayerPrefs.SetInt(CURRENT_CHARACTER, value);
                PlayerPrefs.Save();
            }
        }

        private void Awake()
        {
            Instance = this;
        }
    }
}
