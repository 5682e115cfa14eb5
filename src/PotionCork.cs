/*
 * Holds a potion's cork on a joint whose connected anchor follows a point on the bottle, and opens
 * the potion when that joint breaks. The sphere collider starts off, and ItemPotion turns it on
 * through SetInteractable only while the potion is held. Breaking the joint sets potion.opened and
 * plays the pop sound.
 */
using UnityEngine;
using VRTK;

public class PotionCork : MonoBehaviour
{
    public VRTK_InteractableObject vrtkObj;
    public ItemPotion potion;
    public AudioClip soundPlop;
    public Transform corkAnchorPos;
    SphereCollider _sphereColl;
    ConfigurableJoint _configJoint;

    void Start()
    {
        _sphereColl = GetComponent<SphereCollider>();
        _sphereColl.enabled = false;
        _configJoint = GetComponent<ConfigurableJoint>();
    }

    public void SetInteractable(bool _val)
    {
        // If ItemPotion calls this before Start has cached the collider, the call is ignored.
        if (_sphereColl != null)
        {
            _sphereColl.enabled = _val;
        }
    }

    void FixedUpdate()
    {
        if (_configJoint != null)
        {
            // Refreshed every physics step so the anchor follows the anchor transform's current
            // local position.
            _configJoint.connectedAnchor = corkAnchorPos.localPosition;
        }
    }

    void OnJointBreak(float breakForce)
    {
        potion.opened = true;
        AudioManager.instance.PlayOneShotAt(transform.position, 0.7f, 0.8f, 1.2f, soundPlop,
            1, 12);
    }
}
