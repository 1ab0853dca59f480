/*
 * Holds the editor's document state and its file and history commands: a static node collection
 * mirrored onto the span canvas by NodesChanged, a character list, and the History action list.
 * Nodes enter through CreateNode, either from the add-state handler at the mouse position or from
 * Open, which rebuilds the tree from XML after New has emptied everything. Save writes each node's
 * Serialize output in collection order, and Open relies on that order to resolve pin target
 * indices. The static main and offset fields are shared with other controls to reach the canvas
 * and its scrolled coordinates.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.IO;
using System.Collections.ObjectModel;
using System.Windows.Forms;
using System.Windows;
using System.Windows.Input;

using System.Xml.Linq;
using System.Xml.Serialization;

using System.Collections.Specialized;
using System.Runtime.CompilerServices;


using Conversator.Properties;

namespace Conversator {
    public partial class MainWindow {
        public static MainWindow main;
        /// <summary>
        /// Bound through DataContext; Save writes these names and Open reads them back.
        /// </summary>
        public ObservableCollection<Character> Characters { get; set; } = new ObservableCollection<Character>();
        /// <summary>
        /// Static, and its index order is the numbering that saved target attributes refer to.
        /// </summary>
        public static ObservableCollection<Node> nodes = new ObservableCollection<Node>();
        public static ObservableCollection<Action> actions => History.actions;
        
        /// <summary>
        /// An empty FileName marks a tree with no file yet, which makes Save fall through to
        /// SaveAs.
        /// </summary>
        public SaveFileDialog saveDialog = new SaveFileDialog { Filter = "xml file (*.xml) | *.xml" };
        public OpenFileDialog openDialog = new OpenFileDialog { Filter = "xml file (*.xml) | *.xml" };

        public static RoutedCommand NewComand = new RoutedCommand();
        public static RoutedCommand SaveComand = new RoutedCommand();
        public static RoutedCommand SaveAsComand = new RoutedCommand();
        public static RoutedCommand OpenComand = new RoutedCommand();

        /// <summary>
        /// Current scroll position of the canvas, added to window coordinates to get canvas
        /// coordinates.
        /// </summary>
        public static Vector2 offset;

        private Vector2 pos = new Vector2(0, 0);

        public MainWindow() {
            main = this;
            
            DataContext = this;
            nodes.CollectionChanged += NodesChanged;

            InitializeComponent();
        }

        #region nodes

        /// <summary>
        /// Keeps span's children in step with nodes; a Replace adds the new items before removing
        /// the old.
        /// </summary>
        private void NodesChanged(object sender, NotifyCollectionChangedEventArgs e) {
            switch(e.Action) {
                case NotifyCollectionChangedAction.Add:
                    foreach(Node node in e.NewItems) span.Children.Add(node);
                    break;

                case NotifyCollectionChangedAction.Remove:
                    foreach(Node node in e.OldItems) span.Children.Remove(node);
                    break;

                case NotifyCollectionChangedAction.Replace:
                    foreach(Node node in e.NewItems) span.Children.Add(node);
                    foreach(Node node in e.OldItems) span.Children.Remove(node);
                    break;

                case NotifyCollectionChangedAction.Reset:
                    foreach(UIElement child in span.Children) if(child is Node) span.Children.Remove(child);
                    break;
            }
        }

        /// <summary>
        /// Fills the node from data before adding it, so NodesChanged places an already loaded node
        /// on the canvas; the type needs a parameterless constructor.
        /// </summary>
        public Node CreateNode(Type NodeType, XElement data = null) {
            var node = (Node) Activator.CreateInstance(NodeType);
            if (data != null) node.Deserialize(data);
            nodes.Add(node);
            return node;
        }

        #endregion

        #region interface

        private void AddState(object sender, RoutedEventArgs e) {
            var state = (CreateNode(typeof(State)) as State);
            // Adding offset moves the window point into the scrolled canvas, and 10 is subtracted
            // on each axis: a cursor at (100, 50) with offset (0, 200) gives margin left 90, top
            // 240.
            var zeroPos = Mouse.GetPosition(this) + offset;
            state.Margin = new Thickness(zeroPos.X - 10, zeroPos.Y - 10, 0, 0);
            History.Add(new Action.CreateNode(state));
        }

        private void Scroll(object sender, System.Windows.Controls.ScrollChangedEventArgs e) {
            // ScrollChanged bubbles up from the TextBoxes on the canvas too, so the offsets are
            // read from the canvas's own ScrollViewer.
            var viewer = (System.Windows.Controls.ScrollViewer) sender;
            offset = new Vector2(viewer.HorizontalOffset, viewer.VerticalOffset);
        }

        #endregion

        #region file

        /// <summary>
        /// Detaches every pin from its transition and empties the pin lists before the collection
        /// itself, leaving an empty unsaved tree.
        /// </summary>
        private void New(object sender, ExecutedRoutedEventArgs e) {
            Characters.Clear();

            span.Children.Clear();
            foreach(var node in nodes) {                
                foreach(var pin in node.pins) {
                    pin.transition = null;
                }

                node.pins.Clear();
            }

            nodes.Clear();

            // The old tree's entries would act on blocks that are gone, so only Initial stays.
            History.current = 0;
            while (actions.Count > 1) actions.RemoveAt(1);

            // The new tree has no file yet, so the next Save asks for one.
            saveDialog.FileName = "";
            Title = "Conversator";
        }

        /// <summary>
        /// Writes a Tree root holding a Characters element with one name attribute per character
        /// and a Nodes element with each node's own XML, in collection order.
        /// </summary>
        private void Save(object sender, ExecutedRoutedEventArgs e) {
            // With no file chosen, SaveAs asks for one and calls back here; if that dialog is
            // cancelled nothing is written.
            if (saveDialog.FileName == "") {
                SaveAs(sender, e);
                return;
            }

            var characters = new List<XElement>();
            for (int i = 0; i < Characters.Count; i++) {
                characters.Add(new XElement("Character", new XAttribute("name", Characters[i].Name)));
            }

            var saveNodes = new List<XElement>();
            for(int i = 0; i < nodes.Count; i++) {
                saveNodes.Add(nodes[i].Serialize());
            }

            var document = new XDocument(
                new XElement("Tree", 
                    new XElement("Characters", characters), 
                    new XElement("Nodes", saveNodes)
                )
            );
            
            document.Save(saveDialog.FileName);
        }

        private void SaveAs(object sender, ExecutedRoutedEventArgs e) {
            if (saveDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
                Title = $"Conversator - {Path.GetFileName(saveDialog.FileName)}";
                Save(sender, e);
            }
        }

        /// <summary>
        /// Loads in three passes: characters, then nodes created from each element's type
        /// attribute, then links between pins.
        /// </summary>
        private void Open(object sender, ExecutedRoutedEventArgs e) {
            if (openDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK) return;

            New(sender, e);

            saveDialog.FileName = openDialog.FileName;
            Title = $"Conversator - {Path.GetFileName(saveDialog.FileName)}";

            var document = XDocument.Load(openDialog.FileName);
            var tree = document.FirstNode as XElement;
            
            // Single requires exactly one Characters and one Nodes element under the root, and
            // every child of them is cast to XElement.
            var characters = new List<XElement>(((XElement) tree.Nodes().Single(element => ((XElement) element).Name.LocalName.Equals("Characters"))).Nodes().Select(node => (XElement) node));
            var nodeElements = new List<XElement>(((XElement) tree.Nodes().Single(element => ((XElement) element).Name.LocalName.Equals("Nodes"))).Nodes().Select(node => (XElement) node));
          
            foreach (var character in characters) {
                Characters.Add(new Character(character.Attribute("name").Value));
            }
            
            foreach (var node in nodeElements) {
                // The type name must resolve through Type.GetType to a Node subtype with a
                // parameterless constructor.
                CreateNode(Type.GetType(node.Attribute("type").Value), node);
            }

            // The links depend on nodes[i] matching nodeElements[i], which holds because New
            // emptied the collection and the nodes were added in file order. Each descendant with
            // a target attribute is matched to the pin at the same position, and a negative target
            // means that pin has no link.
            for(int i = 0; i < nodes.Count; i++) {
                int j = 0;
                // Every descendant of a node element needs a numeric target attribute; with
                // targets -1 and 2, pin 0 stays unlinked and pin 1 connects to nodes[2].
                foreach(var target in nodeElements[i].Descendants().Select(element => int.Parse(element.Attribute("target").Value))) {
                    if (target >= 0) nodes[i].pins[j].Connect(nodes[target]);
                    j += 1;
                }
            }
        }
        #endregion

        #region actions

        private void Undo(object sender, ExecutedRoutedEventArgs e) {
            History.Undo();
        }

        private void Redo(object sender, ExecutedRoutedEventArgs e) {
            History.Redo();
        }

         private void AddCharacter(object sender, RoutedEventArgs e) {
            Characters.Add(new Character("Новый персонаж"));
        }

        /// <summary>
        /// The button sits in a template, and two TemplatedParent steps up reach the ContentControl
        /// whose Content is the character shown.
        /// </summary>
        private void RemoveCharacter(object sender, RoutedEventArgs e) {
            var owner = (sender as System.Windows.Controls.Button).TemplatedParent;
            var target = (owner as FrameworkElement).TemplatedParent as System.Windows.Controls.ContentControl;
            Characters.Remove(target.Content as Character);
        }

        #endregion

        #region debug

        private void Debug(object sender, RoutedEventArgs e) {
        }

        private void HistoryActionSelected(object sender, System.Windows.Controls.SelectionChangedEventArgs e) {
            History.setCurrent(HistoryList.SelectedIndex);
        }

        #endregion
    }
}
