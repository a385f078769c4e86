/*
 * Fills the purchase confirmation text from the localized BuyItemText template, replacing its
 * [item] and [price] placeholders.
 */
using Lean.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ConfirmBuy : MonoBehaviour
{
    public TextMeshProUGUI itemText;

    public void Refresh(string item, string price)
    {
        string text = LeanLocalization.GetTranslationText("BuyItemText").Replace("[item]", item).Replace("[price]", price);

        itemText.text = text;
    }
}
