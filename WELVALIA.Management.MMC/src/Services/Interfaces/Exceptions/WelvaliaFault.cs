/*
 * Serializable error record sent in place of a WelvaliaException. GetException turns it back into
 * an exception by resolving ExceptionClass as a type name and invoking that type's non-public
 * (string, marker) constructor.
 */
using System;
using System.Runtime.Serialization;
using NLog;

namespace WELVALIA.Services.Interfaces.Exceptions
{
    [DataContract]
    public class WelvaliaFault
    {
        [DataMember]
        public string Message { get; set; }
        [DataMember]
        public string ExceptionClass { get; set; }
        [DataMember]
        public string ErrorType { get; set; }

        public WelvaliaException GetException()
        {
            // ExceptionClass holds the full type name without an assembly, so this lookup searches
            // only the calling assembly and the core library and returns null for anything else.
            var type = Type.GetType(ExceptionClass);
            if (type == null) {
                LogManager.GetCurrentClassLogger().Error("Could not determine exception type from {0}", ExceptionClass);
                // An unknown type becomes a bare WelvaliaException, and the fault's message is not
                // kept.
                throw new WelvaliaException();
            }
            // Protected constructors match NonPublic. A class without the (string, marker)
            // constructor ends in the generic Exception below.
            var defaultConstructor = type.GetConstructor(
                System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance,
                null,
                new[] { typeof(string), typeof(ReCreateConstructorMarker_DoNotUseThisConstructor) },
                null);
            if (defaultConstructor == null) {
                throw new Exception("Cannot instantiate exception: " + type.Name);
            }

            // The marker argument is null because its type has only a private constructor; the
            // base constructor reached here logs at Trace, not Debug.
            var exception = defaultConstructor.Invoke(new object[] { Message, null });
            // This check rejects faults that name a type outside the WelvaliaException hierarchy.
            if (!(exception is WelvaliaException)) {
                throw new InvalidOperationException(string.Format("Type returned in fault was not a valid exception type {0}", ExceptionClass));
            }
            return (WelvaliaException)exception;
        }
    }
}
