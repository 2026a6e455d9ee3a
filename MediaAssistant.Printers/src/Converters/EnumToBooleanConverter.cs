/*
 * Binds an enum property to a group of buttons. Each binding's parameter names one enum member.
 * Display is true when the property holds that member, and checking a button writes that member
 * back.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace MediaAssistant.Printers.Converters
{
	public class EnumToBooleanConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			var param = parameter as string;
			if (string.IsNullOrEmpty(param)) return System.Windows.DependencyProperty.UnsetValue;
			// An empty or unknown member name yields UnsetValue rather than false.
			if (!Enum.IsDefined(value.GetType(), param)) return System.Windows.DependencyProperty.UnsetValue;
			return Enum.Parse(value.GetType(), param).Equals(value);
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			var param = parameter as string;
			if (string.IsNullOrEmpty(param)) return DependencyProperty.UnsetValue;
			// Called when a button becomes checked or unchecked alike; only a checked button
			// writes its member.
			if (!true.Equals(value)) return Binding.DoNothing;
			// targetType is used here because value is the bool, not the enum.
			return Enum.Parse(targetType, param);
		}
	}
}
