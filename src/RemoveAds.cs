/*
 * Connects a confirmation panel to the remove-ads purchase: confirming hides the panel and asks
 * IAPManager to buy the non-consumable product, while declining only hides it. On Start it also
 * looks up the store product and shows its localized price on the button, falling back to fixed
 * text and a warning when the product cannot be found.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Purchasing;
using UnityEngine.UI;


    [RequireComponent(typeof(BN_MenuPanel))]
    public class RemoveAds : MonoBehaviour
    {
        BN_MenuPanel menuPanel;
        public TextMeshProUGUI buttonText;

        void Start()
        {
            menuPanel = GetComponent<BN_MenuPanel>();
            menuPanel.OnConfirmedTrue.AddListener(() =>
            {
                gameObject.GetComponent<BN_MenuPanel>().Hide(false);
                Debug.Log("Removing ads.");
              IAPManager.instance.BuyProductID(Constants.nonConsumable_removeAds);

            });

            menuPanel.OnConfirmedFalse.AddListener(() =>
            {
                gameObject.GetComponent<BN_MenuPanel>().Hide(false);
                Debug.Log("Ads were not removed.");
            });


            Product concreteProduct = IAPManager.instance.GetProductUsingId("wormie_remove_ads");
            if (concreteProduct != null)
            {

                // Shows the price followed by the ISO currency code, for example "0.99 USD".
                string priceText = concreteProduct.metadata.localizedPrice.ToString() + " " + concreteProduct.metadata.isoCurrencyCode;
                string buttonTitle = concreteProduct.metadata.localizedTitle;

                buttonText.text = priceText;

            }
            else
            {
                buttonText.text = "OK, SURE!";
                Debug.LogWarning("Could not load remove ads product");
            }
        }

    }
