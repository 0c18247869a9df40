using WELVALIA.Installer.Shared.Tasks;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using WELVALIA.Services.Interfaces.StringEnums;
using NLog;

namespace WELVALIA.Installer.Shared.Prerequisites
{
    /// <summary>
    /// Makes sure the proper version of .NET is installed.
    /// </summary>
    public abstract class DotNetPrereq : PrerequisiteBase
    {
        #region Enums
        /// <summary>
        /// Where:  r == 378389	Version = 4.5
        ///         r == 378675	Version = 4.5.1 installed with Windows 8.1 and Windows Server 2012 R2 
        ///         r >= 378758	Version = 4.5.1 installed on Windows 8, Windows 7 SP1, or Windows Vista SP2 
        ///         r == 379893	Version = 4.5.2 
        ///         r == 393295	Version = 4.6 installed with Windows 10 
        ///         r == 393297 Version = 4.6 installed on all other Windows OS versions including Windows Server 2016 
        ///         r == 394254	Version = 4.6.1 installed on Windows 10 
        ///         r == 394271	Version = 4.6.1 installed for all other Windows OS versions 
        ///         r == 394802	Version = 4.6.2 installed on Windows 10 Anniversary Update and Windows Server 2016 
        ///         r == 394806	Version = 4.6.2 installed for all other Windows OS versions 
        ///         r == 460798	Version = 4.7.0 installed on Windows 10 Creators Update 
        ///         r == 460805	Version = 4.7.0 installed for all other Windows OS versions 
        ///         r == 461308	Version = 4.7.1 installed on Windows 10 Fall Creators Update and Windows Server, version 1709 
        ///         r == 461310	Version = 4.7.1 installed for all other Windows OS versions 
        ///         r == 461808	Version = 4.7.2 installed on Windows 10 April 2018 Update and Windows Server, version 1803
        ///         r == 461814	Version = 4.7.2 installed for all other Windows OS versions
        /// </summary>
        public enum DotNetVersions
        {
            /// <summary>
            /// Enum values are flags for "at least this version", not exact versions; several can
            /// be reported at once.
            /// </summary>
            [StringValue("The .Net Framework Version 4.0 Full")]
            DotNet40Full = 0,
            [StringValue("The .Net Framework Version 4.5 Full")]
            DotNet40Full_Min45,
            [StringValue("The .Net Framework Version 4.6.2 Full")]
            DotNet40Full_Min462,
            [StringValue("The .Net Framework Version 4.7.2 Full")]
            DotNet40Full_Min472
            // https://msdn.microsoft.com/en-us/library/hh925568(v=vs.110).aspx
            // https://msdn.microsoft.com/en-us/library/ms229475(v=vs.110).aspx#Anchor_5
        }
        #endregion

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        protected readonly DotNetVersions _dotNetVersion;

        #region Constructors
        protected DotNetPrereq(DotNetVersions dotNetVersion)
        {
            _dotNetVersion = dotNetVersion;
        }
        #endregion

        #region Prerequisite
        public override string Title
        {
            get { return (_dotNetVersion.GetStringValue()); }
        }

        /// <summary>
        /// Succeeds when the required level appears among the detected levels, so a newer framework
        /// satisfies an older minimum.
        /// </summary>
        protected override TaskBase.ResultWrapper ExecuteInternal()
        {
            if (!GetInstalledDotNetVersions().Contains(_dotNetVersion))
            {
                return TaskBase.Failure(String.Format("{0} is not installed.  Please install it before re-running setup.", _dotNetVersion.GetStringValue()));
            }
            return TaskBase.Success;
        }
        #endregion

        #region Utility
        // https://msdn.microsoft.com/en-us/library/hh925568(v=vs.110).aspx (section "Determine .NET Framework Versions by Registry Editor")

        protected static List<DotNetVersions> GetInstalledDotNetVersions()
        {
            var ret = new List<DotNetVersions>();

            // Assumes the NDP key exists; if OpenSubKey returns null the loop throws rather than
            // failing the check cleanly.
            using (var ndpKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\NET Framework Setup\\NDP\\"))
            {
                foreach (var versionKeyName in ndpKey.GetSubKeyNames())
                {
                    using (var versionKey = ndpKey.OpenSubKey(versionKeyName))
                    {
                        if (versionKeyName == "v4")
                        {
                            foreach (var subKeyName in versionKey.GetSubKeyNames())
                            {
                                if (subKeyName == "Full")
                                {
                                    using (var installed = versionKey.OpenSubKey("Full"))
                                    {
                                        // There can be a presence of a lower Release value DWORD (ex.: older value 378389 for 4.5) + a higher Release value for 4.6.2 or 4.7.2
                                        var release = (int)installed.GetValue("Release", 0);

                                        // Thresholds are the lowest Release for each level: 378389
                                        // for 4.5, 394802 for 4.6.2, 461808 for 4.7.2; e.g. 394806
                                        // yields 4.5 and 4.6.2 but not 4.7.2.
                                        if (release >= 378389)
                                        {
                                            ret.Add(DotNetVersions.DotNet40Full_Min45);
                                        }

                                        if (release >= 394802)
                                        {
                                            ret.Add(DotNetVersions.DotNet40Full_Min462);
                                        }

                                        if (release >= 461808)
                                        {
                                            ret.Add(DotNetVersions.DotNet40Full_Min472);
                                        }
                                    }
                                      
                                    // Added whenever a v4\Full key exists, whatever its Release
                                    // value.
                                    ret.Add(DotNetVersions.DotNet40Full);
                                }
                            }
                        }
                    }
                }
            }

            return ret;
        }
        #endregion
    }

    /// <summary>
    /// Checks for .NET Framework Full 4.0
    /// </summary>
    public class DotNet40FullPrereq : DotNetPrereq
    {
        public DotNet40FullPrereq()
            : base(DotNetVersions.DotNet40Full)
        {
        }
    }

    /// <summary>
    /// Checks for .NET Framework Full 4.5 minimum
    /// </summary>
    public class DotNet45FullPrereq : DotNetPrereq
    {
        public DotNet45FullPrereq()
            : base(DotNetVersions.DotNet40Full_Min45)
        {
        }
    }

    /// <summary>
    /// Checks for .NET Framework Full 4.6.2 minimum
    /// </summary>
    public class DotNet462FullPrereq : DotNetPrereq
    {
        public DotNet462FullPrereq()
            : base(DotNetVersions.DotNet40Full_Min462)
        {
        }
    }

    /// <summary>
    /// Check for FIDO 2 requirement, .NET Framework Full 4.7.2 minimum.
    /// No error if missing, just a warning
    /// </summary>
    public class FIDODotNet472FullPrereq : DotNetPrereq
    {
        public FIDODotNet472FullPrereq()
            : base(DotNetVersions.DotNet40Full_Min472)
        {
        }

        /// <summary>
        /// Overrides the base failure with a warning because FIDO support is optional.
        /// </summary>
        protected override TaskBase.ResultWrapper ExecuteInternal()
        {
            if (!GetInstalledDotNetVersions().Contains(_dotNetVersion))
            {
                // Optional requirement, just warning. 
                return TaskBase.Warning(String.Format("{0} is not installed.  Please install it to support FIDO.", _dotNetVersion.GetStringValue()));
            }

            return TaskBase.Success;
        }
    }
}
