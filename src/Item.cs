/*
 * A pickup whose sprite fades in or out as the player burrows, according to its visibility
 * setting. Start hooks the static Player burrowing events and snaps the sprite to the player's
 * current state, and OnDestroy unhooks them. A Shoe-tagged collider destroys it unless its own
 * IsBurrowed flag is set. Collect raises the static OnCollected event with position, type and
 * value, then destroys it the same way.
 */
using UnityEngine;
using DG.Tweening;

public enum ItemType {
    Food,
    Gold,
    Energy
}

/// <summary>
/// Never matches no case in either check, so those checks leave its sprite as it was. Always is
/// shown in both player states, and the other two are shown only in the state they name.
/// </summary>
public enum ItemVisibility {
    Always,
    Never,
    WhenBurrowed,
    WhenNotBurrowed
}

// Sets the required components to prevent errors
[RequireComponent(typeof(SpriteRenderer))]
public class Item : MonoBehaviour
{
    public ItemType type;
    public ItemVisibility visibility;
    public int value;
    public float fadeTime = 1.0f;
    public GameObject collectEffect;

    private SpriteRenderer spriteRenderer;
    private Tweener fadeTweener;
    private Transform spawnContainer;
    /// <summary>
    /// Start sets this to true only for WhenBurrowed items, and while it is true, Shoe contacts are
    /// ignored.
    /// </summary>
    public bool IsBurrowed { get; set; }

    // Delegate for events
    public delegate void CollectedAction(Vector3 pos, ItemType type, int value);
    /// <summary>
    /// Static, so one subscriber hears every item.
    /// </summary>
    public static event CollectedAction OnCollected;

    void Awake()
    {
        // Get SpriteRenderer
        spriteRenderer = GetComponent<SpriteRenderer>();

        // Setup container
        spawnContainer = GameObject.FindGameObjectWithTag("SpawnContainer").transform;
    }

    private void Start()
    {
        // Subscribe
        Player.OnStartBurrowing += Player_OnStartBurrowing;
        Player.OnEndBurrowing += Player_OnEndBurrowing;

        // Extra space check
        CheckUnburrowedAction(true);

        // Wait till the death check has been sorted
        GameObject player = GameObject.FindGameObjectWithTag("Player");
        // Without a Player-tagged object, only the unburrowed state set just above applies.
        // Otherwise the sprite snaps, with no fade, to match whether the player is burrowed now.
        if(player != null)
        {
            if(player.GetComponent<Player>().IsBurrowed)
            {
                CheckBurrowedAction(true);
            } else
            {
                CheckUnburrowedAction(true);
            }
        }

        if(visibility == ItemVisibility.WhenBurrowed)
        {
            IsBurrowed = true;
        } else
        {
            IsBurrowed = false;
        }

    }

    private void OnDestroy()
    {
        // Unsubscribe
        Player.OnStartBurrowing -= Player_OnStartBurrowing;
        Player.OnEndBurrowing -= Player_OnEndBurrowing;
    }

    #region Collusion Events
    // User has moved into a new area
    private void OnTriggerEnter2D(Collider2D collision)
    {
        // Dirty sorting
        if(collision.gameObject.tag.Equals("Shoe") && !IsBurrowed)
        {
            Die();
        }
    }
    #endregion


    #region Visibility Checks
    private void CheckUnburrowedAction(bool instant = false)
    {
        switch(visibility)
        {
            case ItemVisibility.WhenNotBurrowed:
                SetVisible(instant);
                break;
            case ItemVisibility.Always:
                SetVisible(instant);
                break;
            case ItemVisibility.WhenBurrowed:
                SetInvisible(instant);
                break;
        }
    }

    private void CheckBurrowedAction (bool instant = false)
    {
        switch (visibility)
        {
            case ItemVisibility.WhenNotBurrowed:
                SetInvisible(instant);
                break;
            case ItemVisibility.Always:
                SetVisible(instant);
                break;
            case ItemVisibility.WhenBurrowed:
                SetVisible(instant);
                break;
        }
    }

    private void Player_OnEndBurrowing(Vector3 pos)
    {
        CheckUnburrowedAction();
    }

    private void Player_OnStartBurrowing(Vector3 pos)
    {
        CheckBurrowedAction();
    }
    #endregion

    #region Visibility Setters
    private void SetVisible (bool instant = false)
    {
        // Stop current FadeAction (if running)
        if (fadeTweener != null && fadeTweener.IsPlaying())
            fadeTweener.Kill();

        // Make sure the sprite is enabled
        spriteRenderer.enabled = true;

        // Fade to the top
        if(instant)
        {
            fadeTweener = spriteRenderer.DOFade(1.0f, 0.0f);
        } else
        {
            fadeTweener = spriteRenderer.DOFade(1.0f, fadeTime);
        }
    }

    private void SetInvisible (bool instant = false)
    {
        // Stop current FadeAction (if running)
        if (fadeTweener != null && fadeTweener.IsPlaying())
            fadeTweener.Kill();

        // Fade to the bottom
        if(instant)
        {
            // Only the renderer is switched off and alpha is left as it is, so a later SetVisible
            // re-enables it and fades from that alpha.
            spriteRenderer.enabled = false;
        } else
        {
            // The renderer is disabled only once the fade ends. A SetVisible before then kills
            // this tween, so the OnComplete does not run.
            fadeTweener = spriteRenderer.DOFade(0.0f, fadeTime).OnComplete(() => spriteRenderer.enabled = false);
        }
    }
    #endregion

    void Die()
    {
        // Spawn slime effect
        if (type == ItemType.Food)
        {
            // Create quaternion and zero out both x and y
            Quaternion slimeRot = UnityEngine.Random.rotation;
            // Zeroing x and y keeps only the z and w parts, leaving a turn about the z axis so the
            // slime lies flat in the 2D view.
            slimeRot.x = 0.0f;
            slimeRot.y = 0.0f;

            // Spawn slime
            Instantiate(GameHandler.instance.slimePrefab, transform.position, slimeRot, spawnContainer);

            // Play squish
            GameHandler.instance.PlaySquishSound(1f);
        }

        // Soft destroy
        Destroy(gameObject);
    }

    /// <summary>
    /// The effect is spawned with no parent, unlike the slime. Removal goes through Die, so a
    /// collected Food item also leaves slime and plays the squish.
    /// </summary>
    public void Collect()
    {
        Debug.Log("Collected");

        // Create end effect
        Instantiate(collectEffect, transform.position, Quaternion.identity);

        // Fire event
        OnCollected(transform.position, type, value);

        // Remove
        Die();
    }
}
