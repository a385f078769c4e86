/*
 * Spawns food and gold at random whole-number positions between four border transforms and parents
 * them under the object tagged SpawnContainer. Repeated spawning starts 2 s after each new-game
 * event and is cancelled when the player dies. Each spawn call first counts existing objects by
 * tag and does nothing once the configured cap is reached. A position that overlaps any 2D
 * collider is rejected, and the call then retries itself recursively.
 */
using UnityEngine;

public class Spawner : MonoBehaviour
{

    [Range(1, 100)]
    public int maxFoodInGame = 10;
    [Range(1, 100)]
    public int maxGoldInGame = 10;
    public GameObject[] foodPrefabs;
    public GameObject goldPrefab;
    public float spawnDelayFood = 1;
    public float spawnDelayGold = 1;

    // borders for spawning food
    public Transform borderTop;
    public Transform borderBottom;
    public Transform borderLeft;
    public Transform borderRight;

    bool canSpawnFood = true;
    bool canSpawnGold = true;
    Transform spawnContainer;
    GameObject[] allFood;
    GameObject[] allGold;

    /// <summary>
    /// Both SpawnFood and SpawnGold share this retry counter. A successful spawn of either kind
    /// resets it to zero.
    /// </summary>
    int retries;

    private void Awake()
    {
        // Awake resolves the container before any spawn runs. This needs an object tagged
        // SpawnContainer in the scene.
        spawnContainer = GameObject.FindGameObjectWithTag("SpawnContainer").transform;
    }

    // Start is called before the first frame update
    void Start()
    {
        Player.OnPlayerDead += Player_OnPlayerDead;
        GameHandler.OnNewGame += GameHandler_OnNewGame;
    }

    private void OnDestroy()
    {
        Player.OnPlayerDead -= Player_OnPlayerDead;
        GameHandler.OnNewGame -= GameHandler_OnNewGame;
    }

    private void GameHandler_OnNewGame()
    {
        // Both repeats wait 2 s before their first spawn and then run at the per-kind delay.
        // Player death cancels them by method name.
        InvokeRepeating("SpawnFood", 2.0f, spawnDelayFood);
        InvokeRepeating("SpawnGold", 2.0f, spawnDelayGold);
    }

    private void Player_OnPlayerDead()
    {
        CancelInvoke("SpawnFood");
        CancelInvoke("SpawnGold");
    }

    bool GetPosition(ref Vector3 pos)
    {

        float borderLeftX = borderLeft.position.x;
        float borderRightX = borderRight.position.x;
        float borderBottomY = borderBottom.position.y;
        float borderTopY = borderTop.position.y;

        // The random value is cast to int, which truncates toward zero. For example, borders -4.7
        // and 5.3 can give -3.2, which becomes -3. Spawns therefore land on whole-unit
        // coordinates.
        pos.x = (int)Random.Range(borderLeftX, borderRightX);
        pos.y = (int)Random.Range(borderBottomY, borderTopY);
        pos.z = 0;

        // A 0.1-unit circle at the candidate point counts as free only if it touches no 2D
        // collider. Each hit is logged by name.
        Collider2D[] objects = Physics2D.OverlapCircleAll(pos, 0.1f);
        if (objects.Length == 0)
        {
            return true;
        }
        else
        {
            foreach (var obj in objects)
            {
                Debug.Log(obj.name);
            }
            return false;
        }

    }

    void SpawnFood()
    {
        // Quaternion.identity has x and y equal to 0, so this is just a random Z angle. The int
        // overload of Random.Range gives a whole angle from 0 to 359.
        Quaternion handleOriginalRotation = Quaternion.Euler(Quaternion.identity.x, Quaternion.identity.y, Random.Range(0, 360));

        allFood = GameObject.FindGameObjectsWithTag("Food");
        // Counting uses every object tagged Food in the scene, not only those this spawner made.
        if (allFood != null && allFood.Length >= maxFoodInGame)
        {
            canSpawnFood = false;
        }
        else
        {
            canSpawnFood = true;
        }

        Vector3 pos = new Vector3();

        if (canSpawnFood)
        {
            if (GetPosition(ref pos))
            {

                // The int overload excludes the upper bound, so each index from 0 to Length - 1
                // can be picked.
                int spawnIndex = UnityEngine.Random.Range(0, foodPrefabs.Length);

                Instantiate(foodPrefabs[spawnIndex], pos, handleOriginalRotation, spawnContainer);
                retries = 0;
            }
            else
            {
                // When the position is blocked, the method calls itself while the shared counter
                // is below 20. Each recursive call re-counts the food and picks a new point.
                if (retries < 20)
                {
                    retries++;
                    SpawnFood();
                }
            }
        }
    }

    void SpawnGold()
    {
        Quaternion handleOriginalRotation = Quaternion.Euler(Quaternion.identity.x, Quaternion.identity.y, Random.Range(0, 360));

        allGold = GameObject.FindGameObjectsWithTag("Gold");
        if (allGold != null && allGold.Length >= maxGoldInGame)
        {
            canSpawnGold = false;
        }
        else
        {
            canSpawnGold = true;
        }

        Vector3 pos = new Vector3();

        if (canSpawnGold)
        {
            if (GetPosition(ref pos))
            {
                // Gold follows the same cap, position and retry path as food, but uses its single
                // prefab.
                Instantiate(goldPrefab, pos, handleOriginalRotation, spawnContainer);
                retries = 0;
            }
            else
            {
                if (retries < 20)
                {
                    retries++;
                    SpawnGold();
                }
            }
        }
    }
}
