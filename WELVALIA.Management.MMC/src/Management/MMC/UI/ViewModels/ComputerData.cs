/*
 * Row model for one machine: a settings key, a name and two flags whose setters go through
 * UpdateAndNotify. A row can be copied from another row or have a flag set by column.
 */
using System;
using System.Linq.Expressions;

namespace WELVALIA.Management.MMC.UI.ViewModels
{
    public class ComputerData : DirtyViewModel
    {
        public string SettingsKey { get; set; }
        public string MachineName { get; set; }


        /// <summary>
        /// Both flags start false for a new row.
        /// </summary>
        bool _enabled = false;
        bool _allowNon2FaUsers = false;

        public ComputerData()
        {
        }
        /// <summary>
        /// Copies all four values; the flags go through their setters rather than straight into the
        /// fields.
        /// </summary>
        public ComputerData(ComputerData src)
        {
            SettingsKey = src.SettingsKey;
            MachineName = src.MachineName;
            Enabled = src.Enabled;
            AllowNon2FaUsers = src.AllowNon2FaUsers;
        }

        public Boolean Enabled
        {
            get
            {
                return _enabled;
            }
            set
            {
                UpdateAndNotify<Boolean>(ref _enabled, value, () => Enabled);
            }
        }

        public Boolean AllowNon2FaUsers
        {
            get
            {
                return _allowNon2FaUsers;
            }
            set
            {
                UpdateAndNotify<Boolean>(ref _allowNon2FaUsers, value, () => AllowNon2FaUsers);
            }
        }

        /// <summary>
        /// Only the Enabled and AllowNon2FaUsers columns are handled; any other column, such as
        /// MachineName, leaves the row unchanged.
        /// </summary>
        public void SetByColumn(ComputerDataColumn Field, Boolean value)
        {
            if (Field == ComputerDataColumn.Enabled)
            {
                Enabled = value;
                return;
            }

            if (Field == ComputerDataColumn.AllowNon2FaUsers)
            {
                AllowNon2FaUsers = value;
                return;
            }

        }

    }
}
