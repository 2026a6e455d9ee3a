using System;
using System.Reflection;
using System.Windows;

namespace MediaAssistant.Services.ShowInformationService
{
    using Properties = MediaAssistant.Printers.Properties;
    class ShowInformationService : IShowInformationService
    {
        Window _owner;

        public ShowInformationService(Window owner) => _owner = owner;

        public void ShowVersionInfo()
        {
            var cap = Properties.Resources.Str_MainWindow_Ribbon_Information;
            var assembly = Assembly.GetExecutingAssembly();
            var product = GetCustomAttribute<AssemblyTitleAttribute>(assembly).Title;
            var version = GetCustomAttribute<AssemblyFileVersionAttribute>(assembly).Version;
            var copyright = GetCustomAttribute<AssemblyCopyrightAttribute>(assembly).Copyright;
            var notice = Properties.Resources.Str_Common_App_ProfileSolutionNotice;

            MessageBox.Show(_owner, $"{product} {version}\n{copyright}\n\n{notice}", cap, MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }

        /// <summary>
        /// Attribute.GetCustomAttribute returns null when the attribute is absent and throws when
        /// it is applied more than once.
        /// </summary>
        T GetCustomAttribute<T>(Assembly assembly) where T : System.Attribute => (T)Attribute.GetCustomAttribute(assembly, typeof(T));
    }
}
