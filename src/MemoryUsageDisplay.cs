/*
 * Every frame, reads the managed heap size from the GC and Unity's allocated, reserved and
 * unused-reserved totals from the Profiler. Each value is converted from bytes to megabytes and
 * written as four lines into a UI Text.
 */
using System;
using UnityEngine;
using UnityEngine.Profiling;
using UnityEngine.UI;

public class MemoryUsageDisplay : MonoBehaviour
{
    public Text memoryUsageText;

    void Update()
    {
        // Retrieve memory usage
        long totalMemory = GC.GetTotalMemory(false);
        long allocatedMemory = Profiler.GetTotalAllocatedMemoryLong();
        long reservedMemory = Profiler.GetTotalReservedMemoryLong();
        long unusedReservedMemory = Profiler.GetTotalUnusedReservedMemoryLong();

        // Convert memory to megabytes
        float totalMemoryMB = totalMemory / (1024f * 1024f);
        // Float division by 1024*1024: 52,428,800 bytes becomes 50.0 MB under the F1 format.
        float allocatedMemoryMB = allocatedMemory / (1024f * 1024f);
        float reservedMemoryMB = reservedMemory / (1024f * 1024f);
        float unusedReservedMemoryMB = unusedReservedMemory / (1024f * 1024f);

        // Format memory usage text
        memoryUsageText.text = $"GC Memory: {totalMemoryMB:F1} MB\n" +
                               $"Allocated: {allocatedMemoryMB:F1} MB\n" +
                               $"Reserved: {reservedMemoryMB:F1} MB\n" +
                               $"Unused Reserved: {unusedReservedMemoryMB:F1} MB";
    }
}
