/*
 * Exception for a failed artifact download that keeps the artifact's URL and an ErrorType with it.
 * The three shorter constructors pass null for the message or the inner exception and chain to the
 * four-argument one, which is the only place that checks the URL. GetObjectData writes both values
 * under prefixed keys, and the protected constructor reads them back under the same keys when
 * deserializing. A key changed in one place has to change in the other.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace LanleVia.Click2CAD.DataTypes
{
    public class ArtifactDownloadFailedException : Exception
    {
        public ArtifactDownloadFailedException(string artifactUrl, ErrorType errorType)
            : this(artifactUrl, errorType, (string)null)
        {
        }

        public ArtifactDownloadFailedException(string artifactUrl, ErrorType errorType, string message)
            : this(artifactUrl, errorType, message, null)
        {
        }

        public ArtifactDownloadFailedException(string artifactUrl, ErrorType errorType, Exception innerException)
            : this(artifactUrl, errorType, null, innerException)
        {
        }

        public ArtifactDownloadFailedException(string artifactUrl, ErrorType errorType, string message,
            Exception innerException)
            : base(message, innerException)
        {
            // A null URL throws ArgumentNullException from every public constructor, because they
            // all end up here.
            ArtifactUrl = artifactUrl ?? throw new ArgumentNullException(nameof(artifactUrl));
            ErrorType = errorType;
        }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        protected ArtifactDownloadFailedException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            ArtifactUrl = (string)info.GetValue("ArtifactDownloadFailedException.ArtifactUrl", typeof(string));
            ErrorType = (ErrorType)info.GetValue("ArtifactDownloadFailedException.ErrorType", typeof(ErrorType));
        }

        public string ArtifactUrl { get; set; }

        public ErrorType ErrorType { get; set; }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // The base exception data is written first and the two extra values are added after
            // it; the deserializing constructor reads them by key, so their order does not matter.
            base.GetObjectData(info, context);
            info.AddValue("ArtifactDownloadFailedException.ArtifactUrl", ArtifactUrl);
            info.AddValue("ArtifactDownloadFailedException.ErrorType", ErrorType);
        }
    }
}
