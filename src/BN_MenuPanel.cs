/*
 * Slides one UI panel on and off the menu canvas with DOTween tweens and reports its state to
 * listeners. Show places the panel one width or height away from local zero, depending on the
 * slide direction, then tweens it to zero. Hide tweens it out and deactivates it when the tween
 * completes. Duration, direction and easing come from the panel when overrideSystem is set,
 * otherwise from BN_MenuSystem.instance, which also supplies the shared background behind panels
 * that use it. The static opening and closing events let the menu system track the current panel,
 * and IsShown and IsTransitioning gate repeated or overlapping calls.
 */
using Lean.Localization;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;

[RequireComponent(typeof(RectTransform))]
public class BN_MenuPanel : MonoBehaviour 
{
    /// <summary>
    /// When overrideSystem is true, the easing and transition fields below replace the menu
    /// system's shared settings for this panel.
    /// </summary>
    [Header("General")]
    public bool overrideSystem;

    /// <summary>
    /// While shown, a panel with this flag moves the shared background to local zero in front of
    /// earlier siblings. On hide it sends the background back.
    /// </summary>
    public bool useBackground;

    /// <summary>
    /// Both confirm buttons are optional. Start wires each button that is present to
    /// OnConfirmedTrue or OnConfirmedFalse.
    /// </summary>
    public Button confirmButtonTrue;
    public Button confirmButtonFalse;

    [Header("Easings")]
    public Ease easeTypeIn;
    public Ease easeTypeOut;

    [Header("Transitions")]
    public BN_MenuSystem.TransitionTypeIn transitionTypeIn;
    public BN_MenuSystem.TransitionTypeOut transitionTypeOut;
    [Tooltip("Transition time in seconds")]
    public float transitionSpeedIn;
    [Tooltip("Transition time in seconds")]
    public float transitionSpeedOut;

    /// <summary>
    /// OnShowing and OnHiding fire when a transition starts. OnShown and OnHidden fire when its
    /// tween completes.
    /// </summary>
    [Header("Events")]
    public UnityEvent OnShown;
    public UnityEvent OnHidden;
    public UnityEvent OnShowing;
    public UnityEvent OnHiding;
    public UnityEvent OnConfirmedTrue;
    public UnityEvent OnConfirmedFalse;

    /// <summary>
    /// Static, so one subscriber hears every panel. It is raised before the panel's own OnShowing
    /// or OnHiding.
    /// </summary>
    public delegate void PanelOpeningAction(BN_MenuPanel panel);
    public static event PanelOpeningAction OnPanelOpening;

    public delegate void PanelClosingAction(BN_MenuPanel panel);
    public static event PanelOpeningAction OnPanelClosing;

    //vars
    Vector3 originalPosition;
    RectTransform rootRect;
    RectTransform myRect;

    /// <summary>
    /// Working copies of the transition settings, picked again on every Show and Hide from either
    /// this panel or the menu system.
    /// </summary>
    float transSpeedIn;
    float transSpeedOut;

    Ease easeInType;
    Ease easeOutType;

    BN_MenuSystem.TransitionTypeIn transTypeIn;
    BN_MenuSystem.TransitionTypeOut transTypeOut;

    /// <summary>
    /// IsShown flips at the start of Show or Hide, while IsTransitioning stays true until that
    /// tween completes. A panel can therefore report IsShown false while it is still sliding out.
    /// </summary>
    public bool IsTransitioning { get; private set; }
    public bool IsShown { get; private set; }
    
    /// <summary>
    /// Hold the running tweens. The OnKill callbacks set them back to null, so null means no tween
    /// of that kind is alive.
    /// </summary>
    Tweener tweenerIn;
    Tweener tweenerOut;

    Vector3 backgroundOriginalPosition;

    void Awake()
    {
        // Looked up by tag, so the scene needs a RectTransform tagged MenuCanvas. Otherwise
        // GetComponent is called on null.
        rootRect = GameObject.FindGameObjectWithTag("MenuCanvas").GetComponent<RectTransform>();
        myRect = GetComponent<RectTransform>();
    }

	// Use this for initialization
	void Start ()
    {
        // Start runs the first time the panel is active. The background position captured here is
        // the one Hide writes back.
        backgroundOriginalPosition = BN_MenuSystem.instance.background.transform.localPosition;
        originalPosition = transform.localPosition;

        if(confirmButtonTrue != null)
        {
            confirmButtonTrue.onClick.AddListener(() =>
            {
                if (OnConfirmedTrue != null)
                {
                    OnConfirmedTrue.Invoke();
                }
            });
        }

        if (confirmButtonFalse != null)
        {
            confirmButtonFalse.onClick.AddListener(() =>
            {
                if (OnConfirmedFalse != null)
                {
                    OnConfirmedFalse.Invoke();
                }
            });
        }
	}

    public void HideDelayed(float delay)
    {
        // Invoke calls only methods without parameters, so Hide is reached through HideWithoutWait;
        // the hide does not wait for a running transition.
        Invoke("HideWithoutWait", delay);
    }

    /// <summary>
    /// Going through HideWithWait, the delayed hide is dropped if the panel is still transitioning
    /// when the delay ends.
    /// </summary>
    public void HideDelayedWithWait(float delay)
    {
        Invoke("HideWithWait", delay);
    }

    internal void HideWithWait()
    {
        Hide(true);
    }

    internal void HideWithoutWait()
    {
        Hide();
    }

    /// <summary>
    /// With waitUntilCompleted false, a running hide is finished at once; with true, the call is
    /// ignored while a transition runs.
    /// </summary>
    public void Show(bool waitUntilCompleted = false)
    {
        // An already shown panel is left alone, even if its show tween is still running.
        if (IsShown)
            return;

        if (!waitUntilCompleted)
        {
            // Without waiting, a running hide tween is forced to its end before the panel is shown
            // again.
            if (tweenerOut != null)
            {
                tweenerOut?.Complete();
            }
        }
        else
        {
            if (IsTransitioning)
                return;
        }

        if (useBackground)
        {
            // Puts the background at local zero, last among its siblings, so it covers everything
            // drawn before it.
            BN_MenuSystem.instance.background.transform.localPosition = Vector3.zero;
            BN_MenuSystem.instance.background.transform.SetAsLastSibling();
            BN_MenuSystem.instance.background.SetActive(true);
        }

        IsShown = true;
        IsTransitioning = true;

        if (OnPanelOpening != null)
        {
            OnPanelOpening(this);
        }

        if(OnShowing != null)
        {
            OnShowing.Invoke();
        }

        // Settings are read again on every show, so changes made to the menu system between shows
        // take effect.
        if(overrideSystem)
        {
            transSpeedIn = transitionSpeedIn;
            transTypeIn = transitionTypeIn;
            easeInType = easeTypeIn;
        }
        else
        {
            transSpeedIn = BN_MenuSystem.instance.transitionSpeedIn;
            transTypeIn = BN_MenuSystem.instance.transitionTypeIn;
            easeInType = BN_MenuSystem.instance.easeTypeIn;
        }

        // Set as last sibling after the background, so the panel draws above it.
        transform.SetAsLastSibling();

        rootRect = GameObject.FindGameObjectWithTag("MenuCanvas").GetComponent<RectTransform>();
        myRect = GetComponent<RectTransform>();

        transform.position = rootRect.transform.position;
        
        Vector3 endPos = Vector3.zero;

        // The start position is one panel size away from zero. For example, a 1080-wide panel with
        // SlideInFromLeft starts at local x -1080 and tweens to 0. None starts at 0, so the tween
        // covers no distance.
        switch (transTypeIn)
        {
            case BN_MenuSystem.TransitionTypeIn.None:
                gameObject.transform.localPosition = endPos; 
                break;
            case BN_MenuSystem.TransitionTypeIn.SlideInFromLeft:
                endPos.x -= myRect.rect.width;
                gameObject.transform.localPosition = endPos;
                break;

            case BN_MenuSystem.TransitionTypeIn.SlideInFromRight:
                endPos.x += myRect.rect.width;
                gameObject.transform.localPosition = endPos;
                break;

            case BN_MenuSystem.TransitionTypeIn.SlideInFromTop:
                endPos.y += myRect.rect.height;
                gameObject.transform.localPosition = endPos;
                break;

            case BN_MenuSystem.TransitionTypeIn.SlideInFromBottom:
                endPos.y -= myRect.rect.height;
                gameObject.transform.localPosition = endPos;
                break;
        }
        

        // Activated only after it is positioned, so the first rendered frame is at the start
        // position.
        gameObject.SetActive(true);
        
        // SetUpdate(true) runs the tween on unscaled time, so panels still animate while
        // Time.timeScale is 0.
        tweenerIn = transform.DOLocalMove(Vector3.zero, transSpeedIn).SetEase(easeInType).SetUpdate(true)
                            .OnComplete(() => {
                                IsTransitioning = false;
                                if (OnShown != null)
                                {
                                    OnShown.Invoke();
                                }
                            })
                            .OnKill(() => { tweenerIn = null; });
    }

    public void Hide(bool waitUntilCompleted = false)
    {
        // A panel that is not shown is left alone. This also drops a second Hide issued while the
        // first one is still sliding out.
        if (!IsShown)
            return;

        if(!waitUntilCompleted)
        {
            if (tweenerIn != null)
            {
                tweenerIn?.Complete();
            }
        }
        else
        {
            if (IsTransitioning)
               return;
        }


        // The background is hidden when the hide begins rather than after the tween. It is also
        // moved to the first sibling slot, behind the panels.
        if (useBackground)
        {
            BN_MenuSystem.instance.background.transform.localPosition = backgroundOriginalPosition;
            BN_MenuSystem.instance.background.transform.SetAsFirstSibling();
            BN_MenuSystem.instance.background.SetActive(false);
        }

        IsShown = false;
        IsTransitioning = true;

        if (OnPanelClosing != null)
        {
            OnPanelClosing(this);
        }

        if(OnHiding != null)
        {
            OnHiding.Invoke();
        }

        if (overrideSystem)
        {
            transSpeedOut = transitionSpeedOut;
            transTypeOut = transitionTypeOut;
            easeOutType = easeTypeOut;
        }
        else
        {
            transSpeedOut = BN_MenuSystem.instance.transitionSpeedOut;
            transTypeOut = BN_MenuSystem.instance.transitionTypeOut;
            easeOutType = BN_MenuSystem.instance.easeTypeOut;
        }

        // The end position mirrors Show. For example, SlideOutToTop on a 1920-high panel ends at y
        // 1920. None tweens to 0, where the panel already sits, so it simply waits transSpeedOut
        // seconds before deactivating.
        Vector3 endPos = Vector3.zero;

        switch (transTypeOut)
        {
            case BN_MenuSystem.TransitionTypeOut.SlideOutToLeft:
                endPos.x = Vector3.zero.x - myRect.rect.width;
                break;

            case BN_MenuSystem.TransitionTypeOut.SlideOutToRight:
                endPos.x = Vector3.zero.x + myRect.rect.width;
                break;

            case BN_MenuSystem.TransitionTypeOut.SlideOutToTop:
                endPos.y = Vector3.zero.y + myRect.rect.height;
                break;

            case BN_MenuSystem.TransitionTypeOut.SlideOutToBottom:
                endPos.y = Vector3.zero.y - myRect.rect.height;
                break;

            case BN_MenuSystem.TransitionTypeOut.None:
                break;
        }

        
        // On completion the panel deactivates its own GameObject, so a fully hidden panel is
        // inactive.
        tweenerOut = transform.DOLocalMove(endPos, transSpeedOut).SetEase(easeOutType).SetUpdate(true)
                            .OnComplete(() => {
                                IsTransitioning = false;

                                if(OnHidden != null)
                                {
                                    OnHidden.Invoke();
                                }
                                gameObject.SetActive(false); 
                            })
                            .OnKill(() => { tweenerOut = null; });
    }
}
