/*
 * Grows the slime to scale 3 over 3 s while fading its sprite out over 5 s, then destroys it.
 */
using DG.Tweening;
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class Slime : MonoBehaviour
{
    SpriteRenderer spriteRenderer;

    void Start()
    {
        transform.DOScale(3, 3);

        spriteRenderer = GetComponent<SpriteRenderer>();
        spriteRenderer.DOFade(0, 5)
        .OnComplete(() =>
        {

            Destroy(gameObject);
        });
    }
}
