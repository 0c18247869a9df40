/*
 * Provides two implementations of the installable component contract. The first is a plain
 * component that takes its title and both prerequisite lists up front. The second is an abstract
 * base that starts with empty lists, which subclasses may fill or replace. Both turn a null title
 * into an empty string.
 */
using System;
using System.Collections.Generic;
using WELVALIA.Installer.Shared.Tasks;

namespace WELVALIA.Installer.Shared.Components
{
    public class GenericComponent : IInstallableComponent
    {
        public GenericComponent(string Title, IList<ITask> Prerequisites, IList<ITask> UninstallPrerequisites)
        {
            // A null title becomes empty, while a null list throws. The lists are stored by
            // reference, not copied.
            if (Title == null)
            {
                Title = String.Empty;
            }

            if (Prerequisites == null)
            {
                throw new ArgumentNullException("prerequisites");
            }

            if (UninstallPrerequisites == null)
            {
                throw new ArgumentNullException("uninstallPrerequisites");
            }

            this.Title = Title;
            this.Prerequisites = Prerequisites;
            this.UninstallPrerequisites = UninstallPrerequisites;
        }

        public string Title { get; private set; }
        public IList<ITask> Prerequisites { get; private set; }
        public IList<ITask> UninstallPrerequisites { get; private set; }
    }

    public abstract class InstallableComponentBase : IInstallableComponent
    {
        /// <summary>
        /// These start as empty lists, so a subclass may call Add without assigning first. The
        /// setters let a whole list be swapped in, as the ADFS base does.
        /// </summary>
        private IList<ITask> _prereqs = new List<ITask>();
        private IList<ITask> _uninstallPrereqs = new List<ITask>();

        protected InstallableComponentBase(string title)
        {
            if (title == null)
            {
                title = String.Empty;
            }

            Title = title;
        }

        public string Title { get; private set; }

        public IList<ITask> Prerequisites
        {
            get { return _prereqs; }
            set { _prereqs = value; }
        }

        public IList<ITask> UninstallPrerequisites
        {
            get { return _uninstallPrereqs; }
            set { _uninstallPrereqs = value; }
        }

        /// <summary>
        /// Falls back to the default type name when the title is null or empty. Otherwise a title
        /// of Foo, for example, gives "Foo Component".
        /// </summary>
        public override string ToString()
        {
            if (String.IsNullOrEmpty(Title))
            {
                return base.ToString();
            }

            return String.Format("{0} Component", Title);
        }
    }
}
