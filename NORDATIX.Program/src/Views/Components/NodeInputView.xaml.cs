/*
 * Once loaded, the view passes itself to its NodeInputViewModel data context; WPF may raise Loaded
 * again after re-insertion, which repeats the call.
 */
using System.Windows;
using System.Windows.Controls;
using NORDATIX.Program.ViewModels.Nodes;

namespace NORDATIX.Program.Views.Components {
    /// <summary>
    /// Логика взаимодействия для NodeInputView.xaml
    /// </summary>
    public partial class NodeInputView : UserControl {
        public NodeInputView() {
            InitializeComponent();
            Loaded += (s, e) => {
                (DataContext as NodeInputViewModel).SetInputView(this);
            };
        }
    }
}
