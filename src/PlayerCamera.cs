/*
 * Provides first-person mouse look: horizontal mouse motion turns playerTransform around world Y,
 * and vertical motion tilts pitchTransform around its local X. Each frame the raw mouse deltas are
 * optionally smoothed, then scaled and added to target yaw and pitch, and the applied angles ease
 * toward those targets. Look input is read only while the cursor is locked. The whole update stops
 * while the game state is Paused or when initialization failed. Time.unscaledDeltaTime drives both
 * smoothing steps, so they keep working when the time scale is zero.
 */
using UnityEngine;
using TorriVel.Framework;
using TorriVel.Management;

public class PlayerCamera : MonoBehaviour
{
    [Header("=== REFERENCES ===")]
    [SerializeField] private Transform playerTransform;
    [SerializeField] private Transform pitchTransform;
    
    [Header("=== SENSITIVITY SETTINGS ===")]
    [SerializeField] private float yMouseSensitivity = 2f;
    [SerializeField] private float xMouseSensitivity = 2f;
    [Space(5)]
    [SerializeField] private bool invertYAxis = false;
    [SerializeField] private bool invertXAxis = false;
    
    [Header("=== LIMITS ===")]
    [SerializeField] private float pitchLimit = 80f;
    [SerializeField] private float minSensitivity = 0.1f;
    [SerializeField] private float maxSensitivity = 10f;
    
    [Header("=== SMOOTHING ===")]
    [SerializeField] private bool enableSmoothing = true;
    [SerializeField] private float smoothingFactor = 5f;
    [SerializeField] private bool enableInputSmoothing = true;
    [SerializeField] private float inputSmoothingFactor = 8f;
    
    [Header("=== CURSOR CONTROL ===")]
    [SerializeField] private bool lockCursorOnStart = true;
    [SerializeField] private KeyCode toggleCursorKey = KeyCode.Escape;
    
    [Header("=== CAMERA CONTROL ===")]
    [SerializeField] private bool cameraEnabled = true;
    
    /// <summary>
    /// yaw and pitch are the applied angles in degrees. The target pair is where input has pushed
    /// them, and smoothing chases it.
    /// </summary>
    private float yaw;
    private float pitch;
    private float targetYaw;
    private float targetPitch;
    
    private Vector2 currentMouseDelta;
    private Vector2 targetMouseDelta;
    
    /// <summary>
    /// Stays false when a required transform is missing, which disables Update for the life of the
    /// component.
    /// </summary>
    private bool isInitialized = false;
    private EventBinding<GameStateChangedEvent> gameStateChangedBinding;
    
    #region Unity Lifecycle

    private void Start()
    {
        InitializeCamera();
        // Runs even if InitializeCamera failed, so the cursor can end up locked while the camera
        // does not move.
        if (lockCursorOnStart) SetCursorLock(true);
    }

    private void OnEnable()
    {
        // A fresh binding is created on each enable. OnDisable deregisters it but keeps the
        // reference.
        gameStateChangedBinding = new EventBinding<GameStateChangedEvent>(OnGameStateChanged);
        EventBus<GameStateChangedEvent>.Register(gameStateChangedBinding);
    }

    private void OnDisable()
    {
        if (gameStateChangedBinding != null)
            EventBus<GameStateChangedEvent>.Deregister(gameStateChangedBinding);
    }

    private void OnGameStateChanged(GameStateChangedEvent @event)
    {
        // Any state other than Paused re-enables the camera, overriding an earlier
        // SetCameraEnabled(false).
        cameraEnabled = @event.newState != GameState.Paused;
    }

    private void Update()
    {
        // The early return also skips HandleCursorToggle, so the toggle key does nothing while
        // paused.
        if (!cameraEnabled || !isInitialized)
            return;
        
        HandleCursorToggle();
        UpdateCameraInput();
        UpdateCameraRotation();
    }

    private void OnValidate()
    {
        // Clamps inspector edits immediately, so out-of-range values are corrected in the editor
        // as well.
        ValidateSettings();
    }
    #endregion
    
    #region Initialization
    
    private void InitializeCamera()
    {
        if (!ValidateComponents())
        {
            Debug.LogError("[PlayerCamera] Required components are missing!", this);
            return;
        }
        
        ValidateSettings();
        InitializeRotationValues();
        
        isInitialized = true;
    }
    
    private bool ValidateComponents()
    {
        bool isValid = true;
        
        if (playerTransform == null)
        {
            Debug.LogError("[PlayerCamera] Player Transform is not assigned!", this);
            isValid = false;
        }
        
        if (pitchTransform == null)
        {
            Debug.LogError("[PlayerCamera] Pitch Transform is not assigned!", this);
            isValid = false;
        }
        
        return isValid;
    }
    
    private void ValidateSettings()
    {
        yMouseSensitivity = Mathf.Clamp(yMouseSensitivity, minSensitivity, maxSensitivity);
        xMouseSensitivity = Mathf.Clamp(xMouseSensitivity, minSensitivity, maxSensitivity);
        // A limit above 90 would let the view tip past vertical, and 0 keeps pitch level.
        pitchLimit = Mathf.Clamp(pitchLimit, 0f, 90f);
        // The 0.1 floor keeps the lerp factor positive, so smoothing always makes progress.
        smoothingFactor = Mathf.Max(0.1f, smoothingFactor);
        inputSmoothingFactor = Mathf.Max(0.1f, inputSmoothingFactor);
    }
    
    private void InitializeRotationValues()
    {
        if (playerTransform != null)
        {
            yaw = playerTransform.eulerAngles.y;
            targetYaw = yaw;
        }
        
        if (pitchTransform != null)
        {
            // Convert from Unity's 0-360 range to -180 to 180 range
            pitch = pitchTransform.localEulerAngles.x;
            // For example, a stored 350 becomes -10, so the symmetric clamp against pitchLimit
            // works.
            if (pitch > 180f) pitch -= 360f;
            targetPitch = pitch;
        }
    }

    #endregion
    
    #region Input & Camera Control
    private void UpdateCameraInput()
    {
        // With the cursor unlocked, look input is ignored, but rotation still eases toward the
        // last target.
        if (Cursor.lockState != CursorLockMode.Locked)
        {
            return;
        }
        
        float mouseX = Input.GetAxisRaw("Mouse X");
        float mouseY = Input.GetAxisRaw("Mouse Y");
        
        Vector2 rawInput = new Vector2(mouseX, mouseY);
        
        if (enableInputSmoothing)
        {
            targetMouseDelta = rawInput;
            // The lerp step is inputSmoothingFactor times frame time. At 8 and 60 fps that is
            // about 0.13, so each frame closes roughly 13 percent of the gap to the raw delta.
            currentMouseDelta = Vector2.Lerp(currentMouseDelta, targetMouseDelta, 
                inputSmoothingFactor * Time.unscaledDeltaTime);
        }
        else
        {
            currentMouseDelta = rawInput;
        }
        
        float xInput = currentMouseDelta.x * xMouseSensitivity * (invertXAxis ? -1f : 1f);
        // Moving the mouse up gives positive Y, while a positive X rotation tilts the view down,
        // so the default sign is -1 and inverting flips it to +1.
        float yInput = currentMouseDelta.y * yMouseSensitivity * (invertYAxis ? 1f : -1f);
        
        // targetYaw is never wrapped and can grow past 360. LerpAngle below still takes the
        // shortest turn toward it.
        targetYaw += xInput;
        targetPitch += yInput;
        
        targetPitch = Mathf.Clamp(targetPitch, -pitchLimit, pitchLimit);
    }
    
    private void UpdateCameraRotation()
    {
        if (enableSmoothing)
        {
            yaw = Mathf.LerpAngle(yaw, targetYaw, smoothingFactor * Time.unscaledDeltaTime);
            // Pitch uses plain Lerp because it stays inside the clamp and never wraps.
            pitch = Mathf.Lerp(pitch, targetPitch, smoothingFactor * Time.unscaledDeltaTime);
        }
        else
        {
            yaw = targetYaw;
            pitch = targetPitch;
        }
        
        ApplyRotations();
    }

    private void ApplyRotations()
    {
        if (playerTransform != null)
        {
            // Setting the world rotation discards any roll or pitch on the player body.
            playerTransform.rotation = Quaternion.Euler(0f, yaw, 0f);
        }
        
        if (pitchTransform != null)
        {
            pitchTransform.localRotation = Quaternion.Euler(pitch, 0f, 0f);
        }
    }
    
    #endregion
    
    #region Cursor Management
    
    private void HandleCursorToggle()
    {
        if (Input.GetKeyDown(toggleCursorKey))
            ToggleCursorLock();
    }
    
    /// <summary>
    /// A locked cursor is hidden; an unlocked one is free and visible.
    /// </summary>
    private void SetCursorLock(bool lockCursor)
    {
        Cursor.lockState = lockCursor ? CursorLockMode.Locked : CursorLockMode.None;
        Cursor.visible = !lockCursor;
    }
    
    private void ToggleCursorLock()
    {
        // Decides by lock state rather than visibility, unlike CursorManager.ToggleCursor.
        SetCursorLock(!IsCursorLocked);
    }

    #endregion
    
    #region Public API
    
    public void SetCameraEnabled(bool enabled)
    {
        cameraEnabled = enabled;
    }
    
    public void SetSensitivity(float xSensitivity, float ySensitivity)
    {
        xMouseSensitivity = Mathf.Clamp(xSensitivity, minSensitivity, maxSensitivity);
        yMouseSensitivity = Mathf.Clamp(ySensitivity, minSensitivity, maxSensitivity);
    }
    
    public void SetInvertAxes(bool invertX, bool invertY)
    {
        invertXAxis = invertX;
        invertYAxis = invertY;
    }
    
    public void ResetRotation()
    {
        // The targets are reset too; otherwise smoothing would swing the view back to the old
        // angles.
        yaw = 0f;
        pitch = 0f;
        targetYaw = 0f;
        targetPitch = 0f;
        ApplyRotations();
    }
    
    public void SetRotation(float newYaw, float newPitch)
    {
        yaw = newYaw;
        // Pitch is clamped but yaw is used as given. Both targets are set to match, so the new
        // angles hold without easing.
        pitch = Mathf.Clamp(newPitch, -pitchLimit, pitchLimit);
        targetYaw = yaw;
        targetPitch = pitch;
        ApplyRotations();
    }
    
    public float CurrentYaw => yaw;
    public float CurrentPitch => pitch;
    public bool IsCameraEnabled => cameraEnabled;

    public bool IsCursorLocked { get => Cursor.lockState == CursorLockMode.Locked; }

    #endregion
}
