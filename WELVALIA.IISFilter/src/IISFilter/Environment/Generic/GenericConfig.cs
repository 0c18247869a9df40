/*
 * Config for the generic environment: it names itself Generic, reports component type iis_owa and
 * forwards each constructor to BaseEnvironmentConfig, which stores the hash secret and version.
 */
using System;
using WELVALIA.Services.Interfaces.ApiDTOs;

namespace WELVALIA.IISFilter.Environment.Generic
{
    public class GenericConfig : BaseEnvironmentConfig
    {        
        public GenericConfig(Version applicationVersion)
            : base(applicationVersion) { }

        public GenericConfig(byte[] hashSecret, String machineName, Version applicationVersion)
            : base(hashSecret, machineName, applicationVersion) { }

		public GenericConfig(ComponentRegistration componentRegistration)
			: base(componentRegistration) { }

		public override String Name { get { return "Generic"; } }

        public override String ComponentType { get { return "iis_owa"; } }
    }
}
