// Stand-in for UnityEngine.XR.XRSettings: XR is on when the environment variable UNITY_XR is 1.
using System;

namespace UnityEngine.XR
{
    public static class XRSettings
    {
        public static bool enabled { get; set; } = Environment.GetEnvironmentVariable("UNITY_XR") == "1";
    }
}
