/*
 * Immutable snapshot of a firmware update's state: a progress value, the version and the module
 * name. The constructor sets them once and checks no ranges.
 */
using System;

namespace CPRMeter.Models
{
    public class UpdatingFirmwareProgress
    {
        public int Progress { get; }
        public string Version { get; }
        public string Module { get; }
        public UpdatingFirmwareProgress(int progress, string version, string module)
        {
            Progress = progress;
            Version = version;
            Module = module;
        }
    }
}
