using UnityEngine;
using UnityEngine.Events;

namespace TorriVel.Framework
{
    /// <summary>
    /// Script que invoca los UnityEvent asociados a los eventos de ciclo de vida de Unity (Awake, Start, OnEnable, OnDisable y OnDestroy).
    /// Adjunta este componente a un GameObject y asigna las funciones a los eventos en el inspector para ejecutar lógica personalizada durante esos eventos del ciclo de vida.
    /// </summary>
    public class LifeCycleUnityEvents : MonoBehaviour
    {
        public UnityEvent OnAwake;
        public UnityEvent OnStart;
        public UnityEvent OnEnableEvent;
        public UnityEvent OnDisableEvent;
        public UnityEvent OnDestroyEvent;
        [Space(5)]
        [Tooltip("incluir etiquetas para activar el evento OnTrigger, si está vacío se activará para todas las etiquetas")]
        [SerializeField] private string[] includeTags;
        [Tooltip("excluir etiquetas para activar el evento OnTrigger, si está vacío se activará para todas las etiquetas")]
        [SerializeField] private string[] excludeTags;
        public UnityEvent OnTriggerEnterEvent;
        public UnityEvent OnTriggerExitEvent;

        /// <summary>
        /// invocar OnAwake si no es nulo.
        /// </summary>
        private void Awake() { OnAwake?.Invoke(); }
        /// <summary>
        /// Unity calls Awake, then OnEnable, then Start before the first frame. OnEnable and
        /// OnDisable fire again on every toggle, and OnDisable fires before OnDestroy.
        /// </summary>
        private void Start() { OnStart?.Invoke(); }
        private void OnEnable() { OnEnableEvent?.Invoke(); }
        private void OnDisable() { OnDisableEvent?.Invoke(); }
        private void OnDestroy() { OnDestroyEvent?.Invoke(); }
        /// <summary>
        /// These are 3D physics messages, so 2D triggers never reach them. With both tag lists
        /// empty, every collider fires the event.
        /// </summary>
        void OnTriggerEnter(Collider other)
        {
            //si se incluye alguna etiqueta, se activará el evento solo para esas etiquetas
            if(includeTags.Length == 0 && excludeTags.Length == 0)
            {
                OnTriggerEnterEvent?.Invoke();
                return;
            }
            // When any include tag is set, the exclude list is ignored. Only colliders matching an
            // include tag fire the event.
            if (includeTags.Length != 0)
            {
                
                foreach (var tag in includeTags)
                {
                    if (other.CompareTag(tag))
                    {
                        OnTriggerEnterEvent?.Invoke();
                        return;
                    }
                }
                // No include tag matched, so the event is not fired even if excludeTags is empty.
                return;
            }
            //si se excluye alguna etiqueta, se activará el evento para todas las etiquetas menos esas
            if (excludeTags.Length != 0)
            {
                // A match with any exclude tag suppresses the event. Every other collider fires
                // it.
                foreach (var tag in excludeTags)
                {
                    if (other.CompareTag(tag))
                    {
                        return;
                    }
                }
                OnTriggerEnterEvent?.Invoke();
                return;
            }
        }
        /// <summary>
        /// Uses the same filtering rules as OnTriggerEnter, so enter and exit fire for the same set
        /// of colliders.
        /// </summary>
        void OnTriggerExit(Collider other)
        {
            //si se incluye alguna etiqueta, se activará el evento solo para esas etiquetas
            if (includeTags.Length == 0 && excludeTags.Length == 0)
            {
                OnTriggerExitEvent?.Invoke();
                return;
            }
            if (includeTags.Length != 0)
            {

                foreach (var tag in includeTags)
                {
                    if (other.CompareTag(tag))
                    {
                        OnTriggerExitEvent?.Invoke();
                        return;
                    }
                }
                return;
            }
            //si se excluye alguna etiqueta, se activará el evento para todas las etiquetas menos esas
            if (excludeTags.Length != 0)
            {
                foreach (var tag in excludeTags)
                {
                    if (other.CompareTag(tag))
                    {
                        return;
                    }
                }
                OnTriggerExitEvent?.Invoke();
                return;
            }
        }
    } //fin de la clase
}
