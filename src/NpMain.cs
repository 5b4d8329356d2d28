/*
 * Creates one NpMain instance on the first InitialiseNpToolkit call; the static flag makes every
 * later call return without doing anything.
 */
using UnityEngine;


namespace BRIMELIN
{
    public class NpMain
    {
        static bool initialised;
        private static NpMain instance;

        public static void InitialiseNpToolkit()
        {
            if (initialised)
            {
                return;
            }

            initialised = true;
            instance = new NpMain();
        }


        public NpMain()
        {
            
        }


    }

    
}
