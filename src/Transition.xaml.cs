/*
 * Draws a link from (X1, Y1) to (X2, Y2): every change to one endpoint property runs Recount,
 * which puts the control's top-left margin at the start and stores the length and the angle in
 * degrees in the read-only Length and Rotation properties. A transition belongs to the pin that
 * owns it and may point at a target node, whose pin keeps a transitions list of incoming links.
 * Break undoes that link and takes the line off the canvas.
 */
using System;
using System.Collections.Generic;

using System.Windows;

namespace Conversator {
    public partial class Transition {
        /// <summary>
        /// Each changed-callback passes only its own new value, so Recount reads the other three
        /// coordinates from the current properties.
        /// </summary>
        public static readonly DependencyProperty X1Property = DependencyProperty.RegisterAttached("X1", typeof (double), typeof (Transition), new FrameworkPropertyMetadata((double) 0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (obj, val) => {
            (obj as Transition).Recount((double?) val.NewValue);}));

        public static readonly DependencyProperty Y1Property = DependencyProperty.RegisterAttached("Y1", typeof (double), typeof (Transition), new FrameworkPropertyMetadata((double) 0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (obj, val) => {
            (obj as Transition).Recount(null, (double?) val.NewValue);}));

        public static readonly DependencyProperty X2Property = DependencyProperty.RegisterAttached("X2", typeof (double), typeof (Transition), new FrameworkPropertyMetadata((double) 0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (obj, val) => {
            (obj as Transition).Recount(null, null, (double?) val.NewValue);}));

        public static readonly DependencyProperty Y2Property = DependencyProperty.RegisterAttached("Y2", typeof (double), typeof (Transition), new FrameworkPropertyMetadata((double) 0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (obj, val) => {
            (obj as Transition).Recount(null, null, null, (double?) val.NewValue);}));

        /// <summary>
        /// Written only by Recount; the wrappers below expose them without setters.
        /// </summary>
        public static readonly DependencyProperty LengthProperty = DependencyProperty.RegisterAttached("Length", typeof (double), typeof (Transition), new FrameworkPropertyMetadata((double) 0));

        public static readonly DependencyProperty RotationProperty = DependencyProperty.RegisterAttached("Rotation", typeof (double), typeof (Transition), new FrameworkPropertyMetadata((double) 0));

        public double X1 {
            get { return (double) GetValue(X1Property); }
            set { SetValue(X1Property, value); }
        }

        public double Y1 {
            get { return (double) GetValue(Y1Property); }
            set { SetValue(Y1Property, value); }
        }

        public double X2 {
            get { return (double) GetValue(X2Property); }
            set { SetValue(X2Property, value); }
        }

        public double Y2 {
            get { return (double) GetValue(Y2Property); }
            set { SetValue(Y2Property, value); }
        }

        /// <summary>
        /// Length is the endpoint distance and Rotation the Atan2 angle converted to degrees,
        /// between -180 and 180; from (0, 0) to (3, 4) gives Length 5 and Rotation about 53.13.
        /// </summary>
        public void Recount(double? newX1=null, double? newY1=null, double? newX2=null, double? newY2=null) {
            var calcX1 = (newX1==null) ? X1 : (double) newX1;
            var calcY1 = (newY1==null) ? Y1 : (double) newY1;
            var calcX2 = (newX2==null) ? X2 : (double) newX2;
            var calcY2 = (newY2==null) ? Y2 : (double) newY2;

            Margin = new Thickness(calcX1, calcY1, 0, 0);
            var deltaX = calcX2 - calcX1;
            var deltaY = calcY2 - calcY1;

            SetValue(LengthProperty, Math.Sqrt(Math.Pow(deltaX, 2) + Math.Pow(deltaY, 2)));
            SetValue(RotationProperty, Math.Atan2(deltaY, deltaX) / (2*Math.PI) * 360);
        }

        public double Length {
            get { return (double) GetValue(LengthProperty); }
        }

        public double Rotation {
            get { return (double) GetValue(RotationProperty); }
        }

        /// <summary>
        /// Shifts only the end point, which follows the target node; each assignment triggers its
        /// own Recount.
        /// </summary>
        public void TargetReposition(Vector2 delta) {
            X2 += delta.X;
            Y2 += delta.Y;
        }

        public Pin owner;
        public Node target;

        public Transition(Pin owner) {
            this.owner = owner;

            InitializeComponent();
        }

        /// <summary>
        /// Removes itself from the target's incoming list before dropping the reference, then
        /// leaves the canvas and forgets its owner.
        /// </summary>
        public void Break() {
            if(target!=null) {
                target.pin.transitions.Remove(this);
                target = null;
            }
            MainWindow.main.span.Children.Remove(this);
            owner = null;
        }
    }
}
