/*
 * Moves a CharacterController each frame from legacy axis input, with sprinting, gravity and a
 * blocking flag, and loops footstep sounds while walking or running. Update runs input, gravity,
 * state classification and then the Move call in that order, so the state check reads isGrounded
 * from the previous frame's Move. The blocking flag, set by both GameStateChangedEvent and
 * SetMovementActive, zeroes horizontal motion but leaves gravity acting. Footsteps run as one
 * coroutine, started or stopped only when the state crosses between moving and not moving.
 */
using System.Collections;
using TorriVel.Framework;
using TorriVel.Framework.Audio;
using TorriVel.Management;
using UnityEngine;
using UnityEngine.InputSystem;

[RequireComponent(typeof(CharacterController))]
public class PlayerMovement : MonoBehaviour
{
    #region Enums
    public enum MovementState
    {
        Idle,
        Walking,
        Running,
        Falling
    }
    #endregion
    
    #region Inspector Fields
    [SerializeField] private float speed = 5f;
    [SerializeField] private float sprintMultiplier = 1.5f;
    [SerializeField] private float gravity = -9.81f;

    [Space(5f)]
    [SerializeField] private KeyCode sprintKey = KeyCode.LeftShift;

    /// <summary>
    /// The coroutine picks the matching interval before each step, so a walk-to-run change takes
    /// effect after the current wait.
    /// </summary>
    [SerializeField] private float walkingFootstepInterval = 0.5f;
    [SerializeField] private float runningFootstepInterval = 0.3f;
    [SerializeField] private bool enableFootstepAudio = true;
    
    [Space(5f)]
    [SerializeField] private ExtendedEventEmitter footstepsAudioEmitter;
    #endregion
    
    #region Private Fields
    private MovementState currentMovementState = MovementState.Idle;
    private CharacterController characterController;
    /// <summary>
    /// Direction scaled only by the sprint multiplier; speed is applied later, in ApplyVelocity.
    /// </summary>
    private Vector3 movementVelocity;
    private Vector3 gravityVelocity;
    private Vector3 finalVelocity;
    private Coroutine footstepAudioCoroutine;
    /// <summary>
    /// Compared with the current state only to detect the moving/not-moving transitions that start
    /// or stop footsteps.
    /// </summary>
    private MovementState previousMovementState = MovementState.Idle;
    
    // Event System
    private bool isMovementBlocked;
    private EventBinding<GameStateChangedEvent> gameStateChangedBinding;
    #endregion
    
    #region Public Properties
    public MovementState CurrentMovementState => currentMovementState;
    public Vector3 MovementVelocity => movementVelocity;
    public Vector3 GravityVelocity => gravityVelocity;
    public Vector3 FinalVelocity => finalVelocity;
    #endregion
    
    #region Unity Methods
    private void Awake()
    {
        characterController = GetComponent<CharacterController>();
        ValidateComponents();
    }

    private void OnEnable()
    {
        // A new binding is made on every enable and removed in OnDisable, so each enable cycle
        // registers one handler.
        gameStateChangedBinding = new EventBinding<GameStateChangedEvent>(OnGameStateChanged);
        EventBus<GameStateChangedEvent>.Register(gameStateChangedBinding);
    }

    private void OnDisable()
    {
        if (gameStateChangedBinding != null)
        {
            EventBus<GameStateChangedEvent>.Deregister(gameStateChangedBinding);
        }

        // Unity keeps a disabled component's coroutines running, so the steps stop here; forgetting
        // the state lets them start again when the component is enabled while moving.
        StopFootstepAudio();
        previousMovementState = MovementState.Idle;
    }
    
    private void OnGameStateChanged(GameStateChangedEvent @event)
    {
        // Any state other than Paused clears the flag.
        isMovementBlocked = @event.newState == GameState.Paused;
    }

    private void OnDestroy()
    {
        StopFootstepAudio();
    }
    
    private void ValidateComponents()
    {
        // Only warns; the footstep code checks the emitter itself, so a missing one just silences
        // footsteps.
        if (footstepsAudioEmitter == null)
        {
            Debug.LogWarning("[PlayerMovement] Footstep audio emitter is not assigned!", this);
        }
    }
    
    private void Update()
    {
        UpdateMovement();
        UpdateGravity();
        UpdateMovementState();
        ApplyVelocity();
    }
    #endregion
    
    #region Movement
    private void UpdateMovement()
    {
        if (isMovementBlocked)
        {
            movementVelocity = Vector3.zero;
            return;
        }

        float horizontal = Input.GetAxis("Horizontal");
        float vertical = Input.GetAxis("Vertical");

        Vector3 inputDirection = new(horizontal, 0, vertical);
        Vector3 moveDirection = transform.TransformDirection(inputDirection);
        moveDirection.y = 0;

        // Diagonal input (1, 0, 1) has squared length 2, so it is normalised to length 1; smaller
        // analogue input is kept for slower movement.
        if (moveDirection.sqrMagnitude > 1)
        {
            moveDirection.Normalize();
        }

        // At default values, full input with sprint held gives 1.5 here and 1.5 × 5 = 7.5 units
        // per second in ApplyVelocity.
        movementVelocity = moveDirection * (Input.GetKey(sprintKey) ? sprintMultiplier : 1f);
    }
    
    private void UpdateGravity()
    {
        // Without this reset the downward speed would keep growing while standing, giving a sudden
        // fast drop when walking off a ledge.
        if (characterController.isGrounded && gravityVelocity.y < 0)
        {
            gravityVelocity.y = -2f; // Small downward force to keep grounded
        }

        // At 60 fps a grounded value becomes -2 + (-9.81 / 60) ≈ -2.16 before the Move.
        gravityVelocity.y += gravity * Time.deltaTime;
    }
    
    private void ApplyVelocity()
    {
        // gravityVelocity is already in units per second, so only the horizontal part is
        // multiplied by speed.
        finalVelocity = (movementVelocity * speed) + gravityVelocity;
        characterController.Move(finalVelocity * Time.deltaTime);
    }
    #endregion
    
    #region Movement State
    private void UpdateMovementState()
    {
        float horizontalSpeed = new Vector2(movementVelocity.x, movementVelocity.z).sqrMagnitude;
        
        // Any airborne frame counts as Falling, whatever the vertical direction.
        if (!characterController.isGrounded)
        {
            currentMovementState = MovementState.Falling;
        }
        else if (horizontalSpeed < 0.0001f)
        {
            currentMovementState = MovementState.Idle;
        }
        else
        {
            // Blocked movement still gives Idle even with the key held, because the zero-speed
            // check comes first.
            bool isSprinting = Input.GetKey(sprintKey);
            currentMovementState = isSprinting ? MovementState.Running : MovementState.Walking;
        }

        HandleFootstepAudioStateChange();
    }
    #endregion
    
    #region Footstep Audio
    private void HandleFootstepAudioStateChange()
    {
        if (currentMovementState == previousMovementState)
        {
            return;
        }

        // Walking and Running count alike, so switching between them keeps the coroutine and
        // changes only its interval.
        bool wasMoving = previousMovementState == MovementState.Walking || previousMovementState == MovementState.Running;
        bool isMoving = currentMovementState == MovementState.Walking || currentMovementState == MovementState.Running;

        if (!wasMoving && isMoving)
        {
            StartFootstepAudio();
        }
        else if (wasMoving && !isMoving)
        {
            StopFootstepAudio();
        }

        previousMovementState = currentMovementState;
    }
    
    private void StartFootstepAudio()
    {
        if (!enableFootstepAudio || footstepsAudioEmitter == null)
        {
            return;
        }
        
        // Stopping first keeps at most one footstep coroutine running.
        StopFootstepAudio();
        footstepAudioCoroutine = StartCoroutine(PlayFootstepAudioCoroutine());
    }
    
    private void StopFootstepAudio()
    {
        if (footstepAudioCoroutine != null)
        {
            StopCoroutine(footstepAudioCoroutine);
            footstepAudioCoroutine = null;
        }
    }
    
    private IEnumerator PlayFootstepAudioCoroutine()
    {
        while (enableFootstepAudio && footstepsAudioEmitter != null)
        {
            float interval = currentMovementState == MovementState.Running 
                ? runningFootstepInterval 
                : walkingFootstepInterval;
            
            footstepsAudioEmitter.Play();
            
            yield return new WaitForSeconds(interval);
        }
    }
    #endregion
    
    #region Public Control Methods
    public void SetMovementActive(bool isActive)
    {
        // Shares the flag with the pause handler, so the next non-Paused game state re-enables
        // movement.
        isMovementBlocked = !isActive;
    }
    #endregion
}
