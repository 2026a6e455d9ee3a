/*
 * WPF binding converters that show a stored integer as a scaled decimal and turn the edited
 * decimal back into an integer. DecimalConverter divides by ten to the power of the parameter's
 * digit count, or 2 when no parameter is given. SecondsToMinutesConverter shows seconds as
 * minutes. Any exception in either direction returns the input value unchanged.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace MediaAssistant.Printers.Converters
{
	/// <summary>2桁の小数で値を管理するクラス</summary>
	public class DecimalConverter : IValueConverter
	{
		readonly int DefaultDigit = 2;

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			try
			{
				var digit = parameter != null ? System.Convert.ToInt32(parameter) : DefaultDigit;
				// With no parameter, 1234 gives 1234 / 100 = 12.34.
				return System.Convert.ToDecimal(value) / System.Convert.ToDecimal(Math.Pow(10, digit));
			}
			catch (Exception) { return value; }
		}

		public object ConvertBack(object value, Type targetTypes, object parameter, CultureInfo culture)
		{
			try
			{
				var digit = parameter != null ? System.Convert.ToInt32(parameter) : DefaultDigit;
				// The int cast truncates toward zero, so 12.345 * 100 = 1234.5 becomes 1234.
				return (int)(System.Convert.ToDecimal(value) * System.Convert.ToDecimal(Math.Pow(10, digit)));
			}
			catch (Exception) { return value; }
		}
	}

	/// <summary>NN.Nm単位に変換するクラス</summary>
	public class SecondsToMinutesConverter : IValueConverter
	{
		readonly int DefaultDigit = 1;

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			try { return System.Convert.ToDecimal(value) / 60; }
			catch (Exception) { return value; }
		}

		public object ConvertBack(object value, Type targetTypes, object parameter, CultureInfo culture)
		{
			try
			{
				var digit = parameter != null ? System.Convert.ToInt32(parameter) : DefaultDigit;
				var cutter = System.Convert.ToDecimal(Math.Pow(10, digit));
				// Cuts the minutes to digit decimals before scaling. With digit 1, 2.57 becomes
				// 25.7, truncates to 25, goes back to 2.5, then becomes 150 seconds.
				var value10s = Math.Truncate(System.Convert.ToDecimal(value) * cutter) / cutter;
				return (int)(value10s * 60);
			}
			catch (Exception) { return value; }
		}
	}
}
