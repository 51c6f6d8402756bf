using System;

namespace Common
{
    /// <summary>
    /// Serializable attribute lets the exception cross serialization boundaries; no serialization
    /// constructor is declared here.
    /// </summary>
    [Serializable]
    public class ChineseCalendarException : Exception
    {
        public ChineseCalendarException()
            : base()
        {
        }

        public ChineseCalendarException(string msg)
            : base(msg)
        {
        }

        /// <summary>
        /// Keep innerException so callers see the underlying conversion failure.
        /// </summary>
        public ChineseCalendarException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
