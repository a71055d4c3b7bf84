using System.Windows.Controls;

namespace NORDATIX.Program.Views.Components {
    /// <summary>
    /// Логика взаимодействия для NodeConsoleLogView.xaml
    /// </summary>
    public partial class NodeConsoleLogView : UserControl {
        /// <summary>
        /// Builds the visual tree declared in NodeConsoleLogView.xaml; no code-behind logic.
        /// </summary>
        public NodeConsoleLogView() {
            InitializeComponent();
        }
    }
}
