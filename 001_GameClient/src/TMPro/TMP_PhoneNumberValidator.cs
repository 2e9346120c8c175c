using UnityEngine;

namespace TMPro
{
    /// <summary>
    /// Example of a custom phone number validator to validate the format of the entered text.
    /// New text is validated when new character are input as well as when text is pasted into the field.
    /// </summary>
    [System.Serializable]
    public class TMP_PhoneNumberValidator : TMP_InputValidator
    {
        /// <summary>
        /// Builds "(123) 456-7890" as digits arrive. Only the case matching the current text length
        /// appends. pos ends at the value of the last case reached, min(length, 13).
        /// </summary>
        public override char Validate(ref string text, ref int pos, char ch)
        {
            Debug.Log("Trying to validate...");

            // Check for invalid, non-numeric characters
            if (ch < 0x30 || ch > 0x39) return (char)0;

            // Worked example: "(12" has length 3, so case 3 appends ch and ") ", giving "(123) "
            // with the caret at 6. Typing 4 next gives "(123) 4", caret 7.
            int length = text.Length;

            // Automatically adjust caret position and add formatting characters as new text is entered
            for (int i = 0; i < length + 1; i++)
            {
                switch (i)
                {
                    case 0:
                        {
                            // Add the "(" to the first position.
                            if (i == length) text = "(" + ch;
                            pos = 2;
                            break;
                        }
                    case 1:
                        {
                            // Add the numeric character
                            if (i == length) text = text + ch;
                            pos = 2;
                            break;
                        }
                    case 2:
                        {
                            // Add the numeric character
                            if (i == length) text = text + ch;
                            pos = 3;
                            break;
                        }
                    case 3:
                        {
                            // Add the ")" after the first three numeric characters.
                            if (i == length) text = text + ch + ") ";
                            pos = 6;
                            break;
                        }
                    // Cases 4 and 5 repair text missing the separators. For example, "(123" plus 4
                    // gives "(123) 4", and "(123)" plus 4 gives the same.
                    case 4:
                        {
                            // Add the space following the ")"
                            if (i == length) text = text + ") " + ch;
                            pos = 7;
                            break;
                        }
                    case 5:
                        {
                            // Add space following the ")" when pasting all characters at once.
                            if (i == length) text = text + " " + ch;
                            pos = 7;
                            break;
                        }
                    case 6:
                        {
                            // Add the numeric character
                            if (i == length) text = text + ch;
                            pos = 7;
                            break;
                        }
                    case 7:
                        {
                            // Add the numeric character
                            if (i == length) text = text + ch;
                            pos = 8;
                            break;
                        }
                    case 8:
                        {
                            // Add the numeric character followed by a "-"
                            if (i == length) text = text + ch + "-";
                            pos = 10;
                            break;
                        }
                    // For example, "(123) 456" plus 7 gives "(123) 456-7".
                    case 9:
                        {
                            // Add the "-" when pasting the complete set of characters.
                            if (i == length) text = text + "-" + ch;
                            pos = 11;
                            break;
                        }
                    case 10:
                        {
                            // Add the numeric character
                            if (i == length) text = text + ch;
                            pos = 11;
                            break;
                        }
                    case 11:
                        {
                            // Add the numeric character
                            if (i == length) text = text + ch;
                            pos = 12;
                            break;
                        }
                    case 12:
                        {
                            // Add the numeric character
                            if (i == length) text = text + ch;
                            pos = 13;
                            break;
                        }
                    // After the tenth digit the text is "(123) 456-7890", 14 chars. From then on
                    // no case matches the length, so ch is returned without being appended and pos
                    // stays 14.
                    case 13:
                        {
                            // Add the numeric character
                            if (i == length) text = text + ch;
                            pos = 14;
                            break;
                        }
                }
            }

            return ch;
        }
    }
}
