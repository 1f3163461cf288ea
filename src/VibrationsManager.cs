/*
 * Singleton that passes a haptic type straight to the NiceVibrations device call.
 */
using UnityEngine;
using MoreMountains.NiceVibrations;

public class VibrationsManager : MonoBehaviour
{
    public static VibrationsManager Instance;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    internal void Vibrate(HapticTypes type)
    {
        DeviceVibration.Vibrate(type);
    }
}
