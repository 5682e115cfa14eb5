/*
 * Waits for VRTK to report a controller ready and fires the UnityEvent of each configured
 * dependency whose controller type matches that controller's detected type. Several entries can
 * match one controller, and all of them fire in array order.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using VRTK;

/// <summary>
/// Script that executes code depending on the type of <c>Dependency</c> controller is selected.
/// </summary>
public class ControllerDependency : VRTK_SDKControllerReady
{
    protected override void ControllerReady(VRTK_ControllerReference controllerReference)
    {
        // Nothing fires while no SDK setup is loaded or while this object is inactive in the
        // hierarchy.
        if (VRTK_SDKManager.GetLoadedSDKSetup() != null && gameObject.activeInHierarchy)
        {
            SDK_BaseController.ControllerType curController = VRTK_DeviceFinder.GetCurrentControllerType(controllerReference);

            foreach (Dependency dependency in dependencies)
            {
                if (dependency.controllerType == curController)
                {
                    dependency.onThisController.Invoke();
                }
            }
        }
    }

    [Serializable]
    public class Dependency
    {
        public SDK_BaseController.ControllerType controllerType;
        public UnityEngine.Events.UnityEvent onThisController;
    }

    public Dependency[] dependencies;
}
