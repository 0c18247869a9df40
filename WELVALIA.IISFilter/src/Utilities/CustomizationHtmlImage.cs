/*
 * Builds an HTML fragment that embeds a customization image as base64 PNG img tags between
 * optional HTML placed before and after, and caches that fragment. Each GetHtml call asks the
 * loader for the file's info string. The fragment is rebuilt only when that string differs from
 * the one used last time or when nothing has been built yet.
 */
using NLog;

namespace WELVALIA.Utilities
{
    public class CustomizationHtmlImage
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private const int width = 350;
        private const int height = 100;
        /// <summary>
        /// 10 × 1,048,576 = 10,485,760 bytes.
        /// </summary>
        private const long maxFileSize = 1048576 * 10;//10MB
        private const int maxLoadedWidth = 3500;
        private const int maxLoadedHeight = 1000;

        private string fileName;
        private string additionalHtmlCode_before;  // HTML code that will be added before the image tags
        private string additionalHtmlCode_after;  // HTML code that will be added after the image tags

        /// <summary>
        /// File info used for the last build. Null is a valid value, so a file with no info counts
        /// as unchanged for as long as it stays that way.
        /// </summary>
        private string usedFileInfo_orNull;
        private string createdHtml;

        private CustomizationLoader customizationLoader = new CustomizationLoader(WELVALIA.Constants.WELVALIAConstants.CustomizationDir);
        private object refreshLockObj = new object();

        public CustomizationHtmlImage(string fileName, string additionalHtmlCode_before, string additionalHtmlCode_after)
        {
            this.fileName = fileName;
            this.additionalHtmlCode_before = additionalHtmlCode_before;
            this.additionalHtmlCode_after = additionalHtmlCode_after;
        }

        public string GetHtml()
        {
            RefreshIfNeeded();
            return createdHtml;
        }

        private void RefreshIfNeeded()
        {
            lock (refreshLockObj)
            {
                string newFileInfo_orNull = customizationLoader.GetFileInfo_orNull(fileName);
                // An empty fragment from a missing image is not null, so it stays cached until the
                // file info changes.
                bool needsRefresh = createdHtml == null || newFileInfo_orNull != usedFileInfo_orNull;
                Logger.Trace("New file info: {0}, refresh needed {1}", newFileInfo_orNull, needsRefresh);
                if (needsRefresh)
                {
                    createdHtml = GenerateHtml();
                    usedFileInfo_orNull = newFileInfo_orNull;
                }
            }
        }

        private string GenerateHtml()
        {
            // The load limits and the 350 by 100 target size come from the constants. Each
            // returned part carries its own width, height and bytes and becomes one block-level
            // img, so the parts stack vertically.
            var parts = customizationLoader.LoadImage_OrNull(fileName, maxFileSize, maxLoadedWidth, maxLoadedHeight, width, height, 5);

            if (parts != null)
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append(additionalHtmlCode_before ?? "");
                foreach (var part in parts)
            {
                sb.Append( string.Format("<img border=\"0\" style =\"width: {0}px; height: {1}px; margin: 0; padding: 0; display: block;\"" +
                " src=\"data:image/png;base64,{2}\" />", part.width ,  part.height, System.Convert.ToBase64String(part.data)));
            }

                sb.Append(additionalHtmlCode_after ?? "");
                return sb.ToString();
            }
            else
            {
                return "";
            }
        }
    }
}
