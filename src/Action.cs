/*
 * Defines the undoable edits that History stores. Each subclass reads what it needs when it is
 * constructed, and Undo and Redo replay the change through the same node, pin and slot methods the
 * editor calls. History.Add records an action that has already been made, or is about to be made,
 * and never calls Redo at that point. So a constructor must take its snapshot while the model
 * still shows the state to be restored. Node creation and deletion share one snapshot: the node's
 * XML, its index in MainWindow.nodes, and the pins linked into it.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Xml.Linq;

namespace Conversator
{
    public abstract class Action
    {
        /// <summary>
        /// Sits at the first history position as the base state, and both of its methods do
        /// nothing; History.Undo stops once it reaches this entry.
        /// </summary>
        public class Initial : Action
        {
            public override void Undo() { }
            public override void Redo() { }
            public override string ToString() => "Начало";
        }
        public class Move : Action
        {
            Vector2 delta;
            Node node;

            public Move(Node node, Vector2 delta)
            {
                this.node = node;
                this.delta = delta;
            }

            /// <summary>
            /// Undo applies the opposite offset, so a drag of (30, -10) is reversed by a move of
            /// (-30, 10).
            /// </summary>
            public override void Undo() => node.Move(-delta);
            public override void Redo() => node.Move(delta);
            public override string ToString() => "Блок перемещен";
        }

        /// <summary>
        /// Undo deletes the node and Redo rebuilds it from the constructor's snapshot, so the node
        /// must already be in MainWindow.nodes when this is built, because Redo restores its
        /// position there.
        /// </summary>
        public class CreateNode : Action
        {
            /// <summary>
            /// Pins on other nodes whose lines end at this node's input pin, so those incoming
            /// links can be redrawn.
            /// </summary>
            List<Pin> connections;
            int index;
            Node node;
            XElement data;

            public CreateNode(Node node)
            {
                this.node = node;
                connections = new List<Pin>(node.pin.transitions.Select((transition) => transition.owner));
                data = node.Serialize();
                index = MainWindow.nodes.IndexOf(node);
            }

            public override void Undo() => node.Delete();
            public override void Redo()
            {
                // Reinserting at the recorded index puts the list back in the order it had when
                // the target indexes in data were written.
                MainWindow.nodes.Insert(index, node);
                // Deserialize restores the block's contents but not its links, so links in both
                // directions are redrawn next.
                node.Deserialize(data);
                foreach (Pin pin in connections) pin.Connect(node);
                // Each pin element carries a MainWindow.nodes index, or -1, in pin order, so the
                // i-th value belongs to pins[i]; for <pin target="2"/><pin target="-1"/>, pins[0]
                // links to nodes[2] and pins[1] stays free.
                IEnumerable<int> indexes = data.Descendants().Select((element) => int.Parse(element.Attribute("target").Value));
                int i = 0;
                foreach (int pinIndex in indexes)
                {
                    if (pinIndex >= 0)
                        node.pins[i].Connect(MainWindow.nodes[pinIndex]);
                    i++;
                }
            }
            public override string ToString() => "Блок создан";
        }

        /// <summary>
        /// Mirror of CreateNode: Undo runs the same restore as CreateNode.Redo, and Redo deletes
        /// again. It must be built before Node.Delete, which breaks the links and removes the node
        /// from the list that the constructor reads.
        /// </summary>
        public class DeleteNode : Action
        {
            List<Pin> connections;
            int index;
            Node node;
            XElement data;

            public override void Undo()
            {
                MainWindow.nodes.Insert(index, node);
                node.Deserialize(data);
                foreach (Pin pin in connections) pin.Connect(node);
                IEnumerable<int> indexes = data.Descendants().Select((element) => int.Parse(element.Attribute("target").Value));
                int i = 0;
                foreach(int pinIndex in indexes)
                {
                    if(pinIndex >= 0)
                        node.pins[i].Connect(MainWindow.nodes[pinIndex]);
                    i++;
                }
            }
            public override void Redo() => node.Delete();
            public override string ToString() => "Блок удален";

            public DeleteNode(Node node)
            {
                this.node = node;
                connections = new List<Pin>(node.pin.transitions.Select((transition) => transition.owner));
                data = node.Serialize();
                index = MainWindow.nodes.IndexOf(node);
            }
        }

        /// <summary>
        /// Undo breaks the pin's outgoing link, and Redo redraws it through Pin.Connect, which
        /// first drops any link the pin has by then.
        /// </summary>
        public class Connect : Action
        {
            Pin pin;
            Node node;

            public override void Redo() => pin.Connect(node);
            public override string ToString() => "Блок соединен";
            public override void Undo() => pin.Disconnect();
            public Connect(Pin pin, Node node)
            {
                this.pin = pin;
                this.node = node;
            }
        }
        /// <summary>
        /// Inverse of Connect; the node is kept so that Undo can redraw the link, which is why
        /// Pin.CallDisconnect records this only when the link had a target.
        /// </summary>
        public class Disconnect : Action
        {
            Pin pin;
            Node node;
            public override void Redo() => pin.Disconnect();
            public override string ToString() => "Блок разъединен";
            public override void Undo() => pin.Connect(node);
            public Disconnect(Pin pin, Node node)
            {
                this.pin = pin;
                this.node = node;
            }
        }

        /// <summary>
        /// The index is read from the state's slot panel when this is built, so the slot must
        /// already be added; Redo puts the slot and its pin back at that index so the two lists
        /// stay aligned.
        /// </summary>
        public class AddSlot : Action
        {
            State state;
            Slot slot;
            int index;

            public override void Redo()
            {
                state.Slots.Children.Insert(index, slot);
                state.pins.Insert(index, slot.Pin);
            }
            public override string ToString() => "Ответ добавлен";
            public override void Undo()
            {
                state.Slots.Children.Remove(slot);
                state.pins.Remove(slot.Pin);
            }
            public AddSlot(State state, Slot slot)
            {
                this.state = state;
                this.slot = slot;
                
                index = state.Slots.Children.IndexOf(slot);
            }
        }
        /// <summary>
        /// Built before the slot is taken out, so it can record the slot's position and the node
        /// its pin led to; Redo repeats State.RemoveSlot's steps in the same order.
        /// </summary>
        public class RemoveSlot : Action
        {
            State state;
            Slot slot;
            int index;
            Node connection;

            public override void Redo()
            {
                state.Slots.Children.Remove(slot);
                slot.Pin.Disconnect();
                state.pins.Remove(slot.Pin);
            }
            public override string ToString() => "Ответ удален";
            public override void Undo()
            {
                state.Slots.Children.Insert(index, slot);
                // The slot has just been reinserted and may not be loaded yet; in that case
                // Pin.Connect keeps the node and links it when the pin raises Loaded.
                if (connection != null) slot.Pin.Connect(connection);
                // The pin goes back at the slot's index, so pins stay in slot order.
                state.pins.Insert(index, slot.Pin);
            }
            public RemoveSlot(State state, Slot slot)
            {
                this.state = state;
                this.slot = slot;

                index = state.Slots.Children.IndexOf(slot);
                // connection stays null for a pin with no link, so Undo then restores the slot
                // unlinked.
                if(slot.Pin.transition != null)
                    connection = slot.Pin.transition.target;
            }
        }
        /// <summary>
        /// direction true means the slot moved up. State.Up and State.Down record this only after a
        /// move succeeded, so the opposite move in Undo has a neighbour to swap with.
        /// </summary>
        public class MoveSlot : Action
        {
            State state;
            Slot slot;
            bool direction;
            public override void Redo()
            {
                if (direction)
                    state.SlotUp(slot);
                else state.SlotDown(slot);
            }
            public override string ToString() => $"Ответ перемещен {(direction ? "вверх" : "вниз")}";
            public override void Undo()
            {
                if (direction)
                    state.SlotDown(slot);
                else
                    state.SlotUp(slot);
            }
            public MoveSlot(State state, Slot slot, bool direction)
            {
                this.state = state;
                this.slot = slot;
                this.direction = direction;
            }
        }

        /// <summary>
        /// Holds the text from before and after one focus session of a TextInput; Undo and Redo set
        /// the control's Text to the saved value.
        /// </summary>
        public class EditText : Action
        {
            TextInput input;
            string oldValue, newValue;

            public override void Redo() => input.Text = newValue;

            public override string ToString() => "Строка изменена";
            public override void Undo() => input.Text = oldValue;
            public EditText(TextInput input, string oldValue, string newValue)
            {
                this.input = input;
                this.oldValue = oldValue;
                this.newValue = newValue;
            }
        }

        /// <summary>
        /// History calls Undo on actions[i] when stepping back from position i, and Redo on
        /// actions[i + 1] when stepping forward from i.
        /// </summary>
        public abstract void Undo();
        public abstract void Redo();
        public abstract override string ToString();
    }
}
