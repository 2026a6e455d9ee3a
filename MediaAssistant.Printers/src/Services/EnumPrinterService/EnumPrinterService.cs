/*
 * Builds the list of attached printers for the printer-enumeration use case, in blocking and
 * awaitable forms that share the same logic. Each call reads the current EmxPrinter.ActionMode; in
 * Normal mode it fetches both the device list and the serial list, decodes each device's name and
 * series as UTF-8, and passes them with a matched serial to EmxPrinter.Create. Items whose printer
 * is null are dropped, and the result is built into an array.
 */
using MediaAssistant.Core.Entities;
using MediaAssistant.Core.UseCases.PrinterEnumration;
using MediaAssistant.Printers.SDK;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace MediaAssistant.Printers.Services.EnumPrinterService
{
    /// <summary>
    /// Lists attached printers as EnumPrinterItem; Normal mode pairs serials and online state,
    /// otherwise every printer gets the default serial and is reported online.
    /// </summary>
    public class EnumPrinterService : IEnumPrinterService
    {
        /// <summary>
        /// Runs synchronously; ToArray forces every Create call to happen here rather than when the
        /// caller enumerates the result.
        /// </summary>
        public IEnumerable<EnumPrinterItem> EnumPrinter()
        {
            if (EmxPrinter.ActionMode == ActionMode.Normal)
            {
                var device_list = EmxPrinter.EnumDeviceList();
                var serial_list = EmxPrinter.EnumSerialNoList();

                // A serial is matched to a device by comparing the raw name bytes element by
                // element; when several serials share a name the first one is used, and when none
                // matches the fallback serial is passed instead.
                return device_list.Select(device => new EnumPrinterItem(
                    EmxPrinter.Create(
                        System.Text.Encoding.UTF8.Decode(device.name),
                        System.Text.Encoding.UTF8.Decode(device.series),
                        serial_list.Where(serial => serial.name.SequenceEqual(device.name)).Any() ?
                        System.Text.Encoding.UTF8.Decode(serial_list.Where(serial => serial.name.SequenceEqual(device.name)).First().serial) : "0000000000"),
                    device.is_online))
                    .Where(device => device.Printer is not null).ToArray();
            }

            // In DriverOnly mode no serial list is read, and every device is reported online
            // whatever its state.
            return EmxPrinter.EnumDeviceList().Select
                (device => new EnumPrinterItem
                (EmxPrinter.Create(
                    System.Text.Encoding.UTF8.Decode(device.name),
                    System.Text.Encoding.UTF8.Decode(device.series), "0000000000"), true))
                    .Where(device => device.Printer is not null).ToArray();
        }

        public async Task<IEnumerable<EnumPrinterItem>> EnumPrinterAsync()
        {
            if (EmxPrinter.ActionMode == ActionMode.Normal)
            {
                // The device list is awaited before the serial list is requested, so the two calls
                // run one after another, not in parallel.
                var device_list =  await EmxPrinter.EnumDeviceListAsync();
                var serial_list = await EmxPrinter.EnumSerialNoListAsync();

                return device_list.Select(device => new EnumPrinterItem(
                    EmxPrinter.Create(
                        System.Text.Encoding.UTF8.Decode(device.name),
                        System.Text.Encoding.UTF8.Decode(device.series),
                        serial_list.Where(serial => serial.name.SequenceEqual(device.name)).Any() ?
                        System.Text.Encoding.UTF8.Decode(serial_list.Where(serial => serial.name.SequenceEqual(device.name)).First().serial) : "0000000000"),
                    device.is_online))
                    .Where(device => device.Printer is not null).ToArray();
            }

            // Same fallback as the synchronous path: no serial lookup, and every item is marked
            // online.
            var ret = await EmxPrinter.EnumDeviceListAsync();
            return ret.Select
                (device => new EnumPrinterItem
                (EmxPrinter.Create(
                    System.Text.Encoding.UTF8.Decode(device.name),
                    System.Text.Encoding.UTF8.Decode(device.series), "0000000000"), true))
                    .Where(device => device.Printer is not null).ToArray();
        }
    }
}
