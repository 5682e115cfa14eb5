/*
 * Coroutines that scale this object's transform evenly, either growing it from zero to full size
 * or shrinking it from full size to zero. They must be started with StartCoroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// General script with useful functions
/// </summary>
public class UtilBehavior : MonoBehaviour
{
    /// <summary>
    /// The scale grows by speed per second, so the default of 4 takes about a quarter second.
    /// </summary>
    public IEnumerator PopUp(float speed = 4)
    {
        transform.localScale = Vector3.zero;
        float scale = 0;
        while (scale < 1)
        {
            scale += Time.deltaTime * speed;
            transform.localScale = Util.ToVector(scale);
            yield return null;
        }

        // The last step can overshoot past 1, so the scale is set exactly at the end.
        transform.localScale = Vector3.one;
    }

    public IEnumerator Shrink(float speed = 4)
    {
        float scale = 1;
        while (scale > 0)
        {
            scale -= Time.deltaTime * speed;
            transform.localScale = Util.ToVector(scale);
            yield return null;
        }

        // As in PopUp, the scale is snapped exactly to zero after the last step.
        transform.localScale = Vector3.zero;
    }
}
