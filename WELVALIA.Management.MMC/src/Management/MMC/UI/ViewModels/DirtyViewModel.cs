/*
 * Base for view models that track unsaved changes: when the IsDirty setter's UpdateAndNotify call
 * reports an update, it also raises OnDirtyChanged so listeners can react.
 */
using System;
using System.Runtime.CompilerServices;
using System.Linq.Expressions;


namespace WELVALIA.Management.MMC.UI.ViewModels
{
    public abstract class DirtyViewModel : ViewModelBase
    {
        /// <summary>
        /// Starts true, so a new model counts as changed until something sets it false.
        /// </summary>
        private bool _isDirty = true;

        public bool IsDirty
        {
            get { return _isDirty; }
            set
            {
                if (UpdateAndNotify(ref _isDirty, value, () => IsDirty))
                {
                    RaiseEvent(OnDirtyChanged);
                }
            }
        }
        public event EventHandler OnDirtyChanged;

        protected DirtyViewModel() : base()
        {
        }
    }
}
