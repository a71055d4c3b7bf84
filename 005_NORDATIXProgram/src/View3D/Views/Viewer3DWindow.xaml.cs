using OpenTK.Mathematics;
using System;
using System.ComponentModel;
using System.Windows;

namespace NORDATIX.Program.View3D.Views
{
    public partial class Viewer3DWindow : Window
    {
        /// <summary>
        /// Set true before Close() to really close; otherwise closing only hides the window.
        /// </summary>
        public bool CloseTotal { get; set; }

        public Viewer3DWindow()
        {
            InitializeComponent();
        }
        protected override void OnClosing(CancelEventArgs e)
        {
            // if total close flag is ON, allow close
            if (this.CloseTotal) { e.Cancel = false; return; }

            // if the window closed directly, hide the window
            e.Cancel = true;
            this.Hide();
        }

        /// <summary>
        /// MakeCurrent binds the GLControl's OpenGL context to this thread once its host is
        /// initialized, so later GL calls on this thread draw into this control.
        /// </summary>
        private void WindowsFormsHost_Initialized(object sender, EventArgs e)
        {
            this.OpenTkControl.MakeCurrent();
        }
    }
}
