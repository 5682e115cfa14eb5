/*
 * Binds one world object to one named setting. Using the object advances that setting to its next
 * value, saves all settings and then applies the result to the VRTK locomotion, turning, vignette
 * and post-processing objects held by Settings, updating the item's label as well. ApplySettings
 * also runs once at Start, so the scene matches the stored values, and afterwards it re-applies
 * every linked item in refreshOnSelfUpdate. Turning and movement depend on each other: turning
 * always sits on the controller that movement does not use.
 */
using TMPro;
using UnityEngine;
using VRTK;

public class SettingsItem : MonoBehaviour
{
    public Settings settings;
    public TextMeshPro infoText;

    /// <summary>
    /// Must match a setting identifier known to Settings, and it chooses the case in ApplySettings.
    /// </summary>
    public string settingIdentifier;
    VRTK_InteractableObject _interObj;

    /// <summary>
    /// Items re-applied after this one. An example is an item for movement_snapturnangle, whose
    /// label depends on movement_turnmode.
    /// </summary>
    public SettingsItem[] refreshOnSelfUpdate;

    private void Start()
    {
        // Needs a VRTK_InteractableObject on the same GameObject, or the subscription fails.
        _interObj = GetComponent<VRTK_InteractableObject>();
        _interObj.InteractableObjectUsed += _interObj_InteractableObjectUsed;

        ApplySettings();
    }

    void ApplySettings()
    {
        Settings.Setting newSetting = settings.GetSetting(settingIdentifier);

        // The turn mode and the movement hand are read for every identifier, because several cases
        // below need them.
        Settings.Setting turnSetting = settings.GetSetting("movement_turnmode");
        bool rightOnController = settings.GetSetting("movement_controller").GetValue() == "RIGHT";

        // An identifier with no case changes nothing here but still refreshes the linked items.
        switch (newSetting.identifier)
        {
            case "movement_controller":

                // Movement on the right touchpad moves turning to the left controller. The left
                // snap or smooth turner is enabled to match the turn mode, and both right turners
                // are disabled.
                if (newSetting.GetValue() == "RIGHT")
                {
                    settings.vrtkMovementLeft.SetActive(false);
                    settings.vrtkMovementRight.SetActive(true);

                    settings.vrtkSnapTurningLeft.gameObject.SetActive(turnSetting.GetValue() == "SNAP TURNING");
                    settings.vrtkSmoothTurningLeft.gameObject.SetActive(turnSetting.GetValue() == "SMOOTH TURNING");

                    settings.vrtkSnapTurningRight.gameObject.SetActive(false);
                    settings.vrtkSmoothTurningRight.gameObject.SetActive(false);

                    infoText.text = "MOVEMENT:\nRIGHT TOUCHPAD";
                }
                else
                {
                    settings.vrtkMovementLeft.SetActive(true);
                    settings.vrtkMovementRight.SetActive(false);

                    settings.vrtkSnapTurningLeft.gameObject.SetActive(false);
                    settings.vrtkSmoothTurningLeft.gameObject.SetActive(false);

                    settings.vrtkSnapTurningRight.gameObject.SetActive(turnSetting.GetValue() == "SNAP TURNING");
                    settings.vrtkSmoothTurningRight.gameObject.SetActive(turnSetting.GetValue() == "SMOOTH TURNING");

                    infoText.text = "MOVEMENT:\nLEFT TOUCHPAD";
                }

                break;
            case "movement_type":
                if (newSetting.GetValue() == "HEADSET DIRECTION")
                {
                    settings.vrtkTouchpadControlLeft.deviceForDirection = VRTK_ObjectControl.DirectionDevices.Headset;
                    settings.vrtkTouchpadControlRight.deviceForDirection = VRTK_ObjectControl.DirectionDevices.Headset;
                }
                else
                {
                    settings.vrtkTouchpadControlLeft.deviceForDirection = VRTK_ObjectControl.DirectionDevices.LeftController;
                    settings.vrtkTouchpadControlRight.deviceForDirection = VRTK_ObjectControl.DirectionDevices.RightController;
                }

                infoText.text = "MOVE TYPE:\n" + newSetting.GetValue();
                break;
            case "visual_ambientocclusion":
                settings.postProcessingProfile.ambientOcclusion.enabled = newSetting.IsOn();
                infoText.text = "AMBIENT OCCLUSION:\n" + newSetting.GetValue();
                break;
            case "movement_turnmode":
                infoText.text = "TURN MODE:\n" + newSetting.GetValue();

                // Same hand rule as in movement_controller: turning goes on the controller that is
                // not used for movement.
                if (rightOnController)
                {
                    settings.vrtkSnapTurningLeft.gameObject.SetActive(turnSetting.GetValue() == "SNAP TURNING");
                    settings.vrtkSmoothTurningLeft.gameObject.SetActive(turnSetting.GetValue() == "SMOOTH TURNING");

                    settings.vrtkSnapTurningRight.gameObject.SetActive(false);
                    settings.vrtkSmoothTurningRight.gameObject.SetActive(false);
                }
                else
                {
                    settings.vrtkSnapTurningRight.gameObject.SetActive(turnSetting.GetValue() == "SNAP TURNING");
                    settings.vrtkSmoothTurningRight.gameObject.SetActive(turnSetting.GetValue() == "SMOOTH TURNING");

                    settings.vrtkSnapTurningLeft.gameObject.SetActive(false);
                    settings.vrtkSmoothTurningLeft.gameObject.SetActive(false);
                }
                break;
            case "movement_snapturnangle":
                if (turnSetting.GetValue() == "SNAP TURNING")
                {
                    infoText.text = "TURN ANGLE:\n" + newSetting.GetValue();
                }
                else
                {
                    // Smooth turning shows a 1-based speed step instead of an angle. For example,
                    // index 2 is shown as "TURN SPEED: 3".
                    infoText.text = "TURN SPEED:\n" + (newSetting.GetIndex() + 1);
                }

                // The setting's values must be integer strings. Both the snap angle and the smooth
                // speed are always written, whichever turn mode is active.
                int val = int.Parse(newSetting.GetValue());
                settings.vrtkSnapTurningLeft.anglePerSnap = val;
                settings.vrtkSnapTurningRight.anglePerSnap = val;

                // The smooth speed comes from the index: index 0 gives 10, and index 2 gives 10 +
                // 2*4 = 18.
                settings.vrtkSmoothTurningLeft.maximumRotationSpeed = 10 + newSetting.GetIndex() * 4;
                settings.vrtkSmoothTurningRight.maximumRotationSpeed = 10 + newSetting.GetIndex() * 4;

                break;
            case "movement_comfortvignette":
                // Index 0 turns the tunnel overlay off and leaves its last effect size as it is.
                // Indexes 1 to 3 pick increasing sizes.
                settings.vrtkTunnelOverlay.enabled = (newSetting.GetIndex() != 0);
                infoText.text = "COMFORT MOVE VIGNETTE:\n" + newSetting.GetValue();

                switch (newSetting.GetIndex())
                {
                    case 0:
                        break;
                    case 1:
                        settings.vrtkTunnelOverlay.maximumEffectSize = 0.863f;
                        break;
                    case 2:
                        settings.vrtkTunnelOverlay.maximumEffectSize = 0.8663f;
                        break;
                    case 3:
                        settings.vrtkTunnelOverlay.maximumEffectSize = 0.867f;
                        break;
                }
                break;
        }

        if (refreshOnSelfUpdate != null)
        {
            foreach (SettingsItem item in refreshOnSelfUpdate)
            {
                item.ApplySettings();
            }
        }
    }

    private void _interObj_InteractableObjectUsed(object sender, InteractableObjectEventArgs e)
    {
        // The order matters: advance, then save, then apply, so the stored value is the one that
        // is applied and shown.
        settings.GetSetting(settingIdentifier).NextSetting();
        settings.SaveSettings();
        ApplySettings();
    }
}
