using System.Windows.Controls;

namespace Conversator
{
    /// <summary>
    /// Логика взаимодействия для Event.xaml
    /// </summary>
    public partial class Event : Node
    {
        /// <summary>
        /// Node with no content of its own in this markup.
        /// </summary>
        public Event()
        {
            InitializeComponent();
        }
    }
}
