/*
 * Tests the printer media parameter classes and the P900 media edit view model. The round-trip
 * test fills every writable property of each model's parameter class and converts it to its SDK
 * record. It then copies that record through unmanaged memory, converts it back, and compares each
 * property. The view model tests check how it clamps values, rejects bad input and opens with an
 * unusual profile set.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using MediaAssistant.Core.Entities;
using MediaAssistant.Printers;
using MediaAssistant.Printers.Entities;
using MediaAssistant.Printers.P110;
using MediaAssistant.Printers.P205;
using MediaAssistant.Printers.P53;
using MediaAssistant.Printers.P75;
using MediaAssistant.Printers.P85;
using MediaAssistant.Printers.P900;
using MediaAssistant.Printers.SDK;
using Xunit;

namespace MediaAssistant.Tests
{
    public class PrintersRulesTests
    {
        /// <summary>Gives every settable property a value distinct from its default and from the others.</summary>
        static T Filled<T>() where T : MechaParamInfoBase, new()
        {
            var info = new T();
            // The counter starts at 1 and is bumped before each property, so the first writable
            // property gets 2, the next 3, and so on.
            var n = 1;
            foreach (var p in typeof(T).GetProperties().Where(o => o.CanWrite))
            {
                n++;
                if (p.PropertyType == typeof(int)) p.SetValue(info, n);
                else if (p.PropertyType == typeof(uint)) p.SetValue(info, (uint)(n + 1000));
                else if (p.PropertyType == typeof(bool)) p.SetValue(info, true);
                else if (p.PropertyType == typeof(string)) p.SetValue(info, p.Name.Substring(0, Math.Min(10, p.Name.Length)) + n);
            }
            return info;
        }

        static void AssertRoundTrip<T>() where T : MechaParamInfoBase, new()
        {
            var original = Filled<T>();
            CPBCommon blob = original.ToPrinterValue();
            Assert.NotNull(blob);

            // Through the native layout, as the printer library receives and returns it.
            var size = Marshal.SizeOf(blob.GetType());
            // The buffer is sized from the record's runtime type, not CPBCommon, so it holds the
            // whole derived layout.
            var ptr = Marshal.AllocHGlobal(size);
            try
            {
                // False is passed because freshly allocated memory holds no earlier structure
                // whose contents would need freeing.
                Marshal.StructureToPtr(blob, ptr, false);
                blob = (CPBCommon)Marshal.PtrToStructure(ptr, blob.GetType());
            }
            finally
            {
                Marshal.FreeHGlobal(ptr);
            }

            var back = blob.ToAppValue();
            // Each model's record must convert back to that same model type, not just to some
            // MechaParamInfoBase.
            Assert.IsType<T>(back);
            // PrinterMediaInfoP900.AutoCutting has no counterpart in the P900 SDK record (SdkValueConverter maps none).
            foreach (var p in typeof(T).GetProperties().Where(o => o.CanWrite && !(typeof(T) == typeof(PrinterMediaInfoP900) && o.Name == "AutoCutting")))
                Assert.True(Equals(p.GetValue(original), p.GetValue(back)), typeof(T).Name + "." + p.Name);
        }

        [Fact]
        public void MechaParametersOfEveryModelSurviveTheSdkRoundTrip()
        {
            AssertRoundTrip<PrinterMediaInfoP75>();
            AssertRoundTrip<PrinterMediaInfoP900>();
            AssertRoundTrip<PrinterMediaInfoP85>();
            AssertRoundTrip<PrinterMediaInfoP110>();
            AssertRoundTrip<PrinterMediaInfoP53>();
            AssertRoundTrip<PrinterMediaInfoP205>();
        }

        /// <summary>
        /// DryTime 5 gives the view model a known starting value that the edit tests can check
        /// against.
        /// </summary>
        static EditMediaP900ViewModel NewP900ViewModel(ProfileTypes profileType = ProfileTypes.RGB)
        {
            var emx = new EmxInfo(7, "SC-P900 Series", "emx", "a.emx", "/tmp/a.emx", DateTime.UtcNow, "", "", "", "Media",
                false, 0, 0, DateTime.UtcNow);
            var profiles = new[] { new IccProfileInfo(1, profileType, "/tmp/rgb.icc", "Mode") };
            var mecha = new PrinterMediaInfoP900 { DryTime = 5, MediaName = "Media" };
            return new EditMediaP900ViewModel(emx, profiles, mecha, null);
        }

        [Fact]
        public void EditViewModelClampsOutOfRangeValueToTheRangeLimit()
        {
            var vm = NewP900ViewModel();
            vm.DryTime = "250";
            // An input of 250 comes back as the upper limit 100, and -90 below becomes the lower
            // limit -70.
            Assert.Equal("100", vm.DryTime);
            vm.RollPaperFeedOffset = "-90";
            Assert.Equal("-70", vm.RollPaperFeedOffset);
            Assert.True(vm.IsModified);
        }

        [Fact]
        public void EditViewModelKeepsPreviousValueWhenInputIsNotANumber()
        {
            var vm = NewP900ViewModel();
            vm.DryTime = "abc";
            // Text that does not parse leaves the starting value 5 from the parameter object in
            // place.
            Assert.Equal("5", vm.DryTime);
        }

        [Fact]
        public void EditViewModelOpensForAProfileGroupHoldingOnlyACmyk2RgbProfile()
        {
            var vm = NewP900ViewModel(ProfileTypes.CMYK2RGB);
            // A group with only a CMYK2RGB profile fills neither path, and both read as empty
            // strings.
            Assert.Equal("", vm.RGBProfilePath);
            Assert.Equal("", vm.CMYKProfilePath);
        }
    }
}
