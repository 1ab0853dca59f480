using System.Windows;

namespace Conversator {
    public partial class App : Application {}
}
