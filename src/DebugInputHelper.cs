/*
 * Polls Unity input for two debug keys, and each method returns true only on the frame its key, F1
 * or F9, goes down.
 */
using UnityEngine;

namespace BRIMELIN
{
    public class DebugInputHelper
    {

        public static bool ToggleDebugText()
        {
            if (Input.GetKeyDown(KeyCode.F1))
            {
                return true;
            }
            return false;
        }

        public static bool GetDragonManure()
        {
            if (Input.GetKeyDown(KeyCode.F9))
            {
                return true;
            }
            return false;
        }
    }
}
