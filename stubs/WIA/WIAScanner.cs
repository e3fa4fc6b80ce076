// Stand-in for Postbook.WIA.WIAScanner, the scanner helper that went with the WIA library (its source is not in the
// repository): sets the scan settings on a scanner item through the WIA item properties (IDs of the WIA_IPS_* settings).
namespace Postbook.WIA
{
    public static class WIAScanner
    {
        public static void AdjustScannerSettings(global::WIA.Item item, int resolution, int horizontalStartPosition, int verticalStartPosition,
            int horizontalExtent, int verticalExtent, int brightness, int contrast, int colorMode)
        {
            item.Properties["6146"].Value = colorMode;
            item.Properties["6147"].Value = resolution;
            item.Properties["6148"].Value = resolution;
            item.Properties["6149"].Value = horizontalStartPosition;
            item.Properties["6150"].Value = verticalStartPosition;
            item.Properties["6151"].Value = horizontalExtent;
            item.Properties["6152"].Value = verticalExtent;
            item.Properties["6154"].Value = brightness;
            item.Properties["6155"].Value = contrast;
        }
    }
}
