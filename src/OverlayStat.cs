using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One stat row of the item info panel; shown rows are counted by their active state.
/// </summary>
public class OverlayStat : MonoBehaviour
{
    public Text txtValue;

    public void ActivateStat(bool active)
    {
        gameObject.SetActive(active);
    }

    public void ActivateStat(bool active, int value)
    {
        ActivateStat(active, value.ToString());
    }

    public void ActivateStat(bool active, string value)
    {
        gameObject.SetActive(active);
        txtValue.text = value;
    }
}
