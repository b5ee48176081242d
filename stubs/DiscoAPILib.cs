// Stands in for DiscoAPILib, the car adapter maker's COM library that opens the adapter carrying the licence dongle:
// the stand-in adapter is always present; it opens (InitEx) and reports its id (GUID), so the licence check runs.
using System;
using System.Runtime.InteropServices;

namespace DiscoAPILib
{
    public enum DeviceOpenMode { DeviceModeNormal, DeviceModeUpdate, DeviceModeGetLicense }

    public enum DeviceUpdateMode { DeviceUpdateModeCheckForUpdate, DeviceUpdateModeNoUpdate }

    public interface IDevice
    {
        bool InitEx(ref string deviceName, ref string deviceOptions, DeviceOpenMode openMode, DeviceUpdateMode updateMode);
        object GUID { get; }
        void Uninit();
    }

    public class CoDiscoAPIClass : IDevice
    {
        /// <summary>The stand-in adapter's id.</summary>
        private static readonly Guid AdapterId = new Guid("5d1c0a3e-7b2f-4e61-9a8c-3f0e2b6d4c17");

        private bool open;

        public bool InitEx(ref string deviceName, ref string deviceOptions, DeviceOpenMode openMode, DeviceUpdateMode updateMode) => open = true;

        public object GUID
        {
            get
            {
                if (!open)
                    throw new COMException("The adapter is not open");
                return AdapterId.ToByteArray();
            }
        }

        public void Uninit() => open = false;
    }
}
