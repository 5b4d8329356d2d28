/*
 * Declares an exception for save hash mismatches with the usual three constructors.
 */
using System;

namespace BRIMELIN {

    /// <summary>
    /// Raised when a savedata file is parsed with a hash that do not match.
    /// </summary>
    public class SavedataHashNotMatchException : Exception {

        public SavedataHashNotMatchException() {}

        public SavedataHashNotMatchException(string message) : base(message) {}

        /// <summary>
        /// Passes the cause to base, exposing it as InnerException.
        /// </summary>
        public SavedataHashNotMatchException(string message, Exception inner) : base(message, inner) {}
    }
}
