/*
 * Writes Suffix followed by the application version into its text, either on enable when allowed
 * or from a button; for example, "v" and "1.2" give "v1.2".
 */
using NaughtyAttributes;
using TMPro;
using UnityEngine;

[RequireComponent(typeof(TMP_Text))]
public class VersionLabel : MonoBehaviour
{
    public string Suffix;
    public bool UpdateOnEnable = true;

    private TMP_Text label;

    private void Awake()
    {
        Setup();
    }

    private void OnEnable()
    {
        if (UpdateOnEnable)
        {
            SetVersion();
        }
    }

    private void Setup()
    {
        if (!label)
        {
            label = GetComponent<TMP_Text>();
        }
    }

    [Button]
    public void SetVersion()
    {
        // The label is fetched here too, so the button works in the editor before Awake.
        Setup();
        label.SetText(Suffix + Application.version);
    }
}
