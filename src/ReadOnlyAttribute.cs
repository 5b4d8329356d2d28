/*
 * Marker property attribute carrying no data or behaviour of its own.
 */
using UnityEngine;

namespace BRIMELIN
{
    public class ReadOnlyAttribute : PropertyAttribute
    {

    }
}
