using System;

namespace WELVALIA.Management.MMC
{
    // Simple helper to handle a series of functions that should be executed in a cohesive way.
    // Once a function in chain results in an exception, no other function in the chain is executed.
    // Use Execute() method to execute each function of the chain.
    public class ErrorHandlingChain
    {
        private bool failed;

        // If a function in the chain failed, Execute() will have no effect.
        public void Execute(Action action)
        {
            // Once one action has thrown, every later action in this chain is skipped.
            if (failed) { return; }

            try
            {
                action();
            }
            catch(Exception)
            {
                // The exception is swallowed; callers get no dialog or log from this chain.
                failed = true;
            }
        }
    }
}
