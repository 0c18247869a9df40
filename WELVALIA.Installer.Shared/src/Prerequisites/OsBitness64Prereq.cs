/*
 * Fails when OsBitness reports a 32-bit operating system and succeeds otherwise; only the OS is
 * tested, so a 32-bit process on a 64-bit OS passes.
 */
using WELVALIA.Installer.Shared.Tasks;
using WELVALIA.Utilities;

namespace WELVALIA.Installer.Shared.Prerequisites
{
    public class OsBitness64Prereq : PrerequisiteBase
    {
        public override string Title { get { return "64-bit operating system"; } }

        protected override TaskBase.ResultWrapper ExecuteInternal()
        {
            if (!OsBitness.Is64BitOs)
            {
                return Failure("A 64-bit operating system is required.");
            }

            return Success;
        }
    }
}
