/*
 * Keeps an InputView's text shaped by a mask string while the user types. ParseMask turns the mask
 * into a template with the placeholder in each editable slot, plus two maps from template index to
 * literal character and to mask code. Changing Mask re-parses and reapplies it. Before each Text
 * change the current text is saved as oldText. After the change, ApplyMask validates the new text
 * against the maps, pads it to the template, writes it back, and places the cursor by comparing
 * old and new text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using Xamarin.Forms;

namespace Portation.Behaviors {
    public class MaskedBehavior : BaseBehavior<InputView> {
        public static readonly BindableProperty MaskProperty =
            BindableProperty.Create("Mask", typeof(string), typeof(MaskedBehavior), default(string), BindingMode.OneWay,
                                null, OnMaskPropertyChanged);

        /// <summary>
        /// Template index of the first character rejected while the text was growing; -1 means
        /// none, and each ApplyMask pass resets it.
        /// </summary>
        private int firstInvalidSymbolIndx = -1;
        /// <summary>
        /// Maps template index to literal character; indices count template positions, so escaping
        /// backslashes take no index.
        /// </summary>
        private IDictionary<int, char> unMaskedPositions;

        /// <summary>
        /// Maps template index to the mask code that governs that editable slot.
        /// </summary>
        private IDictionary<int, char> maskedPositions;
        /// <summary>
        /// Set while ApplyMask runs from a Text change, so the Text write-back it performs does not
        /// start another pass.
        /// </summary>
        private bool applyingMask;
        /// <summary>
        /// Text as it was before the current change, captured in OnViewPropertyChanging and
        /// compared with the new text to place the cursor.
        /// </summary>
        private string oldText;
        /// <summary>
        /// Template of the whole mask: literals as written and the placeholder in every editable
        /// slot.
        /// </summary>
        private string maskedText;
        /// <summary>
        /// First editable index, used as the lowest cursor position.
        /// </summary>
        private int minPosition = 0;
        private int cursorPosition;
        /// <summary>
        /// Raw text handed to the current ApplyMask pass before validation; comparing its length
        /// with oldText tells whether characters were added.
        /// </summary>
        private string originalText;

        public string Mask {
            get => (string)GetValue(MaskProperty);
            set => SetValue(MaskProperty, value);
        }

        private static void OnMaskPropertyChanged(BindableObject bindable, Object oldValue, Object newValue) {
            var behavior = (MaskedBehavior)bindable;
            behavior.OnMaskChanged();
        }

        protected override void OnViewPropertyChanged(object sender, PropertyChangedEventArgs e) {
            base.OnViewPropertyChanged(sender, e);

            if (e.PropertyName == InputView.TextProperty.PropertyName) {
                this.OnTextPropertyChanged();
            }
        }

        protected override void OnViewPropertyChanging(object sender, Xamarin.Forms.PropertyChangingEventArgs e) {
            base.OnViewPropertyChanging(sender, e);
            if (e.PropertyName == InputView.TextProperty.PropertyName) {
                // Kept for FindCursorPosition; the one-character trim below mirrors the trim in
                // ApplyMask, so both strings are measured against the same template length.
                this.oldText = this.View?.Text;
                int i = 0;
                while (this.oldText?.Length >= i) {
                    this.oldText = GetTextWithSymbolsInItsPlace(this.oldText, ref i);
                    i++;
                }
                if (this.oldText?.Length > maskedText?.Length) {
                    this.oldText = this.oldText.Remove(this.oldText.Length - 1);
                }
            }
        }

        private void OnTextPropertyChanged() {
            if (!this.applyingMask) {
                this.applyingMask = true;
                this.ApplyMask(this.View?.Text);
                this.applyingMask = false;
            }
        }

        /// <summary>
        /// Walks the mask once, with offset counting backslashes seen so map keys are template
        /// indices. For "(000) 000" it builds "(___) ___", literals at 0, 4 and 5, codes at 1–3 and
        /// 6–8, and minPosition 1.
        /// </summary>
        private void ParseMask() {
            this.unMaskedPositions = new Dictionary<int, char>();
            this.maskedPositions = new Dictionary<int, char>();
            this.maskedText = String.Empty;
            this.minPosition = -1;

            if (this.Mask != null) {
                bool skipPos = false;
                int offset = 0;

                for (int i = 0; i < this.Mask.Length; i++) {
                    if (skipPos) {
                        skipPos = false;
                        this.maskedText += this.Mask[i];
                        this.unMaskedPositions.Add(i - offset, this.Mask[i]);
                        continue;
                    }

                    if (!MaskedCharacter.MaskedCharacters.Contains(this.Mask[i])) {
                        this.maskedText += this.Mask[i];
                        this.unMaskedPositions.Add(i - offset, this.Mask[i]);
                        // minPosition grows only while literals run unbroken from the start; the
                        // first mask code or backslash ends the run, and the increment after the
                        // loop turns the last literal index into the first editable one (-1
                        // becomes 0 when there are no leading literals).
                        if(minPosition + 1 == i) {
                            minPosition = i;
                    }
                    }
                    else if (this.Mask[i] == MaskedCharacter.BACKSLASH) {
                        // The next mask character is taken literally; offset keeps later keys
                        // aligned with the template, which has no slot for the backslash.
                        skipPos = true;
                        offset++;
                    }
                    else {
                        this.maskedText += MaskedCharacter.MASK_PLACEHOLDER;
                        this.maskedPositions.Add(i - offset, this.Mask[i]);
                    }
                }
            }
            minPosition++;
        }

        private void OnMaskChanged() {
            this.ParseMask();
            // Falls back to the bare template when the view has no text yet.
            this.ApplyMask(this.View?.Text ?? this.maskedText);
        }

        /// <summary>
        /// Builds the result slot by slot against the template, consuming input characters as it
        /// goes, and pads it to the full template length.
        /// </summary>
        private string GetValidatedText(string text) {
            string validatedText = string.Empty;
            // check previous text if exist
            int i = 0;
            // The leading literal run goes in first; i counts how many of those the input already
            // starts with, so both "12" and "(12" continue after "(".
            this.ExecuteActionForUnMaskedSymbolsForward(0, (parameter) => { validatedText += this.unMaskedPositions[parameter]; });
            for (; i < validatedText.Length && i < text.Length; i++)
            {
                if (text[i] != validatedText[i])
                {
                    break;
                }
            }
            // parse new symbols
            for (int textIndx = i; textIndx < text.Length; textIndx++)
            {
                bool validSymbol = false;
                if (this.maskedPositions?.ContainsKey(validatedText.Length) ?? false)
                {
                   
                    if (text[textIndx].IsValidMask(this.maskedPositions[validatedText.Length]))
                    {
                        validatedText += text[textIndx];
                        validSymbol = true;
                    } else if ((firstInvalidSymbolIndx == -1) && (originalText?.Length > oldText?.Length))
                        {
                            // Only the first rejection made while the raw text is longer than
                            // before is kept, giving GetCursorPosition a slot to return to when
                            // input is refused.
                            firstInvalidSymbolIndx = validatedText.Length;
                        }
                   
                }
                else if (this.unMaskedPositions?.ContainsKey(validatedText.Length) ?? false)
                {
                    // A literal slot is always filled from the template; if the input character is
                    // not that literal, textIndx steps back so the same character is tried at the
                    // next slot. With "(___) ___", input "(123456" yields "(123) 456". The loop
                    // ends because every pass lengthens validatedText or breaks.
                    if(text[textIndx] != unMaskedPositions[validatedText.Length])
                    {
                        textIndx--;
                    }
                    validatedText += this.unMaskedPositions[validatedText.Length];
                    validSymbol = true;
                }

                // An invalid character, or running past the template, stops parsing; later input
                // is dropped and the remainder is padded below.
                if (!validSymbol)
                {
                    break;
                }
            }
            // fill text with default symbols
            for (int validTextIndx = validatedText.Length; validTextIndx < maskedText.Length; validTextIndx++)
            {
                if (this.maskedPositions?.ContainsKey(validTextIndx) ?? false)
                {
                    validatedText += MaskedCharacter.MASK_PLACEHOLDER;
                }
                else if (this.unMaskedPositions?.ContainsKey(validTextIndx) ?? false)
                {
                    validatedText += this.unMaskedPositions[validTextIndx];
                }
                else
                {
                    break;
                }
            }
            return validatedText;
        }

        private void ApplyMask(string text) {
            if(this.View == null) {
                return;
            }
            // The default cursor is the end of the incoming text; it is replaced below only when
            // masking applies.
            this.cursorPosition = text?.Length ?? 0;
            this.originalText = string.Empty;
            this.firstInvalidSymbolIndx = -1;
            // Both maps stay null until a mask has been parsed, and until then text is left as
            // typed.
            if (text != null && (this.maskedPositions != null || this.unMaskedPositions != null)) {
                this.originalText = text;
                // Put all correct symbols in right places.

                for (int i = 0; i < text.Length; text = this.GetTextWithSymbolsInItsPlace(text, ref i), i++) { }
                
                // Only one surplus character is removed here; GetValidatedText drops anything else
                // past the template.
                if (text.Length > maskedText.Length) {
                    text = text.Remove(text.Length - 1);
                }
                text = GetValidatedText(text);
                this.cursorPosition = this.GetCursorPosition(text);
            }
            // Writing only on a change limits feedback through the Text handlers; the cursor is
            // moved only when the view is an ICustomInputView with a SetCursorPosition set.
            if (this.View?.Text != text) {
                this.View.Text = text;
                if ((this.View as ICustomInputView)?.SetCursorPosition != null) {
                    (this.View as ICustomInputView).SetCursorPosition(this.cursorPosition, 0);
                }
                
            }
        }

        private string GetTextWithSymbolsInItsPlace(string text, ref int position) {
            if (text == default(string) || text != default(string) && text.Length >= position) {
                return text;
            }
            if (this.unMaskedPositions?.ContainsKey(position) ?? false) {
                if (this.unMaskedPositions[position] != text[position]) {
                    var unMaskedSymbol = text[position];
                    text = text.Remove(position, 2);
                    text = text.Insert(position, this.unMaskedPositions[position].ToString());
                    text = text.Insert(++position, unMaskedSymbol.ToString());
                    text = GetTextWithSymbolsInItsPlace(text, ref position);
                }
            } else if ((this.maskedPositions?.ContainsKey(position) ?? false) && !text[position].IsValidMask(this.maskedPositions[position])) {
                var incorrectMaskSymbol = text[position];
                text = text.Remove(position, 2);
                text = text.Insert(position, MaskedCharacter.MASK_PLACEHOLDER.ToString());
                text = text.Insert(++position, incorrectMaskSymbol.ToString());
                text = GetTextWithSymbolsInItsPlace(text, ref position);
            }
            return text;
        }

        
        /// <summary>
        /// Calls action for each index from startIndx while it is a literal slot, stopping at the
        /// first editable slot or past the largest literal key; with no literals nothing runs.
        /// </summary>
        private void ExecuteActionForUnMaskedSymbolsForward(int startIndx, Action<int> action) {
            var lastIndx = this.unMaskedPositions?.Keys.Count() > 0 ? this.unMaskedPositions?.Keys.Max() : default(int?);
            for (int i = startIndx; i <= lastIndx && (this.unMaskedPositions?.ContainsKey(i) ?? false); i++) {
                action(i);
            }
        }

        /// <summary>
        /// Starts from the first index where oldText and newText differ, or from newText's length
        /// if they match as far as both go. It then adjusts that index for typing and deleting,
        /// using the view's reported cursor.
        /// </summary>
        private int FindCursorPosition(string newText) {
            var cursorPos = newText.Length;
            int i = 0;
            while (this.oldText?.Length > i && newText?.Length > i) {
                if (this.oldText[i] != newText[i]) {
                    cursorPos = i;
                    break;
                }
                i++;
            }
            
            // When the text grew, the view cursor is at or past the change, and the old character
            // there was a placeholder, the cursor moves one past it and over any literals that
            // follow, landing on an editable slot.
            if (this.oldText?.Length > cursorPos &&  this.oldText?.Length < newText.Length && (this.View as ICustomInputView)?.CursorPosition >= cursorPos) {
                if (this.oldText[cursorPos] == MaskedCharacter.MASK_PLACEHOLDER) {
                    ExecuteActionForUnMaskedSymbolsForward(++cursorPos, parameter => { cursorPos++; });
                }
            }
            // When the text shrank and the view cursor is before that point or at the new end, the
            // cursor steps back one. If the view cursor is more than one slot earlier, the cursor
            // jumps to it instead. Nothing changes when the view cursor sits on the template's
            // last slot.
            if (this.oldText?.Length > newText.Length) {
                if ((this.View as ICustomInputView)?.CursorPosition < cursorPos || (this.View as ICustomInputView)?.CursorPosition == newText.Length) {
                    if ((this.View as ICustomInputView).CursorPosition != maskedText?.Length - 1) {
                        if (cursorPos - (this.View as ICustomInputView).CursorPosition > 1) {
                            cursorPos = (this.View as ICustomInputView).CursorPosition;
                        } else {
                            cursorPos--;
                        }
                    }
                }
            }
            // One more step when the raw input is longer than the old text.
            if (this.oldText?.Length < originalText?.Length) {
                cursorPos++;
            }
            return cursorPos;
        }

        /// <summary>
        /// If masking changed the text, the cursor follows that change. If the text is unchanged
        /// but a character was rejected, the cursor goes to that slot; otherwise it follows the raw
        /// input. The result is clamped to minPosition..newText length, so with "(___) ___" a
        /// computed 0 becomes 1.
        /// </summary>
        private int GetCursorPosition(string newText) {
            if (newText != this.oldText) {
                this.cursorPosition = FindCursorPosition(newText);
            }
            else if (firstInvalidSymbolIndx != -1) {
                cursorPosition = firstInvalidSymbolIndx;
            } else {
                cursorPosition = FindCursorPosition(originalText);
            }
            return this.cursorPosition > newText?.Length ? newText?.Length ?? 0 : cursorPosition >= minPosition ? cursorPosition : minPosition;
        }
        /// <summary>
        /// Returns the view text with each unfilled editable slot turned into a space and literals
        /// kept, so "(12_) ___" gives "(12 )    ". It is empty when the view or its text is null.
        /// </summary>
        public string UnMaskedText {
            get {
                var unMaskedText = string.Empty;

                for (var i = 0; i < this.View?.Text?.Length; i++) {
                    if (this.maskedPositions?.ContainsKey(i) ?? false) {
                        if (this.View?.Text[i] == MaskedCharacter.MASK_PLACEHOLDER) {
                            unMaskedText += " ";
                            continue;
                        }
                    }

                    unMaskedText += this.View?.Text[i];
                }

                return unMaskedText;
            }
        }

        /// <summary>
        /// Index of the first editable slot still holding the placeholder; the text length if all
        /// slots are filled, and 0 when there is no text.
        /// </summary>
        public int GetFirstUnfilledPosition() {
            int cursorPosition = this.View?.Text?.Length ?? 0;
            for (int i = 0; i < this.View?.Text?.Length; i++) {
                if (this.maskedPositions?.ContainsKey(i) ?? false) {
                    if (this.View?.Text[i] == MaskedCharacter.MASK_PLACEHOLDER) {
                        cursorPosition = i;
                        break;
                    }
                }
            }
            return cursorPosition;
        }
    }
}
