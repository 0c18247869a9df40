/*
 * Caches a customization image per file name and reloads it from the customization folder only
 * when the file info the loader reports differs from the info used for the last load. Every call
 * takes a lock, asks the loader for the current file info, reloads the parts when needed and
 * returns the cached list, which may be null.
 */
using System.Collections.Generic;
using NLog;

namespace WELVALIA.Utilities
{
    /// <summary>
    /// A customization image (e.g. the custom logo) loaded as strips of PNG data, reloaded only
    /// when the loader reports changed file info.
    /// </summary>
    public class CustomizationImage
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private const int width = 350;
        private const int height = 100;
        /// <summary>
        /// 10 MiB: 1048576 bytes times 10.
        /// </summary>
        private const long maxFileSize = 1048576 * 10;
        private const int maxLoadedWidth = 3500;
        private const int maxLoadedHeight = 1000;
        /// <summary>
        /// Width, height, the maximum loaded size and this count are passed through to
        /// LoadImage_OrNull in that order.
        /// </summary>
        private const int partsCount = 5;

        private readonly string fileName;

        /// <summary>
        /// Separates "never loaded" from "loaded, but the file info was null", so a missing file is
        /// not loaded again on every call.
        /// </summary>
        private bool loaded;
        private string usedFileInfo_orNull;
        private List<CustomizationLoader.LoadedImagePart> parts_orNull;

        private readonly CustomizationLoader customizationLoader = new CustomizationLoader(WELVALIA.Constants.WELVALIAConstants.CustomizationDir);
        private readonly object refreshLockObj = new object();

        public CustomizationImage(string fileName)
        {
            this.fileName = fileName;
        }

        /// <summary>
        /// Null when there is no usable image.
        /// </summary>
        public List<CustomizationLoader.LoadedImagePart> GetImageData()
        {
            lock (refreshLockObj)
            {
                string newFileInfo_orNull = customizationLoader.GetFileInfo_orNull(fileName);
                // Null compared with null counts as unchanged, so a missing file is looked up once
                // and then served as null until file info appears.
                bool needsRefresh = !loaded || newFileInfo_orNull != usedFileInfo_orNull;
                Logger.Trace("New file info: {0}, refresh needed {1}", newFileInfo_orNull, needsRefresh);
                if (needsRefresh)
                {
                    parts_orNull = customizationLoader.LoadImage_OrNull(fileName, maxFileSize, maxLoadedWidth, maxLoadedHeight, width, height, partsCount);
                    usedFileInfo_orNull = newFileInfo_orNull;
                    loaded = true;
                }
                return parts_orNull;
            }
        }
    }
}
