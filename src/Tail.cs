/*
 * Each worm tail segment records the points where the player starts and stops burrowing. When the
 * segment comes within one unit of such a point, it fades to the burrowing alpha or back to
 * opaque. The tip segment also raises static events, so listeners learn when the whole tail has
 * passed a point. SetType picks and rotates the segment sprite from its previous and current
 * direction. A Shoe trigger squishes an unburrowed segment, and the segment flagged as last
 * reports full destruction before it goes.
 */
using System.Collections.Generic;
using DG.Tweening;
using EZCameraShake;
using UnityEngine;

/// <summary>
/// Default is the value until SetType is called; SetType changes no sprite for it and only resets
/// the rotation. Tip is the segment that raises the fully-burrowed and fully-unburrowed events.
/// </summary>
public enum TailType
{
    Default,
    Normal,
    Tip
}

public class Tail : MonoBehaviour
{
    [Header("Tail graphics")]
    public Sprite tip;
    public Sprite horizontal;
    public Sprite up90left;

    /// <summary>
    /// SetDirection fills these two fields and SetType reads them, so directions must be set before
    /// the type is applied.
    /// </summary>
    Direction currentDirection;
    Direction previousDirection;
    SpriteRenderer spriteRenderer;
    TailType tailType = TailType.Default;

    /// <summary>
    /// Points are received from Player events and wait here until this segment reaches them. Each
    /// point is removed once reached, or once reported in OnDestroy.
    /// </summary>
    private List<Vector3> startBurrowPositions = new List<Vector3>();
    private List<Vector3> endBurrowPositions = new List<Vector3>();
    private Vector3 defaultPos = new Vector3(0, 0, -100);
    private bool burrowed = false;

    private CameraShaker cameraShaker;

    public delegate void FullyBurrowedAction(Vector3 pos);
    /// <summary>
    /// These events are static, so one subscription hears the tip segment of whichever worm raises
    /// them.
    /// </summary>
    public static event FullyBurrowedAction OnFullyBurrowed;

    public delegate void FullyUnBurrowedAction(Vector3 pos);
    public static event FullyUnBurrowedAction OnFullyUnBurrowed;

    /// <summary>
    /// The delay defaults to 0. Squish passes 2 s.
    /// </summary>
    public delegate void TailFullyDestroyedAction(float delay = 0f);
    public static event TailFullyDestroyedAction OnTailFullyDestroyed;

    private float originalScale;


    // check whether tail is last tail, needed for death of player
    private bool isLast;

    public bool IsLast
    {
        get { return isLast; }
        set { isLast = value; }
    }


    /// <summary>
    /// Subscribing in Awake lets a segment created mid-burrow still receive later points.
    /// GameHandler.instance must already exist here because of the color lookup.
    /// </summary>
    private void Awake()
    {
        Player.OnStartBurrowing += Player_OnStartBurrowing;
        Player.OnEndBurrowing += Player_OnEndBurrowing;
        spriteRenderer = GetComponent<SpriteRenderer>();
        spriteRenderer.color = GameHandler.instance.playerColor;
    }


    // Start is called before the first frame update
    void Start()
    {
        originalScale = transform.localScale.x;
        // Camera.main must carry a CameraShaker. It stays disabled until a segment is destroyed by
        // the Destroy method below.
        cameraShaker = Camera.main.GetComponent<CameraShaker>();
        cameraShaker.enabled = false;

    }

    public bool IsBurrowed
    {
        get
        {
            return burrowed;
        }
        private set
        {
            burrowed = value;
        }
    }

    private void Player_OnEndBurrowing(Vector3 pos)
    {
        // List.Contains uses Vector3 equality, which Unity treats as approximate, so a repeated
        // point is stored only once.
        if (!endBurrowPositions.Contains(pos))
        {
            endBurrowPositions.Add(pos);
        }
    }

    private void Player_OnStartBurrowing(Vector3 pos)
    {
        if (!startBurrowPositions.Contains(pos))
        {
            startBurrowPositions.Add(pos);

        }
    }

    /// <summary>
    /// Marks the segment burrowed and fades toward burrowingAlpha over 0.2 s; immediate jumps to
    /// that value first.
    /// </summary>
    public void StartBurrowEffect(bool immediate = false)
    {
        IsBurrowed = true;
        float fadeDuration = 0.2f;
        if (immediate)
        {
            // Complete jumps the first tween straight to the target alpha. The tween on the next
            // line then starts from that alpha, so nothing visibly changes.
            spriteRenderer.DOFade(GameHandler.instance.burrowingAlpha, fadeDuration).Complete();
        }
        spriteRenderer.DOFade(GameHandler.instance.burrowingAlpha, fadeDuration);
    }

    public void EndBurrowEffect(bool immediate = false)
    {
        IsBurrowed = false;
        float fadeDuration = 0.2f;
        if (immediate)
        {
            // Mirrors the burrow effect, but the target is full opacity (alpha 1).
            spriteRenderer.DOFade(1f, fadeDuration).Complete();
        }
        spriteRenderer.DOFade(1f, fadeDuration);
    }

    void Update()
    {
        for (int i = 0; i < startBurrowPositions.Count; i++)
        {
            Vector3 pos = startBurrowPositions[i];
            // Being closer than 1 unit counts as reaching the point. The burrow effect starts once
            // for that point, and the point is then removed.
            if (Vector3.Distance(transform.position, pos) < 1f)
            {
                IsBurrowed = true;
                StartBurrowEffect();
                // last tail is fully burrowed
                if (tailType == TailType.Tip)
                {
                    // Only the tip reports the point, because the whole tail is underground only
                    // when its end has passed.
                    OnFullyBurrowed?.Invoke(pos);
                }
                startBurrowPositions?.Remove(pos);
            }
        }


        for (int i = 0; i < endBurrowPositions.Count; i++)
        {
            Vector3 pos = endBurrowPositions[i];
            if (Vector3.Distance(transform.position, pos) < 1f)
            {
                IsBurrowed = false;
                EndBurrowEffect();
                // last tail is fully unburrowed
                if (tailType == TailType.Tip)
                {
                    // Same rule as above: only the tip reports that the whole tail has surfaced at
                    // this point.
                    OnFullyUnBurrowed?.Invoke(pos);
                }
                endBurrowPositions?.Remove(pos);
            }
        }


    }

    void OnDestroy()
    {
        // Points not yet reached are reported as passed, so listeners still get them after this
        // segment is gone. The loops run backwards because entries are removed inside them.
        for (int i = startBurrowPositions.Count - 1; i >= 0; i--)
        {
            Vector3 pos = startBurrowPositions[i];

            OnFullyBurrowed?.Invoke(pos);
            startBurrowPositions?.Remove(pos);
        }


        for (int i = endBurrowPositions.Count - 1; i >= 0; i--)
        {
            Vector3 pos = endBurrowPositions[i];

            OnFullyUnBurrowed?.Invoke(pos);
            endBurrowPositions?.Remove(pos);

        }

        // Unsubscribing stops the static Player events from calling into a destroyed segment.
        Player.OnStartBurrowing -= Player_OnStartBurrowing;
        Player.OnEndBurrowing -= Player_OnEndBurrowing;
    }


    public Direction GetDirection()
    {
        return currentDirection;
    }

    public Direction GetPreviousDirection()
    {
        return previousDirection;
    }

    /// <summary>
    /// Passing NotSet for either argument leaves that field unchanged, so a caller can update just
    /// one of the two.
    /// </summary>
    public void SetDirection(Direction _direction = Direction.NotSet, Direction _previousDirection = Direction.NotSet)
    {
        if (_direction != Direction.NotSet)
        {
            currentDirection = _direction;
        }
        if (_previousDirection != Direction.NotSet)
        {
            previousDirection = _previousDirection;
        }
    }

    /// <summary>
    /// Invoke calls by name the parameterless Destroy method below after the given delay, not
    /// Object.Destroy.
    /// </summary>
    void ScheduleDestroy(float delay)
    {
        Debug.Log($"{gameObject.name}: Got ScheduleDestroy with delay: {delay}");
        Invoke("Destroy", delay);
    }

    void Destroy()
    {
        Debug.Log($"{gameObject.name}: Destroy");

        // Only the segment flagged as last reports full destruction, with the default delay of 0.
        if (isLast)
        {
            OnTailFullyDestroyed();
        }
        // The shaker that Start disabled is enabled here before it plays the explosion preset.
        cameraShaker.enabled = true;
        cameraShaker.Shake(CameraShakePresets.Explosion);

        Instantiate(GameHandler.instance.diePrefab, transform.position, Quaternion.identity);
        GameHandler.instance.PlayDieSound(0.1f);

        // Because this call passes an argument, it resolves to Object.Destroy and does not recurse
        // into this method.
        Destroy(gameObject);
    }

    /// <summary>
    /// SetType chooses the sprite, flips and Z rotation from the direction pair. For a Normal
    /// segment, a straight run uses the horizontal sprite. For example, previous Up and current Up
    /// gives the horizontal sprite turned 90°, and a Down or Left run also flips X. A turn uses the
    /// corner sprite: previous Up and current Right gives up90left at 90°. A pair not listed, such
    /// as Up followed by Down, keeps the old sprite and ends with rotation 0.
    /// </summary>
    internal void SetType(TailType _tailType)
    {
        float zRot = 0;

        tailType = _tailType;

        if (tailType == TailType.Normal)
        {
            // Both flips are cleared first, so flips from an earlier call don't carry over.
            spriteRenderer.flipY = false;
            spriteRenderer.flipX = false;

            if (previousDirection == Direction.Up)
            {
                if (currentDirection == Direction.Right)
                {
                    spriteRenderer.sprite = up90left;
                    zRot = 90f;
                }
                else if (currentDirection == Direction.Left)
                {
                    spriteRenderer.sprite = up90left;
                    spriteRenderer.flipY = true;
                    zRot = 90f;
                }
                else if (currentDirection == Direction.Up)
                {
                    spriteRenderer.sprite = horizontal;
                    zRot = 90f;
                }
            }
            else if (previousDirection == Direction.Down)
            {
                if (currentDirection == Direction.Right)
                {
                    spriteRenderer.sprite = up90left;
                    spriteRenderer.flipX = true;
                    zRot = 90f;
                }
                else if (currentDirection == Direction.Left)
                {
                    spriteRenderer.sprite = up90left;
                    zRot = 270;
                }
                else if (currentDirection == Direction.Down)
                {
                    spriteRenderer.sprite = horizontal;
                    zRot = 90f;
                    spriteRenderer.flipX = true;
                }
            }
            else if (previousDirection == Direction.Right)
            {
                if (currentDirection == Direction.Up)
                {
                    spriteRenderer.sprite = up90left;
                    spriteRenderer.flipX = true;
                    zRot = 180f;
                }
                else if (currentDirection == Direction.Down)
                {
                    spriteRenderer.sprite = up90left;
                    zRot = 0f;
                }
                else if (currentDirection == Direction.Right)
                {
                    spriteRenderer.sprite = horizontal;
                    zRot = 0f;
                }
            }
            else if (previousDirection == Direction.Left)
            {
                if (currentDirection == Direction.Up)
                {
                    spriteRenderer.sprite = up90left;
                    zRot = 180f;
                }
                else if (currentDirection == Direction.Down)
                {
                    spriteRenderer.sprite = up90left;
                    spriteRenderer.flipX = true;
                    zRot = 0f;
                }
                else if (currentDirection == Direction.Left)
                {
                    spriteRenderer.sprite = horizontal;
                    zRot = 0f;
                    spriteRenderer.flipX = true;
                }
            }
        }
        else if (tailType == TailType.Tip)
        {
            spriteRenderer.flipX = false;
            spriteRenderer.flipY = false;

            // The tip sprite is rotated to point along the current direction. Down and Left also
            // flip Y. A NotSet direction keeps the old sprite with rotation 0.
            switch (currentDirection)
            {
                case Direction.Up:
                    spriteRenderer.sprite = tip;
                    zRot = 90f;
                    break;

                case Direction.Down:
                    spriteRenderer.sprite = tip;
                    spriteRenderer.flipY = true;
                    zRot = 270f;
                    break;

                case Direction.Right:
                    spriteRenderer.sprite = tip;
                    zRot = 0;
                    break;

                case Direction.Left:
                    spriteRenderer.sprite = tip;
                    spriteRenderer.flipY = true;
                    zRot = 180;
                    break;

                default:
                    break;
            }
        }

        // The rotation is written on every call, around Z only, and zRot stays 0 when no case
        // matched.
        transform.rotation = Quaternion.Euler(0, 0, zRot);
    }


    void OnTriggerEnter2D(Collider2D collision)
    {
        // A burrowed segment ignores shoes.
        if (collision.tag.Equals("Shoe") && !burrowed)
        {
            Squish();
        }
    }

    public void Squish()
    {
        // Zeroing x and y keeps only z and w, so the slime is turned about the Z axis only.
        Quaternion randomRot = UnityEngine.Random.rotation;
        randomRot.x = randomRot.y = 0;

        Instantiate(GameHandler.instance.slimePrefab, transform.position, randomRot);
        GameHandler.instance.PlaySquishSound(1f);
        if (IsLast)
        {
            if (OnTailFullyDestroyed != null)
            {
                // Listeners get a 2 s delay here, while the Destroy path uses the default of 0.
                OnTailFullyDestroyed(2f);
            }
        }
        Destroy(gameObject);
    }

}
