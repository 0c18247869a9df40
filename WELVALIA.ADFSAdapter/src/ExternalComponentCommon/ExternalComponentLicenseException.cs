/*
 * Exception type for license problems in external components. AlrilixAuthenticator raises it,
 * wrapping the original, when SMS credits are insufficient.
 */
using WELVALIA.Services.Interfaces.Exceptions;
using System;

namespace WELVALIA.ExternalComponentCommon
{
    public class ExternalComponentLicenseException : ExternalComponentException
    {
        public ExternalComponentLicenseException() { }
        public ExternalComponentLicenseException(String message) : base(message) { }

        public ExternalComponentLicenseException(WelvaliaLicenseException welvaliaLicenseException) : base(welvaliaLicenseException) { }
    }
}
