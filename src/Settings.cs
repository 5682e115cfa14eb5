using UnityEngine;
using UnityEngine.PostProcessing;
using VRTK;

/// <summary>
/// Holds the game's settings, each a list of values with the chosen index, and the scene objects
/// that SettingsItem applies them to. The chosen indices are saved to and loaded from PlayerPrefs.
/// </summary>
public class Settings : MonoBehaviour
{
    public class Setting
    {
        public string identifier;
        private string[] _values;
        private int _index;

        public Setting(string identifier, params string[] values)
        {
            this.identifier = identifier;
            _values = values;
        }

        public string GetValue()
        {
            return _values[_index];
        }

        public int GetIndex()
        {
            return _index;
        }

        public bool IsOn()
        {
            return GetValue() == "ON";
        }

        /// <summary>
        /// Advances to the next value, wrapping round to the first after the last.
        /// </summary>
        public void NextSetting()
        {
            _index = (_index + 1) % _values.Length;
        }
    }

    [Header("Movement")]
    public GameObject vrtkMovementLeft;
    public GameObject vrtkMovementRight;
    public VRTK_SnapRotateObjectControlAction vrtkSnapTurningLeft;
    public VRTK_SnapRotateObjectControlAction vrtkSnapTurningRight;
    public VRTK_RotateObjectControlAction vrtkSmoothTurningLeft;
    public VRTK_RotateObjectControlAction vrtkSmoothTurningRight;
    public VRTK_TouchpadControl vrtkTouchpadControlLeft;
    public VRTK_TouchpadControl vrtkTouchpadControlRight;
    public VRTK_TunnelOverlay vrtkTunnelOverlay;

    [Header("Visual")]
    public PostProcessingProfile postProcessingProfile;

    // The first value of each setting is its default.
    private Setting[] _settings =
    {
        new Setting("movement_controller", "LEFT", "RIGHT"),
        new Setting("movement_type", "HEADSET DIRECTION", "CONTROLLER DIRECTION"),
        new Setting("visual_ambientocclusion", "ON", "OFF"),
        new Setting("movement_turnmode", "SNAP TURNING", "SMOOTH TURNING"),
        new Setting("movement_snapturnangle", "15", "30", "45", "60", "90"),
        new Setting("movement_comfortvignette", "OFF", "LOW", "MEDIUM", "HIGH")
    };

    private void Awake()
    {
        // Stepping from the default keeps a stale saved index inside the value list.
        foreach (Setting setting in _settings)
        {
            int saved = PlayerPrefs.GetInt(setting.identifier, 0);
            for (int i = 0; i < saved; i++)
            {
                setting.NextSetting();
            }
        }
    }

    public Setting GetSetting(string identifier)
    {
        foreach (Setting setting in _settings)
        {
            if (setting.identifier == identifier)
            {
                return setting;
            }
        }

        return null;
    }

    public void SaveSettings()
    {
        foreach (Setting setting in _settings)
        {
            PlayerPrefs.SetInt(setting.identifier, setting.GetIndex());
        }
        PlayerPrefs.Save();
    }
}
