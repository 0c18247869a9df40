/*
 * Loads files from a fixed base directory. One method returns a size-and-timestamp string, and the
 * other reads an image, enforces byte and pixel limits, scales it to a fixed size and cuts it into
 * horizontal PNG strips. Both methods combine the base directory with the given file name. Both
 * return null when the file is missing, and log and return null on any exception, so callers need
 * only a null check.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

using NLog;

namespace WELVALIA.Utilities
{
	public class CustomizationLoader
	{
		private static readonly Logger Logger = NLog.LogManager.GetCurrentClassLogger();

		private readonly string baseDir;

		public CustomizationLoader(string baseDir)
		{
			this.baseDir = baseDir;
		}

		/// <summary>
		/// Returns "&lt;length&gt;, &lt;last write UTC ticks&gt;", a string that differs whenever
		/// the size or the write time differs; it is null when the file is absent or reading it
		/// throws.
		/// </summary>
		public string GetFileInfo_orNull(string fileName)
		{
			var path = Path.Combine(baseDir, fileName);

			try
			{
				if (!File.Exists(path))
				{
					return null;
				}

				Logger.Trace("File exists: {0}", path);

				var size = new FileInfo(path).Length;
				var dt = new FileInfo(path).LastWriteTimeUtc;
				var timestamp = dt.Ticks;
				return string.Format("{0}, {1}", size, timestamp);
			}
			catch (Exception e)
			{
				Logger.Error(e, "Error during getting file info: {0}", path);
				return null;
			}
		}

		/// <summary>
		/// One horizontal strip of the resized image: d holds its PNG bytes, and w and h are its
		/// pixel size.
		/// </summary>
		public struct LoadedImagePart
		{
			public byte[] d;
			public int w, h;
		}

		public List<LoadedImagePart> LoadImage_OrNull(
			string fileName,
			long maxFileSizeBytes,
			int maxLoadedWidth,
			int maxLoadedHeight,
			int resizeToWidth,
			int resizeToHeight,
			int partsCount)
		{
			var path = Path.Combine(baseDir, fileName);
			Logger.Trace("Trying to load image: {0}", path);

			try
			{
				if (!File.Exists(path))
				{
					return null;
				}

				Logger.Trace("File exists: {0}", path);

				// The size is checked before reading, so an oversized file is rejected without
				// being loaded into memory.
				var size = new FileInfo(path).Length;
				if (size > maxFileSizeBytes)
				{
					Logger.Warn("File has size {0} bytes, but max. {1} bytes are allowed: {2}",
						size, maxFileSizeBytes, path);
					return null;
				}

				var bits = File.ReadAllBytes(path);
				using (var ms = new MemoryStream(bits))
				using (var origBitmap = new Bitmap(ms))
				{
					if (bits.Length > maxFileSizeBytes)
					{
						Logger.Warn("File has size {0} bytes, but max. {1} bytes are allowed: {2}",
							bits.Length, maxFileSizeBytes, path);
						return null;
					}

					// The limits apply to the decoded image before scaling; exceeding either
					// dimension returns null.
					if (origBitmap.Width > maxLoadedWidth)
					{
						Logger.Warn("Bitmap has width {0}, but max. {1} is allowed: {2}",
							origBitmap.Width, maxLoadedWidth, path);
						return null;
					}
					if (origBitmap.Height > maxLoadedHeight)
					{
						Logger.Warn("Bitmap has height {0}, but max. {1} is allowed: {2}",
							origBitmap.Height, maxLoadedHeight, path);
						return null;
					}

					// The image is stretched to exactly resizeToWidth by resizeToHeight, without
					// keeping its aspect ratio.
					using (var resizedBitmap = new Bitmap(resizeToWidth, resizeToHeight))
					{
						using (var gfx = Graphics.FromImage(resizedBitmap))
						{
							gfx.DrawImage(origBitmap,
								0, 0, resizeToWidth, resizeToHeight);
						}

						var res = new List<LoadedImagePart>(partsCount);
						for (var i = 0; i < partsCount; ++i)
						{
							// Strips share the integer height and the last strip takes the
							// remainder: height 100 with 3 parts gives tops 0, 33, 66 and heights
							// 33, 33, 34. A partsCount of zero returns an empty list.
							var partHeight = resizeToHeight / partsCount;
							var top = partHeight * i;
							var height = i == partsCount - 1 ? resizeToHeight - top : partHeight;

							using (var resizedPart =
								resizedBitmap.Clone(new Rectangle(0, top,
									resizeToWidth, height), resizedBitmap.PixelFormat))
							{
								using (var msOut = new MemoryStream())
								{
									resizedPart.Save(msOut, ImageFormat.Png);
									res.Add(new LoadedImagePart
									{
										d = msOut.ToArray(),
										w = resizeToWidth,
										h = height,
									});
								}
							}
						}
						return res;
					}
				}
			}
			catch (Exception e)
			{
				Logger.Error(e, "Error during preparing customization: {0}", path);
				return null;
			}
		}
	}
}
