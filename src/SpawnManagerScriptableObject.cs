/*
 * Asset type that holds only a theme name and is created from the asset menu.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Data", menuName = "ScriptableObjects/WormTheme", order = 1)]
public class SpawnManagerScriptableObject : ScriptableObject
{
    public string themeName;
}
