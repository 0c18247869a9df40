/*
 * Holds the hash secret and application version shared by the environment configs. It is filled
 * either from a local Version before registration or from the IIS settings returned by component
 * registration. It turns Name and ApplicationVersion into the extra parameters sent when
 * registering.
 */
using System;
using System.Collections.Generic;
using WELVALIA.Services.Interfaces.ApiDTOs;

namespace WELVALIA.IISFilter.Environment
{
	public abstract class BaseEnvironmentConfig : IEnvironmentConfig
    {    
		public byte[] HashSecret { get; private set; }

		public abstract string Name { get; }

        public string ApplicationVersion { get; private set; }

        public abstract string ComponentType { get; }

		protected BaseEnvironmentConfig(Version applicationVersion)
		{
			// HashSecret stays null on this path; in the bootstrappers shown, this form only feeds
			// ToComponentRegistrationAdditionalParams.
			ApplicationVersion = applicationVersion.ToString();
		}

        protected BaseEnvironmentConfig(byte[] hashSecret, String machineName, Version applicationVersion)
        {
			HashSecret = hashSecret;
			ApplicationVersion = applicationVersion.ToString();
        }

        protected BaseEnvironmentConfig(Services.Interfaces.ApiDTOs.ComponentRegistration componentRegistration)
        {
			HashSecret = componentRegistration.IisSettings.HashSecret;
			ApplicationVersion = componentRegistration.IisSettings.ApplicationVersion;
        }

		public Dictionary<String, String> ToComponentRegistrationAdditionalParams()
		{
            // A version of 16.0.4351.1000 yields the string "16.0.4351.1000", and Name comes from
            // the subclass, e.g. "SharePoint".
            return new Dictionary<string,string>
            {
                { "Name", Name },
                { "ApplicationVersion", ApplicationVersion },
            };
		}
    }
}
