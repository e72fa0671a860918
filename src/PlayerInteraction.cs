using UnityEngine;
using Unity.Cinemachine;
using MoreMountains.Feedbacks;
using TorriVel.Framework.Audio;

/// <summary>
/// Drives raycast look-detection, pick-up and drop of tagged objects, held-item following and
/// rotation, and mounting a lens on the camera. State rule: itemInHand and an equipped lens never
/// coexist, because equipping clears itemInHand and unequipping puts the lens back into it.
/// </summary>
public class PlayerInteraction : MonoBehaviour
{
    #region Variables

    [SerializeField] private bool debugMode = false;

    [Header("Raycast")]
    [SerializeField] private float rayDistance = 5f;
    [SerializeField] private KeyCode interactKey = KeyCode.E;
    /// <summary>
    /// A value of -1 sets every bit, so by default the ray can hit every layer.
    /// </summary>
    [SerializeField] private LayerMask interactionLayerMask = -1;

    [Header("References")]
    [SerializeField] private Camera cam;
    [SerializeField] private PlayerCamera playerCamera;
    [SerializeField] private PlayerMovement playerMovement;
    [SerializeField] private Transform hand;

    [Header("Item Inspection")]
    [SerializeField] private float rotationSpeed = 5f;
    [SerializeField] private KeyCode rotateKey = KeyCode.Mouse1;
    [SerializeField] private float dropForce = 2f;

    [Header("Carry Item")]
    [SerializeField] private float followLerpSpeed = 10f;
    [SerializeField] private float dropSafeDistance = 1f;
    [SerializeField] private float dropCollisionDelay = 0.5f;

    [Header("Lenses")]
    [SerializeField] private KeyCode lenseEquipKey = KeyCode.Q;
    [SerializeField] private KeyCode lenseUnequipKey = KeyCode.G;
    [SerializeField] private float lenseEquipDuration = 1f;
    [SerializeField] private float lenseUnequipDuration = 1f;
    [SerializeField] private MMF_Player lenseEquipFeedback;
    [SerializeField] private MMF_Player lenseUnequipFeedback;

    [Header("Audio")]
    [SerializeField] private ExtendedEventEmitter audioPickItem;


    // Eventos públicos
    public event System.Action<Transform> OnItemPickedUp;
    public event System.Action<Transform> OnItemDropped;
    public event System.Action<Transform> OnBlockUnlocked;
    public event System.Action<Transform> OnItemInteracted;
    public event System.Action<string> OnInteractionFailed;
    public event System.Action<Transform> OnLenseEquipped;
    public event System.Action<Transform> OnLenseUnequipped;
    public event System.Action<Transform> OnObjectInRange;
    public event System.Action<Transform> OnObjectOutOfRange;
    public event System.Action OnLenseEquipBlocked;
    
    // Propiedades públicas
    public bool IsCarryingItem => itemInHand != null;
    public Transform CurrentItem => itemInHand;
    /// <summary>
    /// HasLense can be true while IsLenseEquipped is false, because currentLenseItem is also set
    /// while the lens is only carried in the hand.
    /// </summary>
    public bool IsLenseEquipped => isUsingLense && currentLenseItem != null;
    public bool HasLense => currentLenseItem != null;
    
    // Estado de lentes
    private bool isUsingLense = false;
    
    // Estado interno
    private Transform itemInHand;
    private LenseItem currentLenseItem;
    private Coroutine lenseEquipCoroutine;
    private Coroutine lenseUnequipCoroutine;
    private Transform currentObjectInRange;

    #endregion

    #region Unity Lifecycle

    private void Awake()
    {
        InitializeCamera();
        ValidateReferences();
    }

    private void OnDrawGizmos()
    {
        if (cam == null) return;
        
        // Dibujar raycast principal
        Gizmos.color = IsCarryingItem ? Color.green : Color.yellow;
        Gizmos.DrawRay(cam.transform.position, cam.transform.forward * rayDistance);
    }

    /// <summary>
    /// Order matters: range detection runs before input so E acts on this frame's target, and
    /// CheckLenseRotation runs after the item follows the hand, so it sees the updated lens pose.
    /// </summary>
    private void Update()
    {
        CheckObjectInRange();
        HandleInteractionInput();
        HandleLenseUnequipInput();
        UpdateItemPositionAndRotation();
        CheckLenseRotation();
        RotateItem();
    }

    #endregion

    #region Initialization

    private void InitializeCamera()
    {
        // A camera assigned in the inspector takes priority over both lookups.
        if (cam != null) return;

        // Buscar Cinemachine Brain primero
        var brain = FindAnyObjectByType<CinemachineBrain>();
        if (brain != null)
        {
            cam = brain.GetComponent<Camera>();
        }

        // Fallback a main camera
        if (cam == null)
        {
            cam = Camera.main;
        }
    }

    private void ValidateReferences()
    {
        if (cam == null)
        {
            OnInteractionFailed?.Invoke("Cámara no encontrada");
            Debug.LogError("[Raycast] No se encontró cámara. El script no funcionará correctamente.");
        }

        if (hand == null)
        {
            OnInteractionFailed?.Invoke("Transform de mano no asignado");
            Debug.LogWarning("[Raycast] Transform de mano no asignado. Los items no seguirán al jugador.");
        }
    }

    #endregion

    #region Input Handling

    private void HandleInteractionInput()
    {
        if (!Input.GetKeyDown(interactKey)) return;

        if (IsCarryingItem)
        {
            DropItem();
        }
        else
        {
            // Si hay un objeto en rango, interactuar con él
            if (currentObjectInRange != null)
            {
                // The ray is cast again instead of reusing the earlier hit, because
                // ProcessHitObject needs the RaycastHit and its collider. The target argument is
                // not used.
                var hit = GetRaycastHit(currentObjectInRange);
                ProcessHitObject(hit);
            }
        }
    }

    private void HandleLenseUnequipInput()
    {
        if (!Input.GetKeyDown(lenseUnequipKey)) return;

        // Solo se puede desequipar con tecla G si el lente está equipado y NO hay otro item en la mano,
        // and not while the equip animation still runs.
        if (isUsingLense && currentLenseItem != null && itemInHand == null && lenseEquipCoroutine == null)
        {
            UnequipLense();
        }
    }
    
    // Función auxiliar para verificar si el objeto es visible con el lente actual
    private bool IsObjectVisibleWithCurrentLense(GameObject obj)
    {
        // Without a camera, everything counts as visible, so interaction is never blocked on this
        // check.
        if (cam == null) return true;
        
        int objectLayer = obj.layer;
        // Worked example: layer 9 gives mask 1 << 9 = 512, and the object is visible only if bit 9
        // is set in the camera's culling mask.
        int objectLayerMask = 1 << objectLayer;
        bool isVisibleToCamera = (cam.cullingMask & objectLayerMask) != 0;
        
        return isVisibleToCamera;
    }
    
    // Función para actualizar la colisión de TODOS los objetos en la escena
    private void UpdateObjectCollisions()
    {
        if (cam == null) return;

        // Buscar todos los controladores de visibilidad en la escena
        var allVisibilityControllers = FindObjectsByType<LenseVisibilityController>(FindObjectsSortMode.None);
        
        foreach (var controller in allVisibilityControllers)
        {
            // Collision follows camera visibility, so objects the current culling mask hides
            // cannot be touched or stood on.
            bool shouldHaveCollision = IsObjectVisibleWithCurrentLense(controller.gameObject);
            controller.SetCollisionEnabled(shouldHaveCollision);
        }
    }

    #endregion

    #region Raycast Detection

    private void CheckObjectInRange()
    {
        // Verificar si hay cámara disponible
        if (cam == null)
        {
            HandleObjectOutOfRange();
            return;
        }

        // Realizar raycast constantemente para detectar objetos cercanos
        RaycastHit hit;
        if (!Physics.Raycast(cam.transform.position, cam.transform.forward, out hit, rayDistance, interactionLayerMask))
        {
            HandleObjectOutOfRange();
            return;
        }

        // Si hay un nuevo objeto en rango
        if (currentObjectInRange != hit.transform)
        {
            // When the ray keeps hitting the same transform, no events fire again, so listeners
            // get one enter and one exit per target.
            HandleObjectOutOfRange();
            
            // Verificar si el objeto es interactuable
            if (hit.transform.CompareTag("Lense") || hit.transform.CompareTag("Key") || hit.transform.CompareTag("Item"))
            {
                HandleObjectInRange(hit.transform);
            }
        }
    }

    private RaycastHit GetRaycastHit(Transform target)
    {
        Physics.Raycast(cam.transform.position, cam.transform.forward, out RaycastHit hit, rayDistance, interactionLayerMask);
        return hit;
    }

    private void PerformRaycast()
    {
        if (cam == null)
        {
            OnInteractionFailed?.Invoke("Cámara no disponible");
            HandleObjectOutOfRange();
            return;
        }

        RaycastHit hit;
        bool didHit = Physics.Raycast(cam.transform.position, cam.transform.forward, out hit, rayDistance, interactionLayerMask);

        if (!didHit)
        {
            if (debugMode) Debug.Log("[Raycast] No se golpeó nada");
            HandleObjectOutOfRange();
            return;
        }

        // Manejar objeto en rango
        if (currentObjectInRange != hit.transform)
        {
            HandleObjectOutOfRange();
            HandleObjectInRange(hit.transform);
        }

        ProcessHitObject(hit);
    }

    private void HandleObjectInRange(Transform objectInRange)
    {
        currentObjectInRange = objectInRange;
        OnObjectInRange?.Invoke(objectInRange);
        
        if (debugMode) Debug.Log($"[Raycast] Objeto en rango: {objectInRange.name}");
    }

    private void HandleObjectOutOfRange()
    {
        if (currentObjectInRange != null)
        {
            Transform objectOutOfRange = currentObjectInRange;
            currentObjectInRange = null;
            OnObjectOutOfRange?.Invoke(objectOutOfRange);
            
            if (debugMode) Debug.Log($"[Raycast] Objeto fuera de rango: {objectOutOfRange.name}");
        }
    }

    private void ProcessHitObject(RaycastHit hit)
    {
        // The tag is read from the collider's object but the actions use hit.transform, the
        // rigidbody root. Both must carry the same tag for pick-up to target the right object.
        GameObject hitObject = hit.collider.gameObject;

        // Verificar si el objeto es visible con el lente actual
        if (!IsObjectVisibleWithCurrentLense(hitObject))
        {
            OnInteractionFailed?.Invoke("No puedes interactuar con objetos ocultos");
            if (debugMode) Debug.Log($"[Raycast] Objeto no visible con lente actual: {hitObject.name}");
            return;
        }

        if (hitObject.CompareTag("Lense"))
        {
            PickUpLense(hit.transform);
        }
        else if (hitObject.CompareTag("Key"))
        {
            PickUpItem(hit.transform);
            // Pick-up comes first, so the key is carried even if unlocking then fails on a missing
            // KeyItem or blockManager.
            UnlockBlock(hit.transform);
        }
        else if (hitObject.CompareTag("Item"))
        {
            PickUpItem(hit.transform);
            InteractWithItem(hit.transform);
        }
        else
        {
            OnInteractionFailed?.Invoke($"Tag desconocido: {hitObject.tag}");
        }

        // Desactivar física del item recogido
        if (IsCarryingItem)
        {
            SetItemPhysics(itemInHand, false);
        }
    }

    #endregion

    #region Item Management

    private void PickUpItem(Transform itemTransform)
    {
        if (IsCarryingItem)
        {
            OnInteractionFailed?.Invoke("Ya estás cargando un item");
            return;
        }

        // si es un FinalKey, marcarla como recogida al inicio
        var finalKey = itemTransform.GetComponent<FinalKey>();
        if (finalKey != null)
        {
            finalKey.CollectKey();
        }

        itemInHand = itemTransform;
        SetItemPhysics(itemInHand, false);
        
        OnItemPickedUp?.Invoke(itemTransform);
        audioPickItem?.Play();
        
        if (debugMode) Debug.Log($"[Raycast] Item recogido: {itemTransform.name}");
    }

    private void PickUpLense(Transform lenseTransform)
    {
        if (IsCarryingItem)
        {
            OnInteractionFailed?.Invoke("Ya estás cargando un item");
            return;
        }

        var lenseItem = lenseTransform.GetComponent<LenseItem>();
        if (lenseItem == null)
        {
            OnInteractionFailed?.Invoke("LenseItem component no encontrado");
            return;
        }

        // Solo asignar el lente si no hay uno ya equipado
        itemInHand = lenseTransform;
        if (!isUsingLense || currentLenseItem == null)
        {
            currentLenseItem = lenseItem;
        }
        
        SetItemPhysics(itemInHand, false);
        audioPickItem?.Play();
        
        OnItemPickedUp?.Invoke(lenseTransform);
        if (debugMode) Debug.Log($"[Raycast] Lense recogido: {lenseTransform.name}");
    }

    private void DropItem()
    {
        if (!IsCarryingItem)
        {
            OnInteractionFailed?.Invoke("No hay item para soltar");
            return;
        }

        Transform itemTransform = itemInHand;
        // Captured before itemInHand is cleared. While a lens is equipped, this is the equipped
        // lens, not the dropped object, so it is neither turned off nor forgotten.
        LenseItem lenseItem = currentLenseItem;
        // Computed before the item is released, while the hand and camera still give the carry
        // pose.
        Vector3 safeDropPosition = CalculateSafeDropPosition(itemTransform);
        
        itemInHand = null;
        
        // Solo resetear currentLenseItem si no hay lente equipado
        if (!isUsingLense)
        {
            currentLenseItem = null;
        }
        
        // Apagar el lente si aplica (y no está equipado)
        if (lenseItem != null && !isUsingLense)
        {
            lenseItem.LenseOff();
        }

        itemTransform.position = safeDropPosition;
        SetItemPhysics(itemTransform, true);

        // Ignorar colisión temporalmente con el jugador
        StartCoroutine(IgnorePlayerCollisionTemporarily(itemTransform));
        
        // Aplicar fuerza
        var rb = itemTransform.GetComponent<Rigidbody>();
        // VelocityChange ignores mass, so every item leaves at dropForce m/s along the view
        // direction.
        rb?.AddForce(cam.transform.forward * dropForce, ForceMode.VelocityChange);
        
        OnItemDropped?.Invoke(itemTransform);
        // Rotations made with the rotate key persist on the hand, so they are cleared for the next
        // item. Camera look, paused while the key turned the item, comes back with the empty hand.
        hand.localRotation = Quaternion.identity;
        playerCamera.SetCameraEnabled(true);

        if (debugMode) Debug.Log($"[Raycast] Item soltado: {itemTransform.name}");
    }

    private Vector3 CalculateSafeDropPosition(Transform item)
    {
        // If a wall lies between the camera and the hand, the item would be placed inside or
        // behind it. The hit point is pulled back 0.2 units toward the camera instead.
        Vector3 directionAlongRay = (hand.position - cam.transform.position).normalized;
        float distanceFromCameraToHand = Vector3.Distance(cam.transform.position, hand.position);

        if (Physics.Raycast(cam.transform.position, directionAlongRay, 
                           out RaycastHit hitAlongRay, distanceFromCameraToHand))
        {
            return hitAlongRay.point - (directionAlongRay * 0.2f);
        }

        // Fallback when the path to the hand is clear. Example: with dropSafeDistance 1, the point
        // is 1 unit ahead of the camera, or 0.2 before whatever the forward ray hits.
        Vector3 safeDropPosition = cam.transform.position + 
                                  (cam.transform.forward * dropSafeDistance);

        if (Physics.Raycast(cam.transform.position, cam.transform.forward, out RaycastHit hit, dropSafeDistance))
        {
            safeDropPosition = hit.point - (cam.transform.forward * 0.2f);
        }

        return safeDropPosition;
    }

    private System.Collections.IEnumerator IgnorePlayerCollisionTemporarily(Transform item)
    {
        Collider itemCollider = item.GetComponent<Collider>();
        Collider playerCollider = GetComponent<Collider>();

        if (itemCollider != null && playerCollider != null)
        {
            Physics.IgnoreCollision(itemCollider, playerCollider, true);
            yield return new WaitForSeconds(dropCollisionDelay);
            Physics.IgnoreCollision(itemCollider, playerCollider, false);
        }
    }

    private void SetItemPhysics(Transform item, bool enablePhysics)
    {
        // While held, the collider is off and the body kinematic, so the hand lerp is not fought
        // by physics and the held item is not hit by its own raycasts.
        if (item == null) return;

        var collider = item.GetComponent<Collider>();
        var rb = item.GetComponent<Rigidbody>();

        if (collider != null)
            collider.enabled = enablePhysics;
        
        if (rb != null)
            rb.isKinematic = !enablePhysics;
    }

    #endregion

    #region Item Interaction

    private void UnlockBlock(Transform keyTransform)
    {
        var keyItem = keyTransform.GetComponent<KeyItem>();
        if (keyItem == null)
        {
            OnInteractionFailed?.Invoke("KeyItem component no encontrado");
            return;
        }

        if (keyItem.blockManager == null)
        {
            OnInteractionFailed?.Invoke("BlockManager no asignado en KeyItem");
            return;
        }

        keyItem.blockManager.ShowNextZone();
        OnBlockUnlocked?.Invoke(keyTransform);
        
        if (debugMode) Debug.Log($"[Raycast] Bloque desbloqueado: {keyTransform.name}");
    }

    private void InteractWithItem(Transform itemTransform)
    {
        var itemComponent = itemTransform.GetComponent<Item>();
        if (itemComponent == null)
        {
            OnInteractionFailed?.Invoke("Item component no encontrado");
            return;
        }

        itemComponent.Interaction();
        OnItemInteracted?.Invoke(itemTransform);
        
        if (debugMode) Debug.Log($"[Raycast] Item interactuado: {itemTransform.name}");
    }

    #endregion

    #region Visual Updates

    /// <summary>
    /// The offset keeps the collider's bounds centre on the hand instead of the pivot. Example: a
    /// pivot 0.3 below the centre puts the pivot 0.3 below the hand. A disabled collider has empty
    /// bounds at the origin, so then the pivot itself goes to the hand.
    /// </summary>
    private void UpdateItemPositionAndRotation()
    {
        if (!IsCarryingItem || hand == null) return;

        // Calcular offset considerando el collider
        Vector3 targetPosition = hand.position;
        var itemCollider = itemInHand.GetComponent<Collider>();
        if (itemCollider != null && itemCollider.enabled)
        {
            Vector3 itemBoundsCenter = itemCollider.bounds.center;
            Vector3 offset = itemBoundsCenter - itemInHand.position;
            targetPosition = hand.position - offset;
        }

        // Aplicar posición y rotación
        itemInHand.position = Vector3.Lerp(
            itemInHand.position, 
            targetPosition, 
            Mathf.Clamp01(followLerpSpeed * Time.deltaTime)
        );
        
        itemInHand.rotation = Quaternion.Slerp(
            itemInHand.rotation, 
            hand.rotation, 
            Mathf.Clamp01(followLerpSpeed * Time.deltaTime)
        );
    }

    private void RotateItem()
    {
        if (itemInHand == null) return;

        // Siempre permitir rotación del item con la tecla, sin importar el estado del lente
        if (Input.GetKey(rotateKey))
        {
            // Camera look is paused while rotating, so the same mouse axes only turn the item. It
            // is re-enabled every frame the key is up while an item is held, and on a drop.
            playerCamera.SetCameraEnabled(false);
            
            float mouseX = Input.GetAxis("Mouse X");
            float mouseY = Input.GetAxis("Mouse Y");
            
            // The hand is rotated, not the item, because the item slerps to hand.rotation each
            // frame.
            hand.Rotate(cam.transform.up, mouseX * rotationSpeed, Space.World);
            hand.Rotate(cam.transform.right, -mouseY * rotationSpeed, Space.World);
        }
        else
        {
            playerCamera.SetCameraEnabled(true);
        }
    }

    #endregion

    #region Lense Management

    private void CheckLenseRotation()
    {
        if (currentLenseItem == null) return;
        
        // Runs whenever a lens is known, whether held or equipped. Equipping depends on the view
        // matching the lens's own alignment point, not on a key press.
        bool isLookingThroughLense = currentLenseItem.IsRotationSimilarToLensePoint(cam.transform);
        
        if (isLookingThroughLense)
        {
            // Verificar si ya hay un lente equipado y si el lente actual es diferente
            if (isUsingLense)
            {
                // Si el lente actual es diferente al que ya está equipado, no permitir equipar
                if (itemInHand?.GetComponent<LenseItem>() != null && currentLenseItem != itemInHand.GetComponent<LenseItem>())
                {
                    OnLenseEquipBlocked?.Invoke();
                    if (debugMode) Debug.Log($"[Raycast] Intento de equipar lense con otro ya equipado");
                    return;
                }
            }
            
            // Si ya se está usando el lente, no equiparlo de nuevo
            if (isUsingLense) return;
            
            // Restarting avoids two coroutines animating the same lens.
            if (lenseEquipCoroutine != null)
                StopCoroutine(lenseEquipCoroutine);
            
            lenseEquipCoroutine = StartCoroutine(EquipLenseCoroutine());

            // Reproduce el feedback
            lenseEquipFeedback?.PlayFeedbacks();
        }
        else
        {
            // Solo apagar el lente si NO está siendo usado como visor
            if (!isUsingLense)
            {
                currentLenseItem.LenseOff();
            }
        }
    }

    private System.Collections.IEnumerator EquipLenseCoroutine()
    {
        if (currentLenseItem == null) yield break;

        // Marcar como siendo usado
        isUsingLense = true;
        // The lens leaves the hand here, so UpdateItemPositionAndRotation stops pulling it back
        // during the animation.
        itemInHand = null;

        // Desactivar movimiento y cámara durante la transición
        playerMovement.SetMovementActive(false);
        playerCamera.SetCameraEnabled(false);

        // Guardar posición y rotación iniciales del lense
        Vector3 startPosition = currentLenseItem.transform.position;
        Quaternion startRotation = currentLenseItem.transform.rotation;

        // Obtener posición y rotación objetivo de la cámara principal
        Vector3 targetPosition = cam.transform.position;
        Quaternion targetRotation = cam.transform.rotation;

        // Animar el movimiento del lense hacia la posición de la cámara principal
        float elapsedTime = 0f;

        while (elapsedTime < lenseEquipDuration)
        {
            elapsedTime += Time.deltaTime;
            // Example: with a 1 s duration and 0.25 s elapsed, t = 0.25 and SmoothStep gives about
            // 0.16, an ease-in/ease-out curve.
            float t = elapsedTime / lenseEquipDuration;
            float smoothT = Mathf.SmoothStep(0f, 1f, t);

            currentLenseItem.transform.position = Vector3.Lerp(startPosition, targetPosition, smoothT);
            currentLenseItem.transform.rotation = Quaternion.Slerp(startRotation, targetRotation, smoothT);

            yield return null;
        }

        // Asegurar posición y rotación exactas al final
        currentLenseItem.transform.position = targetPosition;
        currentLenseItem.transform.rotation = targetRotation;

        // Equipar el lense a la cámara principal
        currentLenseItem.LenseOn();

        // Actualizar colisiones de TODOS los objetos basado en el nuevo estado del lente
        UpdateObjectCollisions();

        // Cambiar el parent a la cámara principal para que siga la rotación
        currentLenseItem.transform.SetParent(cam.transform);

        // Reactivar movimiento y cámara del personaje
        playerMovement.SetMovementActive(true);
        playerCamera.SetCameraEnabled(true);

        // Resetear la rotación de la mano a identity
        hand.localRotation = Quaternion.identity;

        OnLenseEquipped?.Invoke(currentLenseItem.transform);
        if (debugMode) Debug.Log($"[Raycast] Lense equipado: {currentLenseItem.name}");

        lenseEquipCoroutine = null;
    }

    private void UnequipLense()
    {
        if (currentLenseItem == null || !isUsingLense) return;

        if (lenseUnequipCoroutine != null)
            StopCoroutine(lenseUnequipCoroutine);
        lenseUnequipCoroutine = StartCoroutine(UnequipLenseCoroutine());
        
        // Reproduce el feedback
        lenseUnequipFeedback?.PlayFeedbacks();
    }

    private System.Collections.IEnumerator UnequipLenseCoroutine()
    {
        if (currentLenseItem == null) yield break;

        // Desactivar pass-through de la lente
        currentLenseItem.LenseOff();
        
        // Actualizar colisiones de TODOS los objetos basado en el nuevo estado del lente
        UpdateObjectCollisions();

        // Guardar la referencia al lente y su transform ANTES de cambiar el parent
        LenseItem lenseToUnequip = currentLenseItem;
        Transform lenseTransform = lenseToUnequip.transform;

        // Desvincular temporalmente del padre
        lenseTransform.SetParent(null);

        // Desactivar movimiento y cámara durante la transición
        playerMovement.SetMovementActive(false);
        playerCamera.SetCameraEnabled(false);

        // Guardar posición y rotación iniciales del lense
        Vector3 startPosition = lenseTransform.position;
        Quaternion startRotation = lenseTransform.rotation;

        // Animar el movimiento del lense hacia la posición de la mano
        float elapsedTime = 0f;

        while (elapsedTime < lenseUnequipDuration)
        {
            elapsedTime += Time.deltaTime;
            float t = elapsedTime / lenseUnequipDuration;
            float smoothT = Mathf.SmoothStep(0f, 1f, t);

            // Read each frame, since the hand may move while the lens flies toward it.
            Vector3 targetPosition = hand.position;
            Quaternion targetRotation = hand.rotation;

            lenseTransform.position = Vector3.Lerp(startPosition, targetPosition, smoothT);
            lenseTransform.rotation = Quaternion.Slerp(startRotation, targetRotation, smoothT);

            yield return null;
        }

        // El lente se ha movido a la posición de la mano
        itemInHand = lenseTransform;

        // Actualizar estado
        isUsingLense = false;

        // Reactivar movimiento y cámara del jugador
        playerMovement.SetMovementActive(true);
        playerCamera.SetCameraEnabled(true);

        OnLenseUnequipped?.Invoke(lenseTransform);
        if (debugMode) Debug.Log($"[Raycast] Lense desequipado: {lenseTransform.name}");

        lenseUnequipCoroutine = null;
    }

    /// <summary>
    /// Desequipar forzadamente el lente actual
    /// </summary>
    public void ForceUnequipLense()
    {
        if (isUsingLense && currentLenseItem != null)
        {
            UnequipLense();
        }
    }

    /// <summary>
    /// Forzar el soltado de cualquier item que el jugador esté cargando
    /// </summary>
    public void ForceDropItem()
    {
        if (IsCarryingItem)
        {
            DropItem();
        }
    }

    /// <summary>
    /// Wrapper público para actualizar colisiones de todos los objetos
    /// </summary>
    public void UpdateObjectCollisionsPublic()
    {
        UpdateObjectCollisions();
    }

    /// <summary>
    /// Verifica si un objeto es interactuable con el lente actual
    /// </summary>
    public bool IsObjectInteractable(GameObject obj)
    {
        return IsObjectVisibleWithCurrentLense(obj);
    }

    #endregion
}
