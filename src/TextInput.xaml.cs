/*
 * A text field wrapper whose edits become undo steps. The text when focus arrives is compared with
 * the text when focus leaves, and an EditText is recorded only if they differ, so a whole typing
 * session forms one history entry.
 */
using System.Windows;
using System.Windows.Controls;

namespace Conversator
{
    /// <summary>
    /// Логика взаимодействия для TextInput.xaml
    /// </summary>
    public partial class TextInput : UserControl
    {
        /// <summary>
        /// Defaults to an empty string and binds two-way unless a binding says otherwise.
        /// </summary>
        public static readonly DependencyProperty TextProperty = DependencyProperty.RegisterAttached(nameof(Text), typeof(string), typeof(TextInput), new FrameworkPropertyMetadata("", FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }

        public TextInput()
        {
            InitializeComponent();
        }

        private void TextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            textBeforeEdit = Input.Text;
        }

        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            if (textBeforeEdit != Input.Text)
                History.Add(new Action.EditText(this, textBeforeEdit, Input.Text));
        }

        string textBeforeEdit;
    }
}
