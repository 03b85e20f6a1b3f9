/*
 * Pairs the raw action JSON with the DirectInsertAction parsed from it. The raw text is kept
 * because signature verification needs the exact received text.
 */
using System;
using LanleVia.SharedTypes;
using Newtonsoft.Json;

namespace LanleVia.Click2CAD.Model.DirectInsertServices
{
    public class RequestContext
    {
        #region Constructors

        public RequestContext(string actionJson)
        {
            ActionJson = actionJson ?? throw new ArgumentNullException(nameof(actionJson));
            Action = DirectInsertAction.Parse(actionJson);
        }

        #endregion

        #region Properties

        public string ActionJson { get; }
        
        public DirectInsertAction Action { get; }

        #endregion
    }
}
