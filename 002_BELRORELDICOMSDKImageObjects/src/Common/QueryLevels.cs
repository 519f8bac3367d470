/*
 * Study, series and image levels, each with its own UID tag.
 */
namespace BELROREL.DICOMSDK.Common
{
    public enum QueryLevels
    {
        Study,
        Series,
        Image
    }
}
