// Stand-in of VRTK (body physics of the play area). Written from what the scene needs; not VRTK's code.
using UnityEngine;

namespace VRTK
{
    /// <summary>
    /// Sits on the play area. Each physics step the play area falls with gravity onto the highest solid
    /// collider top below the headset (its Camera child); colliders of the play area itself, such as held
    /// items, do not count, and with nothing below it stays.
    /// </summary>
    public class VRTK_BodyPhysics : MonoBehaviour
    {
        float _fallSpeed;

        void FixedUpdate()
        {
            Vector3 head = GetComponentInChildren<Camera>().transform.position;
            float floor = float.MinValue;
            foreach (Collider c in FindObjectsOfType<Collider>())
            {
                if (!c.enabled || c.isTrigger)
                    continue;
                Bounds b = c.bounds;
                if (b.max.y > floor && b.max.y <= head.y && b.min.x <= head.x && head.x <= b.max.x &&
                    b.min.z <= head.z && head.z <= b.max.z && c.GetComponentInParent<VRTK_BodyPhysics>() != this)
                    floor = b.max.y;
            }
            Vector3 position = transform.position;
            if (floor == float.MinValue || position.y <= floor)
            {
                _fallSpeed = 0f;
                return;
            }
            _fallSpeed -= Physics.gravity.y * Time.deltaTime;
            position.y = Mathf.Max(floor, position.y - _fallSpeed * Time.deltaTime);
            transform.position = position;
        }
    }
}
