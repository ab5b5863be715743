/*
 * Contract for BLE device work: an observable device list, connecting and disconnecting, listing
 * simple session data and then fetching a full session. It also covers removing a session folder
 * from a device, reading the current device info and refreshing the device list.
 */
using CPRMeter.Models;
using Zalrevel.Ble;
using Zalrevel.Events.Models.Common;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Device = Zalrevel.Ble.Device;

namespace CPRMeter.Services.Interfaces
{
    public interface IDeviceManager
    {
        ObservableCollection<BleDevice> Devices { get; }
        Device GetDevice();
        Task<bool> ConnectToDeviceAsync(Device device);
        Task<List<CprSession>> GetSimpleDataSessions(Device device);
        Task<CprSession> GetFullSession(CprSession session);
        Task<bool> DisconnectAsync(Device device);
        Task<bool> RemoveSession(BleDevice connectedDevice, string episodeFolderName);
        Manikin GetCurrentDeviceInfo();
        Task<List<Device>> RefreshDevicesListAsync(bool isConnected);
    }
}
