/*
 * Base for editor blocks: pins holds the outgoing slot pins, and pin is the single input pin,
 * whose transitions are the lines ending here. Move shifts the block's margin and drags both ends
 * of its lines along. Serialize writes one pin element per outgoing pin, holding its target's
 * index in MainWindow.nodes or -1. Delete breaks every link before the node leaves that list.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;

namespace Conversator
{
    public class Node : UserControl
    {
        public List<Pin> pins = new List<Pin>();
        public Pin pin;

        public virtual XElement Serialize()
        {
            XElement result = new XElement("node");
            foreach(Pin item in pins)
            {
                bool hasTarget = item.transition != null && item.transition.target != null;
                result.Add(new XElement("pin", new XAttribute("target", hasTarget ? MainWindow.nodes.IndexOf(item.transition.target) : -1)));
            }
            return result;
        }
        public virtual void Move(Vector2 direction)
        {
            Margin = Margin.ToVector4() + direction.ToVector4();
            foreach (Transition transition in pin.transitions)
                transition.TargetReposition(direction);
            foreach(Pin pin in pins)
            {
                if (pin.transition == null)
                    continue;
                // Outgoing lines start at this block, so only their start point moves.
                pin.transition.X1 += direction.X;
                pin.transition.Y1 += direction.Y;
            }
        }
        public virtual void Deserialize(XElement xelement)
        {
        }
        public virtual void Delete()
        {
            foreach(Pin pin in pins)
            {
                pin.Disconnect();
            }
            pin.Disconnect();

            MainWindow.nodes.Remove(this);
        }
    }
}
