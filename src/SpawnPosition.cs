using DG.Tweening;
using UnityEngine;

public class SpawnPosition : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        // Bounces between its start local position and x = 1, 0.5 s each way, forever.
        transform.DOLocalMove(new Vector3(1.0f, 0, 0), 0.5f).SetLoops(-1, LoopType.Yoyo);
    }

    // Update is called once per frame
    void Update()
    {

    }

    internal void Reset()
    {
        transform.GetComponent<SpriteRenderer>().DORewind();
    }

    internal void FadeOut()
    {
        // Not auto-killed, so Reset can rewind it to its starting alpha.
        transform.GetComponent<SpriteRenderer>().DOFade(0, 2.0f).SetAutoKill(false);
    }
}
