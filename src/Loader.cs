/*
 * Shows a reload button and an error message only after DatabaseHandler reports a failed player
 * data fetch. Both start hidden, and OnDestroy removes the handler from the static event.
 */
using TMPro;
using UnityEngine;

public class Loader : MonoBehaviour
{
    public GameObject reloadButton;
    public TextMeshProUGUI notificationText;

    void Start()
    {
        DatabaseHandler.OnPlayerDataFetchFailed += DatabaseHandler_OnPlayerDataFetchFailed;

        reloadButton.SetActive(false);
        notificationText.gameObject.SetActive(false);
    }

    void OnDestroy()
    {
        DatabaseHandler.OnPlayerDataFetchFailed -= DatabaseHandler_OnPlayerDataFetchFailed;
    }

    private void DatabaseHandler_OnPlayerDataFetchFailed(PlayerData data)
    {
        reloadButton.SetActive(true);
        notificationText.gameObject.SetActive(true);

        notificationText.text = "Problem loading data from the database!";

    }
}
