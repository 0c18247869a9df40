// Stand-in for WiX Burn's engine (Burn is a native Windows host that is not here): it keeps the
// bundle variables, and answers Detect, Plan and Apply by calling the bootstrapper application
// back the way Burn does, through IBootstrapperApplication. The packages' MSIs are not here: Apply
// records each planned package's new state and reports success.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace InstallerHost
{
    /// <summary>
    /// A package as the engine sees it. The engine keeps references to these objects, so Apply
    /// changes the State of the same instances the caller passed in.
    /// </summary>
    public class StandInPackage
    {
        public string Id;
        /// <summary>
        /// Each feature is reported to the application in Detect and in Plan, in list order.
        /// </summary>
        public List<string> Features = new List<string>();
        /// <summary>
        /// Starts Absent. Detect reports this value, and Apply overwrites it from the planned
        /// request.
        /// </summary>
        public PackageState State = PackageState.Absent;
    }

    public class StandInEngine : IBootstrapperEngine
    {
        private const int S_OK = 0;
        /// <summary>
        /// These are the HRESULTs of the Win32 errors ERROR_MORE_DATA and ERROR_NOT_FOUND. The
        /// casts are unchecked because both values exceed int.MaxValue.
        /// </summary>
        private const int E_MOREDATA = unchecked((int)0x800700EA);
        private const int E_NOTFOUND = unchecked((int)0x80070490);

        /// <summary>
        /// Every variable is held as text. SetVariableNumeric and SetVariableVersion store the
        /// number's decimal string.
        /// </summary>
        private readonly Dictionary<string, string> _variables = new Dictionary<string, string>();
        private readonly List<StandInPackage> _packages;
        /// <summary>
        /// Maps each package id to the request that Plan settled on. Apply runs only the ids found
        /// here whose request is not None.
        /// </summary>
        private readonly Dictionary<string, RequestState> _plannedPackages = new Dictionary<string, RequestState>();
        private IBootstrapperApplication _ba;
        /// <summary>
        /// A manual-reset event: once Quit sets it, it stays set, so every later WaitForQuit
        /// returns true at once.
        /// </summary>
        private readonly ManualResetEvent _quit = new ManualResetEvent(false);

        public readonly List<string> Messages = new List<string>();
        public int? ExitCode { get; private set; }
        public int? ApplyStatus { get; private set; }
        public IDictionary<string, RequestState> PlannedPackages { get { return _plannedPackages; } }

        public StandInEngine(IEnumerable<StandInPackage> packages, IDictionary<string, string> variables)
        {
            // The list is copied, but the package objects in it are shared with the caller.
            _packages = packages.ToList();
            foreach (var v in variables)
            {
                _variables[v.Key] = v.Value;
            }
        }

        /// <summary>
        /// Must come before Detect, Plan or Apply, because each of them calls straight into _ba.
        /// </summary>
        public void Attach(IBootstrapperApplication ba)
        {
            _ba = ba;
        }

        public void Detect(IntPtr hwndParent)
        {
            _ba.OnDetectBegin(false, _packages.Count);
            foreach (var package in _packages)
            {
                _ba.OnDetectPackageBegin(package.Id);
                foreach (var feature in package.Features)
                {
                    // A present package reports every feature as Local. An absent package reports
                    // every feature as Absent.
                    _ba.OnDetectMsiFeature(package.Id, feature, package.State == PackageState.Present ? FeatureState.Local : FeatureState.Absent);
                }
                _ba.OnDetectPackageComplete(package.Id, S_OK, package.State);
            }
            _ba.OnDetectComplete(S_OK);
        }

        public void Plan(LaunchAction action)
        {
            // Cleared so that requests from an earlier Plan do not carry into this one.
            _plannedPackages.Clear();
            _ba.OnPlanBegin(_packages.Count);
            foreach (var package in _packages)
            {
                // Uninstall asks for each package to be Absent; any other action asks for Present.
                // The application may change the request through ref, and both the feature
                // defaults and the recorded plan follow its choice. For example, with Install, if
                // the application sets None, the package is left out of Apply.
                var state = action == LaunchAction.Uninstall ? RequestState.Absent : RequestState.Present;
                _ba.OnPlanPackageBegin(package.Id, ref state);
                foreach (var feature in package.Features)
                {
                    var featureState = state == RequestState.Present ? FeatureState.Local : FeatureState.Absent;
                    _ba.OnPlanMsiFeature(package.Id, feature, ref featureState);
                }
                _plannedPackages[package.Id] = state;
                // Reports the package's current state and the settled request, with None for both
                // action states.
                _ba.OnPlanPackageComplete(package.Id, S_OK, package.State, state, ActionState.None, ActionState.None);
            }
            _ba.OnPlanComplete(S_OK);
        }

        public void Apply(IntPtr hwndParent)
        {
            _ba.OnApplyBegin();
            _ba.OnExecuteBegin(_packages.Count);
            // Runs in the order of the package list, not the order of the plan. Before any Plan
            // call the map is empty, so nothing runs.
            foreach (var package in _packages.Where(p => _plannedPackages.ContainsKey(p.Id) && _plannedPackages[p.Id] != RequestState.None))
            {
                _ba.OnExecutePackageBegin(package.Id, true);
                package.State = _plannedPackages[package.Id] == RequestState.Absent ? PackageState.Absent : PackageState.Present;
                // Progress goes straight to 100 of 100, with no reports in between.
                _ba.OnExecuteProgress(package.Id, 100, 100);
                _ba.OnExecutePackageComplete(package.Id, S_OK, ApplyRestart.None, 0);
            }
            _ba.OnExecuteComplete(S_OK);
            // Set before OnApplyComplete, so the value is already S_OK while that callback runs.
            ApplyStatus = S_OK;
            _ba.OnApplyComplete(S_OK, ApplyRestart.None);
        }

        public void Quit(int exitCode)
        {
            ExitCode = exitCode;
            _quit.Set();
        }

        /// <summary>Like Burn's message loop: returns once the application has called Quit.</summary>
        public bool WaitForQuit(TimeSpan timeout)
        {
            return _quit.WaitOne(timeout);
        }

        public void Log(LogLevel level, string message)
        {
            // The level is dropped, and messages are kept in the order they were logged.
            Messages.Add(message);
        }

        public int GetVariableString(string name, IntPtr value, ref int capacity)
        {
            string s;
            if (!_variables.TryGetValue(name, out s))
            {
                return E_NOTFOUND;
            }
            // The buffer must hold the characters plus a terminating null, so capacity must exceed
            // the length. For "abc" capacity must be at least 4. With less, or with no buffer,
            // E_MOREDATA comes back and capacity is set to 3, the length without the terminator.
            if (value == IntPtr.Zero || capacity <= s.Length)
            {
                capacity = s.Length;
                return E_MOREDATA;
            }
            // Copies the UTF-16 characters, then writes the two-byte null right after them, at
            // byte offset length × 2.
            Marshal.Copy(s.ToCharArray(), 0, value, s.Length);
            Marshal.WriteInt16(value, s.Length * 2, 0);
            capacity = s.Length;
            return S_OK;
        }

        public void SetVariableString(string name, IntPtr value)
        {
            // A zero pointer stores null under the name.
            _variables[name] = value == IntPtr.Zero ? null : Marshal.PtrToStringUni(value);
        }

        public int EscapeString(string input, StringBuilder output, ref int capacity)
        {
            var escaped = new StringBuilder();
            foreach (var c in input ?? "")
            {
                // Each bracket becomes an opening bracket, a backslash, the bracket itself and a
                // closing bracket. For example, "a[b" becomes "a[\[]b", which is six characters
                // long.
                escaped.Append(c == '[' || c == ']' ? "[\\" + c + "]" : c.ToString());
            }
            // Capacity is checked as in GetVariableString. On success the result is appended to
            // whatever output already holds.
            if (capacity <= escaped.Length)
            {
                capacity = escaped.Length;
                return E_MOREDATA;
            }
            output.Append(escaped);
            capacity = escaped.Length;
            return S_OK;
        }

        public int FormatString(string input, StringBuilder output, ref int capacity)
        {
            // Only undoes EscapeString's bracket escapes; no [Name] reference is replaced by a
            // variable's value.
            var formatted = Unescape(input);
            if (capacity <= formatted.Length)
            {
                capacity = formatted.Length;
                return E_MOREDATA;
            }
            output.Append(formatted);
            capacity = formatted.Length;
            return S_OK;
        }

        private static string Unescape(string value)
        {
            return value?.Replace("[\\[]", "[").Replace("[\\]]", "]");
        }

        public void GetPackageCount(out int count) { count = _packages.Count; }
        /// <summary>
        /// Neither method reads the variable map: both set value to 0 and return E_NOTFOUND for any
        /// name.
        /// </summary>
        public int GetVariableNumeric(string name, out long value) { value = 0; return E_NOTFOUND; }
        public int GetVariableVersion(string name, out long value) { value = 0; return E_NOTFOUND; }
        public void EvaluateCondition(string condition, out bool value) { throw new NotSupportedException("Conditions are not evaluated by the stand-in engine."); }
        public void SendEmbeddedError(int errorCode, string message, int uiHint, out int result) { result = 0; }
        public void SendEmbeddedProgress(int progressPercentage, int overallPercentage, out int result) { result = 0; }
        public void SetUpdate(string localSource, string downloadSource, long size, UpdateHashType hashType, byte[] hash, int hashSize) { }
        public void SetLocalSource(string packageOrContainerId, string payloadId, string path) { }
        public void SetDownloadSource(string packageOrContainerId, string payloadId, string url, string user, string password) { }
        public void SetVariableNumeric(string name, long value) { _variables[name] = value.ToString(); }
        public void SetVariableVersion(string name, long value) { _variables[name] = value.ToString(); }
        public void CloseSplashScreen() { }
        /// <summary>
        /// Reports success without elevating anything.
        /// </summary>
        public int Elevate(IntPtr hwndParent) { return S_OK; }
        public void LaunchApprovedExe(IntPtr hwndParent, string approvedExeForElevationId, string arguments, int waitForInputIdleTimeout) { }
    }
}
