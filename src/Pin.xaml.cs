/*
 * A connection point that draws a line to another block, either through a mouse drag ending over
 * that block's input border or through Connect called from code or undo. transition holds this
 * pin's single outgoing Transition, and transitions lists the lines from other pins that end here,
 * so either side can move or break them. Line ends sit in MainWindow coordinates plus
 * MainWindow.offset. Connect needs the pin on screen; before the pin loads, the target is held and
 * linked in OnLoaded.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace Conversator
{
    /// <summary>
    /// Логика взаимодействия для Pin.xaml
    /// </summary>
    
    public partial class Pin : UserControl
    {
        public List<Transition> transitions = new List<Transition>();
        Node initialConnection;
        public Node owner;

        public Transition transition;

        public Pin()
        {
            InitializeComponent();
        }
        private void BeginConnect(object sender, MouseButtonEventArgs e)
        {
            // A pin has one outgoing line, so its link is broken, and recorded, before a new one
            // is drawn.
            if (transition != null)
                CallDisconnect(sender, e);
            // A line with no target follows the drag; EndConnect either turns it into a link or
            // removes it.
            transition = new Transition(this);

            Vector2 pos = (TransformToAncestor(MainWindow.main).Transform(new Vector2(10, 10)).ToVector2() + MainWindow.offset);
            // Inserting at index 0 draws the line beneath the elements after it in the same panel.
            MainWindow.main.span.Children.Insert(0, transition);

            transition.X1 = pos.X;
            transition.Y1 = pos.Y;
            transition.X2 = pos.X;
            transition.Y2 = pos.Y;
        }
        private void Drag(object sender, DragDeltaEventArgs e)
        {
            // Drag deltas are measured from where the drag began, so the free end is the start
            // point plus the change, not a running sum.
            transition.X2 = transition.X1 + e.HorizontalChange;
            transition.Y2 = transition.Y1 + e.VerticalChange;
        }
        private void EndConnect(object sender, MouseButtonEventArgs e)
        {
            Vector2 targetPos = Mouse.GetPosition(MainWindow.main).ToVector2();
            HitTestResult result = VisualTreeHelper.HitTest(MainWindow.main, targetPos);
            // Only a Border tagged "Input" of another block counts as a drop target; anything else
            // discards the temporary line.
            if(result != null && result.VisualHit.GetType() == typeof(Border) && ((Border)result.VisualHit).Tag?.ToString() == "Input")
            {
                Border border = (Border)result.VisualHit;
                object parent = border.TemplatedParent;
                // Climbs from the border's templated parent through Parent links to the first
                // element whose type derives from Node; IsSubclassOf does not match Node itself.
                while (!parent.GetType().IsSubclassOf(typeof(Node)))
                    parent = ((FrameworkElement)parent).Parent;
                if (parent != owner)
                {
                    // transition still holds the temporary line, so Connect breaks it and draws a
                    // new one to the block; the history entry is added once the link exists.
                    Connect((Node)parent);
                    History.Add(new Action.Connect(this, (Node)parent));
                    return;
                }
            }
            // A drop on this pin's own block, or anywhere that is not an input border, ends here,
            // and the line is discarded.
            if(transition != null) MainWindow.main.span.Children.Remove(transition);
            transition = null;
        }
        public void Connect(Node node)
        {
            // TransformToAncestor works only once the pin is in the window's visual tree, so the
            // target is kept for OnLoaded.
            if (!IsLoaded)
            {
                initialConnection = node;
                return;
            }

            if (node == owner)
                return;

            if(transition != null)
            {
                Disconnect();
            }

            Transition t = new Transition(this);

            Vector2 otherPos = node.Margin.ToVector4() + new Vector2(10, 10);
            Vector2 pos = (TransformToAncestor(MainWindow.main).Transform(new Vector2(10, 10)).ToVector2() + MainWindow.offset);
            MainWindow.main.span.Children.Insert(0, t);

            t.X1 = pos.X;
            t.Y1 = pos.Y;
            t.X2 = otherPos.X;
            t.Y2 = otherPos.Y;

            t.target = node;
            transition = t;

            // Registering the line with the target's input pin lets the target move its end and
            // break it.
            node.pin.transitions.Add(t);
        }
        private void CallDisconnect(object sender, MouseButtonEventArgs e)
        {
            // A pin with no link, or one still dragging a line without a target, leaves no history
            // entry.
            if (transition != null && transition.target != null)
                History.Add(new Action.Disconnect(this, transition.target));
            Disconnect();
        }
        public void Disconnect()
        {
            // A link still waiting for the pin to load is dropped too.
            initialConnection = null;
            if (transition != null)
            {
                transition.Break();
                transition = null;
            }
            // The loop walks backwards so it stays valid if Break removes the entry from this
            // list.
            for (int i = transitions.Count - 1; i>=0; i--)
                transitions[i].Break();
        }

        /// <summary>
        /// Completes a Connect that was deferred before load, once: the pin loads again whenever
        /// its block or answer is put back.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (initialConnection != null)
            {
                Connect(initialConnection);
                initialConnection = null;
            }
        }
    }
}
