using System.Windows.Forms;

namespace Screensavers
{
	// Screensaver run modes
	public enum ScreensaverMode { Settings, Preview, Normal, Windowed };
	public enum FullscreenMode { SingleWindow, MultipleWindows };
}
