/*
 * A component storing one serialized integer, whose Start, Update and NextMask bodies are empty.
 */
using UnityEngine;

public class MaskManager : MonoBehaviour
{
    [SerializeField] private int currentLayerMask;

    void Start()
    {
        
    }

    void Update()
    {
        
    }

    void NextMask()
    {
    }
}
