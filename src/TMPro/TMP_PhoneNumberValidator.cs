/*
 * Rejects any non-digit, and otherwise appends the digit along with whatever brackets, space or
 * dash the current text length calls for, building three digits in brackets, three digits, a dash
 * and four digits: 14 characters in total. pos is set to an absolute caret position, not advanced.
 */
using UnityEngine;
using TMPro;

namespace TMPro
{
    [System.Serializable]
    public class TMP_PhoneNumberValidator : TMP_InputValidator
    {
        public override char Validate(ref string text, ref int pos, char ch)
        {
            Debug.Log("Trying to validate...");
            if (ch < '0' || ch > '9')
                return (char)0;

            int length = text.Length;

            // Every pass overwrites pos, but text changes only on the pass where i equals the
            // starting length, so both the final pos and the appended text come from that case.
            // From an empty field, the first digit gives "(5" and pos 2; at length 3, ") " follows
            // the digit and pos becomes 6.
            for (var i = 0; i < length+1; i++)
            {
                switch (i)
                {
                    case 0:
                        if (i == length)
                            text = "(" + ch;
                        pos = 2;
                        break;
                    case 1:
                        if (i == length)
                            text = text + ch;
                        pos = 2;
                        break;
                    case 2:
                        if (i == length)
                            text = text + ch;
                        pos = 3;
                        break;
                    case 3:
                        if (i == length)
                            text = text + ch + ") ";
                        pos = 6;
                        break;
                    // Cases 1, 4, 5 and 9 handle text that ends just before a separator, for
                    // example after one was deleted: "(551" at length 4 gets ") " before the
                    // digit.
                    case 4:
                        if (i == length)
                            text = text + ") " + ch;
                        pos = 7;
                        break;
                    case 5:
                        if (i == length)
                            text = text + " " + ch;
                        pos = 7;
                        break;
                    case 6:
                        if (i == length)
                            text = text + ch;
                        pos = 7;
                        break;
                    case 7:
                        if (i == length)
                            text = text + ch;
                        pos = 8;
                        break;
                    case 8:
                        if (i == length)
                            text = text + ch + "-";
                        pos = 10;
                        break;
                    case 9:
                        if (i == length)
                            text = text + "-" + ch;
                        pos = 11;
                        break;
                    case 10:
                        if (i == length)
                            text = text + ch;
                        pos = 11;
                        break;
                    case 11:
                        if (i == length)
                            text = text + ch;
                        pos = 12;
                        break;
                    case 12:
                        if (i == length)
                            text = text + ch;
                        pos = 13;
                        break;
                    case 13:
                        if (i == length)
                            text = text + ch;
                        pos = 14;
                        break;
                }
            }

            // At 14 characters or more no case matches the starting length, so text stays
            // unchanged while pos ends at 14 and the digit is still returned.
            return ch;
        }
    }
}
