using TMPro;
using UnityEngine;
using UnityEngine.UI;

// Handles the Pimp My Worm screen
public class PimpYourWorm : MonoBehaviour
{
    public TextMeshProUGUI selectedThemeText;
    public Button removeAdsButton;
    public ScrollRect scrollRect;

    private RectTransform targetChild;

    /// <summary>
    /// Subscribed in Awake, so the button hides even if the purchase completes while this screen is
    /// inactive. The handler is removed in OnDestroy.
    /// </summary>
    void Awake()
    {
        // Subscribe
        IAPManager.OnAdsRemoved += IAPManager_OnAdsRemoved;
    }

    void Start()
    {
        // Calculate location
        int themeId = SecPlayerPrefs.SecurePlayerPrefs.GetInt("ThemeId", 1);
        // Theme ids up to 4 keep the starting scroll position, 5 to 8 centre it, and above 8
        // scroll to the end.
        if(themeId > 4 && themeId <= 8)
        {
            // Jump to the middle
            scrollRect.horizontalNormalizedPosition = 0.5f;
        } else if (themeId > 8)
        {
            scrollRect.horizontalNormalizedPosition = 1.0f;
        }
    }

    private void OnEnable()
    {
        // Get all the player data
        var data = GameHandler.instance.GetPlayerData();

        // Remove the "remove ads" button if the player doesn't need it
        if(data != null && data.adsRemoved)
        {
            // OnEnable runs every time the screen is shown, so saved data that already has ads
            // removed hides the button again.
            removeAdsButton.gameObject.SetActive(false);
        }
    }

    void OnDestroy()
    {
        IAPManager.OnAdsRemoved -= IAPManager_OnAdsRemoved;
    }

    private void IAPManager_OnAdsRemoved()
    {
        removeAdsButton.gameObject.SetActive(false);
    }
}
