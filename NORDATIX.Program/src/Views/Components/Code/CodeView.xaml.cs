/*
 * Window that hides instead of closing, so the same instance can be shown again; setting
 * CloseTotal to true first lets a following close really destroy it.
 */
using System.ComponentModel;
using System.Windows;

namespace NORDATIX.Program.Views.Components.Code {
    /// <summary>
    /// Логика взаимодействия для CodeView.xaml
    /// </summary>
    public partial class CodeView : Window {
        public bool CloseTotal { get; set; }
        public CodeView() {
            InitializeComponent();
        }
        protected override void OnClosing(CancelEventArgs e) {
            if (CloseTotal) {
                e.Cancel = false;
                return;
            }
            e.Cancel = true;
            Hide();
        }
    }
}
