using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Flashes a screen overlay in the colour of the attack type when the player is hit.
/// </summary>
public class PlayerHitEffect : MonoBehaviour
{
    public Image overlay;

    public void DoHitEffect(ATTACKTYPE attacktype)
    {
        // Same colours as HitSplash; red for attack types without a case.
        Color color = Color.red;
        switch (attacktype)
        {
            case ATTACKTYPE.POISON:
                color = Color.green;
                break;
            case ATTACKTYPE.FIRE:
            case ATTACKTYPE.UNDEFINED:
                color = new Color(1, 0.5f, 0);
                break;
            case ATTACKTYPE.LIGHTING:
                color = Color.cyan;
                break;
        }

        // A new hit restarts the flash.
        StopAllCoroutines();
        StartCoroutine(Flash(color));
    }

    /// <summary>
    /// Starts at half opacity and fades to clear in half a second.
    /// </summary>
    IEnumerator Flash(Color color)
    {
        for (float a = 0.5f; a > 0; a -= Time.deltaTime)
        {
            color.a = a;
            overlay.color = color;
            yield return null;
        }
        color.a = 0;
        overlay.color = color;
    }
}
