/*
 * Titles the first column of the server list view "RADIUS Server Name" with width 200; no other
 * columns are added.
 */
using Microsoft.ManagementConsole;

namespace WELVALIA.Management.MMC.Radius
{
  internal class RadiusServerListView : WelvaliaMmcListView
  {
    protected override void OnInitialize(AsyncStatus status)
    {
      base.OnInitialize(status);
      Columns[0].Title = "RADIUS Server Name";
      Columns[0].SetWidth(200);
    }
  }
}
