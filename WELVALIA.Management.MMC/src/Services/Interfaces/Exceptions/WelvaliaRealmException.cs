/*
 * Realm exceptions rooted at WelvaliaRealmException. The not-found and already-exists cases pair a
 * public default constructor with a private description constructor reached through Construct,
 * while the mismatch and invalid-type cases take their values through public constructors. A
 * storage layer is abstract and has one concrete subclass. Several class names lack the Exception
 * suffix, so their fault identifiers keep the full tail, for example 'RealmAlreadyExists' and
 * 'RealmSyncGuidMismatch'.
 */
using WELVALIA.Services.Interfaces.DTOs;

namespace WELVALIA.Services.Interfaces.Exceptions
{
    /// <summary>
    /// This exception is the root of all exceptions thrown by realm operations.
    /// </summary>
    public class WelvaliaRealmException : WelvaliaException
    {
        /// <summary>
        /// Protected and without a reason, so only subclasses call it and nothing is logged.
        /// </summary>
        protected WelvaliaRealmException()
        {
        }

        /// <summary>
        /// Public, so general realm errors can be thrown with any message.
        /// </summary>
        public WelvaliaRealmException(string message)
            : base(message)
        {
        }

        protected WelvaliaRealmException(string message, ReCreateConstructorMarker_DoNotUseThisConstructor m)
            : base(message, m)
        {
        }
    }

    public class WelvaliaRealmNotFoundException : WelvaliaRealmException
    {
        public WelvaliaRealmNotFoundException()
            : base("Realm does not exist")
        {
        }

        /// <summary>
        /// Reached only through Construct; Construct("Sales") gives the message Realm 'Sales' does
        /// not exist.
        /// </summary>
        private WelvaliaRealmNotFoundException(string realmDescription)
            : base(string.Format("Realm '{0}' does not exist", realmDescription))
        {
        }

        public static WelvaliaRealmNotFoundException Construct(string realmDescription)
        {
            return new WelvaliaRealmNotFoundException(realmDescription);
        }

        protected WelvaliaRealmNotFoundException(string message, ReCreateConstructorMarker_DoNotUseThisConstructor m)
            : base(message, m)
        {
        }
    }

    public class WelvaliaRealmAlreadyExists : WelvaliaRealmException
    {
        public WelvaliaRealmAlreadyExists()
            : base("Realm already exists")
        {
        }

        /// <summary>
        /// Reached only through Construct; Construct("Sales") gives Realm 'Sales' already exists.
        /// The identifier stays 'RealmAlreadyExists'.
        /// </summary>
        private WelvaliaRealmAlreadyExists(string realmDescription)
            : base(string.Format("Realm '{0}' already exists", realmDescription))
        {
        }

        public static WelvaliaRealmAlreadyExists Construct(string realmDescription)
        {
            return new WelvaliaRealmAlreadyExists(realmDescription);
        }

        protected WelvaliaRealmAlreadyExists(string message, ReCreateConstructorMarker_DoNotUseThisConstructor m)
            : base(message, m)
        {
        }
    }

    public class WelvaliaRealmForUserNotFoundException : WelvaliaRealmException
    {
        /// <summary>
        /// The default text matches WelvaliaRealmNotFoundException word for word, so only the class
        /// name or error identifier tells the two apart.
        /// </summary>
        public WelvaliaRealmForUserNotFoundException()
            : base("Realm does not exist")
        {
        }

        /// <summary>
        /// Puts the user GUID into the text, for example Realm for user 'abc' does not exist.
        /// </summary>
        private WelvaliaRealmForUserNotFoundException(string userGuid)
            : base(string.Format("Realm for user '{0}' does not exist", userGuid))
        {
        }

        public static WelvaliaRealmForUserNotFoundException Construct(string userGuid)
        {
            return new WelvaliaRealmForUserNotFoundException(userGuid);
        }


        protected WelvaliaRealmForUserNotFoundException(string message, ReCreateConstructorMarker_DoNotUseThisConstructor m)
            : base(message, m)
        {
        }
    }

    public class WelvaliaRealmSyncGuidMismatch : WelvaliaRealmException
    {
        public WelvaliaRealmSyncGuidMismatch()
            : base("Sync Server GUID Mismatch")
        {

        }
        /// <summary>
        /// serverGuid appears first in the message and realmID second, so swapping the arguments
        /// swaps them in the text.
        /// </summary>
        public WelvaliaRealmSyncGuidMismatch(string serverGuid, string realmID)
            : base(string.Format("Sync Server GUID ({0}) does not mach with the realm ID ({1})", serverGuid, realmID))
        {

        }

        protected WelvaliaRealmSyncGuidMismatch(string message, ReCreateConstructorMarker_DoNotUseThisConstructor m)
            : base(message, m)
        {
        }
    }

    /// <summary>
    /// No Exception suffix, so the identifier is 'RealmInvalidType'.
    /// </summary>
    public class WelvaliaRealmInvalidType : WelvaliaRealmException
    {
        public WelvaliaRealmInvalidType()
            : base("Realm invalid type")
        {

        }
        public WelvaliaRealmInvalidType(string realmType)
            : base(string.Format("Using invalid realm type ({0})", realmType))
        {

        }

        protected WelvaliaRealmInvalidType(string message, ReCreateConstructorMarker_DoNotUseThisConstructor m)
            : base(message, m)
        {
        }
    }

    public class WelvaliaRealmImportException : WelvaliaRealmException
    {
        /// <summary>
        /// Passes no reason, so nothing is logged at construction.
        /// </summary>
        public WelvaliaRealmImportException()
        {
        }

        public WelvaliaRealmImportException(string message)
            : base(message)
        {
        }

        protected WelvaliaRealmImportException(string message, ReCreateConstructorMarker_DoNotUseThisConstructor m)
            : base(message, m)
        {
        }
    }

    /// <summary>
    /// Abstract, so WelvaliaAdRealmStorageException below is the concrete class created.
    /// </summary>
    public abstract class WelvaliaRealmStorageException : WelvaliaRealmException
    {
        protected WelvaliaRealmStorageException()
        {
        }

        protected WelvaliaRealmStorageException(string message)
            : base(message)
        {
        }

        protected WelvaliaRealmStorageException(string message, ReCreateConstructorMarker_DoNotUseThisConstructor m)
            : base(message, m)
        {
        }
    }

    public class WelvaliaAdRealmStorageException : WelvaliaRealmStorageException
    {
        public WelvaliaAdRealmStorageException()
        {
        }

        public WelvaliaAdRealmStorageException(string message)
            : base(message)
        {
        }

        protected WelvaliaAdRealmStorageException(string message, ReCreateConstructorMarker_DoNotUseThisConstructor m)
            : base(message, m)
        {
        }
    }
}
