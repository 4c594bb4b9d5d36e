/*
 * Converts a form's window size and location between the current display DPI and a 96-DPI base, so
 * saved values can be reapplied at a different scaling. SetDisplayDpi reads the form's DPI into a
 * static Dpi object shared by every instance, and every conversion method reads from it. It should
 * run before LoadWinPosition or SaveWinPosition; otherwise the 96 defaults make the conversions
 * leave values unscaled. LoadWinPosition scales saved base values up, fits them to the primary
 * screen's working area and picks the state. SaveWinPosition scales the live or restore bounds
 * back down to base units.
 */
using System.Windows.Forms;
using System.Drawing;

namespace GaldaRo
{
    public class WinPosition
    {
        public const string moduleName = "WinPosition";
	    /// <summary>
	    /// Static, so one SetDisplayDpi call affects every WinPosition instance; it stays at 96
	    /// until set.
	    /// </summary>
	    private static Dpi dpi = new Dpi();
	    public class Dpi
	    {
		    public float x = 96;
		    public float y = 96;
	    }
	    public const float BaseDpi = 96f;
	    public DisplayUtils displayUtils = new DisplayUtils();

	    public void LoadWinPosition(bool firstTimeStart, 
										    Size newSize, Point newLocation,
										    FormWindowState newState, 
										    ref Size winSize, ref Point winLocation,
										    ref FormWindowState winState, 
										    ref bool winAdjustment)
	    {
            GetWindowSizeLocation(newSize, newLocation, ref winSize, ref winLocation, ref winAdjustment);

		    // Minimized, or any state on first start, becomes Normal, so the window never opens
		    // minimized.
		    if (!firstTimeStart &&
                ( (newState == FormWindowState.Normal) || 
                  (newState == FormWindowState.Maximized)))
		    {
			    winState = newState;
		    }
		    else
                {winState = FormWindowState.Normal;}
	    }

	    public void SaveWinPosition(Size winSize, Point winLocation, FormWindowState winState,
									    Size savRestoreSize, Point savRestoreLocation,
									    ref Size savSize, ref Point savLocation, ref FormWindowState savState)
	    {
		    // In any state other than Normal, winSize and winLocation describe that state, so the
		    // restore bounds supplied by the caller are saved instead. For example, at 144 DPI a
		    // width of 1500 is saved as 1500 / (144 / 96) = 1000.
		    if (winState == FormWindowState.Normal)
		    {
			    Size tempSize = winSize;
			    tempSize.Width = (int)DisplayDpiToBaseDpiX(winSize.Width);
			    tempSize.Height = (int)DisplayDpiToBaseDpiY(winSize.Height);
			    savSize = tempSize;
			    Point tempLocation = winLocation;
			    tempLocation.X = (int)DisplayDpiToBaseDpiX(winLocation.X);
			    tempLocation.Y = (int)DisplayDpiToBaseDpiY(winLocation.Y);
			    savLocation = tempLocation;
		    }
		    else
		    {
                Size tempSize = savRestoreSize;
                tempSize.Width = (int)DisplayDpiToBaseDpiX(savRestoreSize.Width);
                tempSize.Height = (int)DisplayDpiToBaseDpiY(savRestoreSize.Height);
                savSize = tempSize;
                Point tempLocation = savRestoreLocation;
                tempLocation.X = (int)DisplayDpiToBaseDpiX(savRestoreLocation.X);
                tempLocation.Y = (int)DisplayDpiToBaseDpiY(savRestoreLocation.Y);
                savLocation = tempLocation;
            }
	    }

	    public Dpi GetDisplayDpi()
	    {
            // Returns a copy, so callers cannot alter the shared static values.
            return (new Dpi() { x = WinPosition.dpi.x, y = WinPosition.dpi.y });
	    }

	    public bool SetDisplayDpi(Form form)
	    {
		    bool success = true;
		    try
		    {
			    if (form != null)
			    {
				    using (Graphics gfx = form.CreateGraphics())
				    {
					    // A DPI below 96 is raised to 96, so the scale factor is never below 1.
					    if (gfx.DpiX < BaseDpi)
					    {
                            WinPosition.dpi.x = BaseDpi;
					    }
					    else
					    {
                            WinPosition.dpi.x = gfx.DpiX;
					    }
					    if (gfx.DpiY < BaseDpi)
					    {
                            WinPosition.dpi.y = BaseDpi;
					    }
					    else
					    {
                            WinPosition.dpi.y = gfx.DpiY;
					    }
				    }
			    }
			    else
			    {
				    // Returns false for a null form or any exception, and the previous DPI values
				    // are kept.
				    success = false;
			    }
		    }
		    catch
		    {
			    success = false;
		    }
		    return (success);
	    }

	    public float BaseDpiToDisplayDpiX(float value)
	    {
            return (BaseDpiToDisplayDpi(dpi.x, value));
	    }

        public float BaseDpiToDisplayDpiY(float value)
        {
			return (BaseDpiToDisplayDpi(dpi.y, value));
        }

        public float BaseDpiToDisplayDpi(float displayDpi, float value)
	    {
			// At 144 DPI, 1000 base units become 144 * 1000 / 96 = 1500; the callers' int casts
			// truncate.
			return (displayDpi * value / BaseDpi);
	    }

	    public float DisplayDpiToBaseDpiX(float value)
	    {
            return (DisplayDpiToBaseDpi(dpi.x, value));
	    }

        public float DisplayDpiToBaseDpiY(float value)
        {
			return (DisplayDpiToBaseDpi(dpi.y, value));
        }

        public float DisplayDpiToBaseDpi(float displayDpi, float value)
	    {
			return (value / (displayDpi / BaseDpi));
	    }

	    public bool GetWindowSizeLocation(Size newSize, Point newLocation,
											ref Size finalSize, ref Point finalLocation, ref bool winAdjustment)
	    {
		    bool pass = true;
		    winAdjustment = false;
		    Rectangle screenSize = Screen.PrimaryScreen.WorkingArea;
		    // A zero or negative saved size leaves finalSize as the caller passed it and returns
		    // false, but the location is still checked below against that finalSize.
		    if (newSize.Height > 0 && newSize.Width > 0)
		    {
			    // The saved size is in base DPI units, like the location.
			    newSize.Width = (int)BaseDpiToDisplayDpiX(newSize.Width);
			    newSize.Height = (int)BaseDpiToDisplayDpiY(newSize.Height);
			    if (newSize.Width > screenSize.Width)
			    {
				    newSize.Width = screenSize.Width;
				    // An oversized window is pinned to the left edge; 0 stays 0 when it is scaled
				    // below.
				    newLocation.X = 0;
				    winAdjustment = true;
			    }
			    if (newSize.Height > screenSize.Height)
			    {
				    newSize.Height = screenSize.Height;
				    newLocation.Y = 0;
				    winAdjustment = true;
			    }
			    finalSize = newSize;
			    finalLocation = newLocation;
		    }
		    else
		    {
			    pass = false;
		    }
		    // newLocation is still in base units here and is scaled separately from the size.
		    Point xlocation = newLocation;
            // The location is scaled to display DPI here.
            xlocation.X = (int)BaseDpiToDisplayDpiX(newLocation.X);
            xlocation.Y = (int)BaseDpiToDisplayDpiY(newLocation.Y);
            // On a 1920-wide working area, a 1000-wide window saved at X 1200 reaches 2200, so
            // both axes are recomputed with FindCenter.
            if (xlocation.X + finalSize.Width > screenSize.Width ||
                xlocation.Y + finalSize.Height > screenSize.Height ||
				xlocation.X < 0 || 
				xlocation.Y < 0)
			{
                xlocation.X = displayUtils.FindCenter(screenSize.Width, finalSize.Width);
                xlocation.Y = displayUtils.FindCenter(screenSize.Height, finalSize.Height);
			}
			if (xlocation.Y + finalSize.Height > screenSize.Height)
			{
                xlocation.Y = displayUtils.FindCenter(screenSize.Height, finalSize.Height);
			}
            // Assigned even when the size was rejected, so the caller always receives a checked
            // location.
            finalLocation = xlocation;
		    return (pass);
	    }

    }
}
