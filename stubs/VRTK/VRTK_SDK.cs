// Stand-in of VRTK (SDK setup and controller readiness). Written from what src/ calls; not VRTK's code.
using UnityEngine;

namespace VRTK
{
    public class VRTK_SDKSetup
    {
        public SDK_BaseController.ControllerType controllerType;
    }

    /// <summary>
    /// No setup is loaded until the host calls LoadSetup with the controller type in use.
    /// </summary>
    public static class VRTK_SDKManager
    {
        static VRTK_SDKSetup _loaded;

        public static VRTK_SDKSetup GetLoadedSDKSetup()
        {
            return _loaded;
        }

        /// <summary>
        /// Host side: loads a setup, then tells every active VRTK_SDKControllerReady about each controller.
        /// </summary>
        public static void LoadSetup(SDK_BaseController.ControllerType type)
        {
            _loaded = new VRTK_SDKSetup { controllerType = type };
            foreach (VRTK_SDKControllerReady ready in Object.FindObjectsOfType<VRTK_SDKControllerReady>())
            {
                if (ready.isActiveAndEnabled)
                {
                    ready.NotifyControllers();
                }
            }
        }

        public static void UnloadSetup()
        {
            _loaded = null;
        }
    }

    public static class VRTK_DeviceFinder
    {
        public static SDK_BaseController.ControllerType GetCurrentControllerType(VRTK_ControllerReference controllerReference = null)
        {
            VRTK_SDKSetup setup = VRTK_SDKManager.GetLoadedSDKSetup();
            return setup != null ? setup.controllerType : SDK_BaseController.ControllerType.Undefined;
        }
    }

    /// <summary>
    /// Calls ControllerReady for each controller when a setup is loaded, or on enable if one already is.
    /// </summary>
    public class VRTK_SDKControllerReady : MonoBehaviour
    {
        protected virtual void OnEnable()
        {
            if (VRTK_SDKManager.GetLoadedSDKSetup() != null)
            {
                NotifyControllers();
            }
        }

        internal void NotifyControllers()
        {
            foreach (VRTK_ControllerEvents controller in FindObjectsOfType<VRTK_ControllerEvents>())
            {
                ControllerReady(VRTK_ControllerReference.GetControllerReference(controller.gameObject));
            }
        }

        protected virtual void ControllerReady(VRTK_ControllerReference controllerReference)
        {
        }
    }
}
