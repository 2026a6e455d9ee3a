/*
 * After loading its XAML, the main window starts an IPC server and brings itself to the front
 * whenever arguments arrive from another launch.
 */
using MediaAssistant.Utility;
using System.Windows;

namespace MediaAssistant.Views
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();

            #region プロセスの2重起動対策

            IpcNortifier.CreateServer();
            IpcNortifier.ArgsReceived += (_, __) =>
            {
                // Runs the window changes on the window's own thread, whatever thread raises the
                // event.
                Dispatcher.Invoke(() =>
                {
                    if (this.WindowState == WindowState.Minimized)
                    {
                        this.WindowState = WindowState.Normal;
                    }
                    this.Activate();
                });
            };

            #endregion

        }
    }
}
