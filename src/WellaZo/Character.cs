using UnityEngine;

namespace WellaZo
{
    /// <summary>
    /// On each character's body: the name its progress is saved under.
    /// </summary>
    public class Character : MonoBehaviour
    {
        public string characterName;
    }
}
