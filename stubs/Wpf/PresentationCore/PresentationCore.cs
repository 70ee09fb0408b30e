// Stand-in for WPF's PresentationCore (not in Mono), for running view models without a window:
// solid colour brushes, and the mouse's override cursor kept as a value.
namespace System.Windows.Media
{
    public struct Color
    {
        public byte A, R, G, B;

        public static Color FromRgb(byte r, byte g, byte b) => new Color { A = 255, R = r, G = g, B = b };

        public override string ToString() => $"#{A:X2}{R:X2}{G:X2}{B:X2}";
    }

    public abstract class Brush
    {
    }

    public sealed class SolidColorBrush : Brush
    {
        public SolidColorBrush(Color color) => Color = color;

        public Color Color { get; }

        public override string ToString() => Color.ToString();
    }

    public static class Brushes
    {
        public static SolidColorBrush Yellow { get; } = new SolidColorBrush(Color.FromRgb(0xFF, 0xFF, 0x00));
        public static SolidColorBrush LimeGreen { get; } = new SolidColorBrush(Color.FromRgb(0x32, 0xCD, 0x32));
    }
}

namespace System.Windows.Input
{
    public sealed class Cursor
    {
        internal Cursor(string name) => Name = name;

        internal string Name { get; }

        public override string ToString() => Name;
    }

    public static class Cursors
    {
        public static Cursor Wait { get; } = new Cursor("Wait");
    }

    public static class Mouse
    {
        public static Cursor OverrideCursor { get; set; }
    }
}
