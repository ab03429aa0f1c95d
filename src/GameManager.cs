using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public enum GameState
{
    Prepare,
    Playing,
    GameOver
}

/// <summary>
/// Holds the game state and the play settings; ends the game when the player dies.
/// </summary>
public class GameManager : MonoBehaviour
{
    public static GameManager Instance { get; private set; }

    /// <summary>Raised with the new state, then the old one.</summary>
    public static event Action<GameState, GameState> GameStateChanged = null;

    /// <summary>Games ended since launch; survives scene reloads.</summary>
    public static int GameCount { get; private set; }

    [Header("Gameplay")]
    public int maxStepReset = 10;
    public float bleedSpeed = 2f;
    public float manaRegen = 5f;
    // Level N needs N * experienceUp XP.
    public int experienceUp = 100;
    public int levelMax = 50;
    public int maxBonusXP = 10;

    private GameState gameState = GameState.Prepare;

    public GameState GameState
    {
        get { return gameState; }
        private set
        {
            if (value != gameState)
            {
                GameState oldState = gameState;
                gameState = value;
                if (GameStateChanged != null)
                    GameStateChanged(value, oldState);
            }
        }
    }

    private void Awake()
    {
        Instance = this;
    }

    private void OnEnable()
    {
        PlayerController.PlayerDied += GameOver;
    }

    private void OnDisable()
    {
        PlayerController.PlayerDied -= GameOver;
    }

    public void StartGame()
    {
        GameState = GameState.Playing;
    }

    public void GameOver()
    {
        GameState = GameState.GameOver;
        GameCount++;
    }

    public void RestartGame(float delay)
    {
        StartCoroutine(CRRestartGame(delay));
    }

    private IEnumerator CRRestartGame(float delay)
    {
        yield return new WaitForSeconds(delay);
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }
}
