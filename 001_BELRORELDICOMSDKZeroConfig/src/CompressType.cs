/*
 * Three compression modes; FlyViewerNode starts with LosslessCompress by default.
 */
namespace BELROREL.DICOMSDK.ZeroConfig
{
  public enum CompressType
  {
    None,
    LosslessCompress,
    LossyCompress
  }
}
