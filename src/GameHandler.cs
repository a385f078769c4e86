/*
 * Central scene controller for the worm game: it raises the static new-game, kill-player and
 * ad-initialization events, and it listens to item, player, tail, database, sign-in and purchase
 * events. It turns them into score, energy and gold changes, menu switches and saves. Score,
 * energy and gold are reactive properties that Awake binds to on-screen text and to the energy
 * bar. A round starts when StartNewGame raises OnNewGame: the handler clears spawned objects,
 * resets stats, and schedules the spawn effect and the worm for 1.0 and 1.2 seconds later. The
 * player record is loaded after sign-in or sign-out, merged by update ticks, and written back
 * through a database coroutine on death, purchase, pause and quit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cinemachine;
using DG.Tweening;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class GameHandler : MonoBehaviour
{
    public delegate void KillPlayerAction();
    public delegate void NewGameAction();
    public delegate void InitializeAdsAction();

    /// <summary>
    /// Raised by StartNewGame; this class subscribes to it in Awake, so its own round reset runs
    /// alongside the other listeners.
    /// </summary>
    public static event NewGameAction OnNewGame;
    /// <summary>
    /// Raised by RestartGame; this class has no handler of its own for it.
    /// </summary>
    public static event KillPlayerAction OnKillPlayer;
    /// <summary>
    /// Raised after a fetch only when the resulting record has adsRemoved unset.
    /// </summary>
    public static event InitializeAdsAction OnInitializeAds;

    public float burrowingAlpha = 0.2f;

    [Header("Player")]
    public Color playerColor;

    [Header("Others")]
    public GameObject shoePrefab;

    [Header("Sounds")]
    public AudioClip shoeGroundSound;
    public AudioClip buttonTapSound;
    public AudioClip[] eatSounds;
    public AudioClip[] squishSounds;
    public AudioClip dieSound;
    public AudioClip goldSound;
    public AudioClip buySound;
    public AudioClip burrowSoundDown;
    public AudioClip burrowSoundUp;

    [Header("Objects")]
    public GameObject slimePrefab;
    public GameObject holePrefab;
    public GameObject diePrefab;
    public Transform wormTailContainer;
    public Transform spawnPosition;
    public GameObject spawnEffectPrefab;
    public GameObject coinPrefab;

    public Transform coinContainer;
    public Slider energySlider;
    public Image energyFillImage;

    /// <summary>
    /// Set through SetWorm; SpawnPlayer instantiates its wormPrefab, so SetWorm must run before the
    /// 1.2-second spawn that follows a new game.
    /// </summary>
    private Worm worm;
    /// <summary>
    /// Score and gold are mirrored into text in Awake, and energy drives the slider and the bar
    /// colour.
    /// </summary>
    public IntReactiveProperty score;
    public IntReactiveProperty energy;
    public IntReactiveProperty gold;

    /// <summary>
    /// The current worm instance, null until the first SpawnPlayer; SpawnShoe checks it before
    /// placing a shoe.
    /// </summary>
    GameObject player;
    /// <summary>
    /// SavePlayerData reads the tail length from it to raise recordLength.
    /// </summary>
    Player playerScript;

    CinemachineVirtualCamera virtualCam;
    CinemachineBrain cmBrainMain;
    CinemachineConfiner cinemachineConfiner;

    private Transform spawnContainer;

    /// <summary>
    /// True during a running, unpaused round; Update uses it to decide that Escape pauses.
    /// </summary>
    private bool gameInProgress;

    [Header("Scripts")]
    public Lean.Touch.LeanTouch leanTouchScript;
    public TouchController touchControllerScript;

    private GameObject spawnEffect;
    private AudioSource audioSource;

    /// <summary>
    /// Null until a fetch result or UpdatePlayerData sets it. BuyTheme, Item_OnCollected,
    /// IAPManager_OnAdsRemoved and Player_OnPlayerDead dereference it directly, so it must be set
    /// before play.
    /// </summary>
    private PlayerData playerData;

    /// <summary>
    /// Upper bound for energy; the colour formula in Awake divides by 100, which matches this
    /// value.
    /// </summary>
    private int maxEnergy = 100;

    private string deviceUniqueIdentifier = string.Empty;
    /// <summary>
    /// Starts as the device identifier and is replaced by the signed-in account id; it keys every
    /// database read and write made here.
    /// </summary>
    private string userId;
    private string username;

    static GameHandler _instance;
    /// <summary>
    /// Returns the cached instance, otherwise searches the scene, otherwise creates a persistent
    /// "_Game" object with a new component whose inspector references are all unset.
    /// </summary>
    public static GameHandler instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(GameHandler)) as GameHandler;
                if (_instance == null)
                {
                    var singleton = new GameObject("_Game");
                    DontDestroyOnLoad(singleton);
                    _instance = singleton.AddComponent<GameHandler>();
                }
            }
            return _instance;
        }
    }

    /// <summary>
    /// Static events are subscribed here and removed again in OnDestroy, so reloading the scene
    /// through ReloadGame leaves no handler on the destroyed instance.
    /// </summary>
    private void Awake()
    {
        // Register events
        OnNewGame += Game_OnNewGame;
        Item.OnCollected += Item_OnCollected;
        Player.OnPlayerDead += Player_OnPlayerDead;
        Player.OnMovementStarted += Player_OnMovementStarted;
        Tail.OnTailFullyDestroyed += Tail_OnTailFullyDestroyed;

        DatabaseHandler.OnPlayerDataFetched += DatabaseHandler_OnPlayerDataFetched;
        DatabaseHandler.OnPlayerDataFetchFailed += DatabaseHandler_OnPlayerDataFetchFailed;

        GooglePlayGamesManager.OnPlayerAuthenticated += GooglePlayGamesManager_OnPlayerAuthenticated;
        GooglePlayGamesManager.OnPlayerUnauthenticated += GooglePlayGamesManager_OnPlayerUnauthenticated;

        IAPManager.OnAdsRemoved += IAPManager_OnAdsRemoved;

        // userId defaults to the device identifier, so saves have a key before any sign-in.
        deviceUniqueIdentifier = SystemInfo.deviceUniqueIdentifier;
        userId = deviceUniqueIdentifier;

        // These lookups by tag and name need the objects to exist in the scene; if one is missing,
        // the chained transform or GetComponent call throws.
        spawnContainer = GameObject.FindGameObjectWithTag("SpawnContainer").transform;

        virtualCam = GameObject.Find("CM vcam1").GetComponent<CinemachineVirtualCamera>();
        cmBrainMain = Camera.main.GetComponent<CinemachineBrain>();
        cinemachineConfiner = virtualCam.GetComponent<CinemachineConfiner>();

        var scoreText = GameObject.Find("ScoreValue").GetComponent<TMPro.TextMeshProUGUI>();
        score.SubscribeToText(scoreText);

        var goldText = GameObject.Find("GoldValue").GetComponent<TMPro.TextMeshProUGUI>();
        gold.SubscribeToText(goldText);

        // Energy is set to full before the subscription. A ReactiveProperty subscriber receives
        // the current value immediately, so the bar is drawn at once.
        energy.Value = maxEnergy;
        energy.Subscribe(_ =>
        {
            energySlider.value = energy.Value;
            // For energy 50 the fill colour is Lerp at 0.5, midway between red and green. Lerp
            // clamps t, so values above 100 stay green.
            energyFillImage.color = Color.Lerp(Color.red, Color.green, energy.Value / 100.0f);
        });
    }

    private void OnDestroy()
    {
        OnNewGame -= Game_OnNewGame;
        Item.OnCollected -= Item_OnCollected;
        Player.OnPlayerDead -= Player_OnPlayerDead;
        Player.OnMovementStarted -= Player_OnMovementStarted;
        Tail.OnTailFullyDestroyed -= Tail_OnTailFullyDestroyed;
        DatabaseHandler.OnPlayerDataFetched -= DatabaseHandler_OnPlayerDataFetched;
        DatabaseHandler.OnPlayerDataFetchFailed -= DatabaseHandler_OnPlayerDataFetchFailed;
        GooglePlayGamesManager.OnPlayerAuthenticated -= GooglePlayGamesManager_OnPlayerAuthenticated;
        GooglePlayGamesManager.OnPlayerUnauthenticated -= GooglePlayGamesManager_OnPlayerUnauthenticated;
        IAPManager.OnAdsRemoved -= IAPManager_OnAdsRemoved;
    }

    public void SetWorm(Worm _worm)
    {
        worm = _worm;
    }

    internal void PlayShoeGroundSound(float volume = 1.0f)
    {
        audioSource.PlayOneShot(shoeGroundSound, volume);
    }

    internal void PlayButtonTapSound(float volume = 1.0f)
    {
        audioSource.PlayOneShot(buttonTapSound, volume);
    }

    internal void PlayEatSound(float volume = 1.0f)
    {
        // Integer Range excludes its upper bound, so the index runs from 0 to Length-1; the array
        // needs at least one clip.
        int randomClip = UnityEngine.Random.Range(0, eatSounds.Length);
        audioSource.PlayOneShot(eatSounds[randomClip], volume);
    }

    internal void PlaySquishSound(float volume = 1.0f)
    {
        int randomClip = UnityEngine.Random.Range(0, squishSounds.Length);
        audioSource.PlayOneShot(squishSounds[randomClip], volume);
    }

    internal void PlayGoldSound(float volume = 1.0f)
    {
        audioSource.PlayOneShot(goldSound, volume);
    }

    internal void PlayBuySound(float volume = 1.0f)
    {
        audioSource.PlayOneShot(buySound, volume);
    }

    internal void PlayBurrowingSoundUp(float volume = 1.0f)
    {
        audioSource.PlayOneShot(burrowSoundUp, volume);
    }

    internal void PlayBurrowingSoundDown(float volume = 1.0f)
    {
        audioSource.PlayOneShot(burrowSoundDown, volume);
    }

    internal void PlayDieSound(float volume = 0.1f)
    {
        audioSource.PlayOneShot(dieSound, volume);
    }

    /// <summary>
    /// audioSource is assigned here, so the Play...Sound methods depend on Start having run.
    /// Controls stay off until a new game enables them. Database setup starts here, and
    /// GooglePlayGamesManager authenticates once it reports Firebase as initialized.
    /// </summary>
    private void Start()
    {
        audioSource = Camera.main.GetComponent<AudioSource>();
        DisableControls();

        BN_MenuSystem.instance.loader.Show(false);
        DatabaseHandler.instance.InitializeFirebase();
    }

    /// <summary>
    /// Adds the theme only once, skipping duplicates, then subtracts the cost and saves;
    /// SavePlayerData copies gold into the record. For example, gold 120 and cost 50 save as 70.
    /// </summary>
    internal void BuyTheme(int themeId, int cost)
    {
        PlayBuySound();
        if (playerData.themes == null)
        {
            playerData.themes = new List<int>();
        }

        if (!playerData.themes.Contains(themeId))
        {
            playerData.themes.Add(themeId);
        }

        gold.Value = gold.Value - cost;

        SavePlayerData();
    }

    /// <summary>
    /// Marks the record so that later fetches skip OnInitializeAds.
    /// </summary>
    private void IAPManager_OnAdsRemoved()
    {
        playerData.adsRemoved = true;
        SavePlayerData();
    }

    /// <summary>
    /// Saves the current record under the old userId before switching back to the device id. A
    /// manual sign-out, from SignOut, only hides the loader and keeps the loaded record. A failed
    /// sign-in loads the device's own record instead.
    /// </summary>
    private void GooglePlayGamesManager_OnPlayerUnauthenticated(bool manual = false)
    {
        SavePlayerData();
        userId = deviceUniqueIdentifier;

        if (manual)
        {
            BN_MenuSystem.instance.loader.Hide(false);
        }
        else
        {
            LoadPlayerData(userId);
        }
    }

    /// <summary>
    /// An empty id or name keeps the previous value, so without an account id the device id stays
    /// the database key; the record for that key is then loaded.
    /// </summary>
    private void GooglePlayGamesManager_OnPlayerAuthenticated(string _userId, string _username)
    {
        if (_userId != string.Empty)
        {
            userId = _userId;
        }

        if (_username != string.Empty)
        {
            username = _username;
        }

        BN_MenuSystem.instance.signInText.text = username;

        LoadPlayerData(userId);
    }

    private void DatabaseHandler_OnPlayerDataFetchFailed(PlayerData data)
    {

    }

    /// <summary>
    /// Chooses between the fetched record and the one in memory by updatedTicks. With no local
    /// record the fetched one is taken; otherwise the fetched one wins only if it is newer, for
    /// example 500 ticks against 400. A null fetch keeps or creates the local record through
    /// UpdatePlayerData.
    /// </summary>
    private void DatabaseHandler_OnPlayerDataFetched(PlayerData data)
    {
        if (data == null)
        {
            UpdatePlayerData(null);
        }

        // Captured before the merge so the decline handler below can restore it.
        var localData = playerData;
        if (playerData == null)
        {
            playerData = data;
        }
        else
        {
            if (data != null && data.updatedTicks > playerData.updatedTicks)
            {
                playerData = data;
            }
        }

        if (data == null)
        {
            UpdatePlayerData(null);
        }
        else
        {
            // A record last saved from another device needs the player's confirmation before it
            // replaces local data. The listeners of an earlier fetch are removed first.
            if (!playerData.identifier.Equals(deviceUniqueIdentifier))
            {
                BN_MenuSystem.instance.confirmLoadPlayerData.OnConfirmedTrue.RemoveAllListeners();
                BN_MenuSystem.instance.confirmLoadPlayerData.OnConfirmedTrue.AddListener(() =>
                {
                    UpdatePlayerData(playerData);
                    BN_MenuSystem.instance.confirmLoadPlayerData.Hide(false);
                    BN_MenuSystem.instance.mainMenu.Show(false);
                });

                BN_MenuSystem.instance.confirmLoadPlayerData.OnConfirmedFalse.RemoveAllListeners();
                BN_MenuSystem.instance.confirmLoadPlayerData.OnConfirmedFalse.AddListener(() =>
                {
                    // Keeps the record this device had before the fetch, or a new one at a first
                    // start.
                    playerData = localData;
                    UpdatePlayerData(null);
                    BN_MenuSystem.instance.confirmLoadPlayerData.Hide(false);
                    BN_MenuSystem.instance.mainMenu.Show(false);
                });

                // The dialog fills its fields from the fetched data, not from the merged record.
                BN_MenuSystem.instance.GetCurrentPanel().Hide(false);
                BN_MenuSystem.instance.confirmLoadPlayerData.
                    GetComponent<DisplayLoadedData>().createdValue.text = data.created.ToString();
                BN_MenuSystem.instance.confirmLoadPlayerData.
                    GetComponent<DisplayLoadedData>().goldValue.text = data.gold.ToString();
                BN_MenuSystem.instance.confirmLoadPlayerData.
                    GetComponent<DisplayLoadedData>().playedValue.text = data.gamesPlayed.ToString();
                BN_MenuSystem.instance.confirmLoadPlayerData.Show(false);
            }
            else
            {
                // The record was last saved on this device, so it is applied without asking.
                UpdatePlayerData(playerData);
            }
        }

        // Runs after either branch and before any answer to the dialog, so the ads decision uses
        // the merged record.
        if (!playerData.adsRemoved)
        {
            OnInitializeAds?.Invoke();
        }

        BN_MenuSystem.instance.loader.Hide(false);
    }

    /// <summary>
    /// Non-null data replaces the record without saving. Null keeps the current record, or creates
    /// one with username, a day.month.year hours:minutes creation string and the current ticks, and
    /// then saves. In both cases the gold display is reset from the record.
    /// </summary>
    public void UpdatePlayerData(PlayerData data = null)
    {
        var tmp = playerData;
        playerData = data;

        if (playerData == null)
        {
            if (tmp != null)
            {
                playerData = tmp;
            }
            else
            {
                var currentTime = DateTime.Now;
                playerData = new PlayerData();
                playerData.username = username;
                playerData.created = currentTime.ToString("dd.MM.yyyy HH:mm");
                playerData.updatedTicks = currentTime.Ticks;
            }

            SavePlayerData();
        }

        gold.Value = playerData.gold;
    }

    public PlayerData GetPlayerData()
    {
        return playerData;
    }

    private void Tail_OnTailFullyDestroyed(float delay = 0f)
    {
        // Shows the main menu after the given delay in seconds.
        Observable.Timer(TimeSpan.FromSeconds(delay)).Subscribe(_ =>
            {
                BN_MenuSystem.instance.mainMenu.Show(false);
            });
    }

    public void DisableControls()
    {
        leanTouchScript.enabled = false;
        touchControllerScript.enabled = false;
    }

    public void EnableControls()
    {
        leanTouchScript.enabled = true;
        touchControllerScript.enabled = true;
    }

    public AudioSource GetAudioSource()
    {
        return audioSource;
    }

    private void Player_OnMovementStarted()
    {
        // Expects the first child of spawnPosition to carry a SpawnPosition component.
        spawnPosition.GetChild(0).GetComponent<SpawnPosition>().FadeOut();
    }

    /// <summary>
    /// Food adds its value to score and a fixed 10 to energy. Energy adds its value to energy. Gold
    /// adds its value to gold and counts one pickup in both gold counters, whatever the value.
    /// Energy is capped after adding: at 95, a food item sets 105 and then 100. Other item types
    /// change nothing.
    /// </summary>
    private void Item_OnCollected(Vector3 pos, ItemType type, int value)
    {
        switch (type)
        {
            case ItemType.Food:
                {
                    playerData.insectsKilled++;
                    score.Value += value;
                    energy.Value += 10;
                    if (energy.Value > maxEnergy)
                    {
                        energy.Value = maxEnergy;
                    }
                    break;
                }
            case ItemType.Energy:
                {
                    energy.Value += value;
                    if (energy.Value > maxEnergy)
                    {
                        energy.Value = maxEnergy;
                    }
                    break;
                }
            case ItemType.Gold:
                {
                    gold.Value += value;
                    playerData.collectedGold++;
                    playerData.totalGold++;
                    break;
                }
        }
    }

    /// <summary>
    /// Starts a round. Spawned objects and pending Invoke timers from the last round are cleared
    /// before new ones are scheduled: the spawn effect at 1.0 s, the worm at 1.2 s, and one shoe 10
    /// to 15 s later. The camera follows the spawn point until SpawnPlayer moves it to the worm.
    /// </summary>
    private void Game_OnNewGame()
    {
        // Destroy all objects
        foreach (Transform child in spawnContainer)
        {
            // Destroy is deferred to the end of the frame, so the children are still present
            // during this loop.
            Destroy(child.gameObject);
        }
        // Stops every Invoke on this component, so a shoe or spawn queued in an earlier round
        // cannot fire into this one.
        CancelInvoke();

        // Reset stats
        score.Value = 0;
        energy.Value = maxEnergy;

        // Do spawn effect
        CancelInvoke("PlayerSpawnEffect");
        CancelInvoke("SpawnPlayer");
        Invoke("PlayerSpawnEffect", 1.0f);
        Invoke("SpawnPlayer", 1.2f);

        // Random spawn shoes
        RandomSpawnShoe(10.0f, 15.0f);

        // Reset position
        spawnPosition.GetChild(0).GetComponent<SpawnPosition>().Reset();

        // Cinemachine
        virtualCam.enabled = true;
        cmBrainMain.enabled = true;
        cinemachineConfiner.enabled = true;
        virtualCam.Follow = spawnPosition;

        gameInProgress = true;

        EnableControls();
    }

    /// <summary>
    /// Unity calls this with true when the app goes to the background and with false when it
    /// returns; both cases save.
    /// </summary>
    private void OnApplicationPause(bool pause)
    {
        /* Called when there's pause event on Android/whatever */
        SavePlayerData();
    }

    private void OnApplicationQuit()
    {
        SavePlayerData();
    }

    /// <summary>
    /// Stamps the record with this device's id, the username, gold, maxEnergy and the current
    /// ticks, which the fetch handler later compares. recordLength is only ever raised here. The
    /// write runs as a coroutine on this component under userId, and this method does not wait for
    /// it.
    /// </summary>
    public void SavePlayerData()
    {
        if (playerData == null)
        {
            Debug.Log("Could not save played data since it was null!");
            return;
        }

        playerData.identifier = deviceUniqueIdentifier;
        playerData.username = username;
        playerData.gold = gold.Value;
        playerData.maxEnergy = maxEnergy;
        playerData.updatedTicks = DateTime.Now.Ticks;

        if (playerScript != null)
        {
            int tailLength = playerScript.GetTailLength();
            if (tailLength > playerData.recordLength)
            {
                playerData.recordLength = tailLength;
            }
        }

        StartCoroutine(DatabaseHandler.instance.SavePlayerData(playerData, userId));
    }

    public void LoadPlayerData(string id)
    {
        StartCoroutine(DatabaseHandler.instance.GetPlayerData(id));
    }

    /// <summary>
    /// Counts the game and saves before the cameras stop. With gameInProgress false, Escape falls
    /// through to the menu checks in Update. A spawn effect that is still scaling is removed.
    /// </summary>
    private void Player_OnPlayerDead()
    {
        // Stats
        playerData.gamesPlayed++;
        SavePlayerData();

        cmBrainMain.enabled = false;
        cinemachineConfiner.enabled = false;
        virtualCam.enabled = false;
        gameInProgress = false;
        if (spawnEffect != null)
        {
            Destroy(spawnEffect);
        }
    }

    private void PlayerSpawnEffect()
    {
        // The reference is kept so that a death during the tween can remove the effect early.
        spawnEffect = Instantiate(spawnEffectPrefab, spawnPosition.position, Quaternion.identity, spawnContainer);
        spawnEffect.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
        // Shrinks from scale 1.5 to 0.8 over 1.5 seconds, then destroys itself.
        spawnEffect.transform.DOScale(0.8f, 1.5f).OnComplete(() =>
        {
            Destroy(spawnEffect);
        });
        PlayBurrowingSoundUp();
    }

    public GameObject GetPlayerGameObject()
    {
        return player;
    }

    private void SpawnPlayer()
    {
        Quaternion randomRot = UnityEngine.Random.rotation;
        // Zeroing x and y keeps only the z and w components, which describe a rotation about the z
        // axis.
        randomRot.x = randomRot.y = 0;
        GameObject hole = Instantiate(holePrefab, spawnPosition.position, randomRot, spawnContainer);
        hole.GetComponent<Hole>()?.StartCollapse();
        player = Instantiate(worm.wormPrefab, spawnPosition.position, Quaternion.identity);
        playerScript = player.GetComponent<Player>();
        playerScript.SetupWorm(worm);
        // The worm starts heading along the spawn point's right axis, and the camera then switches
        // from the spawn point to the worm.
        playerScript.SetDirection(spawnPosition.transform.right);

        virtualCam.Follow = player.transform;
    }

    public void OpenPimpYourWorm()
    {
        BN_MenuSystem.instance.GetCurrentPanel()?.Hide(false);
        BN_MenuSystem.instance.pimpYourWorm.Show(false);
    }

    public void OpenInstructions()
    {
        BN_MenuSystem.instance.GetCurrentPanel()?.Hide(false);
        BN_MenuSystem.instance.instructionsPanel.Show(false);
    }

    /// <summary>
    /// Raises OnNewGame, which this class also handles, then hides the pimpYourWorm panel.
    /// </summary>
    public void StartNewGame()
    {
        OnNewGame?.Invoke();
        BN_MenuSystem.instance.pimpYourWorm.Hide(false);
    }

    /// <summary>
    /// Resumes time and controls before raising OnKillPlayer.
    /// </summary>
    public void RestartGame()
    {
        UnpauseGame();
        BN_MenuSystem.instance.pauseMenu.Hide(false);
        OnKillPlayer?.Invoke();
    }

    public void PauseGame()
    {
        BN_MenuSystem.instance.pauseMenu.Show(false);
        // A time scale of 0 freezes scaled time, including Invoke timers and DOTween tweens on
        // default settings, until UnpauseGame sets it back to 1.
        Time.timeScale = 0f;
        gameInProgress = false;
        DisableControls();
    }

    public void UnpauseGame()
    {
        BN_MenuSystem.instance.pauseMenu.Hide(false);
        Time.timeScale = 1f;
        gameInProgress = true;
        EnableControls();
    }

    public void ShowOptions()
    {
        BN_MenuSystem.instance.GetCurrentPanel()?.Hide(false);
        BN_MenuSystem.instance.optionsMenu.Show(false);
    }

    public void ShowMainMenu()
    {
        BN_MenuSystem.instance.GetCurrentPanel()?.Hide(false);
        BN_MenuSystem.instance.mainMenu.Show(false);
    }

    public void SaveAndCloseOptions()
    {
        BN_MenuSystem.instance.optionsMenu.Hide(false);
        // Returns to the panel the menu system recorded as previous, if there is one.
        BN_MenuSystem.instance.GetPreviousPanel()?.Show(false);
    }

    public void ShowRemoveAds()
    {
        BN_MenuSystem.instance.removeAds.Show(false);
    }

    public void HideRemoveAds()
    {
        BN_MenuSystem.instance.removeAds.Hide(false);
        BN_MenuSystem.instance.GetPreviousPanel()?.Show(false);
    }

    public void ShowPrivacyPolicy()
    {
        Application.OpenURL("http://games.example/wormie/privacy_policy.html");
    }

    public void QuitGame()
    {
        Debug.Log("Quit game");
        Application.Quit();
    }

    public void ReloadGame()
    {
        UnityEngine.SceneManagement.SceneManager.LoadScene(0);
    }

    public void RandomSpawnShoe(float min, float max)
    {
        // Float Range includes both ends, so the arguments 10 and 15 place the shoe 10 to 15
        // seconds from now.
        Invoke("SpawnShoe", UnityEngine.Random.Range(min, max));
    }

    void SpawnShoe()
    {
        // Does nothing before the first worm exists. The shoe target is a random point within 5
        // units of the worm.
        if (player != null)
        {
            var tempShoe = Instantiate(shoePrefab, Vector2.zero, Quaternion.identity, spawnContainer);
            var s = tempShoe.GetComponent<Shoe>();

            Vector2 ranPos = UnityEngine.Random.insideUnitCircle * 5.0f;

            Vector2 finalPos = player.transform.position + new Vector3(ranPos.x, ranPos.y, transform.position.z);

            s.SpawnShoe(finalPos);
        }
    }

    /// <summary>
    /// Escape pauses a running round. Otherwise it acts on the first shown panel in this order: the
    /// pause menu resumes, the main menu quits, options closes back to the previous panel,
    /// instructions goes to the main menu, and pimpYourWorm goes to instructions. Delete wipes all
    /// SecurePlayerPrefs keys, and Z spawns a shoe at once.
    /// </summary>
    private void Update()
    {
        // Keyboard shortcuts
        // Show/hide pause menu
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            if (gameInProgress)
            {
                PauseGame();
            }
            else if (BN_MenuSystem.instance.pauseMenu.IsShown)
            {
                UnpauseGame();
            }
            else if (BN_MenuSystem.instance.mainMenu.IsShown)
            {
                QuitGame();
            }
            else if (BN_MenuSystem.instance.optionsMenu.IsShown)
            {
                SaveAndCloseOptions();
            }
            else if (BN_MenuSystem.instance.instructionsPanel.IsShown)
            {
                ShowMainMenu();
            }
            else if (BN_MenuSystem.instance.pimpYourWorm.IsShown)
            {
                OpenInstructions();
            }
        }

        if (Input.GetKeyDown(KeyCode.Delete))
        {
            SecPlayerPrefs.SecurePlayerPrefs.DeleteAll();
            Debug.Log("SecurePlayerPrefs: Deleted all keys");
        }

        if (Input.GetKeyDown(KeyCode.Z))
        {
            SpawnShoe();
        }
    }
}
