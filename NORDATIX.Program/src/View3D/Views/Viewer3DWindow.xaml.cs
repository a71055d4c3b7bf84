/*
 * Keeps this WPF window, which hosts an OpenTK GL control, alive when closed by hiding it unless
 * CloseTotal is set, and makes the control's GL context current once its host initializes.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Forms.Integration;

namespace NORDATIX.Program.View3D.Views
{
    /// <summary>
    /// Логика взаимодействия для Viewer3DWindow.xaml
    /// </summary>
    public partial class Viewer3DWindow : Window
    {
        public bool CloseTotal { get; set; }
        public Viewer3DWindow()
        {
            InitializeComponent();
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            if (CloseTotal)
            {
                e.Cancel = false;
            }
            else
            {
                // Hide window from user
                e.Cancel = true;
                Hide();
            }
        }

        /// <summary>
        /// GL calls made after this point go to this control's context.
        /// </summary>
        private void WindowsFormsHost_Initialized(object sender, System.EventArgs e)
        {
            OpenTkControl.MakeCurrent();
        }
    }
}
