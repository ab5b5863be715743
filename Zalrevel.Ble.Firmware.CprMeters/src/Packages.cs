/*
 * Lists the CPR meter application firmware packages this assembly carries, each with its file name
 * and version, split into the newest and older ones, plus a combined list of both.
 */
using System;
using Zalrevel.Ble.Constants.Enums;
using System.Linq;
using System.Collections.Generic;

namespace Zalrevel.Ble.Firmware.CprMeters
{
    public static class Packages
    {
        /// <summary>
        /// Holds one entry, version 1.4.31068.184.
        /// </summary>
        public static List<ZalrevelFirmwarePackage> Latest { get; } = new List<ZalrevelFirmwarePackage>
        {
            new ZalrevelFirmwarePackage(typeof(Packages).Assembly, "CprmBleApp_dfu_1_4_31068_184.zip",
                ZalrevelDeviceType.Zalrevel_CPR_Meter, FirmwarePackageType.Application,
                new Version(1, 4, 31068, 184))
        };

        /// <summary>
        /// Entries run newest first, from 1.3 down to 1.1.
        /// </summary>
        public static List<ZalrevelFirmwarePackage> PreviousToLatestOnes { get; } = new List<ZalrevelFirmwarePackage>
        {
            new ZalrevelFirmwarePackage(typeof(Packages).Assembly, "CprmBleApp_dfu_1_3_30868_178.zip",
                ZalrevelDeviceType.Zalrevel_CPR_Meter,FirmwarePackageType.Application,
                new Version(1, 3, 30868, 178)),

            new ZalrevelFirmwarePackage(typeof(Packages).Assembly, "CprmBleApp_dfu_1_2_30720_171.zip",
                ZalrevelDeviceType.Zalrevel_CPR_Meter,FirmwarePackageType.Application,
                new Version(1, 2, 30720, 171)),

            new ZalrevelFirmwarePackage(typeof(Packages).Assembly, "CprmBleApp_dfu_1_1_28034_158.zip",
                ZalrevelDeviceType.Zalrevel_CPR_Meter,FirmwarePackageType.Application,
                new Version(1, 1, 28034, 158)),
        };

        /// <summary>
        /// Static initializers run in textual order, so this must stay below both lists, or Concat
        /// receives null and throws. The copy is taken once, giving 1.4, 1.3, 1.2, 1.1, so later
        /// edits to either list don't reach it.
        /// </summary>
        public static List<ZalrevelFirmwarePackage> All { get; } = Latest.Concat(PreviousToLatestOnes).ToList();
    }
}
