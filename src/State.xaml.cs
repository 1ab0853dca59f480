/*
 * A dialogue block: an editable line of text, a character choice, and a stack of answer slots,
 * each with an outgoing pin, alongside the inherited input pin. Slot adds, removals and reorders
 * change Slots.Children and pins the same way, because Serialize pairs pin elements with slots by
 * position and undo restores links by pin index. Most gestures change the block first and record
 * an Action afterwards. Slot removal and deletion record first, so the snapshot still sees the
 * links. Deserialize grows or shrinks the slot stack to the saved count before filling in the
 * texts.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Xml.Linq;

namespace Conversator
{
    /// <summary>
    /// Логика взаимодействия для State.xaml
    /// </summary>
    public partial class State : Node
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.RegisterAttached(nameof(Text), typeof(string), typeof(State), new FrameworkPropertyMetadata("...", FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public ObservableCollection<Character> Characters => MainWindow.main.Characters;

        public State()
        {
            // Makes this block the source for the bindings in its own XAML.
            DataContext = this;
            InitializeComponent();
            // The XAML-named Pin becomes the inherited input pin, with this block as its owner.
            pin = Pin;
            pin.owner = this;
        }

        private void Drag(object sender, DragDeltaEventArgs e)
        {
            Move(new Vector2(e.HorizontalChange, e.VerticalChange));
        }
        private void RemoveSlot(Slot sender)
        {
            // Recorded before removal so that Action.RemoveSlot can capture the slot's index and
            // its link target.
            History.Add(new Action.RemoveSlot(this, sender));
            Slots.Children.Remove(sender);
            sender.Pin.Disconnect();
            pins.Remove(sender.Pin);
        }
        private void Up(Slot sender)
        {
            if (SlotUp(sender))
                History.Add(new Action.MoveSlot(this, sender, true));
        }
        /// <summary>
        /// Returns false when the slot is already first and nothing moved.
        /// </summary>
        public bool SlotUp(Slot slot)
        {
            int index = Slots.Children.IndexOf(slot);
            if (index == 0)
                return false;
            Slot upper = (Slots.Children[index - 1]) as Slot;
            Slots.Children.Remove(slot);
            Slots.Children.Insert(index - 1, slot);
            // pins is reordered the same way to keep pin i matched to slot i.
            pins.Remove(slot.Pin);
            pins.Insert(index - 1, slot.Pin);
            // Slots are 5 apart because of AppendSlot's top margin, so the two pin centres trade
            // places by half of each height plus 5: two 30-high slots give 15 + 5 + 15 = 35, so
            // the upper line's start drops 35 and this one rises 35.
            double offset = upper.ActualHeight / 2 + 5 + slot.ActualHeight / 2;
            if (upper.Pin.transition != null)
                upper.Pin.transition.Y1 += offset;
            if(slot.Pin.transition != null)   
                slot.Pin.transition.Y1 -= offset;
            return true;
        }
        private void Down(Slot sender)
        {
            if (SlotDown(sender))
                History.Add(new Action.MoveSlot(this, sender, false));
        }
        public bool SlotDown(Slot slot)
        {
            int index = Slots.Children.IndexOf(slot);
            if (index == Slots.Children.Count-1)
                return false;
            Slot lower = (Slots.Children[index + 1]) as Slot;
            Slots.Children.Remove(slot);
            Slots.Children.Insert(index + 1, slot);
            pins.Remove(slot.Pin);
            pins.Insert(index + 1, slot.Pin);
            // The same distance as in SlotUp, applied in the opposite directions.
            double offset = lower.ActualHeight / 2 + 5 + slot.ActualHeight / 2;
            if (lower.Pin.transition != null)
                lower.Pin.transition.Y1 -= offset;
            if (slot.Pin.transition != null)
                slot.Pin.transition.Y1 += offset;
            return true;
        }
        private void Add(object sender, RoutedEventArgs e)
        {
            Slot slot = new Slot();
            // The slot is appended before recording, since AddSlot reads the slot's index from the
            // panel.
            AppendSlot(slot);
            History.Add(new Action.AddSlot(this, slot));
        }
        private void AppendSlot(Slot slot)
        {
            Slots.Children.Add(slot);
            slot.Margin = new Thickness(0, 5, 0, 0);
            slot.onremove += RemoveSlot;
            slot.onup += Up;
            slot.ondown += Down;
            slot.Pin.owner = this;
            // Adding the pin at the end matches the slot's place at the end of the panel.
            pins.Add(slot.Pin);
        }

        private void PinsChanged(object sender, SizeChangedEventArgs e)
        {
            // Asks every slot to update its line when the slot area changes size, since the pins
            // move with the layout.
            foreach (Slot slot in Slots.Children)
                slot.UpdateTransition();
        }

        private void StateContext(object sender, ContextMenuEventArgs e)
        {
            // Marking the event handled stops it from going on to other handlers.
            e.Handled = true;
        }

        public override XElement Serialize()
        {
            XElement result = base.Serialize();
            result.SetAttributeValue("type", GetType().ToString());
            result.SetAttributeValue("text", Text);
            result.SetAttributeValue("character", Character.SelectedIndex);
            result.SetAttributeValue("X", Margin.Left);
            result.SetAttributeValue("Y", Margin.Top);
            int index = 0;
            // Nodes() yields the pin elements from base.Serialize in pins order, so each one gets
            // the text of the slot at the same position; the second pin element gets the second
            // slot's text.
            foreach (XElement i in result.Nodes())
            {
                i.SetAttributeValue("text", ((Slots.Children[index++]) as Slot).Text);
            }
            return result;
        }
        public override void Deserialize(XElement xelement)
        {
            Text = xelement.Attribute("text").Value;
            Character.SelectedIndex = int.Parse(xelement.Attribute("character").Value);
            // The right and bottom margins are reset to 0, since position is kept only in the left
            // and top.
            Margin = new Thickness(double.Parse(xelement.Attribute("X").Value), double.Parse(xelement.Attribute("Y").Value), 0, 0);

            List<string> descendants = new List<string>(xelement.Descendants().Select((element) => element.Attribute("text").Value));
            // Only the count is matched here: three slots and one saved text remove the last slot
            // twice, and one slot and three texts append two new ones.
            if (Slots.Children.Count < descendants.Count)
            {
                int missing = descendants.Count - Slots.Children.Count;
                for (int i = 0; i < missing; i++)
                    AppendSlot(new Slot());
            }
            else if(Slots.Children.Count > descendants.Count)
            {
                int extra = Slots.Children.Count - descendants.Count;
                for (int i = 0; i < extra; i++)
                    RemoveSlot(Slots.Children[Slots.Children.Count - 1] as Slot);
            }

            // Links are not read here; CreateNode and DeleteNode rebuild them from the target
            // attributes.
            for (int i = 0; i < descendants.Count; i++)
            {
                (Slots.Children[i] as Slot).Text = descendants[i];
            }
        }

        private void DragEnd(object sender, MouseButtonEventArgs e)
        {
            // The whole drag becomes one history entry, recorded after the block has moved: a
            // start at (100, 50) and an end at (130, 40) record a move of (30, -10).
            History.Add(new Action.Move(this, new Vector2(Margin.Left - dragBeginPos.X, Margin.Top - dragBeginPos.Y)));
        }

        Vector2 dragBeginPos;
        private void DragBegin(object sender, MouseButtonEventArgs e)
        {
            dragBeginPos = new Vector2(Margin.Left, Margin.Top);
        }

        private void DeleteClick(object sender, RoutedEventArgs e)
        {
            // Recorded before Delete, which breaks the links and removes the block from
            // MainWindow.nodes, both of which DeleteNode snapshots.
            History.Add(new Action.DeleteNode(this));
            Delete();
        }
    }
}
