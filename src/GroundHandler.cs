/*
 * Tints the ground sprite while the player burrows: starting a burrow fades to burrowedColor and
 * ending one fades back to normalColor, each over transitionTime, while a new game snaps straight
 * to normalColor. Each change first kills a colour tween that is still playing, so only one tween
 * drives the sprite at a time.
 */
using DG.Tweening;
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class GroundHandler : MonoBehaviour
{
    public Color normalColor;
    public Color burrowedColor;
    public float transitionTime = 1.0f;

    SpriteRenderer spriteRenderer;
    Tweener fadeTweener;

    private void Awake()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
    }

    private void Start()
    {
        Player.OnStartBurrowing += Player_OnStartBurrowing;
        Player.OnEndBurrowing += Player_OnEndBurrowing;
        GameHandler.OnNewGame += GameHandler_OnNewGame;
    }

    private void GameHandler_OnNewGame()
    {
        if(fadeTweener != null && fadeTweener.IsPlaying())
        {
            fadeTweener.Kill();
        }
        // A duration of 0 applies the colour immediately.
        fadeTweener = spriteRenderer.DOColor(normalColor, 0);
    }

    private void Player_OnStartBurrowing(Vector3 pos)
    {
        if(fadeTweener != null && fadeTweener.IsPlaying())
        {
            fadeTweener.Kill();
        }
        fadeTweener = spriteRenderer.DOColor(burrowedColor, transitionTime);
    }

    private void Player_OnEndBurrowing(Vector3 pos)
    {
        if (fadeTweener != null && fadeTweener.IsPlaying())
        {
            fadeTweener.Kill();
        }
        fadeTweener = spriteRenderer.DOColor(normalColor, transitionTime);
    }

    private void OnDestroy()
    {
        Player.OnStartBurrowing -= Player_OnStartBurrowing;
        Player.OnEndBurrowing -= Player_OnEndBurrowing;
        GameHandler.OnNewGame -= GameHandler_OnNewGame;
    }
}
