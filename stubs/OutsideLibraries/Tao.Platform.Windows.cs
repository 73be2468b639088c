// Stand-in for the Tao Framework's Tao.Platform.Windows, which no package registry serves: the
// Win32 calls that give a window an OpenGL context and show its frames. Under Mono a Form's
// Handle is an X window, so these members do the same work over GLX (libGL.so.1) and Xlib
// (libX11.so.6): the "device context" is the window itself. Only the members that the screensaver
// calls are here.
using System;
using System.Runtime.InteropServices;

namespace Tao.Platform.Windows
{
    public static class User
    {
        /// <summary>The window stands for its own device context.</summary>
        public static IntPtr GetDC(IntPtr hWnd)
        {
            return hWnd;
        }

        public static bool GetClientRect(IntPtr hWnd, out Gdi.RECT rect)
        {
            rect = new Gdi.RECT();
            int[] size = X.WindowSize(hWnd);
            if (size == null)
            {
                return false;
            }
            rect.right = size[0];
            rect.bottom = size[1];
            return true;
        }
    }

    public static class Gdi
    {
        public const int PFD_DOUBLEBUFFER = 0x00000001;
        public const int PFD_DRAW_TO_WINDOW = 0x00000004;
        public const int PFD_SUPPORT_OPENGL = 0x00000020;
        public const byte PFD_TYPE_RGBA = 0;

        [StructLayout(LayoutKind.Sequential)]
        public struct RECT
        {
            public int left, top, right, bottom;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct PIXELFORMATDESCRIPTOR
        {
            public short nSize;
            public short nVersion;
            public int dwFlags;
            public byte iPixelType;
            public byte cColorBits;
            public byte cDepthBits;
        }

        /// <summary>
        /// An X window's visual is fixed when it is made, so the only format that can be chosen is
        /// the window's own: its visual id is returned when GLX can draw to it with the
        /// descriptor's buffers, and 0 when it can't.
        /// </summary>
        public static int ChoosePixelFormat(IntPtr hdc, ref PIXELFORMATDESCRIPTOR pfd)
        {
            int[] size = X.WindowSize(hdc);
            if (size == null)
            {
                return 0;
            }
            // XVisualInfo begins with the Visual pointer, then the visual id.
            IntPtr template = Marshal.AllocHGlobal(128);
            Marshal.WriteIntPtr(template, IntPtr.Size, new IntPtr(size[2]));
            int count;
            X.visualInfo = X.XGetVisualInfo(X.Display, X.VisualIDMask, template, out count);
            Marshal.FreeHGlobal(template);
            bool fits = X.visualInfo != IntPtr.Zero && X.Config(X.GLX_USE_GL) == 1 && X.Config(X.GLX_RGBA) == 1
                && X.Config(X.GLX_DEPTH_SIZE) >= pfd.cDepthBits
                && ((pfd.dwFlags & PFD_DOUBLEBUFFER) == 0 || X.Config(X.GLX_DOUBLEBUFFER) == 1);
            return fits ? size[2] : 0;
        }

        /// <summary>
        /// Only tells whether the format is the window's own.
        /// </summary>
        public static bool SetPixelFormat(IntPtr hdc, int format, ref PIXELFORMATDESCRIPTOR pfd)
        {
            int[] size = X.WindowSize(hdc);
            return format != 0 && size != null && size[2] == format;
        }

        public static bool SwapBuffers(IntPtr hdc)
        {
            X.glXSwapBuffers(X.Display, hdc);
            return true;
        }
    }

    public static class Wgl
    {
        public static IntPtr wglCreateContext(IntPtr hdc)
        {
            return X.glXCreateContext(X.Display, X.visualInfo, IntPtr.Zero, true);
        }

        public static bool wglMakeCurrent(IntPtr hdc, IntPtr hglrc)
        {
            return X.glXMakeCurrent(X.Display, hdc, hglrc);
        }
    }

    internal static class X
    {
        public const int GLX_USE_GL = 1, GLX_RGBA = 4, GLX_DOUBLEBUFFER = 5, GLX_DEPTH_SIZE = 12;
        public const long VisualIDMask = 1;

        private static IntPtr display;
        public static IntPtr visualInfo;

        /// <summary>A connection of its own to the display that the windows are on.</summary>
        public static IntPtr Display
        {
            get
            {
                if (display == IntPtr.Zero)
                {
                    display = XOpenDisplay(null);
                }
                return display;
            }
        }

        /// <summary>A GLX attribute of the chosen visual, or -1 when it can't be read.</summary>
        public static int Config(int attribute)
        {
            int value;
            return glXGetConfig(Display, visualInfo, attribute, out value) == 0 ? value : -1;
        }

        /// <summary>Width, height and visual id of a window, or null when it can't be read.</summary>
        public static int[] WindowSize(IntPtr window)
        {
            // XWindowAttributes: x, y, width, height, border_width, depth (ints), then the Visual
            // pointer, whose visual id follows its extension data pointer; 256 bytes hold it all.
            IntPtr attributes = Marshal.AllocHGlobal(256);
            try
            {
                if (XGetWindowAttributes(Display, window, attributes) == 0)
                {
                    return null;
                }
                IntPtr visual = Marshal.ReadIntPtr(attributes, 24);
                return new int[] { Marshal.ReadInt32(attributes, 8), Marshal.ReadInt32(attributes, 12),
                    (int)Marshal.ReadIntPtr(visual, IntPtr.Size) };
            }
            finally
            {
                Marshal.FreeHGlobal(attributes);
            }
        }

        [DllImport("libX11.so.6")] public static extern IntPtr XOpenDisplay(string name);
        [DllImport("libX11.so.6")] public static extern IntPtr XGetVisualInfo(IntPtr display, long mask, IntPtr template, out int count);
        [DllImport("libX11.so.6")] public static extern int XGetWindowAttributes(IntPtr display, IntPtr window, IntPtr attributes);
        [DllImport("libGL.so.1")] public static extern int glXGetConfig(IntPtr display, IntPtr visualInfo, int attribute, out int value);
        [DllImport("libGL.so.1")] public static extern IntPtr glXCreateContext(IntPtr display, IntPtr visualInfo, IntPtr shareList, bool direct);
        [DllImport("libGL.so.1")] public static extern bool glXMakeCurrent(IntPtr display, IntPtr drawable, IntPtr context);
        [DllImport("libGL.so.1")] public static extern void glXSwapBuffers(IntPtr display, IntPtr drawable);
    }
}
