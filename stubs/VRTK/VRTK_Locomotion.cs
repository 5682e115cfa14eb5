// Stand-in of VRTK (locomotion settings components, settings only). Written from what src/ calls; not VRTK's code.
using UnityEngine;

namespace VRTK
{
    public class VRTK_ObjectControl : MonoBehaviour
    {
        public enum DirectionDevices { Headset, LeftController, RightController }

        public DirectionDevices deviceForDirection;
    }

    public class VRTK_TouchpadControl : VRTK_ObjectControl
    {
        public VRTK_ControllerEvents.ButtonAlias primaryActivationButton;
    }

    public class VRTK_RotateObjectControlAction : MonoBehaviour
    {
        public float maximumRotationSpeed;
    }

    public class VRTK_SnapRotateObjectControlAction : MonoBehaviour
    {
        public float anglePerSnap;
    }

    public class VRTK_TunnelOverlay : MonoBehaviour
    {
        public float maximumEffectSize;
    }
}
