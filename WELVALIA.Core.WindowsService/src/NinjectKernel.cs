/*
 * Holds one process-wide Ninject kernel built from ServerBindings with extension auto-loading
 * turned off; Get resolves types from it.
 */
using Ninject;

namespace WELVALIA.Core.WindowsService
{
    public static class NinjectKernel
    {
        public static readonly IKernel Kernel = new StandardKernel(new NinjectSettings { LoadExtensions = false }, new ServerBindings());

        public static T Get<T>()
        {
            return Kernel.Get<T>();
        }
    }
}
