// Stands in for the XAML namespace mapping of the package Microsoft.Xaml.Behaviors.Wpf (not served here).
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/xaml/behaviors", "Microsoft.Xaml.Behaviors")]
