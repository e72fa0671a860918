/*
 * Two anchoring modes for UI elements: None or Anchored.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Ibis.UI
{
    public enum AnchorMode
    {
        None,
        Anchored,
    }
}
