using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using UtilityClassLibrary;

namespace CMDB.Controls
{
    /// <summary>
    /// Handle TextBox comma separated inputs removing duplicate spaces within quote blocks
    /// </summary>
    public class TextField : TextBox
    {
        #region Overrides

        protected override void OnTextInput(TextCompositionEventArgs e)
        {
            e.Handled = false;
            // The base call runs first so that Text already holds the typed character before the
            // spaces are collapsed.
            base.OnTextInput(e);

            int caretIdx = this.CaretIndex;

            int valIdxOffset = RemoveSpaceRuns(caretIdx);

            // Moves the caret back by the number of spaces removed before it. For example, typing
            // a second space into "a " gives "a  " with the caret at 3, then "a " with the caret
            // at 2.
            this.CaretIndex = caretIdx - valIdxOffset;
        }

        protected override void OnLostFocus(RoutedEventArgs e)
        {
            e.Handled = false;
            base.OnLostFocus(e);

            // Collapses again on leaving, which covers changes that did not arrive through
            // OnTextInput.
            RemoveSpaceRuns(this.CaretIndex);
        }
        #endregion Overrides

        #region Helpers

        /// <summary>
        /// Remove runs of spaces whilst preserving quote blocks
        /// </summary>
        /// <param name="caretIdx">The caret index before the removal</param>
        /// <returns>Offset of the caret due to removal of spaces before it</returns>
        private int RemoveSpaceRuns(int caretIdx)
        {
            int valIdxOffset = 0;
            int curIdx = 0;

            bool precedingSpace = false;

            while (curIdx < this.Text.Length)
            {
                // Characters inside a quote pair are kept as they are, and they do not reset
                // precedingSpace.
                if (StringUtils.IsInQuotePair(this.Text, curIdx))
                {
                    curIdx++;
                    continue;
                }

                if (this.Text[curIdx].Equals(' '))
                {
                    if (!precedingSpace &&
                        this.Text[curIdx].Equals(' '))
                    {
                        precedingSpace = true;
                        curIdx++;
                        continue;
                    }

                    if (precedingSpace)
                    {
                        if (this.Text[curIdx].Equals(' '))
                        {
                            // curIdx stays the same because the next character shifts into this
                            // position. For example, "a   b" becomes "a b", and 2 is returned when
                            // the caret is after them: only a space before the caret moves it back.
                            this.Text = this.Text.Remove(curIdx, 1);
                            if (curIdx + valIdxOffset < caretIdx)
                            {
                                valIdxOffset++;
                            }
                        }
                    }
                }
                else
                {
                    precedingSpace = false;
                    curIdx++;
                }
            }

            return valIdxOffset;
        }

        #endregion Helpers
    }
}
