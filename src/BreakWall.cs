/*
 * Wall with a LivingBase whose death shows a room. When enabled, it looks for a RoomBounds box
 * that contains the point one unit ahead of or behind it along its local right axis and whose name
 * contains Secret. It activates that room when DeathEvent fires.
 */
using UnityEngine;

public class BreakWall : MonoBehaviour
{

    public GameObject roomToActivate;

    private LivingBase lv;

    private void OnEnable()
    {
        lv = GetComponent<LivingBase>();
        lv.DeathEvent += Lv_DeathEvent;
        FindRoomToActivate();
    }


    private void FindRoomToActivate()
    {
        GameObject[] roomBounds = GameObject.FindGameObjectsWithTag("RoomBounds");
        var frontPos = transform.position + transform.right;
        var backPos = transform.position - transform.right;
        foreach (var room in roomBounds)
        {
            var bounds = room.GetComponent<BoxCollider>().bounds;
            if (bounds.Contains(frontPos) || bounds.Contains(backPos))
            {
                if (room.name.Contains("Secret"))
                    roomToActivate = room;
            }


        }
    }


    private void OnDisable()
    {
        lv.DeathEvent -= Lv_DeathEvent;
    }

    private void Lv_DeathEvent()
    {
        roomToActivate.SetActive(true);
    }

}
