using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Rewards the player once for opening the Facebook page; after that the button stays hidden.
/// </summary>
public class FBLikeButton : MonoBehaviour
{
    [SerializeField]Button clickButton;
    [SerializeField]int reward = 100;
    [SerializeField]string rewardMessasge = "Thank you";
    void Awake()
    {
        GetComponent<Button>().onClick.AddListener(OnPress);
        // Once the like has been saved, the button is hidden as soon as it wakes.
        if (Game.userData.likedOnFacebook)
        {
            gameObject.SetActive(false);
        }
    }

    void OnPress()
    {
        Game.instance.OpenFacebook();
        // The reward comes half a second after the page is opened, so the app has time to hand off
        // to the browser; a second press within that time replaces the pending reward.
        CancelInvoke("Reward");
        Invoke("Reward", 0.5f);
    }

    void Reward()
    {
        DynamicUI.DUIDialog.instance.Open(Local.Localize(rewardMessasge));
        Game.coins += reward;
        // Saving the flag keeps the reward from being paid twice.
        Game.userData.likedOnFacebook = true;
        Game.SaveGame();
        gameObject.SetActive(false);
    }
}
