// Stand-in for the WIA scanner COM library (Windows Image Acquisition, Interop.WIA; not served by NuGet here): the types
// WindowScan uses. They are plain interfaces, not COM imports: a scanner's dialog object made from its CLSID can't be
// cast to them, so the scan window's code meets the failure that it already handles when there is no scanner.
namespace WIA
{
    public enum WiaDeviceType { ScannerDeviceType = 1 }

    public interface ICommonDialog
    {
        Device ShowSelectDevice(WiaDeviceType DeviceType, bool AlwaysSelectDevice, bool CancelError);

        object ShowTransfer(Item Item, string FormatID, bool CancelError);
    }

    public interface CommonDialog : ICommonDialog
    {
    }

    public interface Device
    {
        Items Items { get; }
    }

    public interface Items
    {
        Item this[int Index] { get; }
    }

    public interface Item
    {
        Properties Properties { get; }
    }

    public interface Properties
    {
        Property this[object Index] { get; }
    }

    public interface Property
    {
        object Value { get; set; }
    }

    public interface ImageFile
    {
        Vector FileData { get; }
    }

    public interface Vector
    {
        object get_BinaryData();
    }
}
