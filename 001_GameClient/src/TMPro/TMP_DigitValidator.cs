/*
 * Accepts only the characters '0' through '9', moving the caret one place forward, and returns
 * (char)0 for any other character.
 */
using UnityEngine;

namespace TMPro
{
    [System.Serializable]
    public class TMP_DigitValidator : TMP_InputValidator
    {
        // Custom text input validation function
        public override char Validate(ref string text, ref int pos, char ch)
        {
            if (ch >= '0' && ch <= '9')
            {
                pos += 1;
                return ch;
            }

            return (char)0;
        }
    }
}
