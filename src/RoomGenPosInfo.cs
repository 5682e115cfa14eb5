/*
 * Gives a GameObject one editable float, rotateBy, for other code.
 */
using UnityEngine;

public class RoomGenPosInfo : MonoBehaviour
{
    public float rotateBy;
}
