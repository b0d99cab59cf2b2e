/*
 * Shows or hides configured components from boolean settings. Each Sentinal pairs a component with
 * a Settings.Setting, and both the component's enabled flag and its GameObject's active state
 * follow that setting's value. Start applies every pair once. After that, the OnGameSettingChange
 * subscription held between OnEnable and OnDisable reapplies the pairs whose setting changed.
 */
using UnityEngine;

public class GameSettingsSentinal : MonoBehaviour
{
    [System.Serializable]
    public struct Sentinal
    {
        public MonoBehaviour component;
        public Settings.Setting setting;
    }
    
    [SerializeField]
    private Sentinal[] sentinalSettings;

    private void Start ()
    {
        for (int i = 0; i < sentinalSettings.Length; i++)
        {
            GameSettings_onChanged (sentinalSettings[i].setting);
        }
    }
    private void OnEnable ()
    {
        Settings.OnGameSettingChange += GameSettings_onChanged;
    }

    private void OnDisable ()
    {
        Settings.OnGameSettingChange -= GameSettings_onChanged;
    }

    private void GameSettings_onChanged (Settings.Setting s)
    {
        bool v = false;
        for (int i = 0; i < sentinalSettings.Length; i++)
        {
            if (s == sentinalSettings[i].setting)
            {
                // Every entry with the changed setting is updated, so one setting can drive
                // several components.
                v = Settings.CheckSettingBool (sentinalSettings[i].setting);
                sentinalSettings[i].component.enabled = v;
                sentinalSettings[i].component.gameObject.SetActive (v);
            }
        }
    }
}
