/*
 * A list entry control with two-way bindable Text and buttons that raise remove, up and down
 * events for whoever holds the slot to act on. UpdateTransition moves the start of the slot's
 * outgoing line to its Pin.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using System.Windows.Threading;

using System.Xml.Linq;

namespace Conversator {
    public partial class Slot {
        public static readonly DependencyProperty TextProperty = DependencyProperty.RegisterAttached("Text", typeof (string), typeof (Slot), new FrameworkPropertyMetadata("", FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public delegate void ActionDelegate(Slot sender);

        public event ActionDelegate onremove;
        public event ActionDelegate onup;
        public event ActionDelegate ondown;

        public string Text {
            get { return (string) GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public Slot() {
            InitializeComponent();
        }

        private void Remove(object sender, RoutedEventArgs e) {
            onremove?.Invoke(this);
        }

        private void Up(object sender, RoutedEventArgs e) {
            onup?.Invoke(this);
        }

        private void Down(object sender, RoutedEventArgs e) {
            ondown?.Invoke(this);
        }

        public void UpdateTransition() {
            if (Pin.transition == null) return;
            // The pin's point (10, 10) is mapped to window coordinates, then shifted by the scroll
            // offset; a pin at window (200, 300) with offset (0, 150) starts the line at (210,
            // 460).
            var globalPos = Pin.TransformToAncestor(MainWindow.main).Transform(new Point(10, 10)) + MainWindow.offset;
            Pin.transition.X1 = globalPos.X;
            Pin.transition.Y1 = globalPos.Y;
        }
    }
}
