/*
 * Thrown by RadiusSettings.VerifySettings when a different client already uses the same IP.
 */
using System;

namespace WELVALIA.Services.Shared.Settings
{
    public class RadiusClientConfigurationException : ApplicationException
    {
        public RadiusClientConfigurationException(string message) : base(message) { }
    }
}
