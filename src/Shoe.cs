/*
 * Plays one falling shoe: SpawnShoe places it at the given position with a random flip and Z spin,
 * then grows it to endScale over hitTime with an accelerating ease. On landing it asks GameHandler
 * for the next shoe, plays the impact sound, leaves a shoe-bottom object with the same flip and
 * rotation under the spawn container, and destroys itself.
 */
using EZCameraShake;
using DG.Tweening;
using UnityEngine;

public class Shoe : MonoBehaviour
{
    public GameObject shoeBottom;
    public float endScale = 3f;
    public float hitTime = 3f;
    private CameraShaker cameraShaker;
    private Transform spawnContainer;
    private SpriteRenderer spriteRenderer;

    void Start()
    {
        spawnContainer = GameObject.FindGameObjectWithTag("SpawnContainer").transform;
        cameraShaker = Camera.main.GetComponent<CameraShaker>();
        cameraShaker.enabled = false;
    }

    public void SpawnShoe(Vector2 pos)
    {

        // The upper bound is exclusive for integers, so this yields 0 or 1, which gives a flip
        // half the time.
        bool rndFlip = Random.Range(0, 2) == 1;
        spriteRenderer = GetComponent<SpriteRenderer>();
        spriteRenderer.flipX = rndFlip;
        Debug.Log("Flip: " + rndFlip);

        Quaternion randomRotation = UnityEngine.Random.rotation;
        randomRotation.x = randomRotation.y = 0f;
        transform.rotation = randomRotation;
        transform.position = pos;
        transform.DOScale(endScale, hitTime).SetEase(Ease.InCirc).OnComplete(() =>
        {
            GameHandler.instance.RandomSpawnShoe(3f, 10f);
            GameHandler.instance.PlayShoeGroundSound();
            GameObject bottom = Instantiate(shoeBottom, gameObject.transform.position, gameObject.transform.rotation, spawnContainer);
            bottom.GetComponent<SpriteRenderer>().flipX = rndFlip;
            Destroy(gameObject);
        });
    }
}
