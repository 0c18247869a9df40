/*
 * Carries text meant for the user in DisplayableMessage; the base Exception.Message is not set
 * from it.
 */
using System;
namespace WELVALIA.ExternalComponentCommon
{
    public class ExternalComponentException : Exception
    {
        public readonly string DisplayableMessage;
        public ExternalComponentException()
        {
        }
		public ExternalComponentException(string displayableMessage) {
            DisplayableMessage = displayableMessage;
		}
    }
}
