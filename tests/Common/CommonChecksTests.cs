/*
 * Table tests for the static checks in WorkflowForms.Common, aliased here as Checks. These cover
 * the INN, KPP, OGRN and SNILS identifier validators, e-mail and wildcard matching, colour
 * blending, path cleanup and the duplicate-key dictionary helper. Each valid identifier is paired
 * with a copy whose last digit differs, so the final check digit is what decides the result.
 */
using System;
using System.Collections.Generic;
using System.IO;
using WorkflowForms;
using Xunit;
using Checks = WorkflowForms.Common;

namespace CommonTests
{
    public class CommonChecksTests
    {
        /// <summary>
        /// Both the ten- and twelve-digit forms pass. A five-digit value and one ending in letters
        /// fail whatever their digits.
        /// </summary>
        [Theory]
        [InlineData("7707083893", true)]
        [InlineData("500100732259", true)]
        [InlineData("7707083894", false)]
        [InlineData("500100732258", false)]
        [InlineData("12345", false)]
        [InlineData("77070838ab", false)]
        public void INN(string value, bool expected) => Assert.Equal(expected, Checks.IsINN(value));

        /// <summary>
        /// Letters are accepted in the fifth and sixth places, but the value must be exactly nine
        /// characters long.
        /// </summary>
        [Theory]
        [InlineData("773601001", true)]
        [InlineData("7736AB001", true)]
        [InlineData("77360100", false)]
        public void KPP(string value, bool expected) => Assert.Equal(expected, Checks.IsKPP(value));

        [Theory]
        [InlineData("1027700132195", true)]
        [InlineData("304500116000157", true)]
        [InlineData("1027700132196", false)]
        [InlineData("304500116000158", false)]
        [InlineData("10277001321", false)]
        public void OGRN(string value, bool expected) => Assert.Equal(expected, Checks.IsOGRN(value));

        /// <summary>
        /// Accepted both with its dash-and-space grouping and as bare digits. A partly grouped form
        /// that lacks the space is refused.
        /// </summary>
        [Theory]
        [InlineData("112-233-445 95", true)]
        [InlineData("11223344595", true)]
        [InlineData("001-001-998 77", true)]
        [InlineData("11223344596", false)]
        [InlineData("112-233-44595", false)]
        public void SNILS(string value, bool expected) => Assert.Equal(expected, Checks.IsSNILS(value));

        [Theory]
        [InlineData("user@example.com", true)]
        [InlineData("first.last-name@mail.ru", true)]
        [InlineData("user@", false)]
        [InlineData("user example@mail.ru", false)]
        public void Email(string value, bool expected) => Assert.Equal(expected, Checks.IsEmail(value));

        /// <summary>
        /// The pattern may match anywhere inside the value, as "xxabcyy" shows, and letter case is
        /// ignored. Here ? stands for one character and * for any run of characters.
        /// </summary>
        [Theory]
        [InlineData("xxabcyy", "a*c", true)]
        [InlineData("ABC", "a?c", true)]
        [InlineData("abd", "a*c", false)]
        public void Wildcard(string value, string wildcard, bool expected) => Assert.Equal(expected, Checks.IsMatchWildcard(value, wildcard));

        [Fact]
        public void BlendMovesFromFirstColorTowardSecond()
        {
            // A weight of 0.25 moves a quarter of the way. Red goes 200 + (100 − 200) × 0.25 =
            // 175, green goes 100 + (200 − 100) × 0.25 = 125, and blue stays 100.
            Assert.Equal(System.Drawing.Color.FromArgb(175, 125, 100), Checks.BlendColors(System.Drawing.Color.FromArgb(200, 100, 100), System.Drawing.Color.FromArgb(100, 200, 100), 0.25));
        }

        [Fact]
        public void TrimsPathInvalidChars()
        {
            char s = Path.DirectorySeparatorChar;
            // The colon and *, <, > and ? are dropped, while each backslash becomes the current
            // platform's separator. That is why the expected text is built from
            // Path.DirectorySeparatorChar.
            Assert.Equal($"C{s}forms{s}ab.xml", Checks.TrimPathInvalidChars("C:\\forms\\a*<b>?.xml"));
        }

        [Fact]
        public void DuplicateKeyNamesKeyAndParameters()
        {
            var texts = new Dictionary<string, string>();
            texts.AddValueToDictionary("title", "A", "{0} twice in {1}", "main.xml");
            // A second add of the same key throws ArgumentException whose message is the format
            // string filled with the key and the extra argument.
            var e = Assert.Throws<ArgumentException>(() => texts.AddValueToDictionary("title", "B", "{0} twice in {1}", "main.xml"));
            Assert.Equal("title twice in main.xml", e.Message);
        }
    }
}
