using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using WELVALIA.Owa;

namespace WELVALIA.Owa.files
{
    /// <summary>
    /// Error page whose markup pulls branding images and css through B.
    /// </summary>
    public class ErrorOwa2013 : Page
    {

        protected void Page_Load(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Resolves the url for branding resources with our virtual path provider that exposes
        /// image and css resources from our assembly.
        /// </summary>
        /// <remarks>
        /// To keep with the general style of this aspx markup, which mimics the formatting
        /// of the default Anonymous logon.aspx, we are using the <%=B("b.css") %> notation to create
        /// asp link tags for referencing necessary css resources from our provider. However, for simple
        /// image tags, this notation doesn't work, so we rely on this function instead.
        /// </remarks>
        /// <param name="filename"></param>
        /// <returns></returns>
        public string B(string filename)
        {
            // Slashes become dots to match embedded resource names. For example,
            // B("images/logo.png") resolves PathPrefix + "branding.images.logo.png", which
            // ResourcePathProvider serves as resource
            // "WELVALIA.Owa.files.branding.images.logo.png".
            return this.Page.ResolveUrl(ResourcePathProvider.PathPrefix + "branding." + filename.Replace('/', '.'));
        }
    }
}
