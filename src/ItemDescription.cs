using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Has no behaviour; both methods are empty.
/// </summary>
public class ItemDescription : MonoBehaviour
{
    // Start is called once before the first execution of Update after the MonoBehaviour is created
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
