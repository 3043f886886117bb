/*
 * Defines the mask code characters and the placeholder for unfilled slots, and checks whether a
 * typed character fits a given code.
 */
using System;

namespace Portation.Behaviors {
    public static class MaskedCharacter {
        public const Char ZERO = '0';
        public const Char NINE = '9';
        public const Char HASH = '#';
        public const Char UPPER_L = 'L';
        public const Char QUESTION = '?';
        public const Char AMPERSAND = '&';
        public const Char UPPER_C = 'C';
        public const Char UPPER_A = 'A';
        public const Char LOWER_A = 'а';
        /// <summary>
        /// Fills editable slots that have no character yet; UnMaskedText turns it back into a
        /// space.
        /// </summary>
        public const Char MASK_PLACEHOLDER = '_';
        public const Char BACKSLASH = '\\';

        /// <summary>
        /// Builds a new array on each read; backslash is included so ParseMask treats it as an
        /// escape rather than a literal.
        /// </summary>
        public static Char[] MaskedCharacters {
            get {
                return new Char[] {
                    ZERO,
                    NINE,
                    HASH,
                    UPPER_L,
                    QUESTION,
                    AMPERSAND,
                    UPPER_C,
                    UPPER_A,
                    LOWER_A,
                    BACKSLASH
                };
            }
        }

        /// <summary>
        /// Each code has a strict form and a form that also accepts the placeholder: 0 and 9 take
        /// digits (9 and # also whitespace, # also '+' and '-'), L and ? take letters, &amp; and C
        /// take Char.IsSymbol, and A and LOWER_A take letters or digits. Any other mask character
        /// accepts everything. '5'.IsValidMask('0') is true, but '_'.IsValidMask('0') is false.
        /// </summary>
        public static bool IsValidMask(this Char symbol, Char maskSymbol) {
            switch (maskSymbol) {
                case ZERO:
                    return Char.IsDigit(symbol);
                case NINE:
                    return Char.IsDigit(symbol) || Char.IsWhiteSpace(symbol) || (symbol == MASK_PLACEHOLDER);
                case HASH:
                    return Char.IsDigit(symbol) || Char.IsWhiteSpace(symbol) || symbol == '+' ||
                           symbol == '-' || (symbol == MASK_PLACEHOLDER);
                case UPPER_L:
                    return Char.IsLetter(symbol);
                case QUESTION:
                    return Char.IsLetter(symbol) || (symbol == MASK_PLACEHOLDER);
                case AMPERSAND:
                    return Char.IsSymbol(symbol);
                case UPPER_C:
                    return Char.IsSymbol(symbol) || (symbol == MASK_PLACEHOLDER);
                case UPPER_A:
                    return Char.IsLetterOrDigit(symbol);
                case LOWER_A:
                    return Char.IsLetterOrDigit(symbol) || (symbol == MASK_PLACEHOLDER);
                default:
                    return true;
            }
        }
    }
}
