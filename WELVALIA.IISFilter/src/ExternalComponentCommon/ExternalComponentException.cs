/*
 * Exception for the login UI. The text to show is stored only in DisplayableMessage and is not
 * passed to the base Exception, so UI code must read that field.
 */
using System;

namespace WELVALIA.ExternalComponentCommon
{
    public class ExternalComponentException : Exception
    {
        public readonly string DisplayableMessage;

        public ExternalComponentException() : base()
        {

        }

        public ExternalComponentException(string displayableMessage) : base()
        {
            this.DisplayableMessage = displayableMessage;
        }
    }
}
