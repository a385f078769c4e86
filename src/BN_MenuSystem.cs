/*
 * Central menu controller. It holds the shared transition defaults and background that panels fall
 * back on, plus references to each named panel. It tracks the current and previous panel by
 * listening to every panel's static opening and closing events. In Awake it gives every active
 * button a tap sound, sets every active TextMeshPro text to the default font, and deactivates all
 * panels so each starts hidden. It also switches the sign-in label's localizer off and on as the
 * Google Play Games player authenticates or signs out.
 */
using Lean.Localization;
using UnityEngine;
using DG.Tweening;
using TMPro;

public class BN_MenuSystem : MonoBehaviour 
{
    [Header("General")]
    public TMP_FontAsset defaultFont;
    public GameObject background;

    public TextMeshProUGUI versionText;
    public TextMeshProUGUI signInText;

    public enum TransitionTypeIn
    {
        None,
        SlideInFromLeft,
        SlideInFromRight,
        SlideInFromTop,
        SlideInFromBottom
    }

    public enum TransitionTypeOut
    {
        None,
        SlideOutToLeft,
        SlideOutToRight,
        SlideOutToTop,
        SlideOutToBottom
    }

    [Header("Easings")]
    public Ease easeTypeIn;
    public Ease easeTypeOut;

    [Header("Transitions")]
    public TransitionTypeIn transitionTypeIn;
    public TransitionTypeOut transitionTypeOut;
    [Tooltip("Transition time in seconds")]
    public float transitionSpeedIn;
    [Tooltip("Transition time in seconds")]
    public float transitionSpeedOut;
    
    [Header("Menu panels")]
    public BN_MenuPanel loader;
    public BN_MenuPanel mainMenu;
    public BN_MenuPanel pauseMenu;
    public BN_MenuPanel optionsMenu;
    public BN_MenuPanel notificationPanel;
    public BN_MenuPanel leaderboardPanel;
    public BN_MenuPanel confirmLoadPlayerData;
    public BN_MenuPanel pimpYourWorm;
    public BN_MenuPanel instructionsPanel;
    public BN_MenuPanel removeAds;
    public BN_MenuPanel noRewardAdAvailable;
    public BN_MenuPanel confirmBuy;
    public BN_MenuPanel notEnoughGold;

    BN_MenuPanel previousPanel;
    BN_MenuPanel currentPanel;

    BN_MenuPanel[] allPanels;

    private static BN_MenuSystem _instance;
    /// <summary>
    /// Returns the first BN_MenuSystem in the scene. If there is none, it creates one on a
    /// persistent _BN_MenuSystem object.
    /// </summary>
    public static BN_MenuSystem instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(BN_MenuSystem)) as BN_MenuSystem;

                if (_instance == null)
                {
                    GameObject container = new GameObject("_BN_MenuSystem");

                    DontDestroyOnLoad(container);

                    _instance = container.AddComponent<BN_MenuSystem>();
                }
            }

            return _instance;
        }
    }

    public BN_MenuPanel GetCurrentPanel()
    {
        return currentPanel;
    }

    public BN_MenuPanel GetPreviousPanel()
    {
        return previousPanel;
    }

    // Use this for initialization
    void Awake ()
    {
        // versionText must be assigned. It shows the application version with a leading v, so 1.2
        // becomes v1.2.
        versionText.text = "v" + Application.version;
        
        BN_MenuPanel.OnPanelOpening += BN_MenuPanel_OnPanelOpening;
        BN_MenuPanel.OnPanelClosing += BN_MenuPanel_OnPanelClosing;

        GooglePlayGamesManager.OnPlayerAuthenticated += GooglePlayGamesManager_OnPlayerAuthenticated;
        GooglePlayGamesManager.OnPlayerUnauthenticated += GooglePlayGamesManager_OnPlayerUnauthenticated;

        // FindObjectsOfType returns only active objects. Buttons and texts must therefore be
        // active at Awake to get the sound and font, which is why this runs before the panels
        // below are deactivated.
        var allButtons = FindObjectsOfType<UnityEngine.UI.Button>();
        foreach(var but in allButtons)
        {
            but.onClick.AddListener(() => { GameHandler.instance.PlayButtonTapSound(1f); });
        }
        
        var allTexts = FindObjectsOfType<TextMeshProUGUI>();
        foreach(var t in allTexts)
        { 
            t.font = defaultFont;
        }

        // Only panels active at Awake are collected. Deactivating them keeps each one invisible
        // until its Show runs.
        allPanels = FindObjectsOfType<BN_MenuPanel>();

        foreach(var panel in allPanels)
        {
            panel.gameObject.SetActive(false);
        }
    }

    private void GooglePlayGamesManager_OnPlayerAuthenticated(string playerId, string username)
    {
        // Turning off the localizer stops it from setting this label's text while a player is
        // signed in. It is turned back on at sign-out.
        signInText.GetComponent<LeanLocalizedTextMeshPro>().enabled = false;
    }

    private void GooglePlayGamesManager_OnPlayerUnauthenticated(bool manual = false)
    {
        signInText.GetComponent<LeanLocalizedTextMeshPro>().enabled = true;
    }

    void Start ()
    {

    }

    void OnDestroy()
    {
        BN_MenuPanel.OnPanelOpening -= BN_MenuPanel_OnPanelOpening;
        BN_MenuPanel.OnPanelClosing -= BN_MenuPanel_OnPanelClosing;
        GooglePlayGamesManager.OnPlayerAuthenticated -= GooglePlayGamesManager_OnPlayerAuthenticated;
        GooglePlayGamesManager.OnPlayerUnauthenticated -= GooglePlayGamesManager_OnPlayerUnauthenticated;
    }

    /// <summary>
    /// When a panel closes and the previous panel is still shown, the previous panel becomes
    /// current again. Otherwise currentPanel keeps pointing at the closing panel.
    /// </summary>
    private void BN_MenuPanel_OnPanelClosing(BN_MenuPanel panel)
    {
        if (previousPanel != null)
        {
            if (previousPanel.IsShown)
            {
                currentPanel = previousPanel;
            }
        }
    }

    /// <summary>
    /// The outgoing panel is recorded as previous only if it differs from the opening panel and
    /// from the stored previous one. For example, opening the main menu and then options leaves
    /// previous as the main menu and current as options. Opening options again changes nothing.
    /// </summary>
    private void BN_MenuPanel_OnPanelOpening(BN_MenuPanel panel)
    {
        if (previousPanel !=  currentPanel && currentPanel != panel && currentPanel != null)
        {
            previousPanel = currentPanel;
        }

        currentPanel = panel;
    }
    
    // Update is called once per frame
    void Update ()
    {
        // Pressing A shows the remove-ads panel through GameHandler.
        if(Input.GetKeyDown(KeyCode.A))
        {
            GameHandler.instance.ShowRemoveAds();
        }
    }

    

}
