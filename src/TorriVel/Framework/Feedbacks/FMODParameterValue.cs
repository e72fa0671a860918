using UnityEngine;

namespace TorriVel.Framework.Feedbacks
{
    /// <summary>
    /// Estructura serializable para un parámetro FMOD con su valor.
    /// </summary>
    [System.Serializable]
    public struct FMODParameterValue
    {
        /// <summary>
        /// Must match the parameter name defined in the FMOD event; empty names are skipped by the
        /// one-shot feedback.
        /// </summary>
        [Tooltip("Nombre del parámetro FMOD.")]
        public string Name;
        
        [Tooltip("Valor del parámetro.")]
        public float Value;
    }
}
