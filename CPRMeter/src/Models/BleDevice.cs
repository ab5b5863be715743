namespace CPRMeter.Models
{
    /// <summary>
    /// A meter found by the scan, as listed on the connect page.
    /// </summary>
    public class BleDevice
    {
        public BleDevice()
        {
        }

        public BleDevice(Zalrevel.Ble.Device device)
        {
            Device = device;
            Name = device?.Name;
        }

        public Zalrevel.Ble.Device Device { get; set; }

        public string Name { get; set; }
    }
}
