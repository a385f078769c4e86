using UnityEngine;
using DG.Tweening;

// Hole - exists at the start of each level and will despawn
public class Hole : MonoBehaviour
{
    public float delayBeforeCollapse = 5.0f;
    public float collapseTime = 5.0f;
    public GameObject fillEffectPrefab;
    private Transform spawnContainer;
    private SpriteRenderer spriteRenderer;

    private void Start()
    {
        // Get the SpriteRenderer
        spriteRenderer = GetComponent<SpriteRenderer>();

        // Setup container
        spawnContainer = GameObject.FindGameObjectWithTag("SpawnContainer").transform;
    }

    // Start the collapse effect after a short delay to allow the player to get away
    public void StartCollapse()
    {
        // Invoke looks the method up by its name string, so renaming CollapseHole silently stops
        // the collapse. The hole stays at full size for delayBeforeCollapse seconds first.
        Invoke("CollapseHole", delayBeforeCollapse);
    }


    internal void CollapseHole()
    {
        // If a fill effect is assigned
        if (fillEffectPrefab != null)
        {
            // Create the fill effect and destroy itself after the animation is done
            GameObject effect = Instantiate(fillEffectPrefab, transform.position, Quaternion.identity, spawnContainer);
            // The effect shrinks over the same collapseTime as the hole, so both reach zero scale
            // and are destroyed together.
            effect.transform.DOScale(0.0f, collapseTime).OnComplete(() => Destroy(effect.gameObject));
        }

        // Collapse the hole and destroy it at the completion of the tween effect
        transform.DOScale(0f, collapseTime).OnComplete(() => Destroy(gameObject));
    }
}
