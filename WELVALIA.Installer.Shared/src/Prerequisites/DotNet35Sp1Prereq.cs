/*
 * Declares a .NET 3.5 SP1 prerequisite by passing that version to DotNetPrereq.
 */
namespace WELVALIA.Installer.Shared.Prerequisites {

	public class DotNet35Sp1Prereq : DotNetPrereq {
        public DotNet35Sp1Prereq()
            : base(DotNetVersions.DotNet35Sp1) { }
    }
}
