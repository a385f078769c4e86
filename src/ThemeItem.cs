/*
 * Shop entry for one worm theme. Start fills the labels from the Theme asset and treats the theme
 * as bought if the asset says so or the saved player data lists its id. It also hides the buy
 * button for bought or upcoming themes and selects the entry when its id matches the stored
 * ThemeId. Buy opens a confirm dialog when gold covers the cost, and a not-enough-gold dialog
 * otherwise. Confirming the purchase buys the theme and makes the entry clickable to select.
 * Select clears every entry's highlight, applies the worm, highlights this entry and stores its
 * id.
 */
using DG.Tweening;
using SecPlayerPrefs;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
[RequireComponent(typeof(Image))]
public class ThemeItem : MonoBehaviour
{
    public Theme theme;
    public TextMeshProUGUI themeName;
    public TextMeshProUGUI costText;
    public GameObject buyButton;
    public Image themeImage;
    public GameObject comingSoonTextGO;

    Image image;
    Color defaultColor;
    bool isBought = false;
    /// <summary>
    /// Gathered once in Start, so entries that appear later are not unhighlighted by Select.
    /// </summary>
    ThemeItem[] themeItems;
    Button button;
    PimpYourWorm pimpYourWormPanel;

    void Start()
    {
        // Start needs BN_MenuSystem.instance, and its pimpYourWorm object must have a PimpYourWorm
        // component.
        pimpYourWormPanel = BN_MenuSystem.instance.pimpYourWorm.GetComponent<PimpYourWorm>();
        button = GetComponent<Button>();
        image = GetComponent<Image>();
        // The color is captured before any highlight, so UnSelect can fade back to it.
        defaultColor = image.color;
        themeName.text = theme.name;
        costText.text = theme.cost.ToString();
        themeImage.sprite = theme.image;
        isBought = theme.bought;

        PlayerData data = GameHandler.instance.GetPlayerData();
        // Either source can mark the theme as bought. A null player data or theme list just leaves
        // the asset's flag in place.
        if (data != null && data.themes != null && data.themes.Contains(theme.themeId))
        {
            isBought = true;
        }

        if (theme.upcoming)
        {
            comingSoonTextGO.SetActive(true);
        }
        else
        {
            comingSoonTextGO.SetActive(false);
        }

        if (theme.upcoming || isBought)
        {
            buyButton.SetActive(false);
        }
        if (isBought)
        {
            // Removing before adding keeps a single Select listener even if this runs more than
            // once.
            button.onClick.RemoveListener(Select);
            button.onClick.AddListener(Select);
        }

        // FindObjectsOfType returns only active entries, and the result includes this entry
        // itself.
        themeItems = FindObjectsOfType<ThemeItem>();

        // A default of 1 is used when no theme id has been stored.
        int themeId = SecurePlayerPrefs.GetInt("ThemeId", 1);
        if (theme.themeId == themeId && isBought)
        {
            // This comes after themeItems is filled, because Select walks that array.
            Select();
        }
    }

    public void Buy()
    {
        if (GameHandler.instance.gold.Value >= theme.cost)
        {
            // The confirm dialog is shared by all entries. Clearing its listeners stops an earlier
            // entry's purchase handler from also firing.
            BN_MenuSystem.instance.confirmBuy.OnConfirmedTrue.RemoveAllListeners();
            BN_MenuSystem.instance.confirmBuy.OnConfirmedTrue.AddListener(() =>
            {
                GameHandler.instance.BuyTheme(theme.themeId, theme.cost);
                // After purchase, the click handler is wired the same way Start wires it for
                // already-bought themes.
                button.onClick.RemoveListener(Select);
                button.onClick.AddListener(Select);
                buyButton.SetActive(false);
                BN_MenuSystem.instance.confirmBuy.Hide();
            });

            BN_MenuSystem.instance.confirmBuy.OnConfirmedFalse.RemoveAllListeners();
            BN_MenuSystem.instance.confirmBuy.OnConfirmedFalse.AddListener(() =>
            {
                BN_MenuSystem.instance.confirmBuy.Hide();
            });

            BN_MenuSystem.instance.confirmBuy.Show();
            BN_MenuSystem.instance.confirmBuy.GetComponent<ConfirmBuy>().Refresh(theme.name, theme.cost.ToString());
        }
        else
        {
            // The gold dialog's confirm button only closes it.
            BN_MenuSystem.instance.notEnoughGold.OnConfirmedTrue.RemoveAllListeners();
            BN_MenuSystem.instance.notEnoughGold.OnConfirmedTrue.AddListener(() =>
            {
                BN_MenuSystem.instance.notEnoughGold.Hide();
            });
            BN_MenuSystem.instance.notEnoughGold.Show();
        }
    }

    public void UnSelect()
    {
        image.DOColor(defaultColor, 0.5f);
    }

    public void Select()
    {
        // Every entry, this one included, fades back to its default color. This entry then fades
        // to its selected color.
        foreach (ThemeItem themeItem in themeItems)
        {
            themeItem.UnSelect();
        }
        // text
        pimpYourWormPanel.selectedThemeText.text = theme.name;

        GameHandler.instance.SetWorm(theme.worm);
        image.DOColor(theme.selectedColor, 0.5f);

        // Saving the id lets the next Start re-select this theme.
        SecurePlayerPrefs.SetInt("ThemeId", theme.themeId);

        SecurePlayerPrefs.Save();
    }
}
