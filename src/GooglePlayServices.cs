using UnityEngine;
using System;
using GooglePlayGames.BasicApi;
using GooglePlayGames;
using GooglePlayGames.BasicApi.SavedGame;

/// <summary>
/// Provides interface to Google Play Services
/// </summary>
public class GooglePlayServices : MonoBehaviour
{
    /// <summary>
    /// Raised after sucsessfully logged in
    /// </summary>
    public static event Action onSuccessfullyLoggedIn;

    /// <summary>
    /// Raised when login fails
    /// </summary>
    public static event Action onLoginFailed;

    /// <summary>
    /// Raised after sign out
    /// </summary>
    public static event Action onSignedOut;

    /// <summary>
    /// Connect method. Login with required services
    /// </summary>
    public static void Authenticate(bool auto)
    {
        var config = new PlayGamesClientConfiguration.Builder()
        .Build();

        PlayGamesPlatform.InitializeInstance(config);

        PlayGamesPlatform.DebugLogEnabled = false;

        // Activate the Google Play Games platform
        PlayGamesPlatform.Activate();

        Social.localUser.Authenticate((bool success) =>
        {
            OnLoggedIn(success);
            if (success)
            {
            }
            else
            {
                Debug.Log("Authentication failed");
            }
        });
    }

    /// <summary>
    /// Turns a login result into the matching static event. A null check guards each event, so
    /// having no subscribers is allowed.
    /// </summary>
    static void OnLoggedIn(bool logged)
    {
        if (logged)
        {
            if (onSuccessfullyLoggedIn != null)
                onSuccessfullyLoggedIn();
        }
        else
        {
            if (onLoginFailed != null)
                onLoginFailed();
        }
    }

    /// <summary>
    /// Shows the Google Play achievements UI.
    /// </summary>
    public static void ShowAchievementUI()
    {
        // If the user is not signed in, an authentication attempt is made first, and the UI opens
        // only if it succeeds. A failed sign-in shows nothing.
        if (Social.localUser.authenticated)
        {
            ((PlayGamesPlatform)Social.Active).ShowAchievementsUI();
        }
        else
        {
            Social.localUser.Authenticate((bool success) =>
            {
                if (success)
                {
                    ((PlayGamesPlatform)Social.Active).ShowAchievementsUI();
                }
            });
        }
    }

    /// <summary>
    /// Shows the Google Play leaderboard UI.
    /// </summary>
    public static void ShowLeaderboardUI()
    {
        if (Social.localUser.authenticated)
        {
            ((PlayGamesPlatform)Social.Active).ShowLeaderboardUI();
        }
        else
        {
            Social.localUser.Authenticate((bool success) =>
            {
                if (success)
                {
                    ((PlayGamesPlatform)Social.Active).ShowLeaderboardUI();
                }
            });
        }
    }
    
    /// <summary>
    /// Returns true if logged to Google Play Services
    /// </summary>
    public static bool isLoggedIn
    {
        get
        {
            return Social.localUser.authenticated;
        }
    }

    /// <summary>
    /// Static events outlive this component, so subscribers are dropped when it is destroyed.
    /// </summary>
    void OnDestroy()
    {
        onSuccessfullyLoggedIn = null;
        onLoginFailed = null;
        onSignedOut = null;
    }
}
