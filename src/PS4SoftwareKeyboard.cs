/*
 * Static keyboard facade that does nothing: Text is always empty, ResultOK is always true, Show
 * ignores its arguments, and Showing stays false because nothing sets it.
 */
using UnityEngine;

namespace BRIMELIN
{
    public class PS4SoftwareKeyboard
    {
        public static string Text
        {
            get
            {
                return string.Empty;
            }
        }

        public static bool ResultOK
        {
            get
            {
                return true;
            }
        }

        public static bool Showing
        {
            get
            {
                return showing;
            }
        }

        private static bool showing;
        private static bool addCallback;

        public static void Show(string title, string startingText, uint maxLength)
        {
        }
    }
}
