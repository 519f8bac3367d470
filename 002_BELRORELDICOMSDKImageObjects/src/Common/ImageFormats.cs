/*
 * Image file kinds that extensions map to, Unknown for none.
 */
namespace BELROREL.DICOMSDK.Common
{
    public enum ImageFormats
    {
        Unknown,
        Bmp,
        Jpeg,
        Emf,
        Exif,
        Gif,
        Icon,
        Png,
        Tiff,
        Wmf,
        Xml
    }
}
