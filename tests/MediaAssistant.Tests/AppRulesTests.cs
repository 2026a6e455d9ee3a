/*
 * Checks the start-up rules of the program without WPF. CommandLineParser turns the arguments into
 * an option dictionary, and MainWindowViewModel.SelectInitialTab chooses the first tab from those
 * options and the printer list. InitializeAsync returns the error value App acts on. Each test
 * builds its view model through MainWindow, whose printer enumeration is a mock that returns the
 * printers given to it. The Japanese-culture test changes process-wide culture and restores it in
 * finally.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using MediaAssistant.Core.Entities;
using MediaAssistant.Core.UseCases.PrinterEnumration;
using MediaAssistant.Utility;
using MediaAssistant.ViewModels;
using Moq;
using Xunit;

namespace MediaAssistant.Tests
{
    /// <summary>
    /// The program's start-up rules that run without WPF: the options, the first tab and the
    /// start results App acts on. (The IPC ping of a second start cannot run here: Mono's IPC
    /// channel is not securable, and IpcNortifier registers its channels with ensureSecurity true.
    /// MediaExportViewModel holds a Window and cannot load here, so start-up is followed only up
    /// to where the tabs get their printers.)
    /// </summary>
    public class AppRulesTests
    {
        /// <summary>
        /// The mocked enumeration returns exactly the given printers; with none given, it returns
        /// an empty array. Every other dependency of the view models is passed as null.
        /// </summary>
        private static MainWindowViewModel MainWindow(params EnumPrinterItem[] printers)
        {
            var enumService = new Mock<IEnumPrinterService>();
            enumService.Setup(e => e.EnumPrinterAsync()).ReturnsAsync(printers);
            return new MainWindowViewModel(
                new MediaManagementViewModel(null, null, null, null),
                new MediaDownloadViewModel(null, null, null, null, null, null),
                new ThirdVendorMediaInfoViewModel(null, null, null, null),
                new PrinterEnumrationUseCase(enumService.Object, null), null, null, null);
        }

        /// <summary>
        /// Each item has the given queue name and the same series, "SC-P700 Series", so tests can
        /// tell printers apart only by queue name.
        /// </summary>
        private static EnumPrinterItem Printer(string queue)
        {
            var printer = new Mock<IEmxPrinter>();
            printer.SetupGet(p => p.QueueName).Returns(queue);
            printer.SetupGet(p => p.Series).Returns("SC-P700 Series");
            return new EnumPrinterItem(printer.Object, false);
        }

        [Fact]
        public void OptionsTakeTheFollowingValueUnlessItIsAnotherOptionAndLooseWordsAreSkipped()
        {
            // "loose" comes before any option and is dropped. "-download" is followed by "-t",
            // another option, so it gets a null value. That leaves 3 entries.
            var options = new CommandLineParser(new[] { "loose", "-p", "Queue 1", "-download", "-t", "dark" }).Options;

            Assert.Equal(3, options.Count);
            Assert.Equal("Queue 1", options["-p"]);
            Assert.Null(options["-download"]);
            Assert.Equal("dark", options["-t"]);
        }

        [Fact]
        public void ARepeatedOptionTakesItsLastValue()
        {
            // The second "-p" overwrites the first entry, so "B" wins.
            Assert.Equal("B", new CommandLineParser(new[] { "-p", "A", "-p", "B" }).Options["-p"]);
        }

        /// <summary>
        /// Only "-download" leads to the download tab. "-edit" and an empty argument list both fall
        /// back to the management tab.
        /// </summary>
        [Theory]
        [InlineData(new[] { "-download" }, true)]
        [InlineData(new[] { "-edit" }, false)]
        [InlineData(new string[0], false)]
        public void DownloadOpensTheDownloadTabAndEverythingElseTheManagementTab(string[] args, bool download)
        {
            var vm = MainWindow();

            vm.SelectInitialTab(new CommandLineParser(args).Options, new[] { Printer("Q") });

            Assert.Same(download ? vm.DownloadViewModel : vm.ManagementViewModel, vm.SelectedTab);
            Assert.True(vm.SelectedTab.IsActive);
        }

        [Fact]
        public void InJapanAPrinterOfTheP900ClassNamedByPOpensTheThirdVendorTab()
        {
            // Both cultures are saved first so that finally can restore them whether or not the
            // assertions pass.
            var culture = CultureInfo.CurrentCulture;
            var uiCulture = CultureInfo.CurrentUICulture;
            try
            {
                CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = new CultureInfo("ja-JP");
                var vm = MainWindow();

                // "-p" names Q2, the second of two printers, so the choice depends on the queue
                // name and the ja-JP culture set above, not on list order.
                vm.SelectInitialTab(new CommandLineParser(new[] { "-p", "Q2" }).Options, new[] { Printer("Q1"), Printer("Q2") });

                Assert.Same(vm.ThirdVendorMediaInfoViewModel, vm.SelectedTab);
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
                CultureInfo.CurrentUICulture = uiCulture;
            }
        }

        [Fact]
        public async Task APThatNamesNoPrinterIsNotSupported()
        {
            var vm = MainWindow(Printer("Q1"));

            // "Other" matches no enumerated queue name, so InitializeAsync returns
            // NotSupportedPrinter instead of choosing a tab.
            var error = await vm.InitializeAsync(new CommandLineParser(new[] { "-p", "Other" }).Options);

            Assert.Equal(MainWindowViewModelErrors.NotSupportedPrinter, error);
        }

        [Fact]
        public async Task NoPrinterEndsTheStart()
        {
            // MainWindow() with no arguments makes the enumeration return an empty array, which
            // InitializeAsync reports as PrinterNotFound.
            var vm = MainWindow();

            Assert.Equal(MainWindowViewModelErrors.PrinterNotFound, await vm.InitializeAsync(new CommandLineParser(new string[0]).Options));
        }
    }
}
