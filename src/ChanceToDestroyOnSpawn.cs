/*
 * Destroys its object when a random roll in 0 to 1 exceeds probabilityToStay: at once in edit
 * mode, and through Destroy in play mode.
 */
using UnityEngine;

public class ChanceToDestroyOnSpawn : MonoBehaviour
{
    [Range(0, 1)]
    public float probabilityToStay;

    public void Execute()
    {
        if (Random.Range(0.0f, 1.0f) > probabilityToStay)
        {
            if (!Application.isPlaying)
            {
                DestroyImmediate(gameObject);
            }
            else
            {
                Destroy(gameObject);
            }
        }
    }
}
