/*
 * Moves a worm head across a grid on a repeating Move tick, then either adds a tail segment in the
 * cell the head just left or shifts every segment into the position and direction of the one ahead
 * of it. Arrow keys and TouchController feed the same Direction methods, and directionGiven limits
 * them to one turn per tick until Move clears it. Burrowing toggles a layer that drains the shared
 * GameHandler energy each tick, spawns start and end markers with holes, and decides which
 * collisions and pickups apply. Death can come from a border, a tail segment on the same layer, a
 * shoe, an external kill event or an emptied tail; it raises OnPlayerDead and disposes of pending
 * burrow markers.
 */
using DG.Tweening;
using EZCameraShake;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;

public class Player : MonoBehaviour
{
    /// <summary>
    /// Starting tail length: Move grows one segment per tick without food until tail.Count reaches
    /// this value.
    /// </summary>
    public int tailLength = 1;

    /// <summary>
    /// Starts at zero, so Move translates by nothing until the first turn; the reversal checks in
    /// the Direction methods compare against this vector.
    /// </summary>
    Vector2 dir = Vector2.zero;
    /// <summary>
    /// Index 0 is the segment next to the head, because GrowInSize inserts at the front, and the
    /// last entry is the tip; entries become null when segment objects are destroyed, and Update
    /// trims them.
    /// </summary>
    List<Transform> tail = new List<Transform>();
    /// <summary>
    /// Energy subtracted on every Move tick while burrowed, and also the minimum energy needed to
    /// start burrowing.
    /// </summary>
    int burrowingEnergyConsume = 2;
    float energyChargeTickInterval = 5f;
    float movementInterval = 0.2f;
    int unitsPerMovement = 1;
    /// <summary>
    /// Set once the starting length is reached; until then an empty tail does not kill and Move
    /// keeps growing without food.
    /// </summary>
    bool startLengthGained = false;


    private GameObject startBurrowPosPrefab;
    private GameObject endBurrowPosPrefab;
    private GameObject tailPrefab;
    private GameObject headGo;
    private Vector2 startPos;

    /// <summary>
    /// Set by eating food and cleared by the next Move after it has added one segment.
    /// </summary>
    bool grow = false;
    /// <summary>
    /// Allows one turn per tick: the reversal checks compare against dir, which a first turn has
    /// already changed, so a second turn before the head moves could point it back into its first
    /// segment.
    /// </summary>
    bool directionGiven = false;
    /// <summary>
    /// Head position before the latest Move; the new or first segment goes here, and death effects
    /// spawn here.
    /// </summary>
    Vector2 previousPos;
    /// <summary>
    /// Passed with previousDirection to each segment so it can pick a straight or a corner piece;
    /// Move resets previousDirection to the travelled heading after every tick.
    /// </summary>
    private Direction currentDirection;
    private Direction previousDirection;
    private Direction nextDirection;
    private CameraShaker cameraShaker;
    private SpriteRenderer spriteRenderer;
    private Camera cam;
    private bool burrowed;
    private Transform spawnContainer;
    private Transform wormTailContainer;

    public delegate void PlayerDeadAction();
    public static event PlayerDeadAction OnPlayerDead;
    public delegate void MovementStartedAction();
    public static event MovementStartedAction OnMovementStarted;
    private bool isDead;
    /// <summary>
    /// Markers spawned where the worm went underground, matched later by position when a Tail
    /// reports the burrow finished.
    /// </summary>
    private List<GameObject> burrowingEffectStarts = new List<GameObject>();
    private List<GameObject> burrowingEffectEnds = new List<GameObject>();

    /// <summary>
    /// Receives the head position at which burrowing starts or ends.
    /// </summary>
    public delegate void BurrowingAction(Vector3 pos);

    public static event BurrowingAction OnStartBurrowing;

    public static event BurrowingAction OnEndBurrowing;

    void Awake()
    {
        // Needs a child named "Head" and objects tagged SpawnContainer and TailContainer; if any
        // is missing, the lookup returns null and these lines throw.
        headGo = transform.Find("Head").gameObject;
        spriteRenderer = headGo.GetComponent<SpriteRenderer>();
        spawnContainer = GameObject.FindGameObjectWithTag("SpawnContainer").transform;
        wormTailContainer = GameObject.FindGameObjectWithTag("TailContainer").transform;
        spriteRenderer.color = GameHandler.instance.playerColor;
    }

    void Start()
    {
        isDead = false;
        // The handlers are attached to static events, so OnDestroy removes them; otherwise the
        // events would keep calling into a destroyed Player.
        Tail.OnFullyBurrowed += Player_OnFullyBurrowed;
        Tail.OnFullyUnBurrowed += Player_OnFullyUnBurrowed;
        GameHandler.OnKillPlayer += GameHandler_OnKillPlayer;
        TouchController.OnMovementRegistered += TouchController_OnMovementRegistered;

        cam = Camera.main;
        cameraShaker = Camera.main.GetComponent<CameraShaker>();
        // Stays disabled until an explosive death enables it for the shake.
        cameraShaker.enabled = false;
        startPos = transform.position;
        previousPos = transform.position;
        // Movement waits 1 s here plus the 0.3 s delay in StartMovement, so the first Move runs at
        // 1.3 s and then every 0.2 s; energy charging begins at once.
        Invoke("StartMovement", 1f);
        InvokeRepeating("ChargeEnergy", 0f, energyChargeTickInterval);

    }

    /// <summary>
    /// Must run before growing or burrowing, since it supplies the prefabs; the sprites are written
    /// onto the tail prefab's Tail component, so every segment instantiated from it afterwards
    /// carries them.
    /// </summary>
    public void SetupWorm(Worm worm)
    {
        startBurrowPosPrefab = worm.startBurrowingPrefab;
        endBurrowPosPrefab = worm.endBurrowingPrefab;
        tailPrefab = worm.tailPrefab;

        Tail tail = tailPrefab.GetComponent<Tail>();
        tail.tip = worm.tip;
        tail.horizontal = worm.horizontal;
        tail.up90left = worm.up90left;
        headGo.GetComponent<SpriteRenderer>().sprite = worm.head;
    }

    private void TouchController_OnMovementRegistered(Direction dir)
    {
        switch (dir)
        {
            case Direction.Right:
                DirectionRight();
                break;
            case Direction.Left:
                DirectionLeft();
                break;
            case Direction.Up:
                DirectionUp();
                break;
            case Direction.Down:
                DirectionDown();
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Counts list entries, including destroyed ones that Update has not trimmed yet.
    /// </summary>
    public int GetTailLength()
    {
        return tail.Count;
    }

    private void OnDestroy()
    {
        Tail.OnFullyBurrowed -= Player_OnFullyBurrowed;
        Tail.OnFullyUnBurrowed -= Player_OnFullyUnBurrowed;
        GameHandler.OnKillPlayer -= GameHandler_OnKillPlayer;
        TouchController.OnMovementRegistered -= TouchController_OnMovementRegistered;
    }

    public bool IsBurrowed { get => burrowed; }

    private void GameHandler_OnKillPlayer()
    {
        Die();
    }

    /// <summary>
    /// Adds 5 per tick and caps at 100, for example 98 becomes 103 and is clamped to 100.
    /// </summary>
    void ChargeEnergy()
    {
        GameHandler.instance.energy.Value += 5;
        if (GameHandler.instance.energy.Value > 100)
        {
            GameHandler.instance.energy.Value = 100;
        }
    }

    /// <summary>
    /// When energy reaches zero it is clamped and the worm is forced to surface, for example 1
    /// minus 2 gives -1, which is set to 0 before ToggleBurrowing runs.
    /// </summary>
    void ConsumeEnergy()
    {
        GameHandler.instance.energy.Value -= burrowingEnergyConsume;
        if (GameHandler.instance.energy.Value <= 0)
        {
            GameHandler.instance.energy.Value = 0;
            if (burrowed)
            {
                ToggleBurrowing();
            }
        }
    }

    /// <summary>
    /// Finds the end marker spawned at the reported position (Unity's Vector3 equality tolerates
    /// tiny differences), shrinks it over 0.5 s, then stops tracking it, starts the hole
    /// collapsing, moves the hole under spawnContainer and destroys the marker.
    /// </summary>
    private void Player_OnFullyUnBurrowed(Vector3 pos)
    {
        if (burrowingEffectEnds is null)
        {
            return;
        }

        var burrowingEffectEnd = burrowingEffectEnds.FirstOrDefault(x => x.transform.position == pos);
        if (burrowingEffectEnd != null)
        {
            burrowingEffectEnd.transform.DOScale(0.7f, 0.5f).OnComplete(() =>
            {
                burrowingEffectEnds.Remove(burrowingEffectEnd);
                Transform parent = burrowingEffectEnd.transform.parent;

                Hole hole = parent?.GetComponentInChildren<Hole>();
                hole?.StartCollapse();

                // Unparents both marker and hole; the hole is then moved under spawnContainer so
                // it does not stay at the scene root while it collapses.
                parent?.DetachChildren();
                if (hole != null) hole.transform.parent = spawnContainer;
                Destroy(burrowingEffectEnd);
            });
        }
    }

    /// <summary>
    /// Same clean-up as Player_OnFullyUnBurrowed, applied to the marker left where the worm went
    /// underground.
    /// </summary>
    private void Player_OnFullyBurrowed(Vector3 pos)
    {
        if (burrowingEffectStarts is null)
        {
            return;
        }

        var burrowingEffectStart = burrowingEffectStarts.FirstOrDefault(x => x.transform.position == pos);
        if (burrowingEffectStart != null)
        {
            burrowingEffectStart.transform.DOScale(0.7f, 0.5f).OnComplete(() =>
            {
                burrowingEffectStarts.Remove(burrowingEffectStart);
                Transform parent = burrowingEffectStart.transform.parent;

                Hole hole = parent?.GetComponentInChildren<Hole>();
                hole?.StartCollapse();

                parent?.DetachChildren();
                if (hole != null) hole.transform.parent = spawnContainer;
                Destroy(burrowingEffectStart);
            });
        }
    }

    void OnEnable()
    {
    }

    /// <summary>
    /// Does nothing without a tail. Surfacing is always allowed, while going under needs at least
    /// burrowingEnergyConsume energy. Each toggle raises its event with the head position, then
    /// creates a container under spawnContainer holding a marker that scales from 0.1 to 1 over 0.5
    /// s and a randomly spun hole, and tracks the marker so the Tail callbacks or Die can dispose
    /// of it.
    /// </summary>
    public void ToggleBurrowing()
    {
        if (tail.Count == 0)
            return;

        if (burrowed)
        {
            OnEndBurrowing?.Invoke(transform.position);
            GameObject burrowingContainer = new GameObject("BurrowingContainer");
            burrowingContainer.transform.SetParent(spawnContainer);
            GameObject burrowEnd = Instantiate(endBurrowPosPrefab, transform.position, Quaternion.identity, burrowingContainer.transform);
            burrowEnd.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
            burrowEnd.transform.DOScale(1f, 0.5f);
            // Zeroing x and y keeps only a spin about Z, so the hole turns within the 2D plane.
            Quaternion randomRotation = UnityEngine.Random.rotation;
            randomRotation.x = randomRotation.y = 0f;
            Instantiate(GameHandler.instance.holePrefab, transform.position, randomRotation, burrowingContainer.transform);
            burrowingEffectEnds.Add(burrowEnd);
            Debug.Log("End burrowing");
            // Restores the head to full opacity over 0.2 s.
            spriteRenderer.DOFade(1f, 0.2f).OnComplete(() =>
            {
            });

            burrowed = false;
            GameHandler.instance.PlayBurrowingSoundUp();


        }
        else
        {
            if (GameHandler.instance.energy.Value >= burrowingEnergyConsume)
            {
                OnStartBurrowing?.Invoke(transform.position);
                GameObject burrowingContainer = new GameObject("BurrowingContainer");
                burrowingContainer.transform.SetParent(spawnContainer);

                GameObject burrowStart = Instantiate(startBurrowPosPrefab, transform.position, Quaternion.identity, burrowingContainer.transform);
                burrowStart.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
                burrowStart.transform.DOScale(1f, 0.5f);
                Quaternion randomRotation = UnityEngine.Random.rotation;
                randomRotation.x = randomRotation.y = 0f;
                Instantiate(GameHandler.instance.holePrefab, transform.position, randomRotation, burrowingContainer.transform);
                burrowingEffectStarts.Add(burrowStart);
                Debug.Log("Start burrowing");
                // Fades the head to the configured burrowing alpha over 0.2 s.
                spriteRenderer.DOFade(GameHandler.instance.burrowingAlpha, 0.2f).OnComplete(() =>
                {
                });

                burrowed = true;

                GameHandler.instance.PlayBurrowingSoundDown();


            }
            else
            {
                // Nothing changes state here; the player only sees the notification panel.
                Debug.Log("Not enough energy!");
                BN_MenuSystem.instance.notificationPanel.Show();
            }

        }

    }

    void Update()
    {
        // When entry i is null, the tail is cut there: every entry from the end back to i is
        // squished if it still exists and then removed, and the segment before the gap becomes the
        // new tip with burrow effects matching the current layer. For example, with 5 segments and
        // index 2 destroyed, indices 4 and 3 are squished, 4, 3 and 2 are removed, and index 1
        // becomes the tip.
        Transform previous = null;
        for (int i = 0; i < tail.Count; i++)
        {

            Transform t = tail[i];
            if (t == null)
            {
                for (int j = tail.Count - 1; j >= i; j--)
                {
                    Transform tD = tail[j];
                    if (tD != null)
                    {
                        tD.GetComponent<Tail>().Squish();
                    }

                    tail.RemoveAt(j);
                }

                if (previous != null)
                {                   
                    Tail tPre = previous.GetComponent<Tail>();
                    tPre.SetType(TailType.Tip);

                    if (burrowed)
                    {
                        tPre.StartBurrowEffect(true);
                    }
                    else
                    {
                        tPre.EndBurrowEffect(true);
                    }
                }
            }

            previous = t;
        }

        // An empty tail kills only after the starting length was reached and only once, and it
        // uses the squish death.
        if (tail.Count == 0 && !isDead && startLengthGained)
        {
            Die(true);
        }

        if (Input.GetKeyDown(KeyCode.RightArrow))
        {
            DirectionRight();
        }

        if (Input.GetKeyDown(KeyCode.DownArrow))
        {
            DirectionDown();
        }

        if (Input.GetKeyDown(KeyCode.LeftArrow))
        {
            DirectionLeft();
        }

        if (Input.GetKeyDown(KeyCode.UpArrow))
        {
            DirectionUp();
        }

        if (Input.GetKeyDown(KeyCode.Space))
        {
            ToggleBurrowing();
        }
    }

    /// <summary>
    /// Sets the heading directly, with no reversal check and no once-per-tick limit; both
    /// directions are set equal so the first segment draws straight, and the head is rotated
    /// immediately.
    /// </summary>
    internal void SetDirection(Vector3 forward)
    {
        dir = forward;
        currentDirection = previousDirection = Helpers.DirToDirection(dir);
        DirectionToSprite(gameObject);
    }

    /// <summary>
    /// Ignored while heading left, since that would reverse, or when a turn was already taken this
    /// tick; because dir starts at zero, the first input in any direction is accepted.
    /// </summary>
    public void DirectionRight()
    {

        if (dir != -Vector2.right && directionGiven == false)
        {
            dir = Vector2.right;
            directionGiven = true;
            previousDirection = currentDirection;
            currentDirection = Direction.Right;
        }
    }

    public void DirectionLeft()
    {
        if (dir != Vector2.right && directionGiven == false)
        {
            dir = -Vector2.right;
            directionGiven = true;
            previousDirection = currentDirection;
            currentDirection = Direction.Left;
        }
    }

    public void DirectionUp()
    {
        if (dir != -Vector2.up && directionGiven == false)
        {
            dir = Vector2.up;
            directionGiven = true;
            previousDirection = currentDirection;
            currentDirection = Direction.Up;

        }
    }

    public void DirectionDown()
    {
        if (dir != Vector2.up && directionGiven == false)
        {
            dir = -Vector2.up;
            directionGiven = true;
            previousDirection = currentDirection;
            currentDirection = Direction.Down;

        }
    }

    void StartMovement()
    {
        CancelInvoke("Move");
        InvokeRepeating("Move", 0.3f, movementInterval);
        OnMovementStarted?.Invoke();
    }

    /// <summary>
    /// Records previousPos before translating, charges burrowing energy, rotates the head, then
    /// grows or shifts the tail. For example, when the head moves from (0,0) to (1,0), segment 0
    /// moves from (-1,0) to (0,0) and segment 1 takes (-1,0).
    /// </summary>
    void Move()
    {
        if (isDead)
        {
            return;
        }

        previousPos = transform.position;
        transform.Translate(dir * unitsPerMovement);
        if (burrowed)
        {
            ConsumeEnergy();
        }
        DirectionToSprite(gameObject);

        // For example, with tailLength 3, the first three ticks each add a segment, and on the
        // third the count reaches 3 and startLengthGained is set.
        if (grow || (!startLengthGained && tail.Count < tailLength))
        {
            GrowInSize(previousPos);


            if (tail.Count == tailLength)
            {
                startLengthGained = true;
            }

            grow = false;
        }
        else if (tail.Count > 0)
        {
            // cD, pD and pos carry each segment's old direction pair and position down the chain,
            // so every segment receives the values of the one ahead of it.
            Direction cD = currentDirection;
            Direction pD = previousDirection;
            Vector2 pos = previousPos;
            int cCounter = 0;

            for (int i = 0; i < tail.Count; i++)
            {
                Transform t = this.tail[i];
                if (t == null)
                {
                    continue;
                }

                // Counts only existing segments; the one whose count equals tail.Count becomes the
                // tip and all others become normal pieces.
                cCounter++;

                Vector2 tPos = t.transform.position;
                t.transform.position = pos;

                Tail tail = t.GetComponent<Tail>();
                if (tail != null)
                {
                    Direction tD = tail.GetDirection();
                    Direction pDT = tail.GetPreviousDirection();
                    tail.SetDirection(cD, pD);

                    if (cCounter == this.tail.Count)
                    {
                        tail.SetType(TailType.Tip);
                    }
                    else
                    {
                        tail.SetType(TailType.Normal);
                    }

                    cD = tD;
                    pD = pDT;
                    pos = tPos;
                }
            }
        }

        // Matching previousDirection to the heading makes the next tick draw straight unless a new
        // turn arrives; clearing directionGiven allows that turn.
        previousDirection = Helpers.DirToDirection(dir);
        directionGiven = false;
    }

    /// <summary>
    /// The new segment goes under wormTailContainer at the given cell; it starts its burrow effect
    /// if the worm is underground, so it matches the rest of the tail.
    /// </summary>
    void GrowInSize(Vector2 pos)
    {
        GameObject tailGo = Instantiate(tailPrefab, pos, Quaternion.identity, wormTailContainer);


        Tail tail = tailGo.GetComponent<Tail>();
        if (tail != null)
        {
            if (burrowed)
            {
                tail.StartBurrowEffect(true);
            }

            tail.SetDirection(currentDirection, previousDirection);
            tail.SetType(TailType.Normal);
        }

        this.tail.Insert(0, tailGo.transform);
    }

    /// <summary>
    /// Rotates only the Head child about Z: Down 0, Right 90, Up 180, Left 270, so the unrotated
    /// head art points down.
    /// </summary>
    void DirectionToSprite(GameObject go)
    {

        float rotateValue = 0f;
        if (currentDirection == Direction.Up)
        {
            rotateValue = 180f;
        }
        else if (currentDirection == Direction.Down)
        {
            rotateValue = 0f;
        }
        else if (currentDirection == Direction.Right)
        {
            rotateValue = 90f;
        }
        else if (currentDirection == Direction.Left)
        {
            rotateValue = 270f;
        }

        headGo.transform.rotation = Quaternion.Euler(0, 0, rotateValue);

    }

    /// <summary>
    /// Sets isDead and stops Move before raising OnPlayerDead. A squish leaves slime and squishes
    /// every segment, while other deaths spawn the die effect and shake the camera; in both cases
    /// the last segment is flagged IsLast. Afterwards every tracked burrow marker is destroyed, its
    /// hole starts collapsing, and the player is deactivated and destroyed after 1 s.
    /// </summary>
    void Die(bool squished = false)
    {
        isDead = true;
        CancelInvoke("Move");
        OnPlayerDead?.Invoke();

        if (squished)
        {
            Quaternion randomRotation = UnityEngine.Random.rotation;
            randomRotation.x = randomRotation.y = 0f;
            Instantiate(GameHandler.instance.slimePrefab, previousPos, randomRotation);
            GameHandler.instance.PlaySquishSound();
            Debug.Log("Tail count: " + this.tail.Count);
            for (int i = 0; i < this.tail.Count; i++)
            {
                Transform item = this.tail[i];
                if (item == null)
                {
                    continue;
                }

                if (i == this.tail.Count - 1)
                {
                    item.GetComponent<Tail>().IsLast = true;
                }
                item.GetComponent<Tail>().Squish();
            }
        }
        else
        {
            Instantiate(GameHandler.instance.diePrefab, previousPos, Quaternion.identity);
            cameraShaker.enabled = true;
            cameraShaker.Shake(CameraShakePresets.Explosion);
            GameHandler.instance.PlayDieSound(0.1f);
            Debug.Log("Tail count: " + this.tail.Count);
            for (int i = 0; i < this.tail.Count; i++)
            {
                Transform item = this.tail[i];
                if (item == null)
                {
                    continue;
                }

                // Staggers removal 0.1 s apart from the head outward, so index 0 goes at 0.1 s and
                // index 4 at 0.5 s.
                float delta = 0.1f + (i * 0.1f);
                item?.SendMessage("ScheduleDestroy", delta);

                if (i == this.tail.Count - 1)
                {
                    item.GetComponent<Tail>().IsLast = true;
                }
            }
        }
        // With no segments left, the main menu is shown straight away.
        if (tail.Count == 0)
            GameHandler.instance.ShowMainMenu();
        Debug.Log("Total effect starts: " + burrowingEffectStarts.Count);
        Debug.Log("Total effect ends: " + burrowingEffectEnds.Count);

        // Walks backwards because each pass removes the item from the list it is iterating over.
        for (int i = burrowingEffectStarts.Count - 1; i >= 0; i--)
        {
            Debug.Log("Destroy effect start");
            GameObject item = burrowingEffectStarts[i];
            burrowingEffectStarts.Remove(item);
            Transform parent = item.transform.parent;
            Hole hole = parent?.GetComponentInChildren<Hole>();
            hole?.StartCollapse();

            parent?.DetachChildren();
            Destroy(item);
        }

        for (int i = burrowingEffectEnds.Count - 1; i >= 0; i--)
        {
            Debug.Log("Destroy effect end");
            GameObject item = burrowingEffectEnds[i];
            burrowingEffectEnds.Remove(item);
            Transform parent = item.transform.parent;
            Hole hole = parent?.GetComponentInChildren<Hole>();
            hole?.StartCollapse();

            parent?.DetachChildren();
            Destroy(item);
        }


        gameObject.SetActive(false);
        Destroy(gameObject, 1f);

    }



    /// <summary>
    /// A border always causes the explosive death; a tail segment kills only when it is on the same
    /// layer as the head, so a burrowed head passes its surface body and the reverse.
    /// </summary>
    void OnCollisionEnter2D(Collision2D collision)
    {
        GameObject hitObj = collision.gameObject;
        if (hitObj.tag.Equals("Border"))
        {
            Debug.Log("Hit border!");
            Die();
        }

        if (hitObj.tag.Equals("Tail"))
        {
            Tail t = hitObj.GetComponent<Tail>();
            if (t != null)
            {
                if (t.IsBurrowed == burrowed)
                {
                    Die();
                }
            }
        }

    }

    /// <summary>
    /// Food is eaten only when its visibility fits the current layer and sets grow for the next
    /// Move; gold counts only while burrowed, and a shoe squishes the worm only on the surface.
    /// </summary>
    void OnTriggerEnter2D(Collider2D collision)
    {

        if (collision.gameObject.tag.Equals("Food"))
        {
            Item item = collision.GetComponent<Item>();

            if (item == null)
            {
                return;
            }

            if (item.visibility != ItemVisibility.Always)
            {
                if (item.visibility == ItemVisibility.WhenBurrowed)
                {
                    if (!burrowed)
                    {
                        return;
                    }
                }

                if (item.visibility == ItemVisibility.WhenNotBurrowed)
                {
                    if (burrowed)
                    {
                        return;
                    }
                }
            }

            GameHandler.instance.PlayEatSound();
            grow = true;
            collision.transform.GetComponent<Item>().Collect();
        }
        if (collision.gameObject.tag.Equals("Gold") && burrowed)
        {
            GameHandler.instance.PlayGoldSound();
            collision.transform.GetComponent<Item>().Collect();
        }

        if (collision.gameObject.tag.Equals("Shoe") && !burrowed)
        {
            Die(true);
        }
    }

}
