/*
 * Buy-button cell for one store product. SetUp adds the purchase callback to the button's click
 * listeners without removing earlier ones. OnPurchaseSuccess shows the reward message, adds reward
 * to Game.coins and saves the game.
 */
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.Events;
using DynamicUI;

public class ProductCell : MonoBehaviour
{
    [SerializeField]
    private Button m_buyButton;
    [SerializeField]
    private UnityEngine.UI.Text m_priceText;
    [SerializeField]
    private string m_rewardMessage = "Congratulations!";
    public int reward;

    public void SetUp(string price, UnityAction onClick)
    {
        m_buyButton.onClick.AddListener(onClick);
    }

    public void OnPurchaseSuccess()
    {
        DUIDialog.instance.Open(m_rewardMessage);
        Game.coins += reward;
        Game.SaveGame();
    }
}
