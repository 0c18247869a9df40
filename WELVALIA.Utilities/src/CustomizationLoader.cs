/*
 * Loads an image from a base directory and returns it as PNG-encoded horizontal strips. The file
 * is rejected with null when missing, larger than the byte limit, or wider or taller than the
 * pixel limits. Otherwise it is stretched to resizeToWidth by resizeToHeight, ignoring aspect
 * ratio, and cut top to bottom into partsCount strips. Errors are logged and turned into null
 * rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELVALIA.Utilities
{
	public class CustomizationLoader
	{
		/// <summary>
		/// One strip: d holds its PNG bytes, w equals resizeToWidth and h is the strip height in
		/// pixels.
		/// </summary>
		public struct LoadedImagePart
		{
			public byte[] d;
			public int w;
			public int h;
		}

		private readonly String baseDir;
		public CustomizationLoader(String baseDir)
		{
			this.baseDir = baseDir;
		}

		private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

		/// <summary>
		/// Returns "length, ticks" from the file size and the UTC last write time, so the string
		/// changes whenever either one does; it returns null if the file is missing or its
		/// attributes cannot be read.
		/// </summary>
		public String GetFileInfo_orNull(String fileName)
		{
			var file = System.IO.Path.Combine(baseDir, fileName);
			try
			{
				if (!System.IO.File.Exists(file)) return null;
				Logger.Trace("File exists: {0}", file);
				new System.IO.FileInfo(file);
				var length = new System.IO.FileInfo(file).Length;
				var mdate = new System.IO.FileInfo(file).LastWriteTimeUtc.Ticks;
				return String.Format("{0}, {1}", length, mdate);
			}
			catch (Exception e)
			{
				Logger.Error(e, "Error during getting file info: {0}", file);
				return null;
			}
		}

		// returns prepared resources or null
		public List<LoadedImagePart> LoadImage_OrNull(String fileName,
			long maxFileSizeBytes, int maxLoadedWidth, int maxLoadedHeight, int resizeToWidth, int resizeToHeight, int partsCount)
		{
			var file = System.IO.Path.Combine(baseDir, fileName);
			Logger.Trace("Trying to load image: {0}", file);
			try
			{
				if (!System.IO.File.Exists(file)) return null;
				Logger.Trace("File exists: {0}", file);
				var fileInfo = new System.IO.FileInfo(file);
				if (fileInfo.Length > maxFileSizeBytes)
				{
					Logger.Warn("File has size {0} bytes, but max. {1} bytes are allowed: {2}", fileInfo.Length, maxFileSizeBytes, file);
					return null;
				}
				var fileBytes = System.IO.File.ReadAllBytes(file);
				using (var inputMemoryStream = new System.IO.MemoryStream(fileBytes))
				using (var loadedImage = new System.Drawing.Bitmap(inputMemoryStream))
				{
					// Rechecks the byte count actually read, which can differ from the FileInfo
					// length if the file changed in between.
					if (fileBytes.Length > maxFileSizeBytes)
					{
						Logger.Warn("File has size {0} bytes, but max. {1} bytes are allowed: {2}", fileBytes.Length, maxFileSizeBytes, file);
						return null;
					}
					if (loadedImage.Width > maxLoadedWidth)
					{
						Logger.Warn("Bitmap has width {0}, but max. {1} is allowed: {2}", loadedImage.Width, maxLoadedWidth, file);
						return null;
					}
					if (loadedImage.Height > maxLoadedHeight)
					{
						Logger.Warn("Bitmap has height {0}, but max. {1} is allowed: {2}", loadedImage.Height, maxLoadedHeight, file);
						return null;
					}

					// prepare image
					using (var bitmap = new System.Drawing.Bitmap(resizeToWidth, resizeToHeight))
					{
						// draw source image to our form bitmap
						using (var graphics = System.Drawing.Graphics.FromImage(bitmap))
						{
							// resize
							graphics.DrawImage(loadedImage, 0, 0, resizeToWidth, resizeToHeight);
						}

						// split our form bitmap
						var parts = new List<LoadedImagePart>(partsCount);
						// Each strip is resizeToHeight / partsCount tall and the last one takes
						// the remainder: height 100 with 3 parts gives Y 0, 33 and 66 with heights
						// 33, 33 and 34. Zero parts returns an empty list.
						for (var i = 0; i < partsCount; i++)
						{
							var currentPartHeight = resizeToHeight / partsCount;
							var currentPartY = currentPartHeight * i;
							int height;
							if (i == partsCount - 1)
							{
								height = resizeToHeight - currentPartY;
							}
							else
							{
								height = currentPartHeight;
							}
							using (var bitmapPart = bitmap.Clone(new System.Drawing.Rectangle(0, currentPartY, resizeToWidth, height), bitmap.PixelFormat))
							using (var outputMemoryStream = new System.IO.MemoryStream())
							{
								bitmapPart.Save(outputMemoryStream, System.Drawing.Imaging.ImageFormat.Png);
								parts.Add(
									new LoadedImagePart
									{
										d = outputMemoryStream.ToArray(),
										w = resizeToWidth,
										h = height
									});
							}
						}

						return parts;
					}
				}
			}
			catch (Exception e)
			{
				// Also catches decode failures for files that are not images, so every failure
				// path returns null.
				Logger.Error(e, "Error during preparing customization: {0}", file);
				return null;
			}
		}
	}
}
