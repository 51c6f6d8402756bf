using System;
using System.Runtime.Serialization;

namespace Common
{
    /// <summary>
    /// Serializable attribute lets the exception cross serialization boundaries; the serialization
    /// constructor below reads it back.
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

        protected ChineseCalendarException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
