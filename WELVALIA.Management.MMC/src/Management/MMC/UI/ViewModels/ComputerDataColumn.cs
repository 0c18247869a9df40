/*
 * Names three computer data columns, numbered zero to two in declared order.
 */
namespace WELVALIA.Management.MMC.UI.ViewModels
{
    public enum ComputerDataColumn
    {
        MachineName,
        Enabled,
        AllowNon2FaUsers
    }
}
