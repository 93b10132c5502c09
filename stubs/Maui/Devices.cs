// Stand-in of Microsoft.Maui.Devices (Microsoft.Maui.Essentials): the display of a landscape tablet.
namespace Microsoft.Maui.Devices
{
    public enum DisplayRotation
    {
        Unknown,
        Rotation0,
        Rotation90,
        Rotation180,
        Rotation270
    }

    public readonly struct DisplayInfo
    {
        public DisplayInfo(double width, double height, DisplayRotation rotation)
        {
            Width = width;
            Height = height;
            Rotation = rotation;
        }

        public double Width { get; }
        public double Height { get; }
        public DisplayRotation Rotation { get; }
    }

    public static class DeviceDisplay
    {
        public static DisplayInfo MainDisplayInfo { get; set; } = new DisplayInfo(1280, 800, DisplayRotation.Rotation0);
    }
}
