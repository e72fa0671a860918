using UnityEngine;

namespace TorriVel.Framework
{
    /// <summary>
    /// Marca un objeto como base de selección.
    /// Este componente no tiene lógica propia.
    /// </summary>
    [SelectionBase]
    public class SelectionBaseObject : MonoBehaviour { }
}
