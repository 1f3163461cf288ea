// Stand-in for Nice Vibrations (MoreMountains.NiceVibrations), the phone's haptics: no device here, so
// it logs each vibration.
using System;

namespace MoreMountains.NiceVibrations
{
    public enum HapticTypes { LightImpact, HeavyImpact }

    public static class DeviceVibration
    {
        public static void Vibrate(HapticTypes type) { Console.WriteLine("[vibration] " + type); }
    }
}
