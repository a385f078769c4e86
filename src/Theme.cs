/*
 * Asset that describes one worm theme in the shop: its id, display name, cost, availability flags,
 * preview image, worm assets and highlight color.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New Worm Theme", menuName = "Worm Theme")]
public class Theme : ScriptableObject
{
    public int themeId;
    public string name;
    public int cost;
    public bool upcoming;
    public bool bought;
    public Sprite image;

    public Worm worm;
    public Color selectedColor;
}
