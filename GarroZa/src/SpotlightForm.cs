/*
 * Dims the screen with a borderless, always-on-top, half-opaque black window and draws a yellow
 * crosshair over one Excel range within the worksheet's used range. The constructor stores both
 * ranges and sets up the window. Each repaint reads their current positions in points and converts
 * them to screen pixels through the application's active window. Only the background is painted if
 * either range is null.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Office.Interop.Excel;
using System.Drawing.Drawing2D;

public class SpotlightForm : Form
{
    private Range spotlightRange;
    private Range worksheetUsedRange;

    public SpotlightForm(Range range, Range usedRange)
    {
        spotlightRange = range;
        worksheetUsedRange = usedRange;

        this.TopMost = true;
        this.FormBorderStyle = FormBorderStyle.None;
        this.BackColor = Color.Black;
        this.Opacity = 0.5;
        this.WindowState = FormWindowState.Maximized;
        this.ShowInTaskbar = false;
    }

    protected override void OnPaint(PaintEventArgs e)
    {
        base.OnPaint(e);

        if (spotlightRange != null && worksheetUsedRange != null)
        {
            Graphics g = e.Graphics;
            Window excelWindow = spotlightRange.Application.ActiveWindow;

            // Each edge is converted on its own, and the size is the converted right or bottom
            // edge minus the left or top pixel, so the current zoom is reflected. The far edge is
            // first truncated to whole points: Left 48.5 and Width 64 give 112.
            int spotlightLeft = (int)excelWindow.PointsToScreenPixelsX(spotlightRange.Left);
            int spotlightTop = (int)excelWindow.PointsToScreenPixelsY(spotlightRange.Top);
            int spotlightWidth = (int)excelWindow.PointsToScreenPixelsX((int)((double)spotlightRange.Left + (double)spotlightRange.Width)) - spotlightLeft;
            int spotlightHeight = (int)excelWindow.PointsToScreenPixelsY((int)((double)spotlightRange.Top + (double)spotlightRange.Height)) - spotlightTop;

            int worksheetLeft = (int)excelWindow.PointsToScreenPixelsX(worksheetUsedRange.Left);
            int worksheetTop = (int)excelWindow.PointsToScreenPixelsY(worksheetUsedRange.Top);
            int worksheetWidth = (int)excelWindow.PointsToScreenPixelsX((int)((double)worksheetUsedRange.Left + (double)worksheetUsedRange.Width)) - worksheetLeft;
            int worksheetHeight = (int)excelWindow.PointsToScreenPixelsY((int)((double)worksheetUsedRange.Top + (double)worksheetUsedRange.Height)) - worksheetTop;

            using (SolidBrush spotlightBrush = new SolidBrush(Color.FromArgb(128, Color.Yellow)))
            {
                // The vertical band covers the spotlight's columns over the used range's full
                // height. The next line draws the horizontal band, covering the spotlight's rows
                // over the full width, so the two bands overlap on the spotlight itself.
                g.FillRectangle(spotlightBrush, spotlightLeft, worksheetTop, spotlightWidth, worksheetHeight);
                g.FillRectangle(spotlightBrush, worksheetLeft, spotlightTop, worksheetWidth, spotlightHeight);
            }

            // Cut out the spotlight area
            using (SolidBrush transparentBrush = new SolidBrush(Color.Transparent))
            {
                g.FillRectangle(transparentBrush, spotlightLeft, spotlightTop, spotlightWidth, spotlightHeight);
            }
        }
    }

    private void InitializeComponent()
    {
        this.SuspendLayout();
        // 
        // SpotlightForm
        // 
            this.ClientSize = new System.Drawing.Size(356, 197);
            this.Name = "SpotlightForm";
            this.TopMost = true;
            this.ResumeLayout(false);
    }
}
