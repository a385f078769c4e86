/*
 * Asset that bundles the prefabs and sprites for one worm look: worm, tail segment and burrow
 * start and end markers, plus head and tail sprites.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New Worm", menuName = "Worm")]
public class Worm : ScriptableObject
{
    [Header("Prefabs")]
    public GameObject wormPrefab;
    public GameObject tailPrefab;
    public GameObject startBurrowingPrefab;
    public GameObject endBurrowingPrefab;

    [Header("Head graphics")]
    public Sprite head;

    [Header("Tail graphics")]
    public Sprite tip;
    public Sprite horizontal;
    public Sprite up90left;
}
