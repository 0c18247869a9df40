/*
 * Exception type for problems with a user's account in external components. AlrilixAuthenticator
 * raises it when no valid phone number exists for an SMS OTP.
 */
using WELVALIA.Services.Interfaces.Exceptions;
using System;

namespace WELVALIA.ExternalComponentCommon
{
    public class ExternalComponentUserAccountException : ExternalComponentException
    {

        public ExternalComponentUserAccountException() { }
        public ExternalComponentUserAccountException(String message) : base(message) { }

        public ExternalComponentUserAccountException(WelvaliaUserException welvaliaUserException) : base(welvaliaUserException) { }


    }
}
