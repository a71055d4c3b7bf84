// Replacement for the OpenTK WinForms GL control (package OpenTK.GLControl, not served by the
// registry): a WinForms UserControl that hands on to OpenTK 2.0.0 for a real OpenGL context on its
// own window, with only the members the 3D viewer calls.
using OpenTK.Graphics;
using OpenTK.Platform;
using System.Windows.Forms;

namespace OpenTK
{
    public class GLControl : UserControl
    {
        private IWindowInfo _windowInfo;
        private GraphicsContext _context;

        /// <summary>
        /// The first call creates the window handle if there is none yet, an OpenGL context on that
        /// window and GL's entry points; every call makes the context current on the calling thread.
        /// </summary>
        public void MakeCurrent()
        {
            if (_context == null)
            {
                if (!IsHandleCreated)
                {
                    CreateHandle();
                }
                _windowInfo = Utilities.CreateWindowsWindowInfo(Handle);
                _context = new GraphicsContext(GraphicsMode.Default, _windowInfo);
                _context.MakeCurrent(_windowInfo);
                _context.LoadAll();
                return;
            }
            _context.MakeCurrent(_windowInfo);
        }

        /// <summary>
        /// Presents the back buffer of the control's context.
        /// </summary>
        public void SwapBuffers()
        {
            _context.SwapBuffers();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _context?.Dispose();
                _windowInfo?.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
