using UnityEngine;

/// <summary>
/// Script that disables the VRTK default controller models since we are not using them.
/// </summary>
public class DisableDefaultControllerModel : MonoBehaviour
{
    private void Start()
    {
        // Deactivating its own GameObject hides the model together with all of its children.
        gameObject.SetActive(false);
    }
}
