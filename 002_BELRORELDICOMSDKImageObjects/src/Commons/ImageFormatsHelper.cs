/*
 * Translates between the SDK's ImageFormats values, extension-style text and System.Drawing
 * ImageFormat objects. String2ImageFormats parses names such as "jpg" into ImageFormats.
 * ImageFormats2SystemImageFormat maps that result onto the GDI+ format a save call can use. Values
 * with no GDI+ counterpart come back as Unknown or null.
 */
using System;
using System.Drawing.Imaging;
using BELROREL.DICOMSDK.Common;

namespace BELROREL.DICOMSDK.ImageObjects.Commons
{
    public class ImageFormatsHelper
    {
        /// <summary>
        /// Returns null for any value not listed, such as Unknown or Xml. Callers must check for
        /// null before handing the result to a save method.
        /// </summary>
        public static ImageFormat ImageFormats2SystemImageFormat(ImageFormats format)
        {
            switch (format)
            {
                case ImageFormats.Bmp:
                    return ImageFormat.Bmp;
                case ImageFormats.Jpeg:
                    return ImageFormat.Jpeg;
                case ImageFormats.Emf:
                    return ImageFormat.Emf;
                case ImageFormats.Exif:
                    return ImageFormat.Exif;
                case ImageFormats.Gif:
                    return ImageFormat.Gif;
                case ImageFormats.Icon:
                    return ImageFormat.Icon;
                case ImageFormats.Png:
                    return ImageFormat.Png;
                case ImageFormats.Tiff:
                    return ImageFormat.Tiff;
                case ImageFormats.Wmf:
                    return ImageFormat.Wmf;
                default:
                    return null;
            }
        }

        public static ImageFormats String2ImageFormats(string str)
        {
            if (str == null)
                return ImageFormats.Unknown;

            // Matching ignores case and surrounding spaces, so " TIF " becomes "tif" and yields
            // Tiff. ToLower uses the current culture.
            switch (str.ToLower().Trim())
            {
                // Although default is listed first, it runs only when no case matches. Any
                // unlisted text, including an empty string, therefore gives Unknown.
                default:
                    return ImageFormats.Unknown;
                case "bmp":
                    return ImageFormats.Bmp;
                case "jpg":
                case "jpeg":
                    return ImageFormats.Jpeg;
                case "emf":
                    return ImageFormats.Emf;
                case "exif":
                    return ImageFormats.Exif;
                case "gif":
                    return ImageFormats.Gif;
                case "icon":
                    return ImageFormats.Icon;
                case "png":
                    return ImageFormats.Png;
                case "tif":
                case "tiff":
                    return ImageFormats.Tiff;
                case "wmf":
                    return ImageFormats.Wmf;
                // Xml has no System.Drawing counterpart, so passing this result to
                // ImageFormats2SystemImageFormat yields null.
                case "xml":
                    return ImageFormats.Xml;
            }
        }
    }
}
