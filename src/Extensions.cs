/*
 * Converts WPF Thickness, Vector and Point values into the program's Vector4 and Vector2 types,
 * copying their components in order.
 */
using System.Windows;

namespace Conversator
{
    public static class Extensions
    {
        public static Vector4 ToVector4(this Thickness t) => new Vector4(t.Left, t.Top, t.Right, t.Bottom);
        public static Vector2 ToVector2(this System.Windows.Vector v) => new Vector2(v.X, v.Y);
        public static Vector2 ToVector2(this Point p) => new Vector2(p.X, p.Y);
    }
}
