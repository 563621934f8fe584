using System;

namespace LorbeDor.Class
{
    /// <summary>
    /// Log Type
    /// </summary>
    public enum LogType
    {
        /// <summary>
        /// Error Type
        /// </summary>
        Error,
        /// <summary>
        /// Information Type
        /// </summary>
        Info,
        /// <summary>
        /// Debug Type
        /// </summary>
        Debug,
        /// <summary>
        /// Miracle Required Type
        /// </summary>
        MR
    }
}
