/*
 * Moves a top-down player and manages its masks. Move stores a velocity that FixedUpdate writes to
 * the Rigidbody2D, and also updates the animator, the sprite facing and the use-hitbox pivot.
 * Masks are picked by cycling through MaskList, and each is checked against the InventoryManager
 * runtime inventory. CheckMask turns the picked mask into UsingMask and PlayerData.ActiveMask.
 * While a mask is in use, Update drains PlayerData.Essence and publishes the remaining fraction
 * through static events. Jumps and water entry move the transform with PrimeTween tweens instead
 * of physics.
 */
using UnityEngine;
using PrimeTween;
using NaughtyAttributes;
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.Rendering.Universal;

[RequireComponent(typeof(Rigidbody2D))]
public class TopDownPlayer : MonoBehaviour
{
    [Header("Movement")]
    public float MoveSpeed = 5f;
    /// <summary>
    /// Holds the last non-trivial horizontal input, so the sprite keeps its facing during purely
    /// vertical movement; it starts at -1, which leaves flipX false.
    /// </summary>
    private float lastMoveX = -1f;
    private Vector2 velocity = new Vector2();
    /// <summary>
    /// Normalized direction of the last input above 0.1 magnitude, starting as up; the obstacle
    /// ray, the jump target, water entry and the idle animator facing all read it.
    /// </summary>
    private Vector2 lastMoveDirection = Vector2.up;

    [Header("Jump Settings")]
    public float jumpDistance = 2f;
    public float jumpHeight = 1f;
    public float jumpDuration = 0.5f;
    public float jumpCooldown = 1.25f;
    public float jumpScaleFactor = 1.2f;
    private bool isJumping = false;
    private bool isObstacleAhead = false;
    /// <summary>
    /// Starts far in the past so the first Jump always passes the cooldown check.
    /// </summary>
    private float lastJumpTime = -999f;

    [Header("Obstacle Detection")]
    public LayerMask obstacleLayer;
    public float raycastDistance = 1f;
    public bool debugDrawRay = true;

    [Header("Mask & Essence")]
    public PlayerData PlayerData;
    [ReadOnly] public float CurrentEssence;
    [ReadOnly] public bool UsingMask;
    /// <summary>
    /// The order sets how NextMask and PreviousMask cycle, and Start indexes this list with the
    /// integer value of PlayerData.ActiveMask, so positions must line up with that enum's values.
    /// </summary>
    public List<MaskType> MaskList = new List<MaskType>
    {
        MaskType.None,
        MaskType.WaterMask,
        MaskType.JumpMask,
        MaskType.DarkMask
    };

    [ReadOnly] public int CurrentMaskIndex;

    [Header("Water Mask Settings")]
    [ReadOnly] public bool IsInWater = false;
    [Layer] public int WaterLayer;
    public float EnterWaterDistance = 2f;

    [Header("Components")]
    [SerializeField] private SpriteRenderer spriteRenderer;
    public TopDownPlayerUseHitbox Hitbox;
    public Transform HitboxPivot;
    public Light2D Light;
    public PlayerMask PlayerMask;
    private Rigidbody2D rb;
    private Animator Anim;
    private InventoryManager inventoryManager;

    //Events
    public static Action<MaskType> OnMaskChanged = null!;
    /// <summary>
    /// Static, so every player instance shares one subscriber list; the value passed is Essence
    /// divided by MaxEssence.
    /// </summary>
    public static Action<float> OnEssenceUpdated = null!;
    public UnityEvent<MaskType> OnEssenceDepleted;

    void Awake()
    {
        rb = GetComponent<Rigidbody2D>();
        Anim = spriteRenderer.GetComponent<Animator>();
        CurrentEssence = PlayerData.Essence;
    }

    void Start()
    {
        inventoryManager = InventoryManager.instance;
        // Casts the saved enum straight to a list index; CheckMask then falls back to None if the
        // inventory doesn't hold that mask.
        CurrentMaskIndex = (int)PlayerData.ActiveMask;
        CheckMask();
        OnMaskChanged?.Invoke(PlayerData.ActiveMask);
        CurrentEssence = PlayerData.Essence;
        OnEssenceUpdated?.Invoke(CurrentEssence / PlayerData.MaxEssence);
    }

    void Update()
    {
        // Essence drains one unit per second while a mask is in use; for example, 30 of 60
        // publishes 0.5 and runs out after 30 more seconds.
        if (UsingMask)
        {
            PlayerData.Essence -= Time.deltaTime;
            CurrentEssence = PlayerData.Essence;
            OnEssenceUpdated?.Invoke(CurrentEssence / PlayerData.MaxEssence);
            // Clearing UsingMask here makes OnEssenceDepleted fire once, and draining stops until
            // CheckMask sets UsingMask again.
            if (CurrentEssence <= 0)
            {
                UsingMask = false;
                OnEssenceDepleted?.Invoke(MaskList[CurrentMaskIndex]);
            }
        }
    }

    /// <summary>
    /// Called by TopDownPlayerInput with the move input vector; it only stores velocity, and
    /// FixedUpdate applies it on the next physics step.
    /// </summary>
    public void Move(Vector2 direction)
    {
        //--- Actualizar lastMoveDirection basado en la entrada del jugador ---
        if (direction.magnitude > 0.1f)
        {
            lastMoveDirection = direction.normalized;
        }

        //--- Animaciones ---
        if (Anim != null)
        {
            Anim.SetFloat("MoveX", direction.x);
            Anim.SetFloat("MoveY", direction.y);
            Anim.SetFloat("MoveMagnitude", direction.magnitude);
            Anim.SetFloat("LastMoveX", lastMoveDirection.x);
            Anim.SetFloat("LastMoveY", lastMoveDirection.y);

            // Swim parameters are written only while in water, so outside water they keep their
            // last values.
            if (IsInWater)
            {
                Anim.SetFloat("SwimMoveX", direction.x);
                Anim.SetFloat("SwimMoveY", direction.y);
            }
        }

        //--- Detección de obstáculo delante ---
        isObstacleAhead = CheckObstacleAhead(lastMoveDirection);

        //--- Movimiento (solo si NO estamos saltando) ---
        if (!isJumping)
        {
            // FixedUpdate applies it as a velocity, so MoveSpeed is in units per second.
            velocity = MoveSpeed * direction.normalized;
        }

        //--- Control del flipX ---
        float directionX = Mathf.Abs(direction.x);
        if (directionX > 0.01f)
        {
            lastMoveX = direction.x;
        }

        if (spriteRenderer != null)
        {
            // Moving right sets flipX and moving left clears it; the 0.01 band keeps tiny stick
            // values from changing the facing.
            if (lastMoveX > 0.01f)
            {
                spriteRenderer.flipX = true;
            }
            else if (lastMoveX < -0.01f)
            {
                spriteRenderer.flipX = false;
            }
        }

        // Shifts the mask sprite 0.1 units sideways per unit of horizontal input, and passes false
        // to SetSpriteOrder only when moving up with almost no horizontal input.
        PlayerMask.transform.localPosition = new Vector3(direction.x * 0.1f, PlayerMask.transform.localPosition.y, PlayerMask.transform.localPosition.z);
        PlayerMask.SetSpriteOrder(direction.y <= 0 || directionX > 0.01f);

        //--- Control de hitbox ---
        if (direction == Vector2.zero) { return; }
        // Atan2 measures from +x, so subtracting 90 makes up (0,1) give 0 degrees and right (1,0)
        // give -90; the zero-input return just above keeps the last facing when input stops.
        float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg - 90;
        HitboxPivot.rotation = Quaternion.Euler(0, 0, angle);
    }

    public void Interact()
    {
        // Both targets are checked on their own, so one press can trigger an interactable and a
        // pickup together.
        if (Hitbox.interactableObject)
        {
            Hitbox.interactableObject.Action();
        }
        if (Hitbox.pickup)
        {
            Hitbox.pickup.OnPickup();
        }
    }

    private void FixedUpdate()
    {
        // Velocity is assigned every physics step, so any change from other sources is replaced
        // each step; Jump zeroes it and disables simulation while the tween moves the transform.
        rb.linearVelocity = velocity;
    }

    //-------------------------------------
    // Chequear si hay un obstáculo delante
    //-------------------------------------
    private bool CheckObstacleAhead(Vector2 direction)
    {
        if (direction.magnitude < 0.1f)
            return false;

        Vector2 origin = rb.position;
        // Casts from the Rigidbody2D position along the facing and hits only obstacleLayer
        // colliders within raycastDistance; the result gates Jump.
        RaycastHit2D hit = Physics2D.Raycast(origin, direction, raycastDistance, obstacleLayer);
        if (debugDrawRay)
        {
            Color c = (hit.collider != null) ? Color.red : Color.green;
            Debug.DrawRay(origin, direction * raycastDistance, c);
            if (hit.collider != null)
            {
                Debug.Log($"Obstáculo detectado: {hit.collider.name} a distancia {hit.distance}");
            }
        }

        return (hit.collider != null);
    }

    //-------------------------------------
    // Método Jump
    //-------------------------------------
    public void Jump()
    {
        // A jump needs an obstacle ahead, as found by the last Move, and the cooldown counts from
        // the last jump start; a jump at 10 s with a cooldown of 1.25 allows the next one at 11.25
        // s.
        if (isJumping || !isObstacleAhead || Time.time < (lastJumpTime + jumpCooldown))
            return;

        lastJumpTime = Time.time;
        Vector3 startPos = transform.position;
        Vector3 targetPos = startPos + (Vector3)(lastMoveDirection * jumpDistance);

        isJumping = true;
        velocity = Vector2.zero;
        // Turning off simulation keeps physics and collisions from fighting the tweened transform;
        // the position tween's OnComplete turns it back on.
        rb.simulated = false;

        if (isJumping)
        {
            Anim.SetTrigger("Jump");
        }

        // Captured before tweening so the second scale tween returns to this size after growing to
        // originalScale * jumpScaleFactor over the first half of jumpDuration.
        Vector3 originalScale = transform.localScale;

        // Tween de scale (mitad de la duración para crecer y mitad para restaurar)
        Tween.Scale(transform, originalScale * jumpScaleFactor,
            duration: jumpDuration / 2,
            ease: Ease.OutQuad)
            .OnComplete(() =>
            {
                Tween.Scale(transform, originalScale, duration: jumpDuration / 2, ease: Ease.InQuad);
            });

        Tween.Custom(0f, 1f, duration: jumpDuration, ease: Ease.Linear, onValueChange: t =>
        {
            Vector3 basePos = Vector3.Lerp(startPos, targetPos, t);
            // The term 4t(1-t) is 0 at both ends and 1 at t=0.5, so the peak lift equals
            // jumpHeight; with jumpHeight 1, t=0.25 gives a lift of 0.75.
            float heightOffset = jumpHeight * 4f * t * (1f - t);
            transform.position = new Vector3(basePos.x, basePos.y + heightOffset, basePos.z);
        }).OnComplete(() =>
        {
            isJumping = false;
            rb.simulated = true;
            transform.position = targetPos; // Aseguramos posición final
        });
    }

    #region Save Data
    public void SavePlayerData()
    {
        PlayerData.Essence = CurrentEssence;
        // HasMask reports -1 for None, so the >= 0 check sends None to ClearMask; for any other
        // mask, the inventory entry at that index is saved.
        if (HasMask(MaskList[CurrentMaskIndex], out int maskIndex) && maskIndex >= 0)
        {
            PickupData data = inventoryManager.inventoryruntime.currentObjects[maskIndex];
            PlayerData.SetMask(data);
        }
        else
        {
            PlayerData.ClearMask();
        }
    }
    #endregion

    #region Masks
    public void UseMask()
    {
        // Only JumpMask has an action here, and Jump still needs an obstacle ahead and an expired
        // cooldown.
        MaskType maskType = MaskList[CurrentMaskIndex];
        switch (maskType)
        {
            case MaskType.None:
                //No mask action needed.
                return;
            case MaskType.WaterMask:
                return;
            case MaskType.JumpMask:
                Jump();
                return;
            case MaskType.DarkMask:
                return;
            default:
                break;
        }
    }

    public void StopUsingMasks()
    {
        // Relies on None being at index 0 of MaskList, as in the default list.
        CurrentMaskIndex = 0; //Set to None mask
        UsingMask = false;
        OnMaskChanged?.Invoke(MaskList[CurrentMaskIndex]);
    }

    public void NextMask()
    {
        // Switching masks is blocked while IsInWater, which turns true only once EnterWater's
        // tween finishes.
        if (IsInWater)
        {
            Debug.Log("Cannot change mask while in water.");
            return;
        }

        int startIndex = CurrentMaskIndex;

        // Tries each following slot with wraparound and ends back at the start; with 4 masks and a
        // start of 1 it checks 2, 3, 0, 1. HasMask treats None as owned, so a None entry always
        // ends the search.
        for (int i = 1; i <= MaskList.Count; i++)
        {
            int nextIndex = (startIndex + i) % MaskList.Count;

            if (HasMask(MaskList[nextIndex], out int maskIndex))
            {
                CurrentMaskIndex = nextIndex;
                CheckMask();
                OnMaskChanged?.Invoke(MaskList[CurrentMaskIndex]);
                return;
            }
        }

        // If no masks can be found, set it to None
        int noneIndex = MaskList.IndexOf(MaskType.None);
        // Reached only if no entry is owned, which requires MaskList to lack None; index 0 is then
        // the fallback.
        CurrentMaskIndex = (noneIndex >= 0) ? noneIndex : 0;
        CheckMask();
        OnMaskChanged?.Invoke(MaskList[CurrentMaskIndex]);
    }

    public void PreviousMask()
    {
        if (IsInWater)
        {
            Debug.Log("Cannot change mask while in water.");
            return;
        }
        int startIndex = CurrentMaskIndex;

        for (int i = 1; i <= MaskList.Count; i++)
        {
            // Adding Count before the modulo keeps the index non-negative; from a start of 0 with
            // 4 masks it checks 3, 2, 1, 0.
            int nextIndex = (startIndex - i + MaskList.Count) % MaskList.Count;

            if (HasMask(MaskList[nextIndex], out int maskIndex))
            {
                CurrentMaskIndex = nextIndex;
                CheckMask();
                OnMaskChanged?.Invoke(MaskList[CurrentMaskIndex]);
                return;
            }
        }

        // If no masks can be found, set it to None
        int noneIndex = MaskList.IndexOf(MaskType.None);
        CurrentMaskIndex = (noneIndex >= 0) ? noneIndex : 0;
        CheckMask();
        OnMaskChanged?.Invoke(MaskList[CurrentMaskIndex]);
    }

    /// <summary>
    /// Turns the selected index into state: UsingMask and PlayerData.ActiveMask follow only an
    /// owned non-None mask, and an unowned selection is moved back to None with its own
    /// OnMaskChanged.
    /// </summary>
    public void CheckMask()
    {
        Debug.Log("Current Mask: " + MaskList[CurrentMaskIndex]);

        MaskType currentMaskType = MaskList[CurrentMaskIndex];
        if (currentMaskType != MaskType.None && HasMask(currentMaskType, out int maskIndex))
        {
            // Mask is unlocked and equipped
            UsingMask = true;
            PlayerData.ActiveMask = currentMaskType;
            Debug.Log("Mask Name: " + PlayerData.ActiveMask);
        }
        else
        {
            // Mask is not unlocked or it's None
            UsingMask = false;
            PlayerData.ActiveMask = MaskType.None;
            if (currentMaskType != MaskType.None)
            {
                // Just selected a mask that's not available; no mask available? Set to None
                int noneIndex = MaskList.IndexOf(MaskType.None);
                CurrentMaskIndex = (noneIndex >= 0) ? noneIndex : 0;
                OnMaskChanged?.Invoke(MaskList[CurrentMaskIndex]);
            }
        }
    }

    /// <summary>
    /// Toggles into or out of water, but only when the Water mask is both owned and currently
    /// selected.
    /// </summary>
    public void CheckWaterMask()
    {
        if (HasMask(MaskType.WaterMask, out int maskIndex))
        {
            // Check if we're currently using the Water Mask
            if (MaskList[CurrentMaskIndex] == MaskType.WaterMask)
            {
                if (!IsInWater)
                {
                    EnterWater();
                }
                else
                {
                    ExitWater();
                }
            }
            else
            {
                Debug.Log("Water Mask not equipped.");
            }
        }
        else
        {
            Debug.Log("Water Mask not unlocked.");
        }
    }

    public void EnterWater()
    {
        // Moves EnterWaterDistance along the last facing over half a second; IsInWater and the
        // Swimming animator flag change only when the tween completes.
        Vector3 targetPos = transform.position + (Vector3)(lastMoveDirection * EnterWaterDistance);

        Tween.Position(transform, targetPos, duration: 0.5f, ease: Ease.InOutQuad)
            .OnComplete(() =>
            {
                IsInWater = true;
                if (IsInWater)
                {
                    Anim.SetBool("Swimming", true);
                }


            });

        Debug.Log("Player has entered the water with Water Mask.");
    }

    public void ExitWater()
    {
        // Moves the same distance as EnterWater in the current facing, so leaving the water goes
        // wherever the player last faced.
        Vector3 targetPos = transform.position + (Vector3)(lastMoveDirection * EnterWaterDistance);
        Tween.Position(transform, targetPos, duration: 0.5f, ease: Ease.InOutQuad)
            .OnComplete(() =>
            {
                IsInWater = false;
                if (!IsInWater)
                {
                    Anim.SetBool("Swimming", false);
                }

            });

        Debug.Log("Player has exited the water.");
    }

    /// <summary>
    /// Checks if the player has a specific mask and returns its index in the runtime inventory's currentObjects list.
    /// The None mask is always considered available.
    /// </summary>
    /// <param name="maskType">The type of mask to check.</param>
    /// <param name="maskIndex">The index of the mask in the inventory's currentObjects list if found; otherwise, -1.</param>
    /// <returns>True if the mask is None or is found in the inventory; otherwise, false.</returns>
    private bool HasMask(MaskType maskType, out int maskIndex)
    {
        // Set first, so every false return and the None case report -1.
        maskIndex = -1;

        // None is always available
        if (maskType == MaskType.None)
            return true;

        // The inventory is read on each call, so masks added to or removed from it count at once.
        Inventory inventory = inventoryManager.inventoryruntime;

        if (inventory == null || inventory.currentObjects == null)
            return false;

        // Buscar la máscara en el inventario 
        foreach (var mask in inventory.currentObjects)
        {
            if (mask == null)
                continue;

            if (mask.IsMask && mask.MaskType == maskType)
            {
                // IndexOf gives the first position holding this entry, and SavePlayerData uses it
                // to read the PickupData back.
                maskIndex = inventory.currentObjects.IndexOf(mask);
                return true; // La máscara existe y está desbloqueada
            }
        }

        return false; // No se encontró en la lista o no está desbloqueada
    }

    #endregion

    #region Lights
    /// <summary>
    /// NaughtyAttributes shows these methods as inspector buttons; both do nothing when no Light2D
    /// is assigned.
    /// </summary>
    [Button("Turn On Light")]
    public void TurnOnLight()
    {
        if (Light != null)
        {
            Debug.Log("Turning on player light.");
            Light.enabled = true;
        }
    }

    [Button("Turn Off Light")]
    public void TurnOffLight()
    {
        if (Light != null)
        {
            Light.enabled = false;
        }
    }
    #endregion
}
