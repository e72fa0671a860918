/*
 * Runs the loading screen from event-bus messages: show and hide events fade a CanvasGroup in and
 * out, and scene-load started, progress and completed events update the scene name, status text,
 * progress bar and spinner. Awake resolves components, subscribes and sets the hidden state in
 * that order, and OnDestroy unsubscribes, so the subscriptions last the object's whole lifetime
 * rather than following enable and disable. Update eases the shown progress toward the latest
 * target every frame. All timing uses unscaled time, so fades, bar and spinner keep moving while
 * Time.timeScale is zero.
 */
using System.Collections;
using TorriVel.Framework;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LoadCanvasController : MonoBehaviour
{
    /// <summary>
    /// Falls back to the Canvas on this GameObject; hiding switches the Canvas component off rather
    /// than deactivating the GameObject, so this script's coroutines keep running.
    /// </summary>
    [Header("=== UI COMPONENTS ===")]
    [SerializeField] private Canvas loadingCanvas;
    /// <summary>
    /// Its alpha carries the fade; falls back to the CanvasGroup on this GameObject.
    /// </summary>
    [SerializeField] private CanvasGroup canvasGroup;
    [SerializeField] private Slider progressBar;
    [SerializeField] private TextMeshProUGUI progressText;
    [SerializeField] private TextMeshProUGUI sceneNameText;
    [SerializeField] private TextMeshProUGUI statusText;
    [SerializeField] private GameObject spinnerObject;

    [Header("=== ANIMATION SETTINGS ===")]
    [SerializeField] private float fadeInDuration = 0.5f;
    [SerializeField] private float fadeOutDuration = 0.3f;
    /// <summary>
    /// Maps normalized fade time to a 0 to 1 weight and is shared by the fade-in and the fade-out.
    /// </summary>
    [SerializeField] private AnimationCurve fadeCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);

    [Header("=== PROGRESS SETTINGS ===")]
    [SerializeField] private bool smoothProgressBar = true;
    /// <summary>
    /// Lerp factor per second; at 60 fps (dt about 0.0167) each frame closes about 3.3% of the
    /// remaining gap, so the bar approaches the target without overshooting it.
    /// </summary>
    [SerializeField] private float progressSmoothSpeed = 2f;
    /// <summary>
    /// Receives the progress as 0 to 100, so 0.456 is shown as "46%".
    /// </summary>
    [SerializeField] private string progressFormat = "{0:0}%";

    [Header("=== TEXTS ===")]
    [SerializeField] private string loadingText = "Cargando...";
    /// <summary>
    /// Status texts: errorText is followed by a colon and the error message from the event.
    /// </summary>
    [SerializeField] private string completedText = "¡Completado!";
    [SerializeField] private string errorText = "Error al cargar";

    // Internal state
    private bool isVisible = false;
    /// <summary>
    /// targetProgress is the clamped value from UpdateProgress; currentProgress is what the bar
    /// currently shows.
    /// </summary>
    private float targetProgress = 0f;
    private float currentProgress = 0f;
    /// <summary>
    /// Holds the running fade and is cleared when that fade finishes, so a new fade can stop it
    /// first.
    /// </summary>
    private Coroutine fadeCoroutine;
    private Coroutine spinnerCoroutine;

    // Event bindings
    private EventBinding<ShowLoadingScreenEvent> showLoadingScreenBinding;
    private EventBinding<HideLoadingScreenEvent> hideLoadingScreenBinding;
    private EventBinding<SceneLoadProgressEvent> sceneLoadProgressBinding;
    private EventBinding<SceneLoadStartedEvent> sceneLoadStartedBinding;
    private EventBinding<SceneLoadCompletedEvent> sceneLoadCompletedBinding;

    #region Unity Lifecycle

    /// <summary>
    /// InitializeComponents must run before SetInitialState, which uses the canvas references it
    /// resolves.
    /// </summary>
    void Awake()
    {
        InitializeComponents();
        SubscribeToEvents();
        SetInitialState();
    }

    void OnDestroy()
    {
        UnsubscribeFromEvents();
    }

    /// <summary>
    /// Runs every frame, even while the screen is hidden.
    /// </summary>
    void Update()
    {
        UpdateProgressBar();
    }

    #endregion

    #region Initialization

    void InitializeComponents()
    {
        if (loadingCanvas == null)
            loadingCanvas = GetComponent<Canvas>();
            
        if (canvasGroup == null)
            canvasGroup = GetComponent<CanvasGroup>();

        ValidateComponents();
    }

    void ValidateComponents()
    {
        // A missing canvas or CanvasGroup is logged as an error and a missing bar or text as a
        // warning; every use is null-checked, so only the matching visuals are lost.
        if (loadingCanvas == null)
            Debug.LogError("[LoadCanvasController] Loading Canvas is not assigned!", this);

        if (canvasGroup == null)
            Debug.LogError("[LoadCanvasController] CanvasGroup is not assigned!", this);
            
        if (progressBar == null)
            Debug.LogWarning("[LoadCanvasController] Progress Bar is not assigned.", this);
            
        if (progressText == null)
            Debug.LogWarning("[LoadCanvasController] Progress Text is not assigned.", this);
    }

    void SetInitialState()
    {
        // Starts fully transparent with the canvas disabled, so the first fade-in always begins
        // from zero.
        if (canvasGroup != null)
            canvasGroup.alpha = 0f;
            
        if (loadingCanvas != null)
            loadingCanvas.enabled = false;
            
        ResetProgress();
        isVisible = false;
    }

    void SubscribeToEvents()
    {
        showLoadingScreenBinding = new EventBinding<ShowLoadingScreenEvent>(OnShowLoadingScreen);
        hideLoadingScreenBinding = new EventBinding<HideLoadingScreenEvent>(OnHideLoadingScreen);
        sceneLoadProgressBinding = new EventBinding<SceneLoadProgressEvent>(OnSceneLoadProgress);
        sceneLoadStartedBinding = new EventBinding<SceneLoadStartedEvent>(OnSceneLoadStarted);
        sceneLoadCompletedBinding = new EventBinding<SceneLoadCompletedEvent>(OnSceneLoadCompleted);

        EventBus<ShowLoadingScreenEvent>.Register(showLoadingScreenBinding);
        EventBus<HideLoadingScreenEvent>.Register(hideLoadingScreenBinding);
        EventBus<SceneLoadProgressEvent>.Register(sceneLoadProgressBinding);
        EventBus<SceneLoadStartedEvent>.Register(sceneLoadStartedBinding);
        EventBus<SceneLoadCompletedEvent>.Register(sceneLoadCompletedBinding);
    }

    void UnsubscribeFromEvents()
    {
        // Each binding is null only if SubscribeToEvents never ran.
        if (showLoadingScreenBinding != null)
            EventBus<ShowLoadingScreenEvent>.Deregister(showLoadingScreenBinding);
            
        if (hideLoadingScreenBinding != null)
            EventBus<HideLoadingScreenEvent>.Deregister(hideLoadingScreenBinding);
            
        if (sceneLoadProgressBinding != null)
            EventBus<SceneLoadProgressEvent>.Deregister(sceneLoadProgressBinding);
            
        if (sceneLoadStartedBinding != null)
            EventBus<SceneLoadStartedEvent>.Deregister(sceneLoadStartedBinding);
            
        if (sceneLoadCompletedBinding != null)
            EventBus<SceneLoadCompletedEvent>.Deregister(sceneLoadCompletedBinding);
    }

    #endregion

    #region Event Handlers

    /// <summary>
    /// Maneja el evento de mostrar la pantalla de carga
    /// </summary>
    void OnShowLoadingScreen(ShowLoadingScreenEvent eventData)
    {
        ShowLoadingScreen(eventData.sceneName);
    }

    /// <summary>
    /// Maneja el evento de ocultar la pantalla de carga
    /// </summary>
    void OnHideLoadingScreen(HideLoadingScreenEvent eventData)
    {
        // The delay runs in a coroutine so the event handler returns at once.
        StartCoroutine(HideLoadingScreenDelayed(eventData.delaySeconds));
    }

    /// <summary>
    /// Maneja el progreso de carga de la escena
    /// </summary>
    void OnSceneLoadProgress(SceneLoadProgressEvent eventData)
    {
        UpdateProgress(eventData.normalizedProgress);
    }

    /// <summary>
    /// Maneja el inicio de carga de una escena
    /// </summary>
    void OnSceneLoadStarted(SceneLoadStartedEvent eventData)
    {
        SetSceneName(eventData.sceneName);
        SetStatus(loadingText);
        // Resetting both target and current progress makes a new load start at 0% instead of
        // easing down from the previous load's value.
        ResetProgress();
        StartSpinner();
    }

    /// <summary>
    /// Maneja la finalización de carga de una escena
    /// </summary>
    void OnSceneLoadCompleted(SceneLoadCompletedEvent eventData)
    {
        // On success the target is forced to 1, and Update then eases the bar to 100%; on failure
        // the bar stays where it stopped.
        if (eventData.success)
        {
            SetStatus(completedText);
            UpdateProgress(1f);
        }
        else
        {
            // For example, "Error al cargar: " followed by the event's message.
            SetStatus($"{errorText}: {eventData.errorMessage}");
        }
        
        StopSpinner();
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Muestra la pantalla de carga con una animación de fade in
    /// </summary>
    public void ShowLoadingScreen(string sceneName = "")
    {
        // isVisible turns true synchronously when the fade-in starts, so a second show during a
        // fade-in is ignored and the scene name stays unchanged.
        if (isVisible) return;
        
        SetSceneName(sceneName);
        FadeIn();
    }

    /// <summary>
    /// Oculta la pantalla de carga con una animación de fade out
    /// </summary>
    public void HideLoadingScreen()
    {
        // Hiding is allowed while a fade-in is still running, and FadeOut cancels that fade-in.
        if (!isVisible) return;
        
        FadeOut();
    }

    /// <summary>
    /// Actualiza el progreso de carga
    /// </summary>
    public void UpdateProgress(float progress)
    {
        // Out-of-range input is clamped, so 1.3 becomes 1 and -0.2 becomes 0.
        targetProgress = Mathf.Clamp01(progress);
    }

    /// <summary>
    /// Establece el nombre de la escena
    /// </summary>
    public void SetSceneName(string sceneName)
    {
        // A null or empty name keeps the previous text, which is what ShowLoadingScreen's default
        // argument relies on.
        if (sceneNameText != null && !string.IsNullOrEmpty(sceneName))
            sceneNameText.text = sceneName;
    }

    /// <summary>
    /// Establece el texto de estado
    /// </summary>
    public void SetStatus(string status)
    {
        if (statusText != null)
            statusText.text = status;
    }

    #endregion

    #region Private Methods

    void FadeIn()
    {
        // Stopping the previous fade keeps two coroutines from writing alpha at once.
        if (fadeCoroutine != null)
            StopCoroutine(fadeCoroutine);
            
        fadeCoroutine = StartCoroutine(FadeInCoroutine());
    }

    void FadeOut()
    {
        if (fadeCoroutine != null)
            StopCoroutine(fadeCoroutine);
            
        fadeCoroutine = StartCoroutine(FadeOutCoroutine());
    }

    IEnumerator FadeInCoroutine()
    {
        // The canvas is enabled and isVisible is set before the first yield, so both take effect
        // within the FadeIn call.
        if (loadingCanvas != null)
            loadingCanvas.enabled = true;
            
        isVisible = true;
        float elapsedTime = 0f;

        while (elapsedTime < fadeInDuration)
        {
            elapsedTime += Time.unscaledDeltaTime;
            float normalizedTime = elapsedTime / fadeInDuration;
            float alpha = fadeCurve.Evaluate(normalizedTime);
            
            if (canvasGroup != null)
                canvasGroup.alpha = alpha;
                
            yield return null;
        }

        // Forcing alpha to 1 after the loop absorbs the last step's overshoot; with a duration of
        // 0 the loop is skipped and alpha jumps straight to 1.
        if (canvasGroup != null)
            canvasGroup.alpha = 1f;
            
        fadeCoroutine = null;
    }

    IEnumerator FadeOutCoroutine()
    {
        float elapsedTime = 0f;
        // Starting from the current alpha avoids a jump when a fade-in is interrupted: from 0.6
        // with a curve value of 0.5, Lerp gives 0.3.
        float startAlpha = canvasGroup != null ? canvasGroup.alpha : 1f;

        while (elapsedTime < fadeOutDuration)
        {
            elapsedTime += Time.unscaledDeltaTime;
            float normalizedTime = elapsedTime / fadeOutDuration;
            float alpha = Mathf.Lerp(startAlpha, 0f, fadeCurve.Evaluate(normalizedTime));
            
            if (canvasGroup != null)
                canvasGroup.alpha = alpha;
                
            yield return null;
        }

        if (canvasGroup != null)
            canvasGroup.alpha = 0f;
            
        // The canvas is disabled and isVisible cleared only at the end; if a FadeIn stops this
        // coroutine first, these lines are skipped and the canvas stays on.
        if (loadingCanvas != null)
            loadingCanvas.enabled = false;
            
        isVisible = false;
        fadeCoroutine = null;
    }

    IEnumerator HideLoadingScreenDelayed(float delay)
    {
        // A delay of zero or less hides in the same frame.
        if (delay > 0f)
            yield return new WaitForSecondsRealtime(delay);
            
        HideLoadingScreen();
    }

    void UpdateProgressBar()
    {
        if (progressBar == null) return;

        if (smoothProgressBar)
        {
            // Mathf.Lerp clamps its factor to 1, so a very long frame snaps to the target; for
            // example, from 0.2 toward 1 with a factor of 0.0333 the result is about 0.227.
            currentProgress = Mathf.Lerp(currentProgress, targetProgress, Time.unscaledDeltaTime * progressSmoothSpeed);
        }
        else
        {
            currentProgress = targetProgress;
        }

        progressBar.value = currentProgress;

        if (progressText != null)
        {
            // The text follows the smoothed value, not the target.
            progressText.text = string.Format(progressFormat, currentProgress * 100f);
        }
    }

    void ResetProgress()
    {
        targetProgress = 0f;
        currentProgress = 0f;
        
        if (progressBar != null)
            progressBar.value = 0f;
            
        if (progressText != null)
            progressText.text = string.Format(progressFormat, 0f);
    }

    void StartSpinner()
    {
        if (spinnerObject == null) return;
        
        if (spinnerCoroutine != null)
            StopCoroutine(spinnerCoroutine);
            
        spinnerObject.SetActive(true);
        // The object is activated first because the spin loop exits as soon as it is not active in
        // the hierarchy.
        spinnerCoroutine = StartCoroutine(SpinnerCoroutine());
    }

    void StopSpinner()
    {
        if (spinnerCoroutine != null)
        {
            StopCoroutine(spinnerCoroutine);
            spinnerCoroutine = null;
        }
        
        if (spinnerObject != null)
            spinnerObject.SetActive(false);
    }

    IEnumerator SpinnerCoroutine()
    {
        // StopSpinner's deactivation also ends this loop; -360 per real second is one full turn
        // each second.
        while (spinnerObject != null && spinnerObject.activeInHierarchy)
        {
            spinnerObject.transform.Rotate(0f, 0f, -360f * Time.unscaledDeltaTime);
            yield return null;
        }
    }

    #endregion

    #region Debug Methods

    /// <summary>
    /// These debug entries are run from the component's inspector context menu.
    /// </summary>
    [ContextMenu("Test Show Loading Screen")]
    void TestShowLoadingScreen()
    {
        ShowLoadingScreen("Test Scene");
    }

    [ContextMenu("Test Hide Loading Screen")]
    void TestHideLoadingScreen()
    {
        HideLoadingScreen();
    }

    [ContextMenu("Test Progress Update")]
    void TestProgressUpdate()
    {
        StartCoroutine(TestProgressCoroutine());
    }

    IEnumerator TestProgressCoroutine()
    {
        // Raises the target by 0.1 every 0.2 real seconds, so the bar climbs over about two
        // seconds.
        float progress = 0f;
        while (progress <= 1f)
        {
            UpdateProgress(progress);
            progress += 0.1f;
            yield return new WaitForSecondsRealtime(0.2f);
        }
    }

    #endregion
}
