/*
 * Registers a window to receive WM_DEVICECHANGE arrival and removal broadcasts for one device
 * interface class, and can undo that registration. The window's own message handler must compare
 * against the public constants, because this class only builds the filter and holds the returned
 * handle.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Interop;
using System.Windows;
using System.Windows.Forms;

namespace LanvaTo.Classes
{
    public static class DeviceNotification
    {
        /// <summary>
        /// Managed layout of the DEV_BROADCAST_DEVICEINTERFACE filter. The fields must stay in this
        /// order because the struct is marshalled field by field into unmanaged memory.
        /// </summary>
        private struct DevBroadcastDeviceinterface
        {
            internal Int32 Size;
            internal Int32 DeviceType;
            internal Int32 Reserved;
            internal Guid ClassGuid;
            internal Int16 Name;
        }

        [DllImport("user32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        private static extern IntPtr RegisterDeviceNotification(IntPtr recipient, IntPtr notificationFilter, Int32 flags);

        [DllImport("user32.dll")]
        private static extern Boolean UnregisterDeviceNotification(IntPtr handle);


        public const Int32 WmDevicechange = 537;
        private const Int32 DeviceTypeInterface = 5;
        public const Int32 DbtDevicearrival = 0x8000;
        public const Int32 DbtDeviceremovecomplete = 0x8004;

        private static IntPtr notificationHandle;
        private static readonly Guid GuidDevinterfaceImgDevice = new Guid("65E8773D-8F56-11D0-A3B9-00A0C9223196");

        public static void RegisterImgDeviceNotification(IntPtr windowHandle)
        {
            DevBroadcastDeviceinterface DeviceInterface = new DevBroadcastDeviceinterface();
            DeviceInterface.DeviceType = DeviceTypeInterface;
            DeviceInterface.Reserved = 0;
            DeviceInterface.ClassGuid = GuidDevinterfaceImgDevice;
            DeviceInterface.Name = 0;
            // Marshal.SizeOf gives the unmanaged size, which serves both as the length of the
            // buffer allocated below and as the size field read by the API.
            DeviceInterface.Size = Marshal.SizeOf(DeviceInterface);
            IntPtr devBroadcastDeviceInterface = Marshal.AllocHGlobal(DeviceInterface.Size);
            Marshal.StructureToPtr(DeviceInterface, devBroadcastDeviceInterface, true);
            // Flags 0 marks windowHandle as a window handle. A later call overwrites
            // notificationHandle, so only the newest registration can be undone.
            notificationHandle = RegisterDeviceNotification(windowHandle, devBroadcastDeviceInterface, 0);
            Marshal.FreeHGlobal(devBroadcastDeviceInterface);
        }

        public static void UnregisterUsbDeviceNotification()
        {
            UnregisterDeviceNotification(notificationHandle);
        }

    }
}
