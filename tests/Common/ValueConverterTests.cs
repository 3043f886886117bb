/*
 * Drives ValueConverter through delegates held in MemberData tables, so one theory checks many
 * target types. Covered are scalars from strings, arrays and DBNull, Try variants that fall back
 * to a default, and error messages for unparsable input. It also covers matrix and array shaping,
 * and ScalarEquals across types and one-element arrays.
 */
using System;
using WorkflowForms;
using Xunit;

namespace CommonTests
{
    public class ValueConverterTests
    {
        public ValueConverterTests() => Locale.Init();

        /// <summary>
        /// Each call is wrapped in a Func&lt;object&gt;, so its result arrives boxed and
        /// Assert.Equal compares it with the expected value. An array input yields its first
        /// element and DBNull gives 0. GetDoubleValue reads "1,5" as 1.5 with a comma separator,
        /// while a failed TryGetIntValue returns the given 5.
        /// </summary>
        public static TheoryData<Func<object>, object> Conversions => new TheoryData<Func<object>, object>
        {
            { () => ValueConverter.GetIntValue("42"), 42 },
            { () => ValueConverter.GetIntValue(new object[] { "7", "8" }), 7 },
            { () => ValueConverter.GetIntValue(DBNull.Value), 0 },
            { () => ValueConverter.TryGetIntValue("1.5", 5), 5 },
            { () => ValueConverter.GetDoubleValue("1,5"), 1.5 },
            { () => ValueConverter.GetDecimalValue("2.25"), 2.25m },
            { () => ValueConverter.GetBoolValue(1), true },
            { () => ValueConverter.GetBoolValue("FALSE"), false },
            { () => ValueConverter.GetDateTimeValue("2024-05-01"), new DateTime(2024, 5, 1) },
            { () => ValueConverter.GetEnumValue<DayOfWeek>("monday"), DayOfWeek.Monday },
            { () => ValueConverter.TryGetEnumValue("Funday", DayOfWeek.Sunday), DayOfWeek.Sunday },
            { () => ValueConverter.GetStringValue(new[] { 3, 4 }), "3" },
            { () => ValueConverter.GetNullableStringValue(null), null },
        };

        [Theory]
        [MemberData(nameof(Conversions))]
        public void ConvertsValues(Func<object> convert, object expected)
        {
            Assert.Equal(expected, convert());
        }

        /// <summary>
        /// Each fragment names the bad input in quotes. When the caller passes its own text, as
        /// with "Width is wrong", that text comes first, followed by a line break.
        /// </summary>
        public static TheoryData<Func<object>, string> BadValues => new TheoryData<Func<object>, string>
        {
            { () => ValueConverter.GetIntValue("1.5"), "\"1.5\" is not an integer" },
            { () => ValueConverter.GetDoubleValue("abc"), "\"abc\" is not a number" },
            { () => ValueConverter.GetDecimalValue("abc"), "\"abc\" is not a number" },
            { () => ValueConverter.GetBoolValue("yes"), "\"yes\" is not a boolean" },
            { () => ValueConverter.GetDateTimeValue("soon"), "\"soon\" is not a date and time" },
            { () => ValueConverter.GetEnumValue<DayOfWeek>("Funday"), "enumeration DayOfWeek" },
            { () => ValueConverter.GetIntValue("x", "Width is wrong"), "Width is wrong\r\n" },
        };

        [Theory]
        [MemberData(nameof(BadValues))]
        public void BadValueIsReported(Func<object> convert, string message)
        {
            Assert.Contains(message, Assert.Throws<Exception>(() => convert()).Message);
        }

        [Fact]
        public void MatricesAndArrays()
        {
            // Each inner array is a row. Column 1 taken by GetArrayValue gives 2 from the first
            // row and 4 from the second, and a lone scalar becomes a one-by-one matrix.
            var matrix = new[] { new[] { 1, 2 }, new[] { 3, 4 } };
            Assert.True(ValueConverter.IsMatrix(matrix));
            Assert.False(ValueConverter.IsArrayOfScalar(matrix));
            Assert.Equal(new[] { new object[] { 1, 2 }, new object[] { 3, 4 } }, ValueConverter.GetMatrixValue(matrix));
            Assert.Equal(new object[] { 2, 4 }, ValueConverter.GetArrayValue(matrix, 1));
            Assert.Equal(new[] { new object[] { "a" } }, ValueConverter.GetMatrixValue("a"));
            // Elements are converted one by one, so a string and a long both become int.
            Assert.Equal(new[] { 1, 2 }, ValueConverter.GetIntArrayValue(new object[] { "1", 2L }));
        }

        /// <summary>
        /// A number and its string form compare equal. An array matches a scalar when its first
        /// element does, and an empty array matches null, while null against 1 does not match.
        /// </summary>
        [Theory]
        [InlineData(1, "1", true)]
        [InlineData("1", 1, true)]
        [InlineData(5, new object[] { 5, 6 }, true)]
        [InlineData(null, new object[0], true)]
        [InlineData("a", 1, false)]
        [InlineData(1, "x", false)]
        [InlineData(null, 1, false)]
        public void ScalarEquals(object? a, object b, bool expected)
        {
            Assert.Equal(expected, ValueConverter.ScalarEquals(a, b));
        }
    }
}
