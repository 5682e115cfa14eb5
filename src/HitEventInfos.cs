/*
 * Pairs the object that caused a hit with its attack type, for hit handlers.
 */
using UnityEngine;

public class HitEventInfos
{
    public GameObject gameObject;
    public ATTACKTYPE attacktype;

    public HitEventInfos(GameObject src, ATTACKTYPE at)
    {
        gameObject = src;
        attacktype = at;
    }
}
