/*
 * Checks step by step that Java is usable for the reporting engine. First, "java -version" from
 * PATH must succeed. Next, the machine-level JAVA_HOME must be set and contain a server jvm.dll.
 * Last, the version printed by the JAVA_HOME java, or by the PATH java as a fallback, must have a
 * major number in the supported set. Each step that fails returns its own failure message, and
 * only a run that passes every step reaches success.
 */
using System;
using System.IO;
using WELVALIA.Installer.Shared.Tasks;
using WELVALIA.Utilities;
using NLog;

namespace WELVALIA.Installer.Shared.Prerequisites
{
    /// <summary>
    /// Prerequisite task that checks availability of Java with server VM; it also reads the installed Java version and type and accepts only the supported major versions.
    /// </summary>
    public class ElasticsearchJavaPrereq : PrerequisiteBase
    {
        /// <summary>
        /// Compared exactly with the first word of the version output, which is case-sensitive. Any
        /// other first word, such as "java", goes to the Java branch.
        /// </summary>
        private const string JavaTypeOpenJdk = "openjdk";
        /// <summary>
        /// Shared by the failure messages. Keep this list in step with the major versions accepted
        /// in ExecuteInternal.
        /// </summary>
        private const string WhatToInstall = "Java with server VM (Java/OpenJDK 11, 17, 18, 19, 20 or 21; Java with server VM is 64-bit version only)";
        private const string Requirements = "Reporting Engine (Elasticsearch) requires " + WhatToInstall + " to install.";

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Holds the first word of the output, which ReadJavaVersion stores as the vendor, and the
        /// parsed version.
        /// </summary>
        private class JavaVersion
        {
            public string JavaType { get; set; }
            public Version Version { get; set; }
        }

        #region Prerequisite

        public override string Title
        {
            get { return "Java installed"; }
        }

        private static JavaVersion ReadJavaVersion(string rawJavaVersionOutput)
        {
            Logger.Trace("Reading Java version from: {0}", rawJavaVersionOutput);
            int versionStart = rawJavaVersionOutput.IndexOf('"');
            if (versionStart != -1)
            {
                int versionEnd = rawJavaVersionOutput.IndexOf('"', versionStart + 1);
                if (versionEnd != -1)
                {
                    string vendor = rawJavaVersionOutput.Substring(0, rawJavaVersionOutput.IndexOf(" "));
                    Version version = VersionUtils.SafeStringToVersion(rawJavaVersionOutput.Substring(versionStart + 1, versionEnd - versionStart - 1).Replace('_', '.'));
                    return new JavaVersion { JavaType = vendor, Version = version };
                }
            }
            return null;
        }

        // We are checking, whether there is a server VM or not. Original Oracle-provided 64-bit Java installer contains the server VM. 

        protected override TaskBase.ResultWrapper ExecuteInternal()
        {
            // java -version prints to standard error, so the exit code here only shows that some
            // java can be started from PATH. Its output is used later only as a fallback.
            ExternalCommandExecution.Result javaVerResult = ExternalCommandExecution.Run("java", "-version", null);
            Logger.Trace("JavaVerResult, StandardOutput : " + javaVerResult.StandardOutput + ", ErrorOutput : " + javaVerResult.StandardError);
            if (javaVerResult.ExitCode == 0)
            {
                // Only the machine-scope variable is read, so a JAVA_HOME set just for the user
                // counts as missing.
                string javaHome = Environment.GetEnvironmentVariable("JAVA_HOME", EnvironmentVariableTarget.Machine);
                if (!String.IsNullOrEmpty(javaHome))
                {
                    // Both the older layout with a jre folder and the newer layout with only a bin
                    // folder are accepted.
                    if (File.Exists(Path.Combine(javaHome, "jre", "bin", "server", "jvm.dll")) || File.Exists(Path.Combine(javaHome, "bin", "server", "jvm.dll")))
                    {
                        // The jre layout is tried first. A non-zero exit, for example when the
                        // folder does not exist, triggers the bin-folder attempt.
                        ExternalCommandExecution.Result oracleJavaVerResult = ExternalCommandExecution.Run(Path.Combine(javaHome, "jre", "bin", "java"), "-version", null);
                        if (oracleJavaVerResult.ExitCode != 0)
                        {
                            // no jre subdirectory, only use bin directory
                            oracleJavaVerResult = ExternalCommandExecution.Run(Path.Combine(javaHome, "bin", "java"), "-version", null);
                        }
                        // If both JAVA_HOME runs fail, the version is taken from the PATH java,
                        // which may be a different installation from the one JAVA_HOME points to.
                        JavaVersion javaVersion = ReadJavaVersion(oracleJavaVerResult.ExitCode == 0 ? oracleJavaVerResult.StandardError : javaVerResult.StandardError);
                        if (javaVersion != null)
                        {
                            Logger.Trace(String.Format("Determined java type: {0} and version: {1}", javaVersion.JavaType, javaVersion.Version));

                            // Both branches accept the same majors, 11 and 17 through 21, and
                            // differ only in the wording of the failure message. For example,
                            // major 8 or 1 fails, and 21 passes.
                            if (javaVersion.JavaType == JavaTypeOpenJdk)
                            {
                                bool isSupported = false;
                                if (javaVersion.Version.Major == 11)
                                {
                                    isSupported = true;
                                }
                                if (javaVersion.Version.Major == 17)
                                {
                                    isSupported = true;
                                }
                                if (javaVersion.Version.Major == 18)
                                {
                                    isSupported = true;
                                }
                                if (javaVersion.Version.Major == 19)
                                {
                                    isSupported = true;
                                }
                                if (javaVersion.Version.Major == 20)
                                {
                                    isSupported = true;
                                }
                                if (javaVersion.Version.Major == 21)
                                {
                                    isSupported = true;
                                }

                                if (!isSupported)
                                {
                                    return TaskBase.Failure(String.Format(
                                        String.Format("OpenJDK version {0} found. {1}", javaVersion.Version, Requirements)));
                                }
                            }
                            else
                            {
                                bool isSupported = false;
                                if (javaVersion.Version.Major == 11)
                                {
                                    isSupported = true;
                                }
                                if (javaVersion.Version.Major == 17)
                                {
                                    isSupported = true;
                                }
                                if (javaVersion.Version.Major == 18)
                                {
                                    isSupported = true;
                                }
                                if (javaVersion.Version.Major == 19)
                                {
                                    isSupported = true;
                                }
                                if (javaVersion.Version.Major == 20)
                                {
                                    isSupported = true;
                                }
                                if (javaVersion.Version.Major == 21)
                                {
                                    isSupported = true;
                                }

                                if (!isSupported)
                                {
                                    return TaskBase.Failure(String.Format(
                                        String.Format("Java version {0} found. {1}", javaVersion.Version, Requirements)));
                                }
                            }
                        }
                        else
                        {
                            // Reached when the output had no quoted version, so the version cannot
                            // be checked and the task fails.
                            Logger.Trace("Unable to determine java version.");
                            Logger.Trace(Requirements);
                            return TaskBase.Failure(Requirements);
                        }
                    }
                    else
                    {
                        string invalidJava = "Reporting Engine (Elasticsearch) requires Java, but JAVA_HOME points to an invalid Java installation (no 'bin\\server\\jvm.dll' found in JAVA_HOME). Please install " + WhatToInstall + ".";
                        Logger.Trace(invalidJava);
                        return TaskBase.Failure(invalidJava);
                    }
                }
                else
                {
                    string noJavaHome = "Reporting Engine (Elasticsearch) requires JAVA_HOME system environment variable, but it was not found. Please define new system (not user) environment variable to point to where Java is installed. After these steps computer restart may be required.";

                    Logger.Trace(noJavaHome);
                    return TaskBase.Failure(noJavaHome);
                }
            }
            else
            {
                string noJre = "Reporting Engine (Elasticsearch) requires Java, but it was not found. Please install " + WhatToInstall + " and add it to PATH. Also add JAVA_HOME to system (not user) environment variables. After these steps computer restart may be required.";

                Logger.Trace(noJre);
                return TaskBase.Failure(noJre);
            }
            // Reached only after a supported major version has been found.
            return TaskBase.Success;
        }
        #endregion
    }
}
