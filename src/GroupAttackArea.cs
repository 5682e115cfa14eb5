/*
 * On enable, collects the AI of every object tagged Enemy whose position lies in a box of size
 * areaSize centred here, and subscribes to its OnExclamation event. The handler is empty, and the
 * subscriptions are removed on disable.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Obsolete]
public class GroupAttackArea : MonoBehaviour
{
    public Vector3 areaSize;

    public AI[] group;
    private bool notified;

    void OnEnable()
    {
        FindEnemiesInArea();
    }

    public void FindEnemiesInArea()
    {
        // Bounds takes the full size, so the box reaches areaSize/2 on each side of the centre.
        Bounds _bounds = new Bounds(transform.position, areaSize);
        GameObject[] _objs = GameObject.FindGameObjectsWithTag("Enemy");
        List<AI> _groupList = new List<AI>();
        foreach (var e in _objs)
        {
            if (_bounds.Contains(e.transform.position))
            {
                // An Enemy-tagged object without AI adds a null entry, which both subscription
                // loops skip.
                _groupList.Add(e.GetComponent<AI>());
            }
        }

        group = _groupList.ToArray();

        foreach (var e in group)
        {
            if (e)
                e.OnExclamation += AI_OnExlcamation;
        }
    }

    //Debug Member
    void OnDrawGizmos()
    {
        Gizmos.color = Color.green;
        Gizmos.DrawWireCube(transform.position, areaSize);
    }

    void AI_OnExlcamation()
    {
    }

    void OnDisable()
    {
        foreach (var e in group)
        {
            if (e)
                e.OnExclamation -= AI_OnExlcamation;
        }
    }
}
