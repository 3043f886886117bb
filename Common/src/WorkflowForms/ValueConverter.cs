/*
 * Turns loosely typed values into ints, doubles, decimals, bools, dates, strings, enums and
 * arrays. Every converter first calls GetScalarValue, which maps null, DBNull and empty arrays to
 * null and reduces nested arrays to their first element. For each type a TryGet core with a
 * nullable default checks a few runtime types, then parses ToString() under the current culture
 * and yields the default on failure; the other TryGet and GetNullable overloads only choose that
 * default. Get methods return a zero-like value for null input but throw a localized message when
 * parsing fails.
 */
using System;
using System.Data;
using System.Globalization;
using System.Linq;
using Common;

namespace WorkflowForms
{
	/// <summary>
	/// Converts a string expression to needed value 
	/// </summary>
	public class ValueConverter
	{
        /// <summary>
        /// PrepareStringValue swaps these into the current culture's decimal separator, so "3.5"
        /// and "3,5" both parse.
        /// </summary>
        private const char DOT = '.';
        private const char COMMA = ',';

        #region Get typed value

        private delegate object GetTypedValueMethod();

        /// <summary>
        /// Runs a throwing Get converter and replaces any failure with a plain Exception whose
        /// message is the caller's text, a CRLF and the full inner exception text with its stack
        /// trace; the original exception is not kept as InnerException.
        /// </summary>
        private static object GetTypedValue(GetTypedValueMethod function, object value, string errorException)
        {
            try
            {
                return function();
            }
            catch (Exception e)
            {
                throw new Exception(errorException + "\r\n" + e.ToString());
            }
        }

        #endregion

        #region Integer

        /// <summary>
        /// Returns a Int32 result that is converted from the string expression.
        /// </summary>
        /// <param name="value">Value to convert</param>
        /// <returns>Int32 value</returns>
        public static int GetIntValue(object value)
        {
            // Null, DBNull or an empty array gives 0 here, while text that is not an integer, such
            // as "abc", reaches the throw.
            if (GetScalarValue(value) == null)
                return 0;
            
            int? result = GetNullableIntValue(value);
            if (result.HasValue)
                return result.Value;
            throw new System.Exception(string.Format(StringManager.GetLogString("value_is_not_int"), GetStringValue(value)));
        }

        /// <summary>
        /// Returns a Int32 result that is converted from the string expression.
        /// </summary>
        /// <param name="value">Value to convert</param>
        /// <param name="errorException">Exception text while invalid converting</param>
        /// <returns>Int32 value</returns>
        public static int GetIntValue(object value, string errorException)
        {
            // The cast unboxes the result of GetTypedValue; any failure, including the localized
            // one, surfaces with errorException as its message.
            return (int)GetTypedValue(() => GetIntValue(value), value, errorException);
        }

        public static int? GetNullableIntValue(object value)
        {
            return TryGetIntValue(value, null);
        }

        public static int TryGetIntValue(object value)
        {
            return TryGetIntValue(value, 0);
        }

        /// <summary>
        /// The non-null default means the core cannot return null, so .Value never throws here.
        /// </summary>
        public static int TryGetIntValue(object value, int DefaultValue)
        {
            return TryGetIntValue(value, (int?)DefaultValue).Value;
        }

        /// <summary>
        /// Boxed short, int, long and bool are taken directly; every other type, such as double or
        /// string, goes through ToString and int.Parse, so 3.0 becomes "3" and then 3, while 2.5 or
        /// "2.5" returns the default.
        /// </summary>
        public static int? TryGetIntValue(object value, int? DefaultValue)
        {
            object cleanValue = GetScalarValue(value);

            if (cleanValue == null)
                return DefaultValue;

            if (cleanValue is short)
                return (int)(short)cleanValue;
            if (cleanValue is int)
                return (int)cleanValue;
            if (cleanValue is long)
                return (int)((long)cleanValue);
            if (cleanValue is bool)
                return ((bool)cleanValue) ? 1 : 0;

            // int.Parse uses the current culture with integer style: surrounding whitespace and a
            // sign are accepted, so " -42 " gives -42, but group separators as in "1,000" fail.
            string s = cleanValue.ToString();
            try
            {
                return int.Parse(s);
            }
            catch (Exception)
            {
                return DefaultValue;
            }
        }

        #endregion

        #region Double

        /// <summary>
        /// Returns a Double result that is converted from the string expression.
        /// </summary>
        /// <param name="value">Value to convert</param>
        /// <returns>Double value</returns>
        public static double GetDoubleValue(object value)
        {
            // Same order as GetIntValue: null-like input gives 0, unparseable text throws
            // value_is_not_number.
            if (GetScalarValue(value) == null)
                return 0;

            double? result = GetNullableDoubleValue(value);
            if (result.HasValue)
                return result.Value;
            throw new System.Exception(string.Format(StringManager.GetLogString("value_is_not_number"), GetStringValue(value)));
        }

        /// <summary>
        /// Returns a Double result that is converted from the string expression.
        /// </summary>
        /// <param name="value">Value to convert</param>
        /// <param name="errorException">Exception text while invalid converting</param>
        /// <returns>Double value</returns>
        public static double GetDoubleValue(object value, string errorException)
        {
            return (double)GetTypedValue(() => GetDoubleValue(value), value, errorException);
        }

        public static double? GetNullableDoubleValue(object value)
        {
            return TryGetDoubleValue(value, null);
        }

        public static double TryGetDoubleValue(object value)
        {
            return TryGetDoubleValue(value, 0.0d);
        }

        public static double TryGetDoubleValue(object value, double DefaultValue)
        {
            return TryGetDoubleValue(value, (double?)DefaultValue).Value;
        }

        /// <summary>
        /// Only a boxed double or bool skips parsing; an int, decimal or float is turned into text
        /// and parsed back through PrepareStringValue under the current culture.
        /// </summary>
        public static double? TryGetDoubleValue(object value, double? DefaultValue)
        {
            object cleanValue = GetScalarValue(value);

            if (cleanValue == null)
                return DefaultValue;

            if (cleanValue is double)
                return (double)cleanValue;
            if (cleanValue is bool)
                return ((bool)cleanValue) ? 1.0d : 0.0d;

            try
            {
                string stringValue;
                NumberFormatInfo numberFormat;
                PrepareStringValue(cleanValue, out stringValue, out numberFormat);
                return double.Parse(stringValue, numberFormat);
            }
            catch (Exception)
            {
                return DefaultValue;
            }
        }

        #endregion

        #region Decimal

        /// <summary>
        /// Returns a Decimal result that is converted from the string expression.
        /// </summary>
        /// <param name="value">Value to convert</param>
        /// <returns>Decimal value</returns>
        public static decimal GetDecimalValue(object value)
        {
            // Shares value_is_not_number with the double converter, so the error text does not
            // tell the two apart.
            if (GetScalarValue(value) == null)
                return 0.0m;

            decimal? result = GetNullableDecimalValue(value);
            if (result.HasValue)
                return result.Value;
            throw new System.Exception(string.Format(StringManager.GetLogString("value_is_not_number"), GetStringValue(value)));
        }

        /// <summary>
        /// Returns a Decimal result that is converted from the string expression.
        /// </summary>
        /// <param name="value">Value to convert</param>
        /// <param name="errorException">Exception text while invalid converting</param>
        /// <returns>Decimal value</returns>
        public static decimal GetDecimalValue(object value, string errorException)
        {
            return (decimal)GetTypedValue(() => GetDecimalValue(value), value, errorException);
        }

        public static decimal? GetNullableDecimalValue(object value)
        {
            return TryGetDecimalValue(value, null);
        }

        public static decimal TryGetDecimalValue(object value)
        {
            return TryGetDecimalValue(value, decimal.Zero);
        }

        public static decimal TryGetDecimalValue(object value, decimal DefaultValue)
        {
            return TryGetDecimalValue(value, (decimal?)DefaultValue).Value;
        }

        /// <summary>
        /// Mirrors the double core but keeps only decimal and bool as direct cases; a boxed double
        /// such as 0.1 is formatted and parsed back into 0.1m.
        /// </summary>
        public static decimal? TryGetDecimalValue(object value, decimal? DefaultValue)
        {
            object cleanValue = GetScalarValue(value);

            if (cleanValue == null)
                return DefaultValue;

            if (cleanValue is decimal)
                return (decimal)cleanValue;
            if (cleanValue is bool)
                return ((bool)cleanValue) ? 1.0m : 0.0m;

            try
            {
                string stringValue;
                NumberFormatInfo numberFormat;
                PrepareStringValue(cleanValue, out stringValue, out numberFormat);
                return decimal.Parse(stringValue, numberFormat);
            }
            catch (Exception)
            {
                return DefaultValue;
            }
        }

        /// <summary>
        /// Lets text written with either dot or comma parse under the current culture. Example:
        /// where the separator is ',', "3.14" has no comma, so the dot is replaced and "3,14"
        /// parses as 3.14; where it is '.', "3,14" becomes "3.14". Text already holding the
        /// culture's separator is left untouched, and only the separator's first character is used.
        /// </summary>
        private static void PrepareStringValue(object convertedValue, out string stringValue, out NumberFormatInfo numberFormat)
        {
            stringValue = convertedValue.ToString();
            numberFormat = CultureInfo.CurrentCulture.NumberFormat;
            char decimalSeparator = numberFormat.NumberDecimalSeparator[0];

            if (stringValue.IndexOf(decimalSeparator) == -1)
                stringValue = stringValue.Replace(decimalSeparator == COMMA ? DOT : COMMA, decimalSeparator);
        }

        #endregion

        #region Boolean

        /// <summary>
        /// Returns a Boolean result that is converted from the string expression.
        /// </summary>
        /// <param name="value">Value to convert</param>
        /// <returns>Boolean value</returns>
        public static bool GetBoolValue(object value)
        {
            // Null-like input gives false; text that is not a boolean word throws
            // value_is_not_bool.
            if (GetScalarValue(value) == null)
                return false;

            bool? result = GetNullableBoolValue(value);
            if (result.HasValue)
                return result.Value;
            throw new System.Exception(string.Format(StringManager.GetLogString("value_is_not_bool"), GetStringValue(value)));
        }

        /// <summary>
        /// Returns a Boolean result that is converted from the string expression.
        /// </summary>
        /// <param name="value">Value to convert</param>
        /// <param name="errorException">Exception text while invalid converting</param>
        /// <returns>Boolean value</returns>
        public static bool GetBoolValue(object value, string errorException)
        {
            return (bool)GetTypedValue(() => GetBoolValue(value), value, errorException);
        }

        public static bool? GetNullableBoolValue(object value)
        {
            return TryGetBoolValue(value, null);
        }

        public static bool TryGetBoolValue(object value)
        {
            return TryGetBoolValue(value, false);
        }

        public static bool TryGetBoolValue(object value, bool DefaultValue)
        {
            return TryGetBoolValue(value, (bool?)DefaultValue).Value;
        }

        /// <summary>
        /// Integers count as true only when positive, so -1 and 0 both give false. Text goes
        /// through bool.Parse, which accepts "true" or "false" in any case with surrounding
        /// whitespace, so the string "1" returns the default while the int 1 returns true.
        /// </summary>
        public static bool? TryGetBoolValue(object value, bool? DefaultValue)
        {
            object cleanValue = GetScalarValue(value);

            if (cleanValue == null)
                return DefaultValue;

            if (cleanValue is bool)
                return (bool)cleanValue;
            if (cleanValue is short)
                return ((short)cleanValue) > 0 ? true : false;
            if (cleanValue is int)
                return ((int)cleanValue) > 0 ? true : false;
            if (cleanValue is long)
                return ((long)cleanValue) > 0 ? true : false;

            string s = cleanValue.ToString();
            try
            {
                return bool.Parse(s);
            }
            catch (Exception)
            {
                return DefaultValue;
            }
        }
        #endregion

        #region DateTime

        /// <summary>
        /// Returns a DateTime result that is converted from the string expression.
        /// </summary>
        /// <param name="value">Value to convert</param>
        /// <returns>DateTime value</returns>
        public static DateTime GetDateTimeValue(object value)
        {
            // Null-like input gives DateTime.MinValue instead of throwing; unparseable text throws
            // value_is_not_date_time.
            if (GetScalarValue(value) == null)
                return DateTime.MinValue;

            DateTime? result = GetNullableDateTimeValue(value);
            if (result.HasValue)
                return result.Value;
            throw new System.Exception(string.Format(StringManager.GetLogString("value_is_not_date_time"), GetStringValue(value)));
        }

        /// <summary>
        /// Returns a DateTime result that is converted from the string expression.
        /// </summary>
        /// <param name="value">Value to convert</param>
        /// <param name="errorException">Exception text while invalid converting</param>
        /// <returns>DateTime value</returns>
        public static DateTime GetDateTimeValue(object value, string errorException)
        {
            return (DateTime)GetTypedValue(() => GetDateTimeValue(value), value, errorException);
        }

        public static DateTime? GetNullableDateTimeValue(object value)
        {
            return TryGetDateTimeValue(value, null);
        }

        public static DateTime TryGetDateTimeValue(object value)
        {
            return TryGetDateTimeValue(value, DateTime.MinValue);
        }

        public static DateTime TryGetDateTimeValue(object value, DateTime DefaultValue)
        {
            return TryGetDateTimeValue(value, (DateTime?)DefaultValue).Value;
        }

        /// <summary>
        /// A boxed DateTime passes through; any other value is formatted and parsed by
        /// DateTime.Parse under the current culture, so the same text can give different dates, or
        /// fail, under different cultures.
        /// </summary>
        public static DateTime? TryGetDateTimeValue(object value, DateTime? DefaultValue)
        {
            object cleanValue = GetScalarValue(value);

            if (cleanValue == null)
                return DefaultValue;

            if (cleanValue is DateTime)
                return (DateTime)cleanValue;

            string s = cleanValue.ToString();
            try
            {
                return DateTime.Parse(s);
            }
            catch (Exception)
            {
                return DefaultValue;
            }
        }
        #endregion

        #region String

        /// <summary>
        /// Converts a value expression to string.
        /// </summary>
        /// <param name="value">Value to convert</param>
        /// <returns>String representation</returns>
        public static string GetStringValue(object value)
		{
			return GetStringValue(value, "");
		}

		public static string GetNullableStringValue(object value)
		{
            return GetStringValue(value, null);
		}

		/// <summary>
		/// GetScalarValue decides the result: null, DBNull and empty arrays give DefaultValue
		/// (empty text for GetStringValue, null for GetNullableStringValue), and an array gives its
		/// first element's text, so new[] {"a", "b"} yields "a".
		/// </summary>
		public static String GetStringValue(object value, string DefaultValue)
		{
            object cleanValue = GetScalarValue(value);

            if (cleanValue == null)
                return DefaultValue;
            
            return cleanValue.ToString();
		}

		#endregion

		#region Enum

		public static T GetEnumValue<T>(object value)
		{
			// With a null default a bad, null or empty value throws the value_is_not_enum error.
			return TryGetEnumValue<T>(value, null);
		}

		/// <summary>
		/// The enum default is passed on as its name, which the string overload parses back.
		/// </summary>
		public static T TryGetEnumValue<T>(object value, T DefaultValue)
		{
			return TryGetEnumValue<T>(value, DefaultValue.ToString());
		}

        /// <summary>
        /// Parsing ignores case and, through Enum.Parse, also accepts numeric text. A null-like
        /// value returns the default when one is given; with no default the null reaches
        /// Enum.Parse, fails, and ends in the value_is_not_enum error.
        /// </summary>
        public static T TryGetEnumValue<T>(object value, string DefaultValue)
        {
            object cleanValue = GetScalarValue(value);
            if (cleanValue == null && DefaultValue != null)
                return (T)Enum.Parse(typeof(T), DefaultValue, true);
            
            string s = cleanValue?.ToString();
            try
            {
                return (T)Enum.Parse(typeof(T), s, true);
            }
            catch (Exception)
            {
                // A default that is itself not a valid name throws from Enum.Parse instead of
                // giving the localized error.
                if (DefaultValue != null)
                    return (T)Enum.Parse(typeof(T), DefaultValue, true);

                throw new System.Exception(
                    string.Format(StringManager.GetLogString("value_is_not_enum"), GetStringValue(value), typeof(T).Name));
            }
		}

		#endregion

		#region Check and Getting Array Values

		/// <summary>
		/// True only for jagged arrays such as int[][] or object[][]; an object[] whose items
		/// happen to be arrays, or a rectangular int[,], counts as a plain array.
		/// </summary>
		public static bool IsMatrix(object value)
		{
			if (value != null)
			{
				Type type = value.GetType();
				return type.IsArray && (type.GetElementType() != null) && type.GetElementType().IsArray;
			}
			else
				return false;
		}

		public static bool IsArray(object value)
		{
			return (value != null) && value.GetType().IsArray;
		}

		/// <summary>
		/// True for any array whose element type is not an array, including an object[] holding
		/// arrays.
		/// </summary>
		public static bool IsArrayOfScalar(object value)
		{
			if (value != null)
			{
				Type type = value.GetType();
				return type.IsArray && ((type.GetElementType() != null && !type.GetElementType().IsArray) || type.GetElementType() == null);
			}
			else
				return false;
		}

		public static bool IsScalar(object value)
		{
			return !IsArray(value);
		}

		/// <summary>
		/// Every converter relies on this normalisation. Example: new object[] { new int[] { 7, 8 }
		/// } gives 7, new int[0] gives null, and new object[] { DBNull.Value } gives null through
		/// the second DBNull check.
		/// </summary>
		public static object GetScalarValue(object value)
		{
			if (value == null)
				return null;

            if (value == DBNull.Value)
                return null;

            object curObject = value;
			// При конце итераций curObject всегда будет иметь скалярный тип
			while (curObject is Array)
			{
				Array curArray = (Array)curObject;
				if (curArray.Length > 0)
					curObject = curArray.GetValue(0);
				else
					return null;
			}
            if (curObject == DBNull.Value)
                return null;

            return curObject;
		}

		/// <summary>
		/// Shapes any value into rows: an object[][] is returned as the same instance, other jagged
		/// arrays are rebuilt row by row, a flat array becomes one row and a scalar one cell, so 5
		/// gives [[5]] and int[] {1, 2} gives [[1, 2]].
		/// </summary>
		public static object[][] GetMatrixValue(object value)
		{
			if (IsMatrix(value))
			{
				if (value is object[][])
					return (object[][])value;
				else
				{
					object[][] res = new object[((Array)value).Length][];
					int i = 0;
					foreach (Array item in (Array)value)
						res[i++] = GetArrayValue(item);
					return res;
				}
			}
			else
			{
				if (IsArray(value))
					return new object[][] { GetArrayValue(value) };
				else
					return new object[][] { new object[] { value } };
			}
		}

		public static object[] GetArrayValue(object value)
		{
			return GetArrayValue(value, 0);
		}

		/// <summary>
		/// For a jagged array, columnIndex picks one item from every row: {{1, 2}, {3, 4}} with
		/// column 1 gives [2, 4], and a row shorter than columnIndex + 1 throws. Otherwise
		/// columnIndex is ignored; an object[] comes back as the same instance, other arrays are
		/// copied into a new object[], and a scalar, even null, is wrapped as one item.
		/// </summary>
		public static object[] GetArrayValue(object value, int columnIndex)
		{
			if (IsMatrix(value))
			{
				Array arr = (Array)value;
				object[] result = new object[arr.Length];
				int i = 0;
				foreach (Array item in arr)
					result[i++] = item.GetValue(columnIndex);
				return result;
			}
			else
			{
				if (IsArray(value))
				{
					if (value is object[])
						return (object[])value;
					else
					{
						Array arr = (Array)value;
						object[] result = new object[arr.Length];
						int i = 0;
						foreach (object item in arr)
							result[i++] = item;
						return result;
					}
				}
				else
					return new object[] { value };
			}
		}

		/// <summary>
		/// Goes through GetArrayValue with column 0, so a jagged array yields its first column;
		/// null items become empty text through GetStringValue.
		/// </summary>
		public static string[] GetStringArrayValue(object value)
		{
			object[] arr = GetArrayValue(value);
			string[] result = new string[arr.Length];
			int i = 0;
			foreach (object item in arr)
				result[i++] = GetStringValue(item);
			return result;
		}

		/// <summary>
		/// Each item uses the throwing GetIntValue: null items become 0, and one unconvertible item
		/// aborts the whole array with its exception. The double, decimal, bool and date variants
		/// below follow the same rule with their own zero-like values.
		/// </summary>
		public static int[] GetIntArrayValue(object value)
		{
			object[] arr = GetArrayValue(value);
			int[] result = new int[arr.Length];
			int i = 0;
			foreach (object item in arr)
				result[i++] = GetIntValue(item);
			return result;
		}

		public static double[] GetDoubleArrayValue(object value)
		{
			object[] arr = GetArrayValue(value);
			double[] result = new double[arr.Length];
			int i = 0;
			foreach (object item in arr)
				result[i++] = GetDoubleValue(item);
			return result;
		}

		public static decimal[] GetDecimalArrayValue(object value)
		{
			object[] arr = GetArrayValue(value);
			decimal[] result = new decimal[arr.Length];
			int i = 0;
			foreach (object item in arr)
				result[i++] = GetDecimalValue(item);
			return result;
		}

		public static bool[] GetBoolArrayValue(object value)
		{
			object[] arr = GetArrayValue(value);
			bool[] result = new bool[arr.Length];
			int i = 0;
			foreach (object item in arr)
				result[i++] = GetBoolValue(item);
			return result;
		}

		public static DateTime[] GetDateTimeArrayValue(object value)
		{
			object[] arr = GetArrayValue(value);
			DateTime[] result = new DateTime[arr.Length];
			int i = 0;
			foreach (object item in arr)
				result[i++] = GetDateTimeValue(item);
			return result;
		}
        /// <summary>
        /// Compares after normalising both values with GetScalarValue, converting the second to the
        /// first's runtime type through Convert.ChangeType, so the first value's type decides: 5
        /// and "5" compare as ints and "5" and 5 as strings, both equal. Two null-like values are
        /// equal, a single null-like value is not, and a conversion error, such as 1 against "abc",
        /// gives false.
        /// </summary>
        public static bool ScalarEquals(object value1, object value2)
        {
            try
            {
                object value1C = GetScalarValue(value1);
                object value2C = GetScalarValue(value2);

                if (value1C != null && value1C != DBNull.Value
                    && value2C != null && value2C != DBNull.Value)
                {
                    object value2T = Convert.ChangeType(value2C, value1C.GetType());
                    return value1C.Equals(value2T);
                }

                if ((value1C == null && value2C == null) ||
                    (value1C == DBNull.Value && value2C == DBNull.Value)
                    )
                    return true;
            }
            catch {
            }

            return false;
        }

        #endregion
    }
}
