using UnityEngine;
using UnityEngine.Events;

/* *
 *      Velocity Script
 *      INFO: Gets the speed of this object
 * */
public class Velocity : MonoBehaviour
{
    public Vector3 velocity;
    public float speed;

    private Vector3 oldPos;
    private Vector3 newPos;

    // Use this for initialization
    void Start()
    {
        oldPos = gameObject.transform.position;
    }

    // Update is called once per frame
    void Update()
    {

        newPos = gameObject.transform.position;
        // World-space units per second since the last frame, with the first frame measured from
        // the Start position. A frame with Time.deltaTime of zero, as with timeScale 0, keeps the
        // last velocity.
        if (Time.deltaTime > 0)
            velocity = (newPos - oldPos) / Time.deltaTime;
        speed = velocity.magnitude;
        oldPos = newPos;

    }
}
