/*
 * Fades the shoe-bottom sprite to transparent over 2 s with an exponential ease-in and then
 * destroys the object; its polygon collider is switched off after 0.1 s.
 */
using DG.Tweening;
using UnityEngine;

public class ShoeBottom : MonoBehaviour
{
    SpriteRenderer spriteRenderer;
    PolygonCollider2D polygonCollider;
    void Start()
    {
        this.spriteRenderer = GetComponent<SpriteRenderer>();
        this.polygonCollider = GetComponent<PolygonCollider2D>();

        // The collider stays active only for the first 0.1 s of the fade.
        Invoke("DisableCollider", 0.1f);
        spriteRenderer.DOFade(0, 2)
        .SetEase(Ease.InExpo)
        .OnComplete(() =>
        {

            Destroy(gameObject);
        });
    }

    void DisableCollider()
    {
        polygonCollider.enabled = false;
    }
}
