using WellaZo;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The reward panel: shows the reward and pays it into the coins.
/// </summary>
public class RewardUIController : MonoBehaviour
{
    public Text rewardText;

    public void Reward(int reward)
    {
        rewardText.text = "+" + reward;
        CoinManager.Instance.AddCoins(reward);
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }
}
