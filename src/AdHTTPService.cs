using UnityEngine;

/// <summary>
/// Answers whether the gift popup and the review button may be shown. The answers are settings on
/// this component; one instance persists across scenes, like AdsService.
/// </summary>
public class AdHTTPService : MonoBehaviour
{
    private static AdHTTPService service;

    public bool showAutoPopup = true;
    public bool showReviewButton = true;

    public static AdHTTPService SharedInstance()
    {
        return service;
    }

    void Awake()
    {
        if (service == null)
        {
            service = this;
            DontDestroyOnLoad(gameObject);
        }
        else if (service != this)
        {
            Destroy(gameObject);
        }
    }

    public bool canShowAutoPopup()
    {
        return showAutoPopup;
    }

    public bool canShowReviewButton()
    {
        return showReviewButton;
    }
}
