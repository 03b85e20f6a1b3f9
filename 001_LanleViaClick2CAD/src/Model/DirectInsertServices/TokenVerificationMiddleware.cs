/*
 * Checks that the action JSON carries a valid RSA signature. The Signature property is removed
 * from the raw JSON text, and the remaining UTF-8 bytes are verified against the base64-decoded
 * signature with SHA-256 and PKCS#1 v1.5 padding. A null public key skips verification. A missing
 * or non-matching signature throws and fails the request.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using LanleVia.SharedTypes;
using LanleVia.Click2CAD.Utilities;
using NLog;

namespace LanleVia.Click2CAD.Model.DirectInsertServices
{
    public class TokenVerificationMiddleware : IRequestMiddleware
    {
        #region Fields

        private const string NotSignedTokenMessage = "The token is not signed.";
        private const string NotGenuineTokenMessage = "The token is not genuine.";
        /// <summary>
        /// Matches the comma before "Signature" together with its quoted value, so removing it
        /// leaves the rest of the JSON unchanged. Signature must follow another property, since the
        /// leading comma is part of the match.
        /// </summary>
        private const string SignatureRegex = ",\\s*\"Signature\":\\s*\"[^\"]*\"";
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
     
        private readonly RSA publicKey;

        #endregion

        #region Constructors

        public TokenVerificationMiddleware(RSA publicKey)
        {
            this.publicKey = publicKey;
        }
        
        #endregion

        #region Methods

        public Task Invoke(RequestContext context, IProgress<DataTypes.PipelineStateChangedEventArgs> progress, CancellationToken cancellationToken)
        {
            if (publicKey == null)
            {
                logger.Trace("Public key is null. Skipping token verification.");
                return Task.CompletedTask;
            }
            
            if (String.IsNullOrEmpty(context.Action.Signature))
            {
                logger.Trace("Token signature is null.");
                throw new Exception(NotSignedTokenMessage);
            }

            // Invalid base64 makes FromBase64String throw, which also fails the request.
            var encodedSignature = Convert.FromBase64String(context.Action.Signature);
            // The raw text is used rather than a re-serialised Action, so the bytes must match
            // exactly what was signed.
            var jsonString = Regex.Replace(context.ActionJson, SignatureRegex, string.Empty);
            var bytes = Encoding.UTF8.GetBytes(jsonString);

            var verified = publicKey.VerifyData(bytes, encodedSignature, 
                HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);

            if (!verified)
            {
                throw new Exception(NotGenuineTokenMessage);
            }

            logger.Trace("Token verified.");
            return Task.CompletedTask;
        }
        
        #endregion
    }
}
