/*
 * Small mutable vector classes whose operators return new instances, with implicit conversions
 * into WPF Vector, Point and Thickness so they can be used directly in layout code.
 */
using System.Linq;

using System.Windows;
using System.Windows.Controls;

namespace Conversator {
    public class Vector2 {
        public double X, Y;

        public Vector2(double X, double Y) {
            this.X = X;
            this.Y = Y;
        }

        public static Vector2 operator +(Vector2 A, Vector2 B) {
            return new Vector2(A.X + B.X, A.Y + B.Y);
        }

        public static Vector2 operator -(Vector2 target) {
            return new Vector2(-target.X, -target.Y);
        }

        public static Vector2 operator -(Vector2 A, Vector2 B) {
            return new Vector2(A.X - B.X, A.Y - B.Y);
        }

        /// <summary>
        /// With this conversion a Point plus a Vector2 compiles as Point plus Vector, as in
        /// MainWindow's mouse position plus offset.
        /// </summary>
        public static implicit operator Vector(Vector2 from) {
            return new Vector(from.X, from.Y);
        }

        public static implicit operator Point(Vector2 from) {
            return new Point(from.X, from.Y);
        }

        public override string ToString() {
            return $"({X}; {Y})";
        }

        public Vector4 ToVector4() {
            return new Vector4(X, Y, 0, 0);
        }
    }

    /// <summary>
    /// Its operators apply only when both operands are typed as Vector4; through Vector2 references
    /// the base operators run and W and H are dropped.
    /// </summary>
    public class Vector4 : Vector2 {
        public double W, H;

        public Vector4(double X, double Y, double W, double H) : base(X, Y) {
            this.W = W;
            this.H = H;
        }

        public static Vector4 operator +(Vector4 A, Vector4 B) {
            return new Vector4(A.X + B.X, A.Y + B.Y, A.W + B.W, A.H + B.H);
        }

        public static Vector4 operator -(Vector4 target) {
            return new Vector4(-target.X, -target.Y, -target.W, -target.H);
        }

        public static Vector4 operator -(Vector4 A, Vector4 B) {
            return new Vector4(A.X - B.X, A.Y - B.Y, A.W - B.W, A.H - B.H);
        }

        /// <summary>
        /// Maps X, Y, W and H to the left, top, right and bottom sides.
        /// </summary>
        public static implicit operator Thickness(Vector4 from) {
            return new Thickness(from.X, from.Y, from.W, from.H);
        }

        public override string ToString() {
            return $"({X}; {Y}) ({W}; {H})";
        }
    }
}
