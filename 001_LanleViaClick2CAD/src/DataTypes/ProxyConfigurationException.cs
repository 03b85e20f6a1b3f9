/*
 * Serializable exception for proxy configuration problems that carries a TestErrorCode. The
 * constructors that take no code leave ErrorCode at the enum's default value. The code-only
 * constructor uses an empty message. GetObjectData stores the code under the key "ErrorCode", and
 * the protected constructor reads it back under that same key when deserializing, so the two key
 * names must stay the same.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using LanleVia.Click2CAD.DataTypes.Enums;

namespace LanleVia.Click2CAD.DataTypes
{
    [Serializable]
    public class ProxyConfigurationException : Exception
    {
        public ProxyConfigurationException(TestErrorCode errorCode) : base(string.Empty) => ErrorCode = errorCode;

        public ProxyConfigurationException()
        {
        }

        public ProxyConfigurationException(string message) : base(message)
        {
        }

        public ProxyConfigurationException(string message, Exception innerException) : base(message, innerException)
        {
        }

        public ProxyConfigurationException(string message, TestErrorCode errorCode) : base(message) => ErrorCode = errorCode;

        public ProxyConfigurationException(string message, TestErrorCode errorCode, Exception innerException) : base(
            message, innerException) =>
            ErrorCode = errorCode;

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        protected ProxyConfigurationException(SerializationInfo info, StreamingContext context) : base(info, context) =>
            ErrorCode = (TestErrorCode)info.GetValue(nameof(ErrorCode), typeof(TestErrorCode));

        public TestErrorCode ErrorCode { get; }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // A null info is rejected before anything is written, including the base exception
            // data.
            if (info == null)
            {
                throw new ArgumentNullException(nameof(info));
            }

            // The code is added before the base data; because values are read back by name, the
            // order does not affect deserialization.
            info.AddValue(nameof(ErrorCode), ErrorCode);
            base.GetObjectData(info, context);
        }
    }
}
