/*
 * Backs an error page, supplying a fixed title string; its load handler does no work.
 */
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace WELVALIA.Owa.files
{
    public class ErrorPage : System.Web.UI.Page
    {
        protected string PageTitle = "SOLVEREN Secure Authentication";

        protected void Page_Load(object sender, EventArgs e)
        {

        }
    }
}
