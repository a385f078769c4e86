/*
 * Handles sign-in on the Play Games platform and publishes the result through two static events,
 * which GameHandler uses to pick the database key and load the player record. Awake activates the
 * platform and binds isAuthenticated to the sign-in button sprite. Silent authentication waits
 * until DatabaseHandler reports that Firebase is initialized, so sign-in follows database setup.
 * Interactive sign-in, the toggle and sign-out from the UI raise the same events, and sign-out
 * passes manual as true.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class GooglePlayGamesManager : MonoBehaviour
{
    public delegate void PlayerAuthenticatedAction(string playerId, string username);
    public delegate void PlayerUnauthenticatedAction(bool manual = false);

    public static event PlayerAuthenticatedAction OnPlayerAuthenticated;
    public static event PlayerUnauthenticatedAction OnPlayerUnauthenticated;

    /// <summary>
    /// Index 0 is shown when signed out and index 1 when signed in, so both entries must be set.
    /// </summary>
    public Sprite[] signinSprites;
    public Image signinImage;

    /// <summary>
    /// Its subscriber in Awake swaps signinImage whenever the value changes.
    /// </summary>
    public BoolReactiveProperty isAuthenticated;

    static GooglePlayGamesManager _instance;
    public static GooglePlayGamesManager instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(GooglePlayGamesManager)) as GooglePlayGamesManager;
                if (_instance == null)
                {
                    var singleton = new GameObject("_GPGManager");
                    DontDestroyOnLoad(singleton);
                    _instance = singleton.AddComponent<GooglePlayGamesManager>();
                }
            }
            return _instance;
        }
    }

    private void Awake()
    {
        // Uses the default client configuration; Activate makes Play Games the provider behind
        // UnityEngine.Social, which the other methods query.
        var config = new GooglePlayGames.BasicApi.PlayGamesClientConfiguration.Builder().Build();
        GooglePlayGames.PlayGamesPlatform.DebugLogEnabled = true;
        GooglePlayGames.PlayGamesPlatform.InitializeInstance(config);
        GooglePlayGames.PlayGamesPlatform.Activate();

        isAuthenticated.Subscribe(authenticated =>
        {
            if (authenticated)
            {
                signinImage.sprite = signinSprites[1];
            }
            else
            {
                signinImage.sprite = signinSprites[0];
            }
        });

        // Register events
        DatabaseHandler.OnFirebaseInitialized += DatabaseHandler_OnFirebaseInitialized;
    }

    private void Start()
    {
    }

    private void OnDestroy()
    {
        DatabaseHandler.OnFirebaseInitialized -= DatabaseHandler_OnFirebaseInitialized;
    }

    private void DatabaseHandler_OnFirebaseInitialized()
    {
        Debug.Log("OnFirebaseInitialized called");
        Authenticate();
    }

    private void Authenticate()
    {
        // The true argument requests silent sign-in. The callback raises the same events as the
        // interactive SignIn.
        GooglePlayGames.PlayGamesPlatform.Instance.Authenticate(SignInCallback, true);
    }

    /// <summary>
    /// Get username who is currently authenticated
    /// </summary>
    public string GetUserName()
    {
        if (IsAuthenticated())
        {
            return UnityEngine.Social.localUser.userName;
        }
        else
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// On success, passes the account id and display name from Social.localUser. On failure, raises
    /// OnPlayerUnauthenticated with manual false, so GameHandler loads the device record.
    /// </summary>
    public void SignInCallback(bool success)
    {
        if (success)
        {
            isAuthenticated.Value = true;
            signinImage.sprite = signinSprites[1];

            if (OnPlayerAuthenticated != null)
            {
                OnPlayerAuthenticated(UnityEngine.Social.localUser.id, UnityEngine.Social.localUser.userName);
            }
        }
        else
        {
            isAuthenticated.Value = false;
            signinImage.sprite = signinSprites[0];

            if (OnPlayerUnauthenticated != null)
            {
                OnPlayerUnauthenticated();
            }
        }
    }

    /// <summary>
    /// Reads Social.localUser, so the result comes from the active provider and not from
    /// isAuthenticated.
    /// </summary>
    public bool IsAuthenticated()
    {
        if (UnityEngine.Social.localUser.authenticated)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// When signed out, signs in first and, on success, comes back here to open the leaderboards.
    /// </summary>
    public void ShowLeaderboards()
    {
        if (IsAuthenticated())
        {
            UnityEngine.Social.ShowLeaderboardUI();
        }
        else
        {
            SignIn(true);
        }
    }

    public void ShowLeaderBoard()
    {

    }

    public void ToggleSignIn()
    {
        if (!IsAuthenticated())
        {
            SignIn(false);
        }
        else
        {
            SignOut();
        }
    }

    /// <summary>
    /// Interactive sign-in through Social.localUser. On success the leaderboard opens before the
    /// authenticated event is raised; on failure isAuthenticated keeps its current value.
    /// </summary>
    public void SignIn(bool showLeaderboard = false)
    {
        UnityEngine.Social.localUser.Authenticate((bool success) =>
        {
            if (success)
            {
                isAuthenticated.Value = true;

                if (showLeaderboard)
                {
                    ShowLeaderboards();
                }

                if (OnPlayerAuthenticated != null)
                {
                    OnPlayerAuthenticated(UnityEngine.Social.localUser.id, UnityEngine.Social.localUser.userName);
                }
            }
            else
            {
                if (OnPlayerUnauthenticated != null)
                {
                    OnPlayerUnauthenticated();
                }
            }
        });
    }

    /// <summary>
    /// Clears the flag and raises OnPlayerUnauthenticated(true), which GameHandler treats as a
    /// sign-out by the user: it saves and switches to the device id without reloading.
    /// </summary>
    public void SignOut()
    {
        GooglePlayGames.PlayGamesPlatform.Instance.SignOut();
        isAuthenticated.Value = false;

        if (OnPlayerUnauthenticated != null)
        {
            OnPlayerUnauthenticated(true);
        }
    }
}
