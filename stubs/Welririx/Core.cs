// Stand-in for the Welririx framework (which cannot be had): results, conversions and the server's clock.
using System;
using System.Globalization;
using System.Linq;

namespace Welririx.Core
{
	/// <summary>
	/// The outcome of an operation: success, no data found, or one or more failures with a code and a description.
	/// </summary>
	public class Result
	{
		private readonly Result[] failed;

		public long Code { get; private set; }
		public string Description { get; private set; }
		public bool IsNoDataFound { get; private set; }
		public bool IsSuccess { get { return failed.Length == 0; } }

		public static Result Success { get { return new Result(new Result[0], false); } }
		public static Result NoDataFound { get { return new Result(new Result[0], true); } }

		public Result(long code, string description)
		{
			Code = code;
			Description = description;
			failed = new Result[] { this };
		}

		private Result(Result[] failed, bool noDataFound)
		{
			this.failed = failed;
			IsNoDataFound = noDataFound;
			if (failed.Length > 0)
			{
				Code = failed[0].Code;
				Description = failed[0].Description;
			}
		}

		public static Result operator +(Result left, Result right)
		{
			return new Result(left.failed.Concat(right.failed).ToArray(), left.IsNoDataFound || right.IsNoDataFound);
		}

		public bool HasCode(long code)
		{
			return failed.Any(r => r.Code == code);
		}

		public Result[] GetFailedResults()
		{
			return failed.ToArray();
		}
	}

	public static class Converter
	{
		private static string Text(object value)
		{
			return value == null || value is DBNull ? "" : Convert.ToString(value, CultureInfo.InvariantCulture).Trim();
		}

		public static decimal ConvertToDecimal(object value)
		{
			string text = Text(value);
			return text.Length == 0 ? 0m : decimal.Parse(text, NumberStyles.Any, CultureInfo.InvariantCulture);
		}

		public static int CastToInt(object value)
		{
			return value is int ? (int)value : (int)ConvertToDecimal(value);
		}

		public static double CastToDouble(object value)
		{
			return (double)ConvertToDecimal(value);
		}

		/// <summary>Converts a value to the given type; empty text gives the type's default.</summary>
		public static object ChangeType(object value, Type type)
		{
			Type target = Nullable.GetUnderlyingType(type) ?? type;
			if (value == null || value is DBNull || target.IsInstanceOfType(value))
			{
				return value is DBNull ? null : value;
			}
			string text = Text(value);
			if (text.Length == 0)
			{
				return type.IsValueType && Nullable.GetUnderlyingType(type) == null ? Activator.CreateInstance(type) : (target == typeof(string) ? "" : null);
			}
			if (target.IsEnum)
			{
				return Enum.Parse(target, text);
			}
			if (target == typeof(DateTime))
			{
				return DateTime.Parse(text, CultureInfo.InvariantCulture);
			}
			if (target == typeof(int) || target == typeof(decimal) || target == typeof(double))
			{
				return Convert.ChangeType(ConvertToDecimal(text), target, CultureInfo.InvariantCulture);
			}
			return Convert.ChangeType(text, target, CultureInfo.InvariantCulture);
		}

		/// <summary>The text a control shows for a value.</summary>
		public static string ToText(object value, int decimalPlaces = -1)
		{
			if (value is DateTime)
			{
				DateTime date = (DateTime)value;
				return date.ToString(date.TimeOfDay == TimeSpan.Zero ? "yyyy-MM-dd" : "yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture);
			}
			if (decimalPlaces >= 0 && (value is decimal || value is double))
			{
				return Convert.ToDecimal(value).ToString("N" + decimalPlaces, CultureInfo.InvariantCulture);
			}
			return Text(value);
		}
	}

	public static class ServerApplication
	{
		public static DateTime GetDateNow()
		{
			return DateTime.Now;
		}

		public static DateTime GetDateToday()
		{
			return DateTime.Today;
		}
	}
}
