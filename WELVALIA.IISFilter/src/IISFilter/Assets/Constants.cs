/*
 * Holds shared page and key names and the regex patterns that match internal page URLs. The
 * patterns depend on whether pages are served as .aspx through the virtual path provider or as raw
 * files. The literal "__alrilixInternalContent" here must stay equal to AssetManager.PathPrefix.
 */
using System.Collections.Generic;
using System.Linq;
using WELVALIA.Constants;

namespace WELVALIA.IISFilter.Assets
{
    public static class Constants
    {
        public const string WebLoginScreenActionsHandlerPageName = "WebLoginScreenActions.json";
        public const string AssetQueryStringKey = "f";
        public const string OtpPageName = "Otp.html";
        public const string VirtualOtpPageName = "Otp.aspx";


        public static List<string> GetInternalUrlPatterns(bool useVirtualPathProvider)
        {
            if (useVirtualPathProvider)
            {
                // Each name N in AlrilixFileNames yields "^~/__alrilixInternalContentN\.aspx$",
                // with no slash after the prefix, matching the form AssetManager.UrlForPage
                // builds.
                return IISFilterConstants.AlrilixFileNames.Select(name => "^~/__alrilixInternalContent" + name + "\\.aspx$")
                    .ToList();
            }
            else
            {
                return new List<string>
                {
                    "^~/__alrilixInternalContentOtp.html$",
                    "^~/__alrilixInternalContent$"
                };
            }
        }
    }
}
