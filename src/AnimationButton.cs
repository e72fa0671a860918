/*
 * Gives a UI button hover, click and startup animations. While the pointer is over the button,
 * each enabled hover track (scale, position, rotation, colour) is eased toward its hover value
 * every frame, and back toward its rest value once the pointer leaves. Update runs a fixed order
 * each frame: the timed startup animation, the decaying hover and click shakes, the queued
 * hover-state change, then the hover easing. Rest values are captured in Awake. The hover state is
 * shared by the pointer handlers, the click listener and the queue. With waitEndAnimation set, a
 * change of hover state is held until HasReachedTarget reports the current pose is reached.
 */
using System;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// The attribute makes Unity add a Button alongside this component, so GetComponent in Awake and
/// OnValidate finds one and the click listener can be attached.
/// </summary>
[RequireComponent(typeof(UnityEngine.UI.Button))]
public class AnimationButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    // === GLOBAL TIMING CONTROLS ===
    [Header("=== ANIMATION TIMING ===")]
    [Tooltip("Use individual timing for each animation type instead of global duration")]
    [SerializeField] private bool useIndividualTimings = false;
    
    /// <summary>
    /// This is the fraction of the remaining gap closed in each frame's Lerp, not a time in
    /// seconds. Example: scale 1 toward 1.1 with 0.1 leaves a gap of 0.09 after one frame and
    /// 0.1×0.9^n after n frames, so the gap first drops under 0.01 at frame 22.
    /// </summary>
    [Tooltip("Global animation speed (lower = faster, used when useIndividualTimings is false)")]
    [Range(0.01f, 1f)][SerializeField] private float globalAnimationDuration = 0.1f;

    /// <summary>
    /// Read only by HasReachedTarget. It is compared to a vector distance, to an angle in degrees
    /// for rotation, and to the largest colour-channel difference.
    /// </summary>
    [Tooltip("Distance threshold to consider animation complete")]
    [Range(0.001f, 0.1f)][SerializeField] private float threshold = 0.01f;

    /// <summary>
    /// When set, pointer and click changes are queued in targetMouseOverState and applied by
    /// HandlePendingMouseOverChange only once the current pose has been reached.
    /// </summary>
    [Tooltip("Wait for animation to complete before processing next state change")]
    [SerializeField] private bool waitEndAnimation = false;
    /// <summary>
    /// The rest scale used by the hover scale track. It is copied from initialScale in Awake and
    /// OnValidate, not read from the transform, so the button's scale in the scene is not the rest
    /// value.
    /// </summary>
    private Vector3 cachedInitialScale;

    // === SCALE ANIMATION ===
    [Header("=== SCALE ANIMATION ===")]
    [Space(5)]
    [Tooltip("Enable scale animation on hover")]
    [SerializeField] private bool scaleAnimation = true;
    [Tooltip("Duration for scale animation (only used if useIndividualTimings is true)")]
    [Range(0.01f, 1f)][SerializeField] private float individualScaleDuration = 0.1f;
    [Tooltip("Initial scale of the button")]
    [SerializeField] private Vector3 initialScale = Vector3.one;
    /// <summary>
    /// Hover scale is cachedInitialScale times this value, e.g. (1,1,1) × 1.1 gives (1.1,1.1,1.1).
    /// </summary>
    [Tooltip("Scale multiplier when hovering (1.1 = 10% bigger)")]
    [Range(1f, 2f)][SerializeField] private float scaleMultiplier = 1.1f;
    [Tooltip("Return to initial scale when button is clicked")]
    [SerializeField] private bool unScaleOnClick = true;

    // === POSITION ANIMATION ===
    [Header("=== POSITION ANIMATION ===")]
    [Space(5)]
    [Tooltip("Enable position animation on hover")]
    [SerializeField] private bool positionAnimation = false;
    [Tooltip("Use world position instead of anchored position")]
    [SerializeField] private bool useWorldPosition = false;
    [Tooltip("Duration for position animation (only used if useIndividualTimings is true)")]
    [Range(0.01f, 1f)][SerializeField] private float individualPositionDuration = 0.1f;
    /// <summary>
    /// The hover target is absolute, not an offset. It is anchored coordinates or world coordinates
    /// depending on useWorldPosition; as a world target its z is 0.
    /// </summary>
    [Tooltip("Target position when hovering")]
    [SerializeField] private Vector2 targetPosition = Vector2.zero;
    
    /// <summary>
    /// Set once in Awake from the RectTransform and used as the position to return to when the
    /// hover ends.
    /// </summary>
    private Vector2 initialAnchoredPosition;
    private Vector3 initialWorldPosition;
    private RectTransform rectTransform;

    // === ROTATION ANIMATION ===
    [Header("=== ROTATION ANIMATION ===")]
    [Space(5)]
    [Tooltip("Enable rotation animation on hover")]
    [SerializeField] private bool rotationAnimation = false;
    [Tooltip("Use world rotation instead of local rotation")]
    [SerializeField] private bool useWorldRotation = false;
    [Tooltip("Duration for rotation animation (only used if useIndividualTimings is true)")]
    [Range(0.01f, 1f)][SerializeField] private float individualRotationDuration = 0.1f;
    [Tooltip("Target rotation (in degrees) when hovering")]
    [SerializeField] private Vector3 targetRotation = Vector3.zero;
    /// <summary>
    /// Captured in Awake in the space chosen by useWorldRotation; changing that flag later does not
    /// recapture it.
    /// </summary>
    private Vector3 initialRotation;

    // === COLOR ANIMATION ===
    [Header("=== COLOR ANIMATION ===")]
    [Space(5)]
    [Tooltip("Enable color animation on hover")]
    [SerializeField] private bool colorAnimation = false;
    [Tooltip("Duration for color animation (only used if useIndividualTimings is true)")]
    [Range(0.01f, 1f)][SerializeField] private float individualColorDuration = 0.1f;
    [Tooltip("Initial color of the button")]
    [ColorUsage(true, true)][SerializeField] private Color initialColor = Color.white;
    [Tooltip("Target color when hovering")]
    [ColorUsage(true, true)][SerializeField] private Color targetColor = Color.yellow;
    [Tooltip("Apply color animation to all child Image components")]
    [SerializeField] private bool affectChildrenImages = false;
    
    private Image buttonImage;
    private Image[] childImages;
    /// <summary>
    /// The colour the button and child images fade back to. It is set only when colour animation is
    /// on at Awake.
    /// </summary>
    private Color cachedInitialColor;

    // === HOVER NOISE ANIMATION ===
    [Header("=== HOVER NOISE ANIMATION ===")]
    [Space(5)]
    [Tooltip("Enable noise/shake effect when hovering")]
    [SerializeField] private bool enableHoverNoise = false;
    [Tooltip("Duration of the hover noise effect")]
    [Range(0.1f, 2f)][SerializeField] private float hoverNoiseDuration = 0.3f;
    [Tooltip("Apply noise to rotation")]
    [SerializeField] private bool hoverNoiseAffectsRotation = true;
    [Tooltip("Maximum rotation deviation (in degrees) for each axis")]
    [SerializeField] private Vector3 hoverNoiseRotationAmount = Vector3.one * 5f;
    [Tooltip("Apply noise to position")]
    [SerializeField] private bool hoverNoiseAffectsPosition = false;
    [Tooltip("Maximum position deviation for each axis")]
    [SerializeField] private Vector2 hoverNoisePositionAmount = Vector2.zero;
    [Tooltip("Frequency of the noise oscillation (higher = more rapid shake)")]
    [Range(1f, 50f)][SerializeField] private float hoverNoiseFrequency = 15f;
    
    /// <summary>
    /// Shared by PlayHoverNoise, which resets the clock and records the base pose, and
    /// UpdateHoverNoise, which advances it. The shake is drawn around those base values.
    /// </summary>
    private float hoverNoiseElapsedTime = 0f;
    private bool isPlayingHoverNoise = false;
    private Vector3 hoverNoiseStartRotation;
    private Vector2 hoverNoiseStartAnchoredPos;
    private Vector3 hoverNoiseStartWorldPos;

    // === CLICK NOISE ANIMATION ===
    [Header("=== CLICK NOISE ANIMATION ===")]
    [Space(5)]
    [Tooltip("Enable noise/shake effect when clicking")]
    [SerializeField] private bool enableClickNoise = false;
    [Tooltip("Duration of the click noise effect")]
    [Range(0.1f, 2f)][SerializeField] private float clickNoiseDuration = 0.2f;
    [Tooltip("Apply noise to rotation")]
    [SerializeField] private bool clickNoiseAffectsRotation = true;
    [Tooltip("Maximum rotation deviation (in degrees) for each axis")]
    [SerializeField] private Vector3 clickNoiseRotationAmount = Vector3.one * 8f;
    [Tooltip("Apply noise to position")]
    [SerializeField] private bool clickNoiseAffectsPosition = false;
    [Tooltip("Maximum position deviation for each axis")]
    [SerializeField] private Vector2 clickNoisePositionAmount = Vector2.zero;
    [Tooltip("Frequency of the noise oscillation (higher = more rapid shake)")]
    [Range(1f, 50f)][SerializeField] private float clickNoiseFrequency = 20f;
    
    /// <summary>
    /// Same roles as the hover shake state, filled by PlayClickNoise from the click listener.
    /// </summary>
    private float clickNoiseElapsedTime = 0f;
    private bool isPlayingClickNoise = false;
    private Vector3 clickNoiseStartRotation;
    private Vector2 clickNoiseStartAnchoredPos;
    private Vector3 clickNoiseStartWorldPos;

    // === STARTUP ANIMATIONS ===
    [Header("=== STARTUP ANIMATIONS ===")]
    [Space(5)]
    [Tooltip("Enable animations that play when the button is first enabled")]
    [SerializeField] private bool enableStartupAnimations = false;
    
    [Header("Startup Scale Animation")]
    [Tooltip("Enable scale animation on startup")]
    [SerializeField] private bool startupScaleAnimation = false;
    [Tooltip("Duration of startup scale animation")]
    [Range(0.1f, 3f)][SerializeField] private float startupScaleDuration = 0.5f;
    [Tooltip("Target scale during startup animation")]
    [SerializeField] private Vector3 startupScaleTarget = Vector3.one * 1.2f;
    [Tooltip("Keep the target scale after animation finishes")]
    [SerializeField] private bool startupScaleStayAtTarget = false;
    
    [Header("Startup Position Animation")]
    [Tooltip("Enable position animation on startup")]
    [SerializeField] private bool startupPositionAnimation = false;
    [Tooltip("Duration of startup position animation")]
    [Range(0.1f, 3f)][SerializeField] private float startupPositionDuration = 0.5f;
    [Tooltip("Use world position instead of anchored position")]
    [SerializeField] private bool startupUseWorldPosition = false;
    [Tooltip("Target position during startup animation")]
    [SerializeField] private Vector2 startupPositionTarget = Vector2.zero;
    [Tooltip("Keep the target position after animation finishes")]
    [SerializeField] private bool startupPositionStayAtTarget = false;
    
    [Header("Startup Rotation Animation")]
    [Tooltip("Enable rotation animation on startup")]
    [SerializeField] private bool startupRotationAnimation = false;
    [Tooltip("Duration of startup rotation animation")]
    [Range(0.1f, 3f)][SerializeField] private float startupRotationDuration = 0.5f;
    [Tooltip("Use world rotation instead of local rotation")]
    [SerializeField] private bool startupUseWorldRotation = false;
    [Tooltip("Target rotation (in degrees) during startup animation")]
    [SerializeField] private Vector3 startupRotationTarget = Vector3.zero;
    [Tooltip("Keep the target rotation after animation finishes")]
    [SerializeField] private bool startupRotationStayAtTarget = false;
    
    [Header("Startup Color Animation")]
    [Tooltip("Enable color animation on startup")]
    [SerializeField] private bool startupColorAnimation = false;
    [Tooltip("Duration of startup color animation")]
    [Range(0.1f, 3f)][SerializeField] private float startupColorDuration = 0.5f;
    [Tooltip("Target color during startup animation")]
    [ColorUsage(true, true)][SerializeField] private Color startupColorTarget = Color.yellow;
    [Tooltip("Keep the target color after animation finishes")]
    [SerializeField] private bool startupColorStayAtTarget = false;
    
    [Header("Startup Noise Animation")]
    [Tooltip("Enable noise/shake effect on startup")]
    [SerializeField] private bool startupNoiseAnimation = false;
    [Tooltip("Duration of startup noise animation")]
    [Range(0.1f, 3f)][SerializeField] private float startupNoiseDuration = 0.5f;
    [Tooltip("Apply noise to rotation")]
    [SerializeField] private bool noiseAffectsRotation = true;
    [Tooltip("Maximum rotation deviation (in degrees) for each axis")]
    [SerializeField] private Vector3 noiseRotationAmount = Vector3.one * 5f;
    [Tooltip("Apply noise to position")]
    [SerializeField] private bool noiseAffectsPosition = false;
    [Tooltip("Maximum position deviation for each axis")]
    [SerializeField] private Vector2 noisePositionAmount = Vector2.zero;
    [Tooltip("Frequency of the noise oscillation (higher = more rapid shake)")]
    [Range(1f, 50f)][SerializeField] private float noiseFrequency = 10f;
    [Tooltip("Keep the noise effect after animation finishes")]
    [SerializeField] private bool startupNoiseStayAtTarget = false;
    
    /// <summary>
    /// The start values are captured by InitializeStartupAnimation. The clock runs until it passes
    /// the longest enabled startup track, and HandleStartupAnimations stops calling the update
    /// after that.
    /// </summary>
    private float startupAnimationElapsedTime = 0f;
    private bool hasPlayedStartupAnimation = false;
    private Vector3 startupAnimationStartScale;
    private Vector2 startupAnimationStartAnchoredPos;
    private Vector3 startupAnimationStartWorldPos;
    private Vector3 startupAnimationStartRotation;
    private Color startupAnimationStartColor;

    // === EDITOR PREVIEW ===
    [Header("=== EDITOR PREVIEW ===")]
    [Space(5)]
    [Tooltip("Preview hover animations in the editor (only works in Edit mode)")]
    [SerializeField] private bool previewAnimation = false;

    [Space(10)]
    [Tooltip("Debug information about current animation state")]
    [SerializeField, TextArea(10, 20)] private string debugInfo;

    public bool isAnimating { get; private set; }

    /// <summary>
    /// The hover state that drives AnimateToState each frame. It is set directly, or through the
    /// queue when waitEndAnimation is on.
    /// </summary>
    private bool isMouseOver = false;
    /// <summary>
    /// True while a hover change waits for the current pose to finish. targetMouseOverState holds
    /// the state to switch to, and later pointer events overwrite it rather than queue a second
    /// change.
    /// </summary>
    private bool pendingMouseOverChange = false;
    private bool targetMouseOverState = false;

    private UnityEngine.UI.Button button;

    private void Awake()
    {
        // Awake can run before OnValidate in a build, so the Button is fetched here too when not
        // yet set.
        if (button == null) button = GetComponent<UnityEngine.UI.Button>();
        
        rectTransform = GetComponent<RectTransform>();
        if (rectTransform != null)
        {
            // Both spaces are recorded so useWorldPosition can pick either one later without
            // another capture.
            initialAnchoredPosition = rectTransform.anchoredPosition;
            initialWorldPosition = rectTransform.position;
        }

        initialRotation = useWorldRotation ? transform.eulerAngles : transform.localEulerAngles;
        
        // The rest scale comes from the inspector value, so a scene scale that differs snaps
        // toward initialScale on the first hover frames.
        cachedInitialScale = initialScale;
        buttonImage = GetComponent<Image>();
        if (colorAnimation)
        {
            // cachedInitialColor is set when colour animation is on at Awake, with or without an
            // Image, since child images fade back toward it too; otherwise it stays default (clear).
            cachedInitialColor = initialColor;
            
            // Only images present at Awake are collected. GetComponentsInChildren also returns an
            // Image on this object, so with both flags set it is faded by both colour paths.
            if (affectChildrenImages)
                childImages = GetComponentsInChildren<Image>();
        }
        
        // Auto-revert scale on click if enabled; the same listener plays the click noise.
        if (unScaleOnClick || enableClickNoise)
        {
            // One listener serves both the click shake and the un-scale. Each part is guarded by
            // its own flag because either flag alone gets the listener added.
            button.onClick.AddListener(() => 
            {
                // Play click noise if enabled
                if (enableClickNoise)
                {
                    PlayClickNoise();
                }

                // Clearing the hover state drops the hover pose even though the pointer is still
                // over the button; it comes back only on the next pointer enter.
                if (!unScaleOnClick) return;
                
                // With waiting on, the reset is queued so the current pose finishes first,
                // matching the pointer handlers.
                if (waitEndAnimation)
                {
                    targetMouseOverState = false;
                    pendingMouseOverChange = true;
                }
                else
                {
                    isMouseOver = false;
                }
            });
        }
    }

    private void OnDisable()
    {
        if (button != null)
        {
            button.onClick.RemoveListener(() => { isMouseOver = false; });
        }
    }

    private void OnEnable()
    {
        // OnEnable runs after Awake, so button, rectTransform and buttonImage are set before the
        // start values are captured. The flag keeps later re-enables from replaying unless
        // PlayStartupAnimation cleared it.
        if (enableStartupAnimations && !hasPlayedStartupAnimation)
        {
            InitializeStartupAnimation();
            hasPlayedStartupAnimation = true;
        }
    }

    private void Update()
    {
        // Order matters: startup and shake steps write the transform first, and AnimateToState
        // then eases from those written values in the same frame. So while hover scale, position
        // or rotation is enabled, its easing pulls the shaken values toward the hover or rest
        // pose.
        HandleStartupAnimations();
        HandleNoiseAnimations();
        HandlePendingMouseOverChange();
        
        // Preview is for edit mode only, so it never forces the hover pose while playing.
        bool toTarget = (previewAnimation && !Application.isPlaying) || isMouseOver;
        // Called every frame even at rest; each track eases toward rest, which holds the pose once
        // it is reached.
        AnimateToState(toTarget);
        UpdateDebugInfo();
    }

    private void OnValidate() 
    {
        if (button == null) button = GetComponent<UnityEngine.UI.Button>();

        // Only outside Play mode are the inspector rest values pushed onto the transform and
        // image, so edits show at once without disturbing a running animation.
        if (Application.isEditor && !Application.isPlaying)
        {
            cachedInitialScale = initialScale;
            
            // While previewing, the scale is left alone so the previewed hover scale is not reset
            // on each inspector change.
            if (!previewAnimation && scaleAnimation)
            {
                transform.localScale = initialScale;
            }
            
            if (colorAnimation)
            {
                buttonImage = GetComponent<Image>();
                if (buttonImage != null && !previewAnimation)
                    buttonImage.color = initialColor;
                
                if (affectChildrenImages)
                    childImages = GetComponentsInChildren<Image>();
            }
        }
    }

    /// <summary>
    /// Compares the current pose with the pose for the present isMouseOver, not the queued target,
    /// and returns true only when every enabled track is within threshold. Disabled tracks count as
    /// reached. Example: with waitEndAnimation and the pointer entering at rest, the queue waits
    /// until the rest pose is reached before switching to hover.
    /// </summary>
    private bool HasReachedTarget()
    {
        bool scaleReached = true;
        bool positionReached = true;
        bool rotationReached = true;
        bool colorReached = true;

        if (scaleAnimation)
        {
            // Uses the same target as AnimateScale, so the check matches what the easing is
            // heading to.
            Vector3 targetScale = isMouseOver ? cachedInitialScale * scaleMultiplier : cachedInitialScale;
            scaleReached = Vector3.Distance(button.transform.localScale, targetScale) < threshold;
        }
        
        if (positionAnimation)
        {
            // The hover target is cast to Vector3 with z 0, and in world mode it is compared with
            // the full world position, z included.
            Vector3 targetPos = isMouseOver ? (Vector3)targetPosition : 
                (useWorldPosition ? initialWorldPosition : (Vector3)initialAnchoredPosition);
            
            Vector3 currentPos = useWorldPosition ? rectTransform.position : (Vector3)rectTransform.anchoredPosition;
            positionReached = Vector3.Distance(currentPos, targetPos) < threshold;
        }
        
        if (rotationAnimation)
        {
            Vector3 target = isMouseOver ? targetRotation : initialRotation;
            // Euler angles read back from a transform are normalised to 0..360, so a target of -10
            // degrees reads as 350; the rotations are compared instead, as angle between them.
            rotationReached = Quaternion.Angle(useWorldRotation ? button.transform.rotation : button.transform.localRotation, Quaternion.Euler(target)) < threshold;
        }
        
        if (colorAnimation)
        {
            Color target = isMouseOver ? targetColor : cachedInitialColor;

            // This takes the largest channel difference, alpha included, so no channel can still be
            // fading. With no Image, white stands in as the current colour.
            Color difference = (buttonImage != null ? buttonImage.color : Color.white) - target;
            float d = Mathf.Max(Mathf.Abs(difference.r), Mathf.Abs(difference.g), Mathf.Abs(difference.b), Mathf.Abs(difference.a));
            colorReached = d < threshold;
        }

        return scaleReached && positionReached && rotationReached && colorReached;
    }

    private void HandleStartupAnimations()
    {
        // If no startup track is enabled, the longest duration is 0 and the elapsed time of 0 is
        // never below it, so nothing runs.
        if (enableStartupAnimations && startupAnimationElapsedTime < GetMaxStartupDuration())
        {
            UpdateStartupAnimation();
        }
    }

    private void HandleNoiseAnimations()
    {
        // Handle hover noise animation
        if (isPlayingHoverNoise && hoverNoiseElapsedTime < hoverNoiseDuration)
        {
            // The update itself clears isPlayingHoverNoise once the clock passes the duration, so
            // this check also stops at the end.
            UpdateHoverNoise();
        }
        
        // Handle click noise animation
        if (isPlayingClickNoise && clickNoiseElapsedTime < clickNoiseDuration)
        {
            UpdateClickNoise();
        }
    }

    private void HandlePendingMouseOverChange()
    {
        // The queue is only drained while waitEndAnimation is on; a pending change left when the
        // flag is turned off stays unapplied.
        if (waitEndAnimation && pendingMouseOverChange)
        {
            // The switch happens only on a frame where the pose has reached its current target. A
            // change queued at rest is applied on the next frame that finds the rest pose reached.
            if (HasReachedTarget())
            {
                isMouseOver = targetMouseOverState;
                pendingMouseOverChange = false;
            }
        }
    }

    /// <summary>
    /// The same direction goes to all four tracks, and each returns at once when its own flag is
    /// off.
    /// </summary>
    private void AnimateToState(bool toTarget)
    {
        if (toTarget)
        {
            AnimateScale(true);
            AnimatePosition(true);
            AnimateRotation(true);
            AnimateColor(true);
        }
        else
        {
            AnimateScale(false);
            AnimatePosition(false);
            AnimateRotation(false);
            AnimateColor(false);
        }
    }

    private void AnimateScale(bool toTarget)
    {
        if (!scaleAnimation) return;
        
        var targetScale = toTarget ?  cachedInitialScale * scaleMultiplier :  cachedInitialScale;
        float duration = useIndividualTimings ? individualScaleDuration : globalAnimationDuration;
        // The duration value is the Lerp factor, so each frame moves that fraction of the
        // remaining gap and the scale approaches the target without passing it.
        button.transform.localScale = Vector3.Lerp(button.transform.localScale, targetScale, duration);
    }

    private void AnimatePosition(bool toTarget)
    {
        if (!positionAnimation) return;
        
        float duration = useIndividualTimings ? individualPositionDuration : globalAnimationDuration;
        
        if (useWorldPosition)
        {
            Vector3 target = toTarget
                ? (Vector3)targetPosition
                : initialWorldPosition;
            // In world mode the target's z is 0, so the world z is also pulled toward 0 while
            // hovering.
            rectTransform.position = Vector3.Lerp(rectTransform.position, target, duration);
        }
        else
        {
            Vector2 target = toTarget
                ? targetPosition
                : initialAnchoredPosition;
            rectTransform.anchoredPosition = Vector2.Lerp(rectTransform.anchoredPosition, target, duration);
        }
    }

    private void AnimateRotation(bool toTarget)
    {
        if (!rotationAnimation) return;
        
        float duration = useIndividualTimings ? individualRotationDuration : globalAnimationDuration;
        Vector3 target = toTarget
            ? targetRotation
            : initialRotation;
        
        // The rotations are blended, not the Euler angles read back in 0..360, which would fight
        // the wrap for a target outside that range.
        if (useWorldRotation)
        {
            // Quaternion.Lerp normalises the result, so each frame yields a valid rotation partway
            // to the target.
            button.transform.rotation = Quaternion.Lerp(button.transform.rotation, Quaternion.Euler(target), duration);
        }
        else
        {
            button.transform.localRotation = Quaternion.Lerp(button.transform.localRotation, Quaternion.Euler(target), duration);
        }
    }

    private void AnimateColor(bool toTarget)
    {
        if (!colorAnimation) return;
        
        float duration = useIndividualTimings ? individualColorDuration : globalAnimationDuration;
        Color target = toTarget
            ? targetColor
            : cachedInitialColor;

        if (buttonImage != null)
        {
            // The image colour is blended the same fractional way as the transforms, per channel
            // including alpha.
            buttonImage.color = Color.Lerp(buttonImage.color, target, duration);
        }
        
        if (affectChildrenImages && childImages != null)
        {
            foreach (var img in childImages)
            {
                if (img != null)
                {
                    // Destroyed children are skipped by the null check, since the array is not
                    // refreshed after Awake.
                    img.color = Color.Lerp(img.color, target, duration);
                }
            }
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        // Play hover noise if enabled
        if (enableHoverNoise)
        {
            PlayHoverNoise();
        }
        
        // While a change is queued, a new enter only retargets it, so the wait still ends on the
        // pose already being reached.
        if (waitEndAnimation && pendingMouseOverChange)
        {
            // Interrupt the wait-for-end logic
            targetMouseOverState = true;
        }
        else if (waitEndAnimation && !isMouseOver)
        {
            // Wait for animation to finish before activating
            targetMouseOverState = true;
            // Entering while not hovered queues the switch. Entering while already hovered falls
            // through to the direct set, which leaves the state unchanged.
            pendingMouseOverChange = true;
        }
        else
        {
            // Reached with waiting off, or when the state is already hover, so the hover pose
            // starts easing on the next Update.
            isMouseOver = true;
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        // A queued change is retargeted to rest. If it was queued as hover and not yet applied,
        // the button never shows the hover pose.
        if (waitEndAnimation && pendingMouseOverChange)
        {
            // Interrupt the wait-for-end logic
            targetMouseOverState = false;
        }
        else if (waitEndAnimation && isMouseOver)
        {
            // Wait for animation to finish before deactivating
            targetMouseOverState = false;
            // Leaving while not hovered falls through to the direct clear instead.
            pendingMouseOverChange = true;
        }
        else
        {
            isMouseOver = false;
        }
    }

    private void InitializeStartupAnimation()
    {
        // Resetting the clock restarts HandleStartupAnimations on the next Update, and every track
        // starts from the values captured below.
        startupAnimationElapsedTime = 0f;
        
        // Initialize start values
        startupAnimationStartScale = button.transform.localScale;
        
        // Without a RectTransform the start positions keep their previous values.
        if (rectTransform != null)
        {
            startupAnimationStartAnchoredPos = rectTransform.anchoredPosition;
            startupAnimationStartWorldPos = rectTransform.position;
        }
        
        // The start rotation is read back as Euler angles in 0..360, and the startup tracks blend
        // these Euler values directly.
        startupAnimationStartRotation = startupUseWorldRotation ? 
            button.transform.eulerAngles : button.transform.localEulerAngles;
        
        if (buttonImage != null)
        {
            startupAnimationStartColor = buttonImage.color;
        }
    }

    private void UpdateStartupAnimation()
    {
        startupAnimationElapsedTime += Time.deltaTime;
        // Progress against the longest enabled track; it reaches 1 only on the final frame, which
        // is when the stay-at-target branches fire.
        float normalizedTime = Mathf.Clamp01(startupAnimationElapsedTime / GetMaxStartupDuration());

        // Scale animation
        if (startupScaleAnimation)
        {
            // Each track runs on its own duration and then holds its end. Example: scale 0.5 s and
            // colour 1.0 s give a 1.0 s run, and at 0.5 s the scale is done while the colour is
            // halfway.
            float scaleNormalizedTime = Mathf.Clamp01(startupAnimationElapsedTime / startupScaleDuration);
            
            Vector3 currentScale = Vector3.Lerp(startupAnimationStartScale, startupScaleTarget, scaleNormalizedTime);
            
            // On the final frame the exact target is written.
            if (startupScaleStayAtTarget && normalizedTime >= 1f)
            {
                button.transform.localScale = startupScaleTarget;
            }
            else
            {
                button.transform.localScale = currentScale;
            }
        }

        // Position animation
        if (startupPositionAnimation)
        {
            // In world mode the 2D target becomes a world position with z 0.
            float posNormalizedTime = Mathf.Clamp01(startupAnimationElapsedTime / startupPositionDuration);
            
            if (startupUseWorldPosition)
            {
                Vector3 currentPos = Vector3.Lerp(startupAnimationStartWorldPos, startupPositionTarget, posNormalizedTime);
                
                if (startupPositionStayAtTarget && normalizedTime >= 1f)
                {
                    rectTransform.position = startupPositionTarget;
                }
                else
                {
                    rectTransform.position = currentPos;
                }
            }
            else
            {
                Vector2 currentPos = Vector2.Lerp(startupAnimationStartAnchoredPos, startupPositionTarget, posNormalizedTime);
                
                if (startupPositionStayAtTarget && normalizedTime >= 1f)
                {
                    rectTransform.anchoredPosition = startupPositionTarget;
                }
                else
                {
                    rectTransform.anchoredPosition = currentPos;
                }
            }
        }

        // Rotation animation
        if (startupRotationAnimation)
        {
            float rotNormalizedTime = Mathf.Clamp01(startupAnimationElapsedTime / startupRotationDuration);
            
            // The blend is per Euler component, so a start read back as 350 toward a target of 10
            // turns through 340 degrees instead of 20.
            Vector3 currentRot = Vector3.Lerp(startupAnimationStartRotation, startupRotationTarget, rotNormalizedTime);
            
            if (startupRotationStayAtTarget && normalizedTime >= 1f)
            {
                if (startupUseWorldRotation)
                    button.transform.eulerAngles = startupRotationTarget;
                else
                    button.transform.localEulerAngles = startupRotationTarget;
            }
            else
            {
                if (startupUseWorldRotation)
                    button.transform.eulerAngles = currentRot;
                else
                    button.transform.localEulerAngles = currentRot;
            }
        }

        // Color animation
        if (startupColorAnimation && buttonImage != null)
        {
            // The colour track needs an Image, so without one the start colour is never captured
            // or used.
            float colorNormalizedTime = Mathf.Clamp01(startupAnimationElapsedTime / startupColorDuration);
            
            Color currentColor = Color.Lerp(startupAnimationStartColor, startupColorTarget, colorNormalizedTime);
            
            if (startupColorStayAtTarget && normalizedTime >= 1f)
            {
                buttonImage.color = startupColorTarget;
            }
            else
            {
                buttonImage.color = currentColor;
            }
        }

        // Noise animation (affects both rotation and position)
        if (startupNoiseAnimation)
        {
            // The shake fades out over its own duration, while noiseProgress sets how fast the
            // Perlin sample moves.
            float noiseNormalizedTime = Mathf.Clamp01(startupAnimationElapsedTime / startupNoiseDuration);
            
            // Use Perlin noise for smooth random variation
            float noiseProgress = startupAnimationElapsedTime * noiseFrequency;
            
            // Apply rotation noise
            if (noiseAffectsRotation)
            {
                // PerlinNoise gives roughly 0..1, so ×2−1 centres it on about −1..1 before scaling
                // by the amount. Each axis reads a different noise row, so the axes do not move
                // together. The (1 − t) factor fades the shake to nothing at the end.
                Vector3 noiseOffset = new Vector3(
                    (Mathf.PerlinNoise(noiseProgress, 0) * 2f - 1f) * noiseRotationAmount.x,
                    (Mathf.PerlinNoise(noiseProgress, 100) * 2f - 1f) * noiseRotationAmount.y,
                    (Mathf.PerlinNoise(noiseProgress, 200) * 2f - 1f) * noiseRotationAmount.z
                ) * (1f - noiseNormalizedTime);
                
                // Written after the rotation track, so when both are on, the shake around the
                // start rotation replaces that frame's tracked rotation.
                if (startupUseWorldRotation)
                    button.transform.eulerAngles = startupAnimationStartRotation + noiseOffset;
                else
                    button.transform.localEulerAngles = startupAnimationStartRotation + noiseOffset;
            }
            
            // Apply position noise
            if (noiseAffectsPosition)
            {
                // Separate rows from the rotation noise keep the position shake independent of the
                // rotation shake.
                Vector2 noiseOffset = new Vector2(
                    (Mathf.PerlinNoise(noiseProgress, 300) * 2f - 1f) * noisePositionAmount.x,
                    (Mathf.PerlinNoise(noiseProgress, 400) * 2f - 1f) * noisePositionAmount.y
                ) * (1f - noiseNormalizedTime);
                
                // Likewise replaces the position track's value for this frame when both are
                // enabled.
                if (startupUseWorldPosition)
                    rectTransform.position = startupAnimationStartWorldPos + (Vector3)noiseOffset;
                else
                    rectTransform.anchoredPosition = startupAnimationStartAnchoredPos + noiseOffset;
            }
        }
    }

    private float GetMaxStartupDuration()
    {
        // Starts at 0, so with no enabled track the result is 0 and the startup update never runs.
        float maxDuration = 0f;
        
        if (startupScaleAnimation) maxDuration = Mathf.Max(maxDuration, startupScaleDuration);
        if (startupPositionAnimation) maxDuration = Mathf.Max(maxDuration, startupPositionDuration);
        if (startupRotationAnimation) maxDuration = Mathf.Max(maxDuration, startupRotationDuration);
        if (startupColorAnimation) maxDuration = Mathf.Max(maxDuration, startupColorDuration);
        if (startupNoiseAnimation) maxDuration = Mathf.Max(maxDuration, startupNoiseDuration);
        
        return maxDuration;
    }

    /// <summary>
    /// Call this method to manually trigger startup animations again
    /// </summary>
    public void PlayStartupAnimation()
    {
        // The warning is logged and nothing is reset while startup animations are disabled.
        if (!enableStartupAnimations)
        {
            Debug.LogWarning("[AnimationButton] Startup animations are not enabled");
            return;
        }

        // Capturing start values from the current pose means a replay begins wherever the button
        // now is, including any hover pose.
        InitializeStartupAnimation();
        // Clearing the flag also lets the next OnEnable replay the animation.
        hasPlayedStartupAnimation = false;
    }

    private void PlayHoverNoise()
    {
        // Re-entering restarts the shake from the current pose, which may already hold an
        // unfinished shake or a partial hover pose.
        hoverNoiseElapsedTime = 0f;
        isPlayingHoverNoise = true;
        
        // Store base values before noise starts
        hoverNoiseStartRotation = useWorldRotation ? 
            button.transform.eulerAngles : button.transform.localEulerAngles;
        
        // Both position spaces are stored, so the update can use either according to
        // useWorldPosition.
        if (rectTransform != null)
        {
            hoverNoiseStartAnchoredPos = rectTransform.anchoredPosition;
            hoverNoiseStartWorldPos = rectTransform.position;
        }
    }

    private void UpdateHoverNoise()
    {
        // The clock is frame-time based, so the shake lasts hoverNoiseDuration seconds whatever
        // the frame rate.
        hoverNoiseElapsedTime += Time.deltaTime;
        // Example: with a 0.3 s duration at 0.15 s elapsed, t is 0.5, so a 5-degree amount allows
        // at most 2.5 degrees, and frequency 15 gives a noise position of 2.25.
        float normalizedTime = Mathf.Clamp01(hoverNoiseElapsedTime / hoverNoiseDuration);
        
        float noiseProgress = hoverNoiseElapsedTime * hoverNoiseFrequency;
        
        // Apply rotation noise
        if (hoverNoiseAffectsRotation)
        {
            // Same sampling as the startup shake: centred Perlin per axis, scaled by the amount
            // and faded by (1 − t).
            Vector3 noiseOffset = new Vector3(
                (Mathf.PerlinNoise(noiseProgress, 0) * 2f - 1f) * hoverNoiseRotationAmount.x,
                (Mathf.PerlinNoise(noiseProgress, 100) * 2f - 1f) * hoverNoiseRotationAmount.y,
                (Mathf.PerlinNoise(noiseProgress, 200) * 2f - 1f) * hoverNoiseRotationAmount.z
            ) * (1f - normalizedTime);
            
            if (useWorldRotation)
                button.transform.eulerAngles = hoverNoiseStartRotation + noiseOffset;
            else
                button.transform.localEulerAngles = hoverNoiseStartRotation + noiseOffset;
        }
        
        // Apply position noise
        if (hoverNoiseAffectsPosition)
        {
            Vector2 noiseOffset = new Vector2(
                (Mathf.PerlinNoise(noiseProgress, 300) * 2f - 1f) * hoverNoisePositionAmount.x,
                (Mathf.PerlinNoise(noiseProgress, 400) * 2f - 1f) * hoverNoisePositionAmount.y
            ) * (1f - normalizedTime);
            
            if (useWorldPosition)
                rectTransform.position = hoverNoiseStartWorldPos + (Vector3)noiseOffset;
            else
                rectTransform.anchoredPosition = hoverNoiseStartAnchoredPos + noiseOffset;
        }
        
        // The last frame applies a zero fade, leaving the base pose, before the shake stops.
        if (hoverNoiseElapsedTime >= hoverNoiseDuration)
        {
            isPlayingHoverNoise = false;
        }
    }

    private void PlayClickNoise()
    {
        // Stores the pose at the click as the centre of the shake, in the rotation space chosen by
        // useWorldRotation.
        clickNoiseElapsedTime = 0f;
        isPlayingClickNoise = true;
        
        // Store base values before noise starts
        clickNoiseStartRotation = useWorldRotation ? 
            button.transform.eulerAngles : button.transform.localEulerAngles;
        
        if (rectTransform != null)
        {
            clickNoiseStartAnchoredPos = rectTransform.anchoredPosition;
            clickNoiseStartWorldPos = rectTransform.position;
        }
    }

    private void UpdateClickNoise()
    {
        clickNoiseElapsedTime += Time.deltaTime;
        // Drives the fade from full strength at the click to zero at clickNoiseDuration, on the
        // same pattern as the hover shake.
        float normalizedTime = Mathf.Clamp01(clickNoiseElapsedTime / clickNoiseDuration);
        
        float noiseProgress = clickNoiseElapsedTime * clickNoiseFrequency;
        
        // Apply rotation noise
        if (clickNoiseAffectsRotation)
        {
            Vector3 noiseOffset = new Vector3(
                (Mathf.PerlinNoise(noiseProgress, 0) * 2f - 1f) * clickNoiseRotationAmount.x,
                (Mathf.PerlinNoise(noiseProgress, 100) * 2f - 1f) * clickNoiseRotationAmount.y,
                (Mathf.PerlinNoise(noiseProgress, 200) * 2f - 1f) * clickNoiseRotationAmount.z
            ) * (1f - normalizedTime);
            
            if (useWorldRotation)
                button.transform.eulerAngles = clickNoiseStartRotation + noiseOffset;
            else
                button.transform.localEulerAngles = clickNoiseStartRotation + noiseOffset;
        }
        
        // Apply position noise
        if (clickNoiseAffectsPosition)
        {
            Vector2 noiseOffset = new Vector2(
                (Mathf.PerlinNoise(noiseProgress, 300) * 2f - 1f) * clickNoisePositionAmount.x,
                (Mathf.PerlinNoise(noiseProgress, 400) * 2f - 1f) * clickNoisePositionAmount.y
            ) * (1f - normalizedTime);
            
            if (useWorldPosition)
                rectTransform.position = clickNoiseStartWorldPos + (Vector3)noiseOffset;
            else
                rectTransform.anchoredPosition = clickNoiseStartAnchoredPos + noiseOffset;
        }
        
        // Once stopped, HandleNoiseAnimations skips this until the next click restarts it.
        if (clickNoiseElapsedTime >= clickNoiseDuration)
        {
            isPlayingClickNoise = false;
        }
    }

    private void UpdateDebugInfo()
    {
        // Rebuilt every frame for the inspector text area. It calls HasReachedTarget each time,
        // which reads rectTransform and the image.
        debugInfo = $"IsMouseOver: {isMouseOver}\n" +
                   $"PendingChange: {pendingMouseOverChange}\n" +
                   $"TargetState: {targetMouseOverState}\n" +
                   $"PreviewMode: {previewAnimation}\n" +
                   $"CurrentScale: {button.transform.localScale}\n" +
                   $"InitialScale: {cachedInitialScale}\n" +
                   $"TargetScale: {cachedInitialScale * scaleMultiplier}\n" +
                   $"CurrentAnchoredPos: {rectTransform.anchoredPosition}\n" +
                   $"InitialAnchoredPos: {initialAnchoredPosition}\n" +
                   $"CurrentWorldPos: {rectTransform.position}\n" +
                   $"CurrentRotation: {(useWorldRotation ? button.transform.eulerAngles : button.transform.localEulerAngles)}\n" +
                   $"InitialRotation: {initialRotation}\n" +
                   $"UseIndividualTimings: {useIndividualTimings}\n" +
                   $"HasReachedTarget: {HasReachedTarget()}";
    }
}
