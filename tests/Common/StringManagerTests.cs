/*
 * Tests StringManager switching the system locale between supported languages and refusing an
 * unsupported one. It also checks that an escaped line break inside a stored text is returned as a
 * real line break.
 */
using System;
using Common;
using Xunit;

namespace CommonTests
{
    public class StringManagerTests
    {
        public StringManagerTests() => Locale.Init();

        [Theory]
        [InlineData("ru-RU", "Отмена")]
        [InlineData("en-GB", "Cancel")]
        public void SystemLocaleChoosesTheText(string locale, string expected)
        {
            try
            {
                StringManager.SetSystemLocale(locale);
                Assert.Equal(expected, StringManager.GetSysString("cancel"));
            }
            finally
            {
                // The locale is static state shared by every test, so it is put back to en-US even
                // when the assertion fails.
                StringManager.SetSystemLocale("en-US");
            }
        }

        [Fact]
        public void UnsupportedLocaleIsRefused()
        {
            var e = Assert.Throws<Exception>(() => StringManager.SetSystemLocale("de-DE"));
            Assert.Contains("de-DE", e.Message);
            // A refused locale leaves the current culture untouched.
            Assert.Equal("en-US", StringManager.SystemCultureInfo.Name);
        }

        [Fact]
        public void EscapedLineBreakBecomesRealOne()
        {
            Assert.Equal("\nContinue loading the program?", StringManager.GetSysString("continue_program_loading"));
        }
    }
}
