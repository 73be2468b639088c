using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Tao.Platform.Windows;

namespace Screensavers
{
	// Screensaver run modes
	public enum ScreensaverMode { Settings, Preview, Normal, Windowed };
	public enum FullscreenMode { SingleWindow, MultipleWindows };

	/// <summary>
	/// Starts the program in the mode that Windows asks for on the command line, makes its windows,
	/// gives Windows[0] the OpenGL context and runs the frames: /s full screen, /p HANDLE a preview
	/// inside that window, /c the settings, and no argument a normal window, or the settings when the
	/// file is a .scr.
	/// </summary>
	public abstract class Screensaver
	{
		private const int WS_CHILD = 0x40000000;
		private const int WS_VISIBLE = 0x10000000;

		private FullscreenMode fullscreenMode;
		private ScreensaverMode mode;
		private List<Window> windows = new List<Window>();
		private IntPtr deviceContext;
		private Point startCursor;
		private bool exitRaised;
		private Timer frames = new Timer();

		public event EventHandler Initialize;
		public event EventHandler Update;
		public event EventHandler Exit;
		public event EventHandler SizeChange;
		public event MouseEventHandler MouseDown;
		public event MouseEventHandler MouseMove;
		public event MouseEventHandler MouseUp;
		public event MouseEventHandler MouseWheel;
		public event MouseEventHandler SecondaryMouse;
		public event KeyEventHandler KeyDown;

		public string SettingsText;
		public string TitleText;

		public Screensaver(FullscreenMode fullscreenMode)
		{
			this.fullscreenMode = fullscreenMode;
		}

		public static bool IsScr
		{
			get { return new FileInfo(Assembly.GetExecutingAssembly().Location).Extension == ".scr"; }
		}

		public List<Window> Windows
		{
			get { return windows; }
		}

		public void Run()
		{
			// Windows passes "/p 1234" or "/p:1234"; the handle is decimal.
			string[] args = Environment.GetCommandLineArgs();
			string command = args.Length > 1 ? args[1].ToLower() : "";
			string parameter = command.Length > 3 ? command.Substring(3) : (args.Length > 2 ? args[2] : "");
			if (command.StartsWith("/s"))
				mode = ScreensaverMode.Normal;
			else if (command.StartsWith("/p"))
				mode = ScreensaverMode.Preview;
			else if (command.StartsWith("/c") || IsScr)
				mode = ScreensaverMode.Settings;
			else
				mode = ScreensaverMode.Windowed;

			if (mode == ScreensaverMode.Settings)
			{
				if (!string.IsNullOrEmpty(SettingsText))
					MessageBox.Show(SettingsText, TitleText);
				return;
			}

			if (mode == ScreensaverMode.Preview)
			{
				IntPtr parent = new IntPtr(long.Parse(parameter));
				Gdi.RECT rect;
				User.GetClientRect(parent, out rect);
				windows.Add(new Window(new ScreensaverForm(parent), new Rectangle(0, 0, rect.right - rect.left, rect.bottom - rect.top)));
			}
			else if (mode == ScreensaverMode.Windowed)
			{
				Window window = new Window(new ScreensaverForm(IntPtr.Zero), Rectangle.Empty);
				window.Form.ClientSize = new Size(1024, 768);
				windows.Add(window);
			}
			else if (fullscreenMode == FullscreenMode.MultipleWindows)
			{
				foreach (Screen screen in Screen.AllScreens)
					windows.Add(new Window(new ScreensaverForm(IntPtr.Zero), screen.Bounds));
			}
			else
			{
				Rectangle all = Rectangle.Empty;
				foreach (Screen screen in Screen.AllScreens)
					all = all.IsEmpty ? screen.Bounds : Rectangle.Union(all, screen.Bounds);
				windows.Add(new Window(new ScreensaverForm(IntPtr.Zero), all));
			}

			startCursor = Cursor.Position;
			foreach (Window window in windows)
			{
				Form form = window.Form;
				Control surface = window.Surface;
				form.Text = TitleText;
				form.TopMost = mode == ScreensaverMode.Normal;
				// A preview sits in the host's settings dialog and takes no input.
				if (mode != ScreensaverMode.Preview)
				{
					form.KeyPreview = true;
					form.KeyDown += (sender, e) => { if (KeyDown != null) KeyDown(sender, e); };
					surface.MouseDown += (sender, e) => raise(MouseDown, sender, e);
					surface.MouseUp += (sender, e) => raise(MouseUp, sender, e);
					// A full screen window that appears under a still cursor gets a move event,
					// which is no move of the user's.
					surface.MouseMove += (sender, e) =>
					{
						if (mode == ScreensaverMode.Windowed || Cursor.Position != startCursor)
							raise(MouseMove, sender, e);
					};
					surface.MouseWheel += (sender, e) => raise(window == windows[0] ? MouseWheel : SecondaryMouse, sender, e);
				}
				form.FormClosed += (sender, e) => Application.Exit();
				form.Show();
			}

			deviceContext = User.GetDC(windows[0].Surface.Handle);
			Gdi.PIXELFORMATDESCRIPTOR pfd = new Gdi.PIXELFORMATDESCRIPTOR();
			pfd.nSize = (short)Marshal.SizeOf(pfd);
			pfd.nVersion = 1;
			pfd.dwFlags = Gdi.PFD_DRAW_TO_WINDOW | Gdi.PFD_SUPPORT_OPENGL | Gdi.PFD_DOUBLEBUFFER;
			pfd.iPixelType = Gdi.PFD_TYPE_RGBA;
			pfd.cColorBits = 24;
			pfd.cDepthBits = 16;
			int format = Gdi.ChoosePixelFormat(deviceContext, ref pfd);
			if (!Gdi.SetPixelFormat(deviceContext, format, ref pfd) || !Wgl.wglMakeCurrent(deviceContext, Wgl.wglCreateContext(deviceContext)))
				throw new InvalidOperationException("The window got no OpenGL context.");

			if (Initialize != null)
				Initialize(this, EventArgs.Empty);
			windows[0].Form.Resize += (sender, e) => { if (SizeChange != null) SizeChange(this, e); };

			frames.Interval = 10;
			frames.Tick += (sender, e) =>
			{
				if (Update != null)
					Update(this, EventArgs.Empty);
				Gdi.SwapBuffers(deviceContext);
			};
			frames.Start();
			try
			{
				Application.Run(windows[0].Form);
			}
			finally
			{
				closeApplication();
			}
		}

		/// <summary>
		/// Ends the program; Exit is raised once, before its windows go.
		/// </summary>
		protected void closeApplication()
		{
			frames.Stop();
			if (!exitRaised)
			{
				exitRaised = true;
				if (Exit != null)
					Exit(this, EventArgs.Empty);
			}
			Application.Exit();
		}

		private static void raise(MouseEventHandler handler, object sender, MouseEventArgs e)
		{
			if (handler != null)
				handler(sender, e);
		}

		/// <summary>
		/// A form and the surface that fills it, on which the frames are drawn and the mouse is read.
		/// </summary>
		public class Window
		{
			private Form form;
			private Control surface = new Surface();
			private Graphics graphics;

			/// <summary>
			/// An empty bounds leaves a normal window; any other makes it borderless at those bounds.
			/// </summary>
			public Window(Form form, Rectangle bounds)
			{
				this.form = form;
				form.Controls.Add(surface);
				if (!bounds.IsEmpty)
				{
					form.FormBorderStyle = FormBorderStyle.None;
					form.StartPosition = FormStartPosition.Manual;
					form.Bounds = bounds;
					form.ShowInTaskbar = false;
				}
			}

			public Form Form
			{
				get { return form; }
			}

			public Control Surface
			{
				get { return surface; }
			}

			public Graphics Graphics
			{
				get
				{
					if (graphics == null)
						graphics = surface.CreateGraphics();
					return graphics;
				}
			}
		}

		private class Surface : Control
		{
			public Surface()
			{
				Dock = DockStyle.Fill;
				// OpenGL draws every frame; the surface paints no background over it.
				SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.Opaque | ControlStyles.UserPaint, true);
			}
		}

		private class ScreensaverForm : Form
		{
			private IntPtr parent;

			public ScreensaverForm(IntPtr parent)
			{
				this.parent = parent;
			}

			protected override CreateParams CreateParams
			{
				get
				{
					CreateParams cp = base.CreateParams;
					if (parent != IntPtr.Zero)
					{
						// A preview is a child window of the host's window.
						cp.Parent = parent;
						cp.Style = WS_CHILD | WS_VISIBLE;
					}
					return cp;
				}
			}
		}
	}
}
