// Stand-in for the OpenTK WinForms GL control (package OpenTK.GLControl, not served by the
// registry): a plain WinForms UserControl with the members the 3D viewer calls. It creates no
// OpenGL context and draws nothing.
using System.Windows.Forms;

namespace OpenTK
{
    public class GLControl : UserControl
    {
        /// <summary>
        /// The real control binds its OpenGL context to the calling thread here.
        /// </summary>
        public void MakeCurrent()
        {
        }

        /// <summary>
        /// The real control presents the back buffer here.
        /// </summary>
        public void SwapBuffers()
        {
        }
    }
}
