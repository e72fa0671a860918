using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Holds the text DescriptionManager shows while this object is carried.
/// </summary>
public class ItemDescription : MonoBehaviour, IDescription
{
    [TextArea] [SerializeField] private string description;

    // Explicit, because a member cannot share the name of its class.
    string IDescription.ItemDescription => description;

    // Start is called once before the first execution of Update after the MonoBehaviour is created
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
