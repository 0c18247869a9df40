/*
 * Draws a ZXing bit matrix into a 1-bit-per-pixel bitmap, scaling each module by whole-number
 * factors, and for linear formats writes the content in a band across the bottom. Pixels are built
 * as bits in a byte buffer, where a set bit means background and a clear bit means foreground,
 * then copied into the locked bitmap. The text is drawn without anti-aliasing on a separate 32-bit
 * bitmap, and each of its non-background pixels is cleared in the bottom band.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Runtime.InteropServices;
using System.Diagnostics;

using ZXing.Common;
using ZXing.OneD;

namespace ZXing.Rendering
{
  /// <summary>
  /// Bitmap Renderer for ZXing
  /// </summary>
  public class BitmapRenderer_OneBitPixel : IBarcodeRenderer<Bitmap>
  {
    private static readonly Font DefaultTextFont;

    /// <summary>
    /// If the font cannot be created, DefaultTextFont stays null, and unless TextFont is set, no
    /// text is drawn.
    /// </summary>
    static BitmapRenderer_OneBitPixel()
    {
      try
      {
        DefaultTextFont = new Font("Arial", 10f);
      }
      catch (Exception e)
      {
        Trace.TraceError("default text font (Arial, 10, regular) couldn't be loaded: {0}", e.Message);
      }
    }  

    /// <summary>
    /// Gets or sets the foreground.
    /// </summary>
    /// <value>The foreground.</value>
    public Color Foreground { get; set; }

    /// <summary>
    /// Gets or sets the background.
    /// </summary>
    /// <value>The background.</value>
    public Color Background { get; set; }

    /// <summary>
    /// Gets or sets the resolution of the image (dpi).
    /// </summary>
    public float? DpiX { get; set; }

    /// <summary>
    /// Gets or sets the resolution of the image (dpi).
    /// </summary>
    public float? DpiY { get; set; }

    /// <summary>
    /// Font to use for the text
    /// </summary>
    public Font TextFont { get; set; }

    /// <summary>
    /// BitmapRenderer constructor
    /// </summary>
    public BitmapRenderer_OneBitPixel()
    {
      Foreground = Color.Black;
      Background = Color.White;
      TextFont = DefaultTextFont;
    }

    /// <summary>
    /// Renders the specified bit matrix.
    /// </summary>
    /// <param name="matrix">The matrix.</param>
    /// <param name="format">The format.</param>
    /// <param name="content">Content of the barcode.</param>
    /// <returns>resulting image</returns>
    public Bitmap Render(BitMatrix matrix, BarcodeFormat format, string content)
    {
      return Render(matrix, format, content, null);
    }

    /// <summary>
    /// Renders the specified bit matrix.
    /// </summary>
    /// <param name="matrix">The matrix.</param>
    /// <param name="format">The format.</param>
    /// <param name="content">Content of the barcode.</param>
    /// <param name="options">Specify width and height here.</param>
    /// <returns>
    /// resulting image
    /// </returns>
    public virtual Bitmap Render(BitMatrix matrix, BarcodeFormat format, string content, EncodingOptions options)
    {
      var width = matrix.Width;
      var height = matrix.Height;

      var textFont = TextFont ?? DefaultTextFont;
      var textHeight = 0;

      bool hasTextFont = textFont != null;

      var drawText = hasTextFont && (options == null || !options.PureBarcode) && !string.IsNullOrEmpty(content)
        && (format == BarcodeFormat.EAN_8 || format == BarcodeFormat.EAN_13 || format == BarcodeFormat.UPC_A || format == BarcodeFormat.UPC_E
        || format == BarcodeFormat.CODE_128 || format == BarcodeFormat.ITF || format == BarcodeFormat.CODE_39
        || format == BarcodeFormat.CODE_93 || format == BarcodeFormat.CODABAR || format == BarcodeFormat.MSI || format == BarcodeFormat.PLESSEY);

      // Options can only enlarge the image; a requested size below the matrix size is ignored.
      if (options != null)
      {
        if (options.Width > width)
        {
          width = options.Width;
        }
        if (options.Height > height)
        {
          height = options.Height;
        }
      }

      // Integer division: a 21-module QR matrix in a 100 x 80 image gives factors 4 and 3. Since
      // QR keeps its aspect ratio, both become 3, so the code covers 63 x 63 pixels and the rest
      // is background.
      int multiplierW = width / matrix.Width;
      int multiplierH = height / matrix.Height;
      bool keepRatio = (format == BarcodeFormat.QR_CODE
                        || format == BarcodeFormat.PDF_417
                        || format == BarcodeFormat.AZTEC
                        || format == BarcodeFormat.MAXICODE
                        || format == BarcodeFormat.DATA_MATRIX);
      if ((multiplierW != multiplierH) && keepRatio)
      {
        int multiplier = multiplierH < multiplierW ? multiplierH : multiplierW;
        multiplierW = multiplier;
        multiplierH = multiplier;
      }

      var bmp = new Bitmap(width, height, PixelFormat.Format1bppIndexed);
      
      float? dpiX, dpiY;
      // Either DPI value alone is used for both axes; with neither set, the bitmap keeps its
      // default resolution.
      dpiX = DpiX ?? DpiY;
      dpiY = DpiY ?? DpiX;
      if (dpiX != null)
      {
        bmp.SetResolution(dpiX.Value, dpiY.Value);
      }

      var bitmapData = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height), ImageLockMode.WriteOnly, PixelFormat.Format1bppIndexed);

      try
      {
        // pixelsOffset counts bits, not bytes. padding is the unused bits at the end of each
        // stride, so a 16-byte stride and a width of 100 leave 28 bits.
        var pixels = new byte[bitmapData.Stride * height];
        var padding = bitmapData.Stride * 8 - width;             

        var pixelsOffset = 0;
        // Each matrix row is written multiplierH times, with each module multiplierW bits wide.
        // FillPixel only sets bits for background, so the zeroed buffer already holds foreground.
        for (var matrixY = 0; matrixY < matrix.Height; ++matrixY)
        {
          for (var row = 0; row < multiplierH; ++row)
          {            
            
            for (var matrixX = 0; matrixX < matrix.Width; ++matrixX)
            {              
              for (var col = 0; col < multiplierW; ++col)
              {
                FillPixel(pixels, pixelsOffset++, matrix[matrixX, matrixY]);
              }             
            }          

            // fill empty until end of row
            for (var i = multiplierW*matrix.Width; i < width; ++i)
            {
              FillPixel(pixels, pixelsOffset++, false);             
            }

            pixelsOffset += padding;
          }
        }

        // Rows below the scaled code, left over by the integer factors, are filled with
        // background.
        for (var row = multiplierH * matrix.Height; row < height; ++row)
        {
          for (var i = 0; i < width; ++i)
          {
            FillPixel(pixels, pixelsOffset++, false);
          }

          pixelsOffset += padding;
        }

        if (drawText)
        {
          var textHeight2 = textFont.Height;
          // The band is the font's height and is used only when the image is at least that height
          // minus nine. It replaces the bottom rows of the image rather than adding to them.
          if (height + 10 > textHeight2)
          {
            textHeight = textHeight2;
          }
          // the text
          if (textHeight > 0)
          {
                     

            // Restarts the bit offset at the first band row and blanks the band to background
            // before the text goes on it.
            pixelsOffset = bitmapData.Stride * 8 * (height - textHeight);
            for (var row = height - textHeight; row < height; ++row)
            {
              for (var i = 0; i < width; ++i)
              {
                FillPixel(pixels, pixelsOffset++, false);
              }

              pixelsOffset += padding;
            }
          }
        }

				Marshal.Copy(pixels, 0, bitmapData.Scan0, pixels.Length);
      }
      finally
      {
        bmp.UnlockBits(bitmapData);
      }



      if (drawText && textHeight > 0)
      {          
        // Short EAN content goes through CalculateChecksumDigitModulo10 first, then spaces split
        // the digits into groups: an 8-digit "12345670" becomes "1234   5670".
        switch (format)
        {
          case BarcodeFormat.EAN_8:
            if (content.Length < 8)
            {
              content = OneDimensionalCodeWriter.CalculateChecksumDigitModulo10(content);
            }
            content = content.Insert(4, "   ");
            break;
          case BarcodeFormat.EAN_13:
            if (content.Length < 13)
            {
              content = OneDimensionalCodeWriter.CalculateChecksumDigitModulo10(content);
            }
            // Inserting at 7 before 1 keeps the right-hand position valid: "5901234123457" becomes
            // "5901234   123457" and then "5   901234   123457".
            content = content.Insert(7, "   ");   // right side
            content = content.Insert(1, "   ");   // left side
            break;
        }

        var foregroundBrush = new SolidBrush(Foreground);       
        
        var format2 = new StringFormat
        {
          Alignment = StringAlignment.Center,
        };       
        // Single-bit text hinting means each pixel of the 32-bit text bitmap is either exactly
        // Background or not, which maps directly to a 1-bit value.
        using (var textBmp = new Bitmap(width, textHeight, PixelFormat.Format32bppArgb))
        {
          using (var g = Graphics.FromImage(textBmp))
          {
            g.TextRenderingHint = TextRenderingHint.SingleBitPerPixelGridFit;
            g.Clear(Background);
            g.DrawString(content, textFont, foregroundBrush, new RectangleF(0, 0, width, textHeight), format2);
          }
          var textData = bmp.LockBits(new Rectangle(0, height - textHeight, width, textHeight), ImageLockMode.ReadWrite, PixelFormat.Format1bppIndexed);
          try
          {
            var textPixels = new byte[textData.Stride * textHeight];
            Marshal.Copy(textData.Scan0, textPixels, 0, textPixels.Length);
            for (var y = 0; y < textHeight; ++y)
            {
              for (var x = 0; x < width; ++x)
              {
                // Any pixel differing from Background is cleared in the locked band, making it
                // foreground. Bit 7 of each byte is the leftmost pixel, so x = 10 clears bit 5 of
                // byte 1.
                if (textBmp.GetPixel(x, y).ToArgb() != Background.ToArgb())
                {
                  textPixels[y * textData.Stride + x / 8] &= (byte)~(1 << (7 - x % 8));
                }
              }
            }
            Marshal.Copy(textPixels, 0, textData.Scan0, textPixels.Length);
          }
          finally
          {
            bmp.UnlockBits(textData);
          }
        }
      }

      return bmp;
    }

    /// <summary>
    /// Sets the bit for background pixels and leaves foreground bits untouched, so it relies on the
    /// buffer starting at zero; index 10 sets mask 0x20 in byte 1.
    /// </summary>
    private static void FillPixel(byte[] pixels, int index, bool foreground)
    {

      if(foreground)
      {
        return;
      }

      var idx = index / 8;
      var bit = index % 8;

      var temp = pixels[idx];
      var mask = (byte)(1<<(7-bit));

      temp |= mask;
      pixels[idx] = temp;          

    }



  }
}
