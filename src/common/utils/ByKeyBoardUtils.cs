/*
 * Applies on-screen keypad presses to a WPF TextBox the way typing would. A key is inserted at the
 * caret or over the selection, and backspace removes the selection or the character before the
 * caret. The decimal variants allow a single point, at most two decimal places, and prefix "0" to
 * a leading point. Both variants strip leading zeros and clamp the value to max, where -1 means no
 * limit. After each edit the box is focused and the caret placed explicitly; helpers map
 * ByKeyBoard values to key strings and recognise keypad button uids.
 */
using ValriRa.customize;
using System;
using System.Windows.Controls;
using System.Windows.Input;

namespace ValriRa.common.utils
{
    public static class ByKeyBoardUtils
    {
        /// <summary>
        /// 处理用户输入的数字[包含小数点]
        /// </summary>
        /// <param name="key"></param>
        /// <param name="textBox"></param>
        /// <param name="max">如果max为-1, 说明最大值可以无限大</param>
        public static void HandleNumber(string key, TextBox textBox, decimal max = -1)
        {
            // A null, read-only or disabled box ignores the key completely.
            if (textBox == null || textBox.IsReadOnly || !textBox.IsEnabled) return;
            if (string.IsNullOrWhiteSpace(key))
            {
                textBox.Focus();
            }
            else
            {
                var currentTextBoxValue = textBox.Text; //textBox当前的文本内容
                // When the box is empty or all of its text is selected, the key replaces the whole
                // content.
                if (string.IsNullOrWhiteSpace(currentTextBoxValue) ||
                    textBox.SelectedText == textBox.Text)
                {
                    // 处理小数点的情况
                    if (key == ".")
                    {
                        HandleDotInputWhenTextBoxIsEmpty(textBox);
                    }
                    else
                    {
                        
                        // The key is parsed as a number here, so a non-numeric key would throw.
                        // With max 5 and key "8", the box shows max formatted with two decimals by
                        // MathCalculateUtil, with the caret at the end.
                        if (max != -1 && Convert.ToDecimal(key) > max)
                        {
                            textBox.Text = MathCalculateUtil.RoundAsStringWithDecimalExactly(max, 2);
                            textBox.Focus();
                            textBox.SelectionStart = textBox.Text.Length;
                            textBox.SelectionLength = 0;
                        }
                        else
                        {
                            textBox.Text = key;
                            textBox.Focus();
                            textBox.SelectionStart = 1;
                            textBox.SelectionLength = 0;
                        }
                    }
                }
                else
                {
                    var selectionLength = textBox.SelectionLength; //选中文本的长度
                    var selectionStart = textBox.SelectionStart; //选中文本的开始位置
                    // This copy is the text with the selection removed, used only to check whether
                    // a point would survive. For "1.5" with ".5" selected it is "1", so a typed
                    // "." is allowed.
                    var resolveValueOfSelectedText = currentTextBoxValue;
                    // 有选中部分
                    if (selectionLength != 0)
                    {
                        resolveValueOfSelectedText = currentTextBoxValue.Substring(0, selectionStart) +
                                                     currentTextBoxValue.Substring(selectionStart + selectionLength);
                    }

                    // A second point is rejected, and the previous selection is restored
                    // unchanged.
                    if (key == "." && resolveValueOfSelectedText.Contains("."))
                    {
                        textBox.Focus();
                        textBox.SelectionStart = selectionStart;
                        textBox.SelectionLength = selectionLength;
                    }
                    else
                    {
                        //拼接字符串
                        currentTextBoxValue = currentTextBoxValue.Substring(0, selectionStart) + key +
                                              currentTextBoxValue.Substring(selectionStart + selectionLength);

                        // More than two decimals is rejected: typing "9" at the end of "1.25"
                        // would give "1.259", so the old text and selection stay.
                        if (IsDecimalDigitsExceed(currentTextBoxValue))
                        {
                            textBox.Focus();
                            textBox.SelectionStart = selectionStart;
                            textBox.SelectionLength = selectionLength;
                        }
                        else if (currentTextBoxValue.StartsWith("."))
                        {
                            // 当textBox中的内容为小数点时,
                            // 例: .12, .123转为0.12, 0.123
                            currentTextBoxValue = "0" + currentTextBoxValue;

                            if (max != -1 && Convert.ToDecimal(currentTextBoxValue) > max)
                            {
                                textBox.Text = MathCalculateUtil.RoundAsStringWithDecimalExactly(max, 2);
                                textBox.Focus();
                                textBox.SelectionStart = textBox.Text.Length;
                                textBox.SelectionLength = 0;
                            }
                            else
                            {
                                textBox.Text = currentTextBoxValue;
                                textBox.Focus();
                                textBox.SelectionStart = 2;
                                textBox.SelectionLength = 0;
                            }
                        }
                        else if (currentTextBoxValue.StartsWith("0") &&
                                 !currentTextBoxValue.StartsWith("0.") &&
                                 currentTextBoxValue != "0")
                        {
                            // 有0的情况,将0去掉
                            while (currentTextBoxValue.StartsWith("0") &&
                                   !currentTextBoxValue.StartsWith("0.") &&
                                   currentTextBoxValue != "0")
                            {
                                currentTextBoxValue = currentTextBoxValue.Substring(1);
                            }

                            if (max != -1 && Convert.ToDecimal(currentTextBoxValue) > max)
                            {
                                textBox.Text = MathCalculateUtil.RoundAsStringWithDecimalExactly(max, 2);
                                textBox.Focus();
                                textBox.SelectionStart = textBox.Text.Length;
                                textBox.SelectionLength = 0;
                            }
                            else
                            {
                                textBox.Text = currentTextBoxValue;
                                textBox.Focus();
                                if (selectionStart != 0)
                                {
                                    textBox.SelectionStart = 1;
                                }

                                textBox.SelectionLength = 0;
                            }
                        }
                        else if (max != -1 && Convert.ToDecimal(currentTextBoxValue) > max)
                        {
                            textBox.Text = MathCalculateUtil.RoundAsStringWithDecimalExactly(max, 2);
                            textBox.Focus();
                            textBox.SelectionStart = textBox.Text.Length;
                            textBox.SelectionLength = 0;
                        }
                        else
                        {
                            textBox.Text = currentTextBoxValue;
                            textBox.Focus();
                            textBox.SelectionStart = selectionStart + 1;
                            textBox.SelectionLength = 0;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 处理用户输入的数字[不包含小数点]
        /// </summary>
        /// <param name="key"></param>
        /// <param name="textBox"></param>
        /// <param name="max">如果max为-1, 说明最大值可以无限大</param>
        public static void HandleNatureNumber(string key, TextBox textBox, long max = -1)
        {
            if (textBox == null || textBox.IsReadOnly || !textBox.IsEnabled) return;
            // A point is not accepted for whole numbers; like a blank key it only refocuses the
            // box.
            if (string.IsNullOrWhiteSpace(key) || key == ".")
            {
                textBox.Focus();
            }
            else
            {
                var currentTextBoxValue = textBox.Text; //textBox当前的文本内容
                if (string.IsNullOrWhiteSpace(currentTextBoxValue) ||
                    textBox.SelectedText == textBox.Text)
                {
                    // Parsed as Int64; a clamped value is shown as the plain integer max with the
                    // caret at the end.
                    if (max != -1 && Convert.ToInt64(key) > max)
                    {
                        textBox.Text = Convert.ToString(max);
                        textBox.Focus();
                        textBox.SelectionStart = textBox.Text.Length;
                        textBox.SelectionLength = 0;
                    }
                    else
                    {
                        textBox.Text = key;
                        textBox.Focus();
                        textBox.SelectionStart = 1;
                        textBox.SelectionLength = 0;
                    }
                }
                else
                {
                    if (textBox.SelectedText == textBox.Text)
                    {
                        if (max != -1 && Convert.ToInt64(key) > max)
                        {
                            textBox.Text = Convert.ToString(max);
                            textBox.Focus();
                            textBox.SelectionStart = textBox.Text.Length;
                            textBox.SelectionLength = 0;
                        }
                        else
                        {
                            textBox.Text = key;
                            textBox.Focus();
                            textBox.SelectionStart = 1;
                            textBox.SelectionLength = 0;
                        }
                    }
                    else
                    {
                        var selectionLength = textBox.SelectionLength; //选中文本的长度
                        var selectionStart = textBox.SelectionStart; //选中文本的开始位置
                        //拼接字符串
                        currentTextBoxValue = currentTextBoxValue.Substring(0, selectionStart) + key +
                                              currentTextBoxValue.Substring(selectionStart + selectionLength);

                        // Inserting "3" after "0" gives "03", which becomes "3", with the caret at
                        // the end of the text.
                        if (currentTextBoxValue.StartsWith("0") && currentTextBoxValue != "0")
                        {
                            while (currentTextBoxValue.StartsWith("0") && currentTextBoxValue != "0")
                            {
                                currentTextBoxValue = currentTextBoxValue.Substring(1);
                            }

                            if (max != -1 && Convert.ToInt64(currentTextBoxValue) > max)
                            {
                                textBox.Text = Convert.ToString(max);
                                textBox.Focus();
                                textBox.SelectionStart = textBox.Text.Length;
                                textBox.SelectionLength = 0;
                            }
                            else
                            {
                                textBox.Text = currentTextBoxValue;
                                textBox.Focus();
                                textBox.SelectionStart = textBox.Text.Length;
                                textBox.SelectionLength = 0;
                            }
                        }
                        else if (max != -1 && Convert.ToInt64(currentTextBoxValue) > max)
                        {
                            textBox.Text = Convert.ToString(max);
                            textBox.Focus();
                            textBox.SelectionStart = textBox.Text.Length;
                            textBox.SelectionLength = 0;
                        }
                        else
                        {
                            textBox.Text = currentTextBoxValue;
                            textBox.Focus();
                            // The caret moves to just after the inserted digit.
                            textBox.SelectionStart = selectionStart + 1;
                            textBox.SelectionLength = 0;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 是否是退格键
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public static bool IsBackspaceKey(Key key)
        {
            // Both the Back key and BrowserBack count as backspace.
            return key == Key.BrowserBack || key == Key.Back;
        }

        /// <summary>
        /// 处理用户输入的数字[回退键, 能够处理小数点]
        /// </summary>
        /// <param name="textBox"></param>
        /// <param name="max">如果max为-1, 说明最大值可以无限大</param>
        public static void HandleRemoveForNumber(TextBox textBox, decimal max = -1)
        {
            if (textBox == null || textBox.IsReadOnly || !textBox.IsEnabled) return;
            var currentTextBoxValue = textBox.Text; //textBox当前的文本内容
            if (string.IsNullOrWhiteSpace(currentTextBoxValue))
            {
                textBox.Focus();
            }
            else
            {
                // With all the text selected, backspace clears the box.
                if (textBox.SelectedText == textBox.Text)
                {
                    textBox.Text = "";
                    textBox.Focus();
                }
                else
                {
                    var selectionLength = textBox.SelectionLength; //选中文本的长度
                    var selectionStart = textBox.SelectionStart; //选中文本的开始位置

                    // 光标位置为0, 且没有选中内容
                    if (selectionStart == 0 && selectionLength == 0)
                    {
                        textBox.Focus();
                        textBox.SelectionStart = selectionStart;
                        textBox.SelectionLength = selectionLength;
                        return;
                    }

                    // 有选中部分
                    if (selectionLength != 0)
                    {
                        currentTextBoxValue = currentTextBoxValue.Substring(0, selectionStart) +
                                              currentTextBoxValue.Substring(selectionStart +
                                                                            selectionLength);
                    }
                    else
                    {
                        // Without a selection the character before the caret is removed: "123"
                        // with the caret at 2 becomes "13".
                        currentTextBoxValue = currentTextBoxValue.Substring(0, selectionStart - 1) +
                                              currentTextBoxValue.Substring(selectionStart + selectionLength);
                    }

                    if (currentTextBoxValue == "")
                    {
                        textBox.Text = "";
                        textBox.Focus();
                    }
                    else
                    {
                        // Deleting the "0" from "0.5" leaves ".5", which is restored to "0.5" with
                        // the caret placed after the "0".
                        if (currentTextBoxValue.StartsWith("."))
                        {
                            // 当textBox中的内容为小数点时,
                            // 例: .12, .123转为0.12, 0.123
                            currentTextBoxValue = "0" + currentTextBoxValue;

                            if (max != -1 && Convert.ToDecimal(currentTextBoxValue) > max)
                            {
                                textBox.Text = MathCalculateUtil.RoundAsStringWithDecimalExactly(max, 2);
                                textBox.Focus();
                                textBox.SelectionStart = textBox.Text.Length;
                                textBox.SelectionLength = 0;
                            }
                            else
                            {
                                textBox.Text = currentTextBoxValue;
                                textBox.Focus();
                                textBox.SelectionStart = 1;
                                textBox.SelectionLength = 0;
                            }
                        }
                        else
                        {
                            // Deleting "1" from "105" leaves "05", which becomes "5". "10.5" minus
                            // "1" gives "0.5", which is kept as it is.
                            if (currentTextBoxValue.StartsWith("0") &&
                                !currentTextBoxValue.StartsWith("0.") &&
                                currentTextBoxValue != "0")
                            {
                                // 有0的情况,将0去掉
                                while (currentTextBoxValue.StartsWith("0") &&
                                       !currentTextBoxValue.StartsWith("0.") &&
                                       currentTextBoxValue != "0")
                                {
                                    currentTextBoxValue = currentTextBoxValue.Substring(1);
                                }
                            }

                            if (max != -1 && Convert.ToDecimal(currentTextBoxValue) > max)
                            {
                                textBox.Text = MathCalculateUtil.RoundAsStringWithDecimalExactly(max, 2);
                                textBox.Focus();
                                textBox.SelectionStart = textBox.Text.Length;
                                textBox.SelectionLength = 0;
                            }
                            else
                            {
                                textBox.Text = currentTextBoxValue;
                                textBox.Focus();
                                // The caret goes one place left of the old start, even when a
                                // selection was deleted. For "1234" with "23" selected (start 1,
                                // length 2), the result is "14" with the caret at 0.
                                if (selectionStart != 0)
                                {
                                    textBox.SelectionStart = selectionStart - 1;
                                }

                                textBox.SelectionLength = 0;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 处理用户输入的数字[回退键, 不能处理小数点]
        /// </summary>
        /// <param name="textBox"></param>
        /// <param name="max">如果max为-1, 说明最大值可以无限大</param>
        public static void HandleRemoveForNatureNumber(TextBox textBox, long max = -1)
        {
            if (textBox == null || textBox.IsReadOnly || !textBox.IsEnabled) return;
            var currentTextBoxValue = textBox.Text; //textBox当前的文本内容
            if (string.IsNullOrWhiteSpace(currentTextBoxValue))
            {
                textBox.Focus();
            }
            else
            {
                if (textBox.SelectedText == textBox.Text)
                {
                    textBox.Text = "";
                    textBox.Focus();
                }
                else
                {
                    var selectionLength = textBox.SelectionLength; //选中文本的长度
                    var selectionStart = textBox.SelectionStart; //选中文本的开始位置

                    // 光标位置为0, 且没有选中内容
                    if (selectionLength == 0 && selectionStart == 0)
                    {
                        textBox.Focus();
                        textBox.SelectionStart = selectionStart;
                        textBox.SelectionLength = selectionLength;
                        return;
                    }

                    // 有选中部分
                    if (selectionLength != 0)
                    {
                        currentTextBoxValue = currentTextBoxValue.Substring(0, selectionStart) +
                                              currentTextBoxValue.Substring(selectionStart +
                                                                            selectionLength);
                    }
                    else
                    {
                        currentTextBoxValue = currentTextBoxValue.Substring(0, selectionStart - 1) +
                                              currentTextBoxValue.Substring(selectionStart + selectionLength);
                    }

                    // Deleting the last remaining character clears the box and stops, so an empty
                    // string is never parsed.
                    if (currentTextBoxValue == "")
                    {
                        textBox.Text = "";
                        textBox.Focus();
                        return;
                    }

                    // Deleting "1" from "1007" leaves "007", which becomes "7".
                    if (currentTextBoxValue.StartsWith("0") && currentTextBoxValue != "0")
                    {
                        // 有0的情况,将0去掉
                        while (currentTextBoxValue.StartsWith("0") && currentTextBoxValue != "0")
                        {
                            currentTextBoxValue = currentTextBoxValue.Substring(1);
                        }
                    }

                    // A value over max is replaced by max written as an integer, with the caret at
                    // the end.
                    if (max != -1 && Convert.ToInt64(currentTextBoxValue) > max)
                    {
                        textBox.Text = Convert.ToString(max);
                        textBox.Focus();
                        textBox.SelectionStart = textBox.Text.Length;
                        textBox.SelectionLength = 0;
                    }
                    else
                    {
                        textBox.Text = currentTextBoxValue;
                        textBox.Focus();
                        if (selectionStart != 0)
                        {
                            textBox.SelectionStart = selectionStart - 1;
                        }

                        textBox.SelectionLength = 0;
                    }
                }
            }
        }


        /// <summary>
        /// Used when "." is the first key: the box becomes "0." with the caret after the point.
        /// </summary>
        private static void HandleDotInputWhenTextBoxIsEmpty(TextBox textBox)
        {
            textBox.Text = "0.";
            textBox.Focus();
            textBox.SelectionStart = 2;
            textBox.SelectionLength = 0;
        }

        /// <summary>
        /// 小数位数超了
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        private static bool IsDecimalDigitsExceed(string text)
        {
            if (text.Contains("."))
            {
                if (text.Substring(text.IndexOf(".") + 1).Length > 2)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Backspace maps to "-" and Ok maps to "Ok"; any value not listed throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public static string ByKeyBoardValue(ByKeyBoard byKeyBoard)
        {
            switch (byKeyBoard)
            {
                case ByKeyBoard.D1:
                    return "1";
                case ByKeyBoard.D2:
                    return "2";
                case ByKeyBoard.D3:
                    return "3";
                case ByKeyBoard.D4:
                    return "4";
                case ByKeyBoard.D5:
                    return "5";
                case ByKeyBoard.D6:
                    return "6";
                case ByKeyBoard.D7:
                    return "7";
                case ByKeyBoard.D8:
                    return "8";
                case ByKeyBoard.D9:
                    return "9";
                case ByKeyBoard.D0:
                    return "0";
                case ByKeyBoard.Backspace:
                    return "-";
                case ByKeyBoard.Ok:
                    return "Ok";
                case ByKeyBoard.C:
                    return "C";
                case ByKeyBoard.Point:
                    return ".";
                default:
                    throw new ArgumentOutOfRangeException(nameof(byKeyBoard), byKeyBoard, null);
            }
        }

        /// <summary>
        /// Accepts the digit, Point, C and Backspace uids only; "Ok" and any other uid return
        /// false.
        /// </summary>
        public static bool IsKeyboard(string uid)
        {
            if (uid == "D1" ||
                uid == "D2" ||
                uid == "D3" ||
                uid == "D4" ||
                uid == "D5" ||
                uid == "D6" ||
                uid == "D7" ||
                uid == "D8" ||
                uid == "D9" ||
                uid == "D0" ||
                uid == "Point" ||
                uid == "C" ||
                uid == "Backspace")
            {
                return true;
            }

            return false;
        }
    }
}
