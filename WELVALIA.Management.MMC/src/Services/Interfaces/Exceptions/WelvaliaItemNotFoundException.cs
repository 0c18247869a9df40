/*
 * Exception for a missing item. Create builds the message from a type and an id, so ('user', '42')
 * gives 'Item not found (user): 42'.
 */
namespace WELVALIA.Services.Interfaces.Exceptions
{
    public class WelvaliaItemNotFoundException : WelvaliaException
    {
        /// <summary>
        /// Passes no reason, so the base writes no log entry.
        /// </summary>
        public WelvaliaItemNotFoundException()
        {
        }

        public WelvaliaItemNotFoundException(string message) : base(message)
        {
        }

        public static WelvaliaItemNotFoundException Create(string itemType, string itemId)
        {
            return new WelvaliaItemNotFoundException(string.Format("Item not found ({0}): {1}", itemType, itemId));
        }

        protected WelvaliaItemNotFoundException(string message, ReCreateConstructorMarker_DoNotUseThisConstructor m)
            : base(message, m)
        {
        }
    }
}
