/*
 * Event data that carries a received token as a string.
 */
using System;

namespace LanleVia.Click2CAD.DataTypes
{
    public class TokenReceivedEventArgs : EventArgs
    {
        public TokenReceivedEventArgs(string content) => Content = content;
        public string Content { get; }
    }
}
