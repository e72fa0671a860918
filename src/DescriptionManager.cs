/*
 * Drives one TextMeshPro line from the events raised by the assigned PlayerInteraction. It shows
 * an interaction prompt when an object comes into range, the IDescription text of an item on
 * pickup or lens unequip, and a timed notice when equipping another lens is blocked. Handlers
 * subscribe in OnEnable and unsubscribe in OnDisable. Every hide goes through HideDescription,
 * which keeps the text while the player holds an item, so out-of-range and equip events do not
 * erase a carried item's description.
 */
using UnityEngine;
using TMPro;

public class DescriptionManager : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI descriptionTMP;
    [SerializeField] private PlayerInteraction playerInteraction;
    /// <summary>
    /// Seconds the blocked-equip notice stays before the coroutine rewrites the text.
    /// </summary>
    [SerializeField] private float temporaryMessageDuration = 3f;
    
    /// <summary>
    /// Set by every ShowDescription call, even with empty text, and cleared only when
    /// HideDescription actually clears.
    /// </summary>
    public bool isShowing;
    private Coroutine temporaryMessageCoroutine;
    private string previousDescription;

    void Awake()
    {
        // HideDescription reads playerInteraction.CurrentItem, so the reference must already be
        // assigned at Awake.
        HideDescription();
    }

    void OnEnable()
    {
        playerInteraction.OnObjectInRange += HandleObjectInRange;
        playerInteraction.OnObjectOutOfRange += HandleObjectOutOfRange;
        playerInteraction.OnItemPickedUp += HandleObjectPickedUp;
        playerInteraction.OnItemDropped += HandleObjectDropped;
        playerInteraction.OnLenseEquipped += HandleLenseEquipped;
        playerInteraction.OnLenseUnequipped += HandleLenseUnequipped;
        playerInteraction.OnLenseEquipBlocked += HandleLenseEquipBlocked;
    }

    void OnDisable()
    {
        playerInteraction.OnObjectInRange -= HandleObjectInRange;
        playerInteraction.OnObjectOutOfRange -= HandleObjectOutOfRange;
        playerInteraction.OnItemPickedUp -= HandleObjectPickedUp;
        playerInteraction.OnItemDropped -= HandleObjectDropped;
        playerInteraction.OnLenseEquipped -= HandleLenseEquipped;
        playerInteraction.OnLenseUnequipped -= HandleLenseUnequipped;
        playerInteraction.OnLenseEquipBlocked -= HandleLenseEquipBlocked;
    }

    void HandleLenseUnequipped(Transform transform)
    {
        // An unequipped lens without IDescription shows empty text but still sets isShowing to
        // true.
        string description = "";

        if (transform.TryGetComponent<IDescription>(out var iDescription))
            description = iDescription.ItemDescription;
        
        ShowDescription(description);
    }

    void HandleLenseEquipped(Transform transform)
    {
        // The equip coroutine nulls itemInHand before raising this event, so the hide is not
        // blocked by the held-item check.
        HideDescription();
    }
    
    void HandleLenseEquipBlocked()
    {
        ShowTemporaryMessage("[Deja de usar el 'lente' actual para equipar otro]");
    }
    
    void ShowTemporaryMessage(string message)
    {
        // Guardar la descripción actual antes de mostrar el mensaje temporal
        previousDescription = descriptionTMP.text;
        
        // Cancelar cualquier mensaje temporal anterior
        if (temporaryMessageCoroutine != null)
            StopCoroutine(temporaryMessageCoroutine);
        
        // Mostrar el mensaje temporal
        ShowDescription(message);
        
        // Iniciar corrutina para restaurar la descripción anterior
        temporaryMessageCoroutine = StartCoroutine(RestorePreviousDescriptionCoroutine());
    }
    
    System.Collections.IEnumerator RestorePreviousDescriptionCoroutine()
    {
        // After the wait, the text is rebuilt from whatever item is held at that moment, so a
        // pickup or drop during the wait is reflected.
        yield return new WaitForSeconds(temporaryMessageDuration);
        
        // Restaurar la descripción anterior si sigue siendo relevante
        if (playerInteraction.CurrentItem != null)
        {
            string description = "";
            if (playerInteraction.CurrentItem.TryGetComponent<IDescription>(out var iDescription))
                description = iDescription.ItemDescription;
            
            ShowDescription(description);
        }
        else
        {
            HideDescription();
        }
        
        // Clearing the handle means the next notice has no coroutine to stop.
        temporaryMessageCoroutine = null;
    }
    
    void HandleObjectDropped(Transform transform)
    {
        HideDescription();
    }
    
    void HandleObjectPickedUp(Transform transform)
    {
        string description = "";

        if (transform.TryGetComponent<IDescription>(out var iDescription))
            description = iDescription.ItemDescription;
        
        ShowDescription(description);
    }
    
    void HandleObjectOutOfRange(Transform transform)
    {
        HideDescription();
    }

    void HandleObjectInRange(Transform transform)
    {
        // The prompt appears only when the object's layer is in the camera's culling mask.
        if (!playerInteraction.IsObjectInteractable(transform.gameObject))
        {
            return;
        }

        ShowDescription("Presiona [E] para interactuar");
    }

    public void ShowDescription(string description)
    {
        descriptionTMP.text = description;
        isShowing = true;
    }

    public void HideDescription()
    {
        // Verificar si el jugador está sosteniendo algo
        if (playerInteraction.CurrentItem != null)
        {
            // No hacer nada si está cargando un item
            return;
        }

        // This line is reached only when nothing is held.
        descriptionTMP.text = null;
        isShowing = false;
    }
}
