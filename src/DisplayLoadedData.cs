/*
 * Holds the three text fields that show a loaded record's created, gold and played values.
 */
using UnityEngine;
using TMPro;

public class DisplayLoadedData : MonoBehaviour
{
    public TextMeshProUGUI createdValue;
    public TextMeshProUGUI goldValue;
    public TextMeshProUGUI playedValue;
}
