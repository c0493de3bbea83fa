/*
 * Captures the device model, operating system and application version from Unity at call time and
 * formats them into one readable line.
 */
using UnityEngine;

public class DeviceInfo
{
    private string model;
    private string operatingSystem;
    private string appVersion;

    public static DeviceInfo Get()
    {
        return new DeviceInfo { model = SystemInfo.deviceModel, operatingSystem = SystemInfo.operatingSystem, appVersion = Application.version };
    }

    public override string ToString()
    {
        return string.Format("Device: {0}, OS: {1}, Version: {2}", model, operatingSystem, appVersion);
    }
}
