/*
 * Shows a laser scan of a round profile, held as points with a radius and an angle around the scan
 * origin, fits a circle to it and derives diameter, area loss, minimum and maximum diameter and
 * ovality. On load the form reads project data from DataPath and splits the points into
 * measurement regions, two of them when one angular gap between neighbours exceeds 50°. It then
 * fits a circle through three region points and measures every point against it. Painting maps
 * each point to panel pixels and stores them in the point; the mouse handlers use those pixels to
 * let the user drag a region end onto another point, which reruns the fit. Results go to labels,
 * to the public result fields and, on request, to a PNG with an appended protocol row; scans can
 * also be saved to and loaded from a text configuration file.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using TORLATIX.Core;
using System.IO;
using System.Drawing.Imaging;
using TORLATIX.WinCan.ResourcesPool;

namespace TORLATIX.LaserScan
{
	public class dlgScanResult : System.Windows.Forms.Form
    {
	    /// <summary>
	    /// Result fields, filled by CalculateArealossAndOvality only when a circle with positive
	    /// radius is fitted; otherwise they keep their earlier values. CalculatedRadius is a
	    /// radius, the others are diameters and percentages.
	    /// </summary>
	    public float CalculatedRadius = 0;
        public float MinimumDiameter = 0;
        public float MaximumDiameter = 0;
        public float AreaLoss = 0;
        public float Ovality = 0;
        /// <summary>
        /// Folder holding Main.pas and the protocol file; LoadProjectData reads it in the Load
        /// event, so it has to be set before the form is shown.
        /// </summary>
        public string DataPath = "";
	    /// <summary>
	    /// The caller's list is kept by reference, and this form writes screen, world and
	    /// circle-relative coordinates into its points.
	    /// </summary>
	    private List<LaserScanMeasurementData> m_radList;
	    /// <summary>
	    /// Largest radius, set by CalculateMinMaxAvgRadius; DrawResultOn divides by it to scale the
	    /// plot.
	    /// </summary>
	    private double m_maxRad = 0;
	    private double m_minRad = 999999;
	    /// <summary>
	    /// Fitted circle, or null when there are fewer than three region points, no third point or
	    /// a non-positive radius; its centre is in the rotated world coordinates of the points.
	    /// </summary>
	    private Circle m_calculatedCircle = null;
	    /// <summary>
	    /// Indices of the three points the circle passes through; they get green radial lines in
	    /// the plot.
	    /// </summary>
	    private int m_idxP1Circle = 0;
	    private int m_idxP2Circle = 0;
	    private int m_idxP3Circle = 0;
	    /// <summary>
	    /// Rebuilt by CalculateMeasurementRegions: one entry normally, two when a large gap splits
	    /// the scan.
	    /// </summary>
	    private List<MeasurementRegion> m_measurementRegions = new List<MeasurementRegion>();

		private bool m_ServiceMode = false;
		
		private string m_CameraName = "";
		
		private int m_CalcAngleTolerance = 0;
		
		private bool m_EnableManualCircle = false;
		
		/// <summary>
		/// Pixels per measurement unit, recomputed on each paint and reused by DrawCircleMM so that
		/// circle and points share one scale.
		/// </summary>
		private float m_radFactor = 0f;
		
		/// <summary>
		/// Project data from Main.pas, or null when it does not exist; WriteProtocolFile does
		/// nothing while it is null.
		/// </summary>
		private clsConfiguration m_cfgTransferdata = null;
		
		private string m_DefPicFileName = "";
		
		private string m_ProtocolFileName = "";
		
		
		/// <summary>
		/// Set by CalculateMeasurementRegions; when true, area and diameters bridge the gap with
		/// the fitted circle instead of a straight polygon edge.
		/// </summary>
		private bool m_haveLargeGap = false;
		

        private Pen m_PenGreen = new Pen(Color.Green, 2);
        private Pen m_PenBlue = new Pen(Color.Blue, 2);
        private Pen m_PenMagenta = new Pen(Color.Magenta, 3);
	    private Pen m_PenLightGray = new Pen(Color.LightGray, 3);
	    private Pen m_PenGray = new Pen(Color.Gray, 3);

	    private Font m_Font = new Font(FontFamily.GenericSansSerif, 10);
        private Font m_BigFont = new Font(FontFamily.GenericSansSerif, 20);
        /// <summary>
        /// Stock objects shared by the framework, so Dispose leaves them alone, unlike the pens and
        /// fonts created above.
        /// </summary>
        private Pen m_PenGreen1 = Pens.Green;
        private Pen m_PenRed = Pens.Red;
        private Pen m_PenBlack = Pens.Black;
        private Brush m_BrushBlue = Brushes.Blue;
        private Brush m_BrushGreen = Brushes.Green;
        
	    /// <summary>
	    /// Ends of the biggest angular gap from FindBiggestGap; CalculateMeasurementRegions widens
	    /// them by one point on each side, and CalculateResult then overwrites them with the
	    /// unwidened values.
	    /// </summary>
	    private int m_gapIdx1;
	    
	    private int m_gapIdx2 = 0;
	    
	    private List<string> m_localLoggingText = new List<string>();
	    /// <summary>
	    /// Drag state: m_highlightPoint is the list index of a region end under the cursor (-1 for
	    /// none) and m_highlightRegion the region owning it; MouseDown turns a highlight into a
	    /// drag.
	    /// </summary>
	    private bool m_regionDrag = false;
	    private int m_highlightPoint = -1;
	    private MeasurementRegion m_highlightRegion = null;




		/// <summary>
		/// Guards Dispose, so resources are released once even if it is called again.
		/// </summary>
		private bool m_isDisposed = false;
		/// <summary>
		/// ServiceMode shows the service group and turns on point numbers and gap logging;
		/// EnableManualCircle shows the manual diameter label.
		/// </summary>
		public dlgScanResult(List<LaserScanMeasurementData> radList, bool ServiceMode, bool EnableManualCircle, int CalcAngleTolerance, string CameraName)
		{
			//Dieser Aufruf ist für den Windows Form-Designer erforderlich.
			InitializeComponent();

		    m_radList = radList;

		    m_ServiceMode = ServiceMode;
		    
		    m_CameraName = CameraName;
		    
		    m_CalcAngleTolerance = CalcAngleTolerance;
		    
		    m_EnableManualCircle = EnableManualCircle;
		    
		    btnSaveScanPic.Text = IFaceVXTranslation.Txt("TORLATIX.LaserScan.dlgScanResult", "btnSaveScanPic","Save result");

		    // Mouse and paint handlers are attached here rather than in InitializeComponent;
		    // Dispose detaches the same four.
		    InitEventHandlers();
		}
        private void InitEventHandlers() {
            panelResult.Paint += panelResult_Paint;
            panelResult.MouseDown += panelResult_MouseDown;
            panelResult.MouseUp += panelResult_MouseUp;
            panelResult.MouseMove += panelResult_MouseMove;
        }

        /// <summary>
        /// A drag starts only when MouseMove has just highlighted a region end; the highlight dot
        /// is cleared, while m_highlightRegion and its dragFromTo keep which end moves.
        /// </summary>
        private void panelResult_MouseDown(object sender, MouseEventArgs e) {
            if( m_highlightPoint >= 0) {
                m_highlightPoint = -1;
                m_regionDrag = true;
                panelResult.Invalidate();
            }
        }

        /// <summary>
        /// Ends any drag and clears the highlight; the repaint drops the highlight marker and the
        /// darker region shading.
        /// </summary>
        private void panelResult_MouseUp(object sender, MouseEventArgs e) {
            m_regionDrag = false;
            m_highlightPoint = -1;
            m_highlightRegion = null;
            panelResult.Invalidate();
        }

        private void panelResult_MouseMove(object sender, MouseEventArgs e) {
            PointF mouseLoc = new PointF(e.X, e.Y);

            // While dragging, the dragged end jumps to the measurement point nearest the cursor in
            // screen pixels, and the whole fit is recomputed on every move, which also repaints.
            if (m_regionDrag) {
                float leastDistanceSquared = float.MaxValue;
                float distanceS;
                int idxLeast = -1;
                for( int i=0;i<m_radList.Count;i++) {
                    LaserScanMeasurementData point = m_radList[i];
                    // screenCoord holds what the last paint drew, so the comparison is against the
                    // points as the user sees them.
                    distanceS = DistanceSquare(ref mouseLoc, ref point.screenCoord);
                    if( distanceS < leastDistanceSquared) {
                        leastDistanceSquared = distanceS;
                        idxLeast = i;
                    }
                }
                if (idxLeast >= 0) {
                    m_highlightRegion.idxFromTo[m_highlightRegion.dragFromTo] = idxLeast;
                    CalculateResult();
                }
                
            }
            else { 
                // Without a drag, look for a region end within 5 pixels: a region's start end,
                // then its other end, then the next region; the first hit wins.
                int oldHighLightPoint = m_highlightPoint;
                m_highlightPoint = -1;
                foreach (MeasurementRegion r in  m_measurementRegions) {
                    if (HighLightPoint(ref mouseLoc, r, 0)) break;
                    if (HighLightPoint(ref mouseLoc, r, 1)) break;
                }
                // Repaint only when the highlighted point changed, not on every mouse move.
                if (m_highlightPoint != oldHighLightPoint) panelResult.Invalidate();
            }
        }

        /// <summary>
        /// Tests one end (fromTo 0 or 1) of a region; on a hit it records the point, the end and
        /// the region for a following MouseDown.
        /// </summary>
        private bool HighLightPoint(ref PointF mouseLoc, MeasurementRegion region, int fromTo) {
            int idx = region.idxFromTo[fromTo];
            // A region end can lie past the list, for example after a smaller scan was loaded;
            // such ends are never highlighted.
            if (idx >= m_radList.Count) return false;
            if (PointsNear(ref mouseLoc, ref m_radList[idx].screenCoord)) {
                m_highlightPoint = idx;
                region.dragFromTo = fromTo;
                m_highlightRegion = region;
                return true;
            }
            return false;
        }

        private bool PointsNear(ref PointF p1, ref PointF p2) {
            // Squared threshold: 25 means a radius of 5 pixels, compared without a square root.
            float minDistance = 25f;
            return DistanceSquare(ref p1, ref p2) < minDistance;
        }

        private float DistanceSquare(ref PointF p1, ref PointF p2) {
            float distX = p1.X - p2.X;
            float distY = p1.Y - p2.Y;
            return distX * distX + distY * distY;
        }


        private void panelResult_Paint(object sender, PaintEventArgs e) {
            DrawResultOn(e.Graphics, (sender as Panel).ClientRectangle);

        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
		{
            if (m_isDisposed) return;
            m_isDisposed = true;
            if ( disposing )
			{
                m_PenGreen.Dispose();
                m_PenBlue.Dispose();
                m_PenMagenta.Dispose();
                m_PenLightGray.Dispose();
                m_PenGray.Dispose();
                m_Font.Dispose();
                m_BigFont.Dispose();
			    // Detach the handlers that InitEventHandlers attached.
			    panelResult.Paint -= panelResult_Paint;
			    panelResult.MouseDown -= panelResult_MouseDown;
			    panelResult.MouseUp -= panelResult_MouseUp;
			    panelResult.MouseMove -= panelResult_MouseMove;
                if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		
		private System.ComponentModel.IContainer components;
		
		private System.Windows.Forms.Label lblMinDiameter;
		private System.Windows.Forms.Label lblMaxDiameter;
		private System.Windows.Forms.Label lblAreaLossPercent;
		private System.Windows.Forms.Label lblMeasurementCount;
		private System.Windows.Forms.Button btnClose;
		private System.Windows.Forms.CheckBox chkDrawMinMaxAv;
		private System.Windows.Forms.Button btnSaveScan;
		private System.Windows.Forms.Button btnLoadScan;
		private System.Windows.Forms.SaveFileDialog saveFileDialog1;
		private System.Windows.Forms.OpenFileDialog openFileDialog1;
		private System.Windows.Forms.CheckBox chkDrawLines;
		private System.Windows.Forms.GroupBox grpService;
		private System.Windows.Forms.Label lblCalculatedDiameter;
		private System.Windows.Forms.Label lblManualDiameter;
		private System.Windows.Forms.Button btnPerfectCircle;
		private System.Windows.Forms.TextBox txtLogging;
		private System.Windows.Forms.CheckBox chkDrawAllFoundCircles;
		private System.Windows.Forms.CheckBox chkDrawCaclulatedCircle;
		private System.Windows.Forms.Label lblCalculatedDiameters;
		private System.Windows.Forms.Button btnRecalc;
		private System.Windows.Forms.Label lblOvalityPercent;
		private System.Windows.Forms.Button btnSaveScanPic;
		private System.Windows.Forms.Button btnRightBorder;
		private DoubleBufferedPanel panelResult;
		/// <summary>
		/// Order matters: project data first for the default file names, then the regions, which
		/// also compute the world coordinates, then the result that uses both.
		/// </summary>
		void dlgScanResult_Load(object sender, EventArgs e)
		{
			// Anzeigegrössen setzen
			lblManualDiameter.Visible = m_EnableManualCircle;
			lblCalculatedDiameters.Visible = false;
			chkDrawAllFoundCircles.Visible = false;
			chkDrawMinMaxAv.Visible = false;
			btnPerfectCircle.Visible = false;
			btnClose.Image = ImageResources.ButtonIcon32x32("ok.png");
			btnClose.Text = "";
			
			if (!m_ServiceMode)
			{
				grpService.Visible = false;
				// Outside service mode the form is cut at the hidden marker button's left edge,
				// 632 pixels in the designer layout.
				this.Width = this.btnRightBorder.Left;
			}
			this.btnRightBorder.Visible = false;

		    TORLATIX.Core.clsMaW.MoveFormToPosition(this, clsMaW.enmPositions.TopCenter, clsMaW.enmPositions.TopCenter);
		    this.Text = IFaceVXTranslation.Txt("TORLATIX.LaserScan.dlgScanResult", "Caption", "Scan result") + " - " + m_CameraName;
			LoadProjectData();
		    CalculateMeasurementRegions();
		    CalculateResult();
		}
		void btnSaveScan_Click(object sender, EventArgs e)
		{
			this.saveFileDialog1.Filter = "Scan File (*.txt)|*.txt";
			if (this.saveFileDialog1.ShowDialog() != System.Windows.Forms.DialogResult.OK) return;
			// Deleting first starts the configuration empty; otherwise RadiusN keys from a longer
			// earlier scan would remain, and loading reads any nonzero radius up to index 199.
			File.Delete(saveFileDialog1.FileName);
			clsConfiguration Scan = new clsConfiguration(saveFileDialog1.FileName);
			// Layout: section Scan holds CamID, and section Measurement holds RadiusN, AngleN and
			// TimeN for N counting from 0.
			Scan.Set("Scan", "CamID", m_CameraName);
			int idx = 0;
			foreach (LaserScanMeasurementData d in m_radList)
			{
				Scan.Set("Measurement", "Radius" + idx.ToString(), d.rad);
				Scan.Set("Measurement", "Angle" + idx.ToString(), d.angle);
				Scan.Set("Measurement", "Time" + idx.ToString(), d.time);
				idx++;
			}
		}
		void btnLoadScan_Click(object sender, EventArgs e)
		{
			this.openFileDialog1.Filter = "Scan File (*.txt)|*.txt";
			if (this.openFileDialog1.ShowDialog() != System.Windows.Forms.DialogResult.OK) return;
			this.Text = "Scan result - " + Path.GetFileName(openFileDialog1.FileName);
			clsConfiguration Scan = new clsConfiguration(openFileDialog1.FileName);
			int idx = 0;
			m_radList = new List<LaserScanMeasurementData>();
			// Reads indices 0 to 199, so at most 200 points; a missing or zero radius is skipped,
			// so gaps in the numbering are tolerated.
			do {
				double rad = (double)Scan.Get("Measurement", "Radius" + idx.ToString(), 0.0);
				double angle = (double)Scan.Get("Measurement", "Angle" + idx.ToString(), 0.0);
				long timestamp = (int)Scan.Get("Measurement", "Time" + idx.ToString(), 0);
				if (rad != 0) { 
				    LaserScanMeasurementData ld = new LaserScanMeasurementData(rad, timestamp, 0);
                    ld.angle = angle;
				    m_radList.Add(ld);
				}
				idx++;
			} while (idx < 200);
		    // Highlight and drag refer to indices of the previous list, so they are reset before
		    // the regions are rebuilt from the new points.
		    m_highlightPoint = -1;
		    m_regionDrag = false;
		    
			CalculateMeasurementRegions();
		    CalculateResult();
		}
		void btnPerfectCircle_Click(object sender, EventArgs e)
		{
		    CalcPerfectCircle();
		}
		void btnSaveScanPic_Click(object sender, EventArgs e)
		{
			saveFileDialog1.Filter = "PNG (*.png)|*.png";
			// Default name InspectNo_Meter_Distance from LoadProjectData; empty when no project
			// data was found.
			saveFileDialog1.FileName = m_DefPicFileName;
			saveFileDialog1.RestoreDirectory = true;
			if (Directory.Exists(DataPath)) {
				saveFileDialog1.InitialDirectory = DataPath;
			}

			if (saveFileDialog1.ShowDialog() != System.Windows.Forms.DialogResult.OK) return;
			string SectionName = null;
			string Distance = null;
			
			// The protocol row comes first because it fills SectionName and Distance; these stay
			// null, and are then not printed, when there is no project data or DataPath is
			// missing.
			WriteProtocolFile(Path.GetFileName(saveFileDialog1.FileName), ref SectionName, ref Distance);
			// The bitmap is 85 pixels taller than the panel, and DrawResultOn anchors its square
			// plot at the bottom, leaving a top band for the label lines at y 10 to 70; a 450 by
			// 450 panel gives a 450 by 535 image with the plot starting at y 85.
			using (var bmp = new System.Drawing.Bitmap(panelResult.Width, panelResult.Height + 85)) {
				using (var dc = Graphics.FromImage(bmp)) {
					// This draw rewrites every point's screenCoord for the bitmap layout; the next
					// panel paint sets them back.
					DrawResultOn(dc, new Rectangle(0, 0, bmp.Width, bmp.Height));
					dc.DrawString(lblCalculatedDiameter.Text, m_Font, Brushes.Black, 10, 10);
					dc.DrawString(lblMinDiameter.Text, m_Font, Brushes.Black, 10, 25);
					dc.DrawString(lblMaxDiameter.Text, m_Font, Brushes.Black, 10, 40);
					dc.DrawString(lblAreaLossPercent.Text, m_Font, Brushes.Black, 10, 55);
					dc.DrawString(lblOvalityPercent.Text, m_Font, Brushes.Black, 10, 70);
					if (SectionName != null) dc.DrawString(SectionName, m_Font, Brushes.Black, 300, 10);
					if (Distance != null) dc.DrawString(Distance, m_Font, Brushes.Black, 300, 25);
				}
				bmp.Save(saveFileDialog1.FileName, ImageFormat.Png);
			}
			// Nothing in this form enables the button again, so picture and protocol row are saved
			// once per dialog.
			btnSaveScanPic.Enabled = false;
		}

	    /// <summary>
	    /// Both the panel paint and the picture export draw through here; the plot is a square of
	    /// side min(width, height) at the bottom left of the rectangle, with the scan origin at its
	    /// centre.
	    /// </summary>
	    private void DrawResultOn(Graphics g, Rectangle clientRectangle) {
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
            g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;

	        float centerX, centerY;
            RectangleF panelSize;
            float h = Math.Min(clientRectangle.Height, clientRectangle.Width);
            panelSize = new RectangleF(0, clientRectangle.Height - h, h, h);
            centerX = panelSize.Left + panelSize.Width * 0.5f;
            centerY = panelSize.Top + panelSize.Height * 0.5f;

            g.Clear(Color.White);

            // With an empty scan only the message is drawn, so m_radFactor and the screen
            // coordinates keep their previous values.
            if (m_radList.Count == 0) {
                g.DrawString(
                    IFaceVXTranslation.Msg("TORLATIX.LaserScan.dlgScanResult", "NoScanResultLoaded", "\r\n No scan result loaded!"),
                    m_BigFont, m_BrushBlue, 10, 10);
                return;
            }

            // Scale so the farthest point lies 10 pixels inside the square: side 450 and m_maxRad
            // 100 give (225 - 10) / 100 = 2.15 pixels per unit.
            m_radFactor = (panelSize.Width * 0.5f - 10) / (float)m_maxRad;


            double offsetX;

            PointF p2;
            PointF p1 = new PointF();
            PointF circleCenter = new PointF(centerX, centerY);
            using StringFormat xLoc = new StringFormat();
            foreach (LaserScanMeasurementData par in m_radList)
            {
                // Subtracting π/2 puts angle 0 straight up; with screen y pointing down, angle π/2
                // lands right of centre, so angles run clockwise on screen.
                // CalculateMeasurementRegions uses the same rotation for world coordinates, so
                // world to screen is only scale and offset.
                offsetX = Math.Cos(par.angle - (Math.PI/2.0)) * par.rad * m_radFactor;
                double offsetY = Math.Sin(par.angle - (Math.PI / 2.0)) * par.rad * m_radFactor;
                par.screenCoord.X = centerX + (float)offsetX;
                par.screenCoord.Y = centerY + (float)offsetY;
            }

	        // Regions are filled first so axes and lines are drawn on top.
	        DrawMeasurementRegions(g, circleCenter);


            g.DrawLine(m_PenBlack, panelSize.Left, centerY, panelSize.Right, centerY);
            g.DrawLine(m_PenBlack, centerX, panelSize.Top, centerX, panelSize.Bottom);

            for (int idx = 0; idx < m_radList.Count; idx++)
            {
                LaserScanMeasurementData par = m_radList[idx];
                p2 = par.screenCoord;
                if (chkDrawLines.Checked)
                {
                    if (m_ServiceMode)
                    {
                        // Point numbers are placed away from the centre: to the right of points
                        // within 45° of the positive x axis, to the left of those near the
                        // negative one, and below or above the rest, since positive screen angles
                        // point down.
                        double angle = Math.Atan2(par.screenCoord.Y - centerY, par.screenCoord.X - centerX);
                        if (Math.Abs(angle) < Math.PI/4.0)
                        {
                            xLoc.Alignment = StringAlignment.Near;
                            xLoc.LineAlignment = StringAlignment.Center;
                        }
                        else if (Math.Abs(angle) > 3*Math.PI/4.0)
                        {
                            xLoc.Alignment = StringAlignment.Far;
                            xLoc.LineAlignment = StringAlignment.Center;
                        }
                        else
                        {
                            xLoc.Alignment = StringAlignment.Center;
                            xLoc.LineAlignment = angle > 0 ? StringAlignment.Near : StringAlignment.Far;
                        }
                        g.DrawString(idx.ToString(), m_Font, m_BrushBlue, p2, xLoc);
                    }
                    Pen pen = m_PenRed;
                    // The three points the fitted circle runs through get green radial lines.
                    if (chkDrawCaclulatedCircle.Checked && m_calculatedCircle != null && (idx == m_idxP1Circle || idx == m_idxP2Circle || idx == m_idxP3Circle ))
                    {
                        pen = m_PenGreen1;                        
                    }
                    g.DrawLine(pen, circleCenter, p2);
                }
                // Consecutive points are joined; the last is not joined back to the first, so a
                // gap stays visible.
                if (idx > 0) g.DrawLine(m_PenRed, p1, p2);
                p1 = p2;
            }

            // 12 pixel marker at the scan origin.
            DrawCircle(g, m_PenBlue, centerX, centerY, 12);
            if (chkDrawCaclulatedCircle.Checked && m_calculatedCircle != null) DrawCircleMM(g, m_PenGreen, m_calculatedCircle.Radius, m_calculatedCircle.Center, circleCenter);

            // Set only by HighLightPoint, which checks the index against the list.
            if (m_highlightPoint >= 0) {
                PointF highLightloc = m_radList[m_highlightPoint].screenCoord;
                DrawCircle(g, Pens.Black, highLightloc.X, highLightloc.Y, 10);
            }
	    }

	    /// <summary>
	    /// Shades each slice between the origin and two neighbouring points, the last wrapping to
	    /// the first, when both lie in the same region; a slice belongs to the first region
	    /// containing both. The polygon repeats the origin as first and last corner.
	    /// </summary>
	    private void DrawMeasurementRegions(Graphics g, PointF origin) {
	        PointF[] points = new PointF[4];
	        points[0] = origin;
	        points[3] = origin;
	        for (int ip = 0; ip < m_radList.Count; ip++) {
	            int ie = (ip + 1)%m_radList.Count;

                Brush fillBrush;
                Pen regionPen;

	            foreach (MeasurementRegion r in m_measurementRegions) {
	                fillBrush = Brushes.LightGray;
                    regionPen = m_PenLightGray;
	                // The region being dragged is shaded darker.
	                if ( m_regionDrag && r == m_highlightRegion) {
	                    fillBrush = Brushes.Gray;
                        regionPen = m_PenGray;
	                }

	                if (r.IsInRegion(ip) && r.IsInRegion(ie)) {
                        points[1] = m_radList[ip].screenCoord;
                        points[2] = m_radList[ie].screenCoord;
	                    g.FillPolygon(fillBrush, points);
	                    // Only the radial edge to the second point is drawn; the edge to the first
	                    // comes from the previous slice.
	                    g.DrawLine(regionPen, origin, points[2]);
	                    break;
	                }
	            }
	        }
        }

        /// <summary>
        /// Attached to the drawing checkboxes and to btnRecalc, so all of them only repaint from
        /// the existing result.
        /// </summary>
        private void ON_Redraw(object sender, EventArgs e) {
            panelResult.Invalidate();
        }

	    /// <summary>
	    /// center and radius are in world units; both go through m_radFactor from origin, giving a
	    /// 12 pixel centre marker and the circle itself.
	    /// </summary>
	    private void DrawCircleMM(Graphics g, Pen pen, float radius, PointF center, PointF origin) {
            DrawCircle(g, pen, origin.X + center.X * m_radFactor, origin.Y + center.Y * m_radFactor, 12);
            DrawCircle(g, pen, origin.X + center.X * m_radFactor, origin.Y + center.Y * m_radFactor, 2*radius* m_radFactor);
	    }
	    /// <summary>
	    /// Same world-to-screen mapping as DrawCircleMM, for a line.
	    /// </summary>
	    private void DrawLineMM(Graphics g, Pen _pen, PointF p1, PointF p2, PointF origin)
	    {
	        g.DrawLine(_pen, origin.X + p1.X*m_radFactor, origin.Y + p1.Y*m_radFactor, origin.X + p2.X*m_radFactor, origin.Y + p2.Y*m_radFactor);
	    }
	    /// <summary>
	    /// Converts a centre and diameter into the bounding box DrawEllipse expects.
	    /// </summary>
	    private void DrawCircle(Graphics g, Pen pen, float centerX, float centerY, float diameter)
	    {
	        g.DrawEllipse(pen, centerX - diameter * 0.5f, centerY - diameter * 0.5f, diameter, diameter);
	    }

	    /// <summary>
	    /// Builds a test scan: 72 points every 5° on a circle of radius 80 whose centre is shifted
	    /// by (20, 20), each re-expressed as radius and angle around the origin. At 0° the point is
	    /// (100, 20), giving a radius of about 101.98 and an angle of about 0.197 radians.
	    /// </summary>
	    private void CalcPerfectCircle() {
            int angleInc = 5;
	        double Radius = 80;
	        double centerX = 20;
	        double centerY = 20;
            m_radList = new List<LaserScanMeasurementData>();
            double x, y;
	        for (int angle = 0; angle < 360; angle += angleInc) {
	            LaserScanMeasurementData p = new LaserScanMeasurementData(Radius, angle, 2);
                p.angle = angle*(Math.PI/180);
                x = Math.Cos(p.angle)*p.rad;
                y = Math.Sin(p.angle)*p.rad;
                x += centerX;
                y += centerY;
                p.rad=Math.Sqrt(x*x+y*y);
                p.angle = Math.Atan2(y,x);
                // Atan2 returns -π to π; adding 2π keeps the stored angles in 0 to 2π.
                if (p.angle < 0) p.angle += 2*Math.PI;
                m_radList.Add(p);
	        }

        }

	    /// <summary>
	    /// Finds the gap, computes each point's rotated world coordinates and builds the regions
	    /// that CalculateResult fits against.
	    /// </summary>
	    private void CalculateMeasurementRegions() {
	        double angle = FindBiggestGap(out m_gapIdx1, out m_gapIdx2);
	        m_haveLargeGap = false;
	        // A gap counts as large when it exceeds 50° (57.29… converts radians to degrees), lies
	        // between two neighbouring entries rather than across the last-to-first wrap, and has
	        // a point on each side; a gap between indices 4 and 5 in a 20-point list is widened to
	        // 3 and 6.
	        if (angle*57.29577951308232 > 50 && m_gapIdx1 +1 == m_gapIdx2 && m_gapIdx2+1 < m_radList.Count && m_gapIdx1 - 1 >= 0 ) {
	            m_haveLargeGap = true;
	            m_gapIdx1--;// For angle based handling we take the first idx before gap 
	            m_gapIdx2++;// and first after gap into calculation
            }

            int idxNorth = 0;
	        int idxSouth = 0;
	        for( int i=0;i<m_radList.Count;i++) {
                LaserScanMeasurementData point = m_radList[i];
                // Same rotation as the drawing: angle 0 gives (0, -rad) and angle π/2 gives (rad,
                // 0).
                double angleCalc = point.angle - (Math.PI/2.0);
                point.x = Math.Cos(angleCalc)*point.rad;
                point.y = Math.Sin(angleCalc)*point.rad;
                point.worldCoord = new PointF((float)point.x, (float)point.y);
	            // idxNorth ends on the point with the smallest x and idxSouth on the one with the
	            // largest; both start at 0, and because of else-if a point that lowers the minimum
	            // is not also tested as maximum.
	            if (point.x < m_radList[idxNorth].x ) idxNorth = i;
	            else if (point.x > m_radList[idxSouth].x ) idxSouth = i;
	        }
	      
	        m_measurementRegions.Clear();
            MeasurementRegion measurementRegion;
            // Regions run forward through the list. For a scan ordered by rising angle and without
            // a gap, the single region goes from the largest-x point (about 90°) through 180° to
            // the smallest-x point (about 270°), the lower half on screen. With a gap, one region
            // ends and the other starts at the widened gap indices. An empty list gives equal ends
            // of 0.
            if (m_haveLargeGap) {
                measurementRegion = new MeasurementRegion();
                measurementRegion.idxFromTo[0] = idxSouth;
                measurementRegion.idxFromTo[1] = m_gapIdx1;
                m_measurementRegions.Add(measurementRegion);

                measurementRegion = new MeasurementRegion();
                measurementRegion.idxFromTo[0] = m_gapIdx2;
                measurementRegion.idxFromTo[1] = idxNorth;
                m_measurementRegions.Add(measurementRegion);
            }
	        else { 
                measurementRegion = new MeasurementRegion();
                measurementRegion.idxFromTo[0] = idxSouth;
                measurementRegion.idxFromTo[1] = idxNorth;
                m_measurementRegions.Add(measurementRegion);
	            
	        }


        }

	    /// <summary>
	    /// Recomputes everything after a region change: radius range, gap, collected region points,
	    /// the three-point circle and from it area loss, diameters and ovality; then logs to the
	    /// service text box and repaints.
	    /// </summary>
	    private void CalculateResult() {
	        LocalLogging_Clear();
           
            // calculate min, max and av radius
	        CalculateMinMaxAvgRadius();
	        m_calculatedCircle = null;

	        // Overwrites the gap indices with the unwidened values, while m_haveLargeGap keeps
	        // what CalculateMeasurementRegions decided; CalculateArealossAndOvality uses these
	        // with offsets of one, the range CalculateMeasurementRegions checked.
	        double angle = FindBiggestGap(out m_gapIdx1, out m_gapIdx2);

	        LocalLogging_Append(string.Format("Large gap found: {0} angle:{1:N2} - {2} to {3}",
	            m_haveLargeGap, angle * 57.29577951308232, m_gapIdx1, m_gapIdx2)); 

	        // from gap calculate measuremnt region
            List<int> idxToCalcInfo = new List<int>();
	        foreach (MeasurementRegion r in m_measurementRegions) {
	            if (m_radList.Count == 0) break;
	            // Walks forward from the start end to the other end, wrapping past the list end:
	            // 10 points from 8 to 2 give 8, 9, 0, 1, 2. Equal ends walk the whole ring, as in
	            // IsInRegion. Remove before Add keeps each index once.
	            for (int len = 0; len <= m_radList.Count; len++) {
	                int idx = (r.idxFromTo[0] + len) % m_radList.Count;
                    idxToCalcInfo.Remove(idx);
                    idxToCalcInfo.Add(idx);
	                if (len > 0 && idx == r.idxFromTo[1]) {
	                    break;
	                }
	            }
	        }
	        // Fewer than three points leaves m_calculatedCircle null and the result labels
	        // unchanged.
	        if (idxToCalcInfo.Count >= 3) {
                // get 2 points with greates distance
	            int idxP1 = -1;
	            int idxP2 = -1;
	            int idx3 = -1;
	            double distanceMax = 0f; 
                // The two region points farthest apart in world coordinates define a chord; all
                // pairs are compared, so the cost grows with the square of the point count.
                for (int idx1 = 0; idx1 < idxToCalcInfo.Count - 1; idx1++)
                {
                    PointF p1 = m_radList[idxToCalcInfo[idx1]].worldCoord;
                    for (int idx2 = idx1 + 1; idx2 < idxToCalcInfo.Count; idx2++)
                    {
                        PointF p2 = m_radList[idxToCalcInfo[idx2]].worldCoord;
                        double dist = DistanceSquare(ref p1, ref p2);
                        if (dist > distanceMax) {
                            idxP1 = idxToCalcInfo[idx1];
                            idxP2 = idxToCalcInfo[idx2];
                            distanceMax = dist;
                        }
                    }
                }
                PointF P1 = m_radList[idxP1].worldCoord;
                PointF P2 = m_radList[idxP2].worldCoord;
                PointF Mid = new PointF((P1.X + P2.X) * 0.5f, (P1.Y + P2.Y)*0.5f);

	            idxToCalcInfo.Remove(idxP1);
	            idxToCalcInfo.Remove(idxP2);
                // The third point is the one nearest the chord's midpoint, with distanceMax now
                // the running minimum starting at the squared chord length. On an arc shorter than
                // a half circle this is the point near the arc's middle, spreading the three
                // points along it.
                foreach (int idx in idxToCalcInfo) {
                    PointF P3 = m_radList[idx].worldCoord;
                    double dist = DistanceSquare(ref P3, ref Mid);
                    if (dist < distanceMax) {
                        idx3 = idx;
                        distanceMax = dist;
                    }
                }

                if (idxP1 >= 0 && idxP2 >= 0 && idx3 >= 0) {
                    PointF p1 = new PointF((float)m_radList[idxP1].x, (float)m_radList[idxP1].y);
                    PointF p2 = new PointF((float)m_radList[idxP2].x, (float)m_radList[idxP2].y);
                    PointF p3 = new PointF((float)m_radList[idx3].x, (float)m_radList[idx3].y);
                    m_idxP1Circle = idxP1;
                    m_idxP2Circle = idxP2;
                    m_idxP3Circle = idx3;
                    m_calculatedCircle = new Circle(p1, p2, p3);
                    m_calculatedCircle.CalcCircle();
                    // Radius is -1 until CalcCircle runs, and a NaN radius also fails this test,
                    // so such a circle is dropped.
                    if (m_calculatedCircle.Radius > 0) {
                        CalculateArealossAndOvality();
                    }
                    else {
                        m_calculatedCircle = null;
                    }
                   
                }
                else {
                     LocalLogging_Append(string.Format("ERROR no 3 valid points found for circle calculation."));
                }
                 
	        }
            // else no Region found

            LocalLogging_Show();
            panelResult.Invalidate();
	  }

	    /// <summary>
	    /// First stores each point's angle and distance around the fitted centre, which
	    /// FindRadiusAtAngle and the diameter loop use.
	    /// </summary>
	    private void CalculateArealossAndOvality() {
	        double fLen, fDeep;
            LocalLogging_Append(string.Format("Calculated circle diamater: {0:N2}", m_calculatedCircle.Radius*2));
            LocalLogging_Append(string.Format("area: {0:N2}", Math.PI*m_calculatedCircle.Radius*m_calculatedCircle.Radius));
            LocalLogging_Append(string.Format("P1={0} P2={1} P3={2}", m_idxP1Circle, m_idxP2Circle, m_idxP3Circle));
			for (int idx = 0; idx < m_radList.Count; idx++)
            {
                LaserScanMeasurementData d = m_radList[idx];
                fLen = d.x - m_calculatedCircle.Center.X;
                fDeep = d.y - m_calculatedCircle.Center.Y;
                d.oangle = Math.Atan2(fDeep, fLen);
                d.oradius = Math.Sqrt(fLen * fLen + fDeep * fDeep);

            }
            // calc area by triangle

            double areaPipe = 0;
            double angleSum = 0;
            Action<PointF, PointF> addCrossProduct = (p1, p2) => { areaPipe += (p1.X*p2.Y - p1.Y*p2.X);};
            for (int idx = 0; idx < m_radList.Count; idx++) {
                // Across a large gap the polygon runs from the point before the gap to the circle
                // centre and on to the point after it, plus the circle sector between them (angle
                // × r² / 2); setting idx to m_gapIdx2 resumes the loop after the gap, so the two
                // gap ends are not summed.
                if (m_haveLargeGap && idx == m_gapIdx1 - 1) {
                    LaserScanMeasurementData pBefore = m_radList[idx];
                    addCrossProduct(new PointF((float)pBefore.x, (float)pBefore.y), m_calculatedCircle.Center);
                    LaserScanMeasurementData pAfter = m_radList[m_gapIdx2 + 1];
                    addCrossProduct(m_calculatedCircle.Center, new PointF((float)pAfter.x, (float)pAfter.y));
                    angleSum = ForwardAngle(pBefore.oangle, pAfter.oangle)*0.5*m_calculatedCircle.Radius*m_calculatedCircle.Radius;
                    idx = m_gapIdx2;

                }
                else {
                    LaserScanMeasurementData p1 = m_radList[idx];
                    LaserScanMeasurementData p2 = m_radList[(idx+1)%m_radList.Count];
                    addCrossProduct(new PointF((float) p1.x, (float) p1.y), new PointF((float) p2.x, (float) p2.y));
                }
            }
            areaPipe = Math.Abs(areaPipe)*0.5 + angleSum;
            LocalLogging_Append(string.Format("AreaPipe:{0:N2}", areaPipe));

            double calcarea = Math.PI*(m_calculatedCircle.Radius*m_calculatedCircle.Radius);
            // Circle area minus profile area, as percent of the circle area: r = 100 gives
            // 31415.93, so a profile of 30000 gives 4.51 %. A profile larger than the circle gives
            // 0.
            double arealoss = ((calcarea - areaPipe)/calcarea)*100;
            if (arealoss < 0) arealoss = 0;

            // minDia
            double minDia = 100*m_calculatedCircle.Radius;
            double maxDia = 0;
            foreach (LaserScanMeasurementData d in m_radList){
                // Opposite direction, brought back into -π to π: oangle 2.0 gives 5.14, then
                // -1.14.
                double d2 = d.oangle + Math.PI;
                if (d2 > Math.PI) d2 -= Math.PI*2;

                double newRadius = d.oradius + FindRadiusAtAngle(d2, m_calculatedCircle.Radius); 

                if (newRadius < minDia ) minDia = newRadius;
                if (newRadius>maxDia) maxDia = newRadius;
            }

            double avDia = (maxDia + minDia) * 0.5;
            // Deviation of the maximum from the mean of minimum and maximum, in percent: 198 and
            // 202 give a mean of 200 and 1 %.
            double ov = ((maxDia - avDia) / avDia) * 100;

            ShowResults((m_calculatedCircle.Radius * 2).ToString("N2"), m_radList.Count.ToString(), arealoss.ToString("N2"), minDia.ToString("N2"), maxDia.ToString("N2"), ov.ToString("N2"));

	        // Published for the caller and for WriteProtocolFile.
	        CalculatedRadius = m_calculatedCircle.Radius;
	        MinimumDiameter = (float)minDia;
            MaximumDiameter = (float)maxDia;
            AreaLoss = (float)arealoss;
            Ovality = (float)ov;
            
	    }

	    /// <summary>
	    /// Recomputes the radius range from scratch on each result; m_maxRad sets the drawing
	    /// scale.
	    /// </summary>
	    private void CalculateMinMaxAvgRadius() {
	        m_maxRad = 0;
	        m_minRad = 999999;
	        foreach (LaserScanMeasurementData tmeasurmentPoint in m_radList) {
	            if (tmeasurmentPoint.rad > m_maxRad) m_maxRad = tmeasurmentPoint.rad;
	            if (tmeasurmentPoint.rad < m_minRad) m_minRad = tmeasurmentPoint.rad;
	        }
	    }

	    /// <summary>
	    /// Profile radius in a direction around the fitted centre: the circle radius inside the
	    /// gap, otherwise the distance of the point closest in angle.
	    /// </summary>
	    private double FindRadiusAtAngle(double angle, double circleRadius) {
	        // Inside the gap when the angle lies forward of the point before the gap by less than
	        // the forward span from that point to the point after the gap.
	        if (m_haveLargeGap && ForwardAngle(m_radList[m_gapIdx1 - 1].oangle, angle) < ForwardAngle(m_radList[m_gapIdx1 - 1].oangle, m_radList[m_gapIdx2 + 1].oangle)) {
                return circleRadius;
	        }
            double radius = 0;
	        double angleBest = Math.PI; // = 180°
	        double angleDiff;
	        foreach (LaserScanMeasurementData p in m_radList) {
	            // Angular distance wrapped to 0 to π: 3.1 and -3.1 differ by 6.2, taken as 2π -
	            // 6.2 ≈ 0.083. Starting at π means a point exactly opposite is never chosen, and
	            // radius stays 0 if no point is closer.
	            angleDiff = Math.Abs(angle - p.oangle);
	            if (angleDiff > Math.PI) angleDiff = Math.PI * 2 - angleDiff;
	            if (angleDiff < angleBest) {
	                angleBest = angleDiff;
	                radius = p.oradius;
	            }
	        }
	        return radius;
	    }

	    /// <summary>
	    /// Winkel von <paramref name="from"/> vorwärts bis <paramref name="to"/>, über ±180° hinweg: 0 bis 2π
	    /// </summary>
	    private static double ForwardAngle(double from, double to) {
	        // From 350° to 10° gives (10 - 350 + 360) mod 360 = 20°; adding 2π first keeps the
	        // remainder non-negative for inputs within -π to π.
	        return (to - from + Math.PI*2) % (Math.PI*2);
	    }

	    /// <summary>
	    /// A null argument keeps its label's text; the others become the translated caption plus
	    /// the value.
	    /// </summary>
	    private void ShowResults(string calcDiameter = null, string measurementCount = null, string areaLossPercent = null, string minDiameter = null,
	        string maxDiameter = null, string ovalityPercent = null) {
	        if (calcDiameter != null) lblCalculatedDiameter.Text = IFaceVXTranslation.Txt("TORLATIX.LaserScan.dlgScanResult", "lblCalculatedDiameter", "Diameter(calc):") + calcDiameter;
	        if (areaLossPercent != null) lblAreaLossPercent.Text = IFaceVXTranslation.Txt("TORLATIX.LaserScan.dlgScanResult", "lblAreaLossPercent", "Area loss:") + areaLossPercent;
	        if (minDiameter != null) lblMinDiameter.Text = IFaceVXTranslation.Txt("TORLATIX.LaserScan.dlgScanResult", "lblMinDiameter", "Minimum:") + minDiameter;
	        if (maxDiameter != null) lblMaxDiameter.Text = IFaceVXTranslation.Txt("TORLATIX.LaserScan.dlgScanResult", "lblMaxDiameter", "Maximum:") + maxDiameter;
            if (ovalityPercent != null) lblOvalityPercent.Text = IFaceVXTranslation.Txt("TORLATIX.LaserScan.dlgScanResult", "lblOvalityPercent", "Ovality:") + ovalityPercent;	        
            if (measurementCount != null) lblMeasurementCount.Text = IFaceVXTranslation.Txt("TORLATIX.LaserScan.dlgScanResult", "lblMeasurementCount", "Anzahl Messungen:") + measurementCount;	        
	    }
		

		/// <summary>
		/// findet das größte Teilstück ohne Messwerte und gibt dessen Winkel zurück
		/// </summary>
		private double FindBiggestGap(out int idx1, out int idx2)
		{
		    double maxAngle = 0;
		    double angleRange;
		    idx1=idx2=-1;

            Action<int, int, double> logGapAngle = (i1, i2, gapRad) => {
                // Per-step gap logging only in service mode.
                if (m_ServiceMode) LocalLogging_Append(string.Format("Angle i1:{0:D} i2:{1:D} {2:N1}", i1, i2, gapRad*180.0/Math.PI));
            
            };
		    // Consecutive angle steps, assuming the list is ordered by rising angle; a step that
		    // is not positive never becomes the maximum, and the indices stay -1 when no step is
		    // positive and the wrap test does not apply.
		    for (int i = 0; i < m_radList.Count-1; i++) {
                angleRange = m_radList[i+1].angle - m_radList[i].angle;
                if (angleRange > maxAngle) {
                    maxAngle = angleRange;
                    idx1 = i;
                    idx2 = i+1;
                }
                logGapAngle(i, i+1, angleRange);
            }
            // test last -> first
            if ( m_radList.Count > 0 && m_radList[m_radList.Count-1].angle > Math.PI/4.0/*45°*/ ) {
                angleRange = (2*Math.PI)-m_radList[m_radList.Count - 1].angle + m_radList[0].angle;
                if (angleRange > maxAngle) {
                    maxAngle = angleRange;
                    idx1 = m_radList.Count-1;
                    idx2=0;
                }   
                logGapAngle(m_radList.Count - 1, 0, angleRange);
            }
            // In radians.
            return maxAngle;
		}
		
		/// <summary>
		/// Lädt das Infofile und liest die für die Vermessung relevanten Daten
		/// </summary>
		private void LoadProjectData()
		{
			// PAS Infofile holen
			m_cfgTransferdata = new clsConfiguration(DataPath, "", "Main.pas");
			if (m_cfgTransferdata.DocumentExists)
			{
				m_DefPicFileName = m_cfgTransferdata.GetString("Main", "InspectNo", "");
				m_DefPicFileName += "_" + m_cfgTransferdata.GetString("Main", "Meter", "");
				m_ProtocolFileName = m_DefPicFileName + ".txt";
				float distance = m_cfgTransferdata.GetFloat("Main", "Distance", 0.0F);
				// At least three integer digits and up to two decimals: 12.5 gives 012.5 and 3.456
				// gives 003.46, so the picture is named like InspectNo_Meter_012.5 and the
				// protocol InspectNo_Meter.txt.
				m_DefPicFileName += "_" + distance.ToString("000.0#");

			}
			else m_cfgTransferdata = null;
		}
		
		/// <summary>
		/// Schreibt Protokolfile ins Datenverzeichnis
		/// </summary>
		private void WriteProtocolFile(string imageFilename, ref string SectioName, ref string Distance)
		{
			// Without project data or data folder nothing is written, and the ref arguments keep
			// the caller's values.
			if (m_cfgTransferdata == null) return;
			if (!Directory.Exists(DataPath)) return;
			string s;
			float f;
			string strFilename = Path.Combine(DataPath, m_ProtocolFileName);
			// The header block is written only when the file is created; every call then appends
			// one measurement row.
			if (!File.Exists(strFilename))
			{
				using (StreamWriter sw = new StreamWriter(strFilename, true))
				{
					sw.WriteLine("System");
					sw.WriteLine(" Manuelle Durchmesserbestimmung am Lasersensor mittels Kreisausschnitt aus mehreren Laserpunkten");
					sw.WriteLine("");
					sw.WriteLine("");
					sw.WriteLine("");
					s = m_cfgTransferdata.GetString("Main","Text1" , "");
					sw.WriteLine("Kurzbeschreibung*:	" + s);
					s = m_cfgTransferdata.GetString("Main","Text2" , "");
					sw.WriteLine("Arbeitsschritt:	" + s);
					s = m_cfgTransferdata.GetString("Main","Text3" , "");
					sw.WriteLine("Schaden:		" + s);
					s = m_cfgTransferdata.GetString("Main","Text4" , "");
					sw.WriteLine("Schadensart:		" + s);
					s = m_cfgTransferdata.GetString("Main", "InspectNo", "");
					sw.WriteLine("Inspektionsaufnahme: " + s);
					s = m_cfgTransferdata.GetString("Main","Text5" , "");
					sw.WriteLine("Ursache/Ursachenart:	" + s);
					s = m_cfgTransferdata.GetString("Main","Text8" , "");
					sw.WriteLine("Schadenschwere**:	" + s);
					s = m_cfgTransferdata.GetString("Main","Text10" , "");
					sw.WriteLine("Uhrzeit:		" + s);
					s = m_cfgTransferdata.GetString("Main","Text12" , "");
					sw.WriteLine("Bearbeiter:	" + s);
					s = m_cfgTransferdata.GetString("Main","Text13" , "");
					sw.WriteLine("Firma:		" + s + "\t\t");
					sw.WriteLine("Datum:		" + DateTime.Now.Date.ToShortDateString());
					sw.WriteLine("");
					sw.WriteLine("");
					sw.WriteLine("Messung");
					sw.WriteLine("SekNr\t\tLage\t\tDurchmesser (richtig)\tMax.Ø\tMin.Ø\tOvalität*\tMax/Min(Wandstärke **)");
					sw.WriteLine("SekNr\t\tLage(cm)\tDurchmesser (mm)\tMax.Ø\tMin.Ø\tOvalität (%)\tMax/Min(mm)");
					sw.WriteLine("Messung");
				}
			}
			using (StreamWriter sw = new StreamWriter(strFilename, true))
			{
			   
				f = m_cfgTransferdata.GetFloat("Main","Distance" , 0.0F);
				// Row: tab, distance, diameter (twice CalculatedRadius), minimum and maximum to
				// four decimals, ovality to two, then ";-", all taken from the public fields of
				// the last successful fit.
				sw.WriteLine("\t" + string.Format("{0:000.0#}", f) + "\t" + (this.CalculatedRadius * 2).ToString("N4") + "\t" + this.MinimumDiameter.ToString("N4") + "\t" + this.MaximumDiameter.ToString("N4") + "\t" + this.Ovality.ToString("N2") + "\t" + ";-");

				// Returned for the picture caption: distance with two decimals and "m", and
				// InspectNo as section name.
				Distance = f.ToString("N2") + "m";
				SectioName = m_cfgTransferdata.GetString("Main", "InspectNo", "");
			}
 
		}

        #region local logging

        /// <summary>
        /// Lines collected during CalculateResult and shown together in txtLogging at its end.
        /// </summary>
        private void LocalLogging_Clear() {
            m_localLoggingText.Clear();
        }

        private void LocalLogging_Append(string txt) {
            m_localLoggingText.Add(txt);
        }

	    private void LocalLogging_Show() {
	        txtLogging.Text = string.Join("\r\n", m_localLoggingText);
	    }

        #endregion local logging

	    /// <summary>
	    /// Designer layout: the 450 by 450 result panel at the top left, result labels at x 472 and
	    /// the service group below them.
	    /// </summary>
	    private void InitializeComponent(){
			this.lblMinDiameter = new System.Windows.Forms.Label();
			this.lblMaxDiameter = new System.Windows.Forms.Label();
			this.lblAreaLossPercent = new System.Windows.Forms.Label();
			this.lblMeasurementCount = new System.Windows.Forms.Label();
			this.btnClose = new System.Windows.Forms.Button();
			this.chkDrawMinMaxAv = new System.Windows.Forms.CheckBox();
			this.btnSaveScan = new System.Windows.Forms.Button();
			this.btnLoadScan = new System.Windows.Forms.Button();
			this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
			this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
			this.chkDrawLines = new System.Windows.Forms.CheckBox();
			this.grpService = new System.Windows.Forms.GroupBox();
			this.btnRecalc = new System.Windows.Forms.Button();
			this.chkDrawCaclulatedCircle = new System.Windows.Forms.CheckBox();
			this.chkDrawAllFoundCircles = new System.Windows.Forms.CheckBox();
			this.txtLogging = new System.Windows.Forms.TextBox();
			this.btnPerfectCircle = new System.Windows.Forms.Button();
			this.lblManualDiameter = new System.Windows.Forms.Label();
			this.lblCalculatedDiameter = new System.Windows.Forms.Label();
			this.lblCalculatedDiameters = new System.Windows.Forms.Label();
			this.lblOvalityPercent = new System.Windows.Forms.Label();
			this.btnSaveScanPic = new System.Windows.Forms.Button();
			this.btnRightBorder = new System.Windows.Forms.Button();
			this.panelResult = new DoubleBufferedPanel();
			this.grpService.SuspendLayout();
			this.SuspendLayout();
			// 
			// lblMinDiameter
			// 
			this.lblMinDiameter.AutoSize = true;
			this.lblMinDiameter.Location = new System.Drawing.Point(472, 48);
			this.lblMinDiameter.Name = "lblMinDiameter";
			this.lblMinDiameter.Size = new System.Drawing.Size(28, 13);
			this.lblMinDiameter.TabIndex = 17;
			this.lblMinDiameter.Text = "___";
			// 
			// lblMaxDiameter
			// 
			this.lblMaxDiameter.AutoSize = true;
			this.lblMaxDiameter.Location = new System.Drawing.Point(472, 64);
			this.lblMaxDiameter.Name = "lblMaxDiameter";
			this.lblMaxDiameter.Size = new System.Drawing.Size(28, 13);
			this.lblMaxDiameter.TabIndex = 18;
			this.lblMaxDiameter.Text = "___";
			// 
			// lblAreaLossPercent
			// 
			this.lblAreaLossPercent.AutoSize = true;
			this.lblAreaLossPercent.Location = new System.Drawing.Point(472, 80);
			this.lblAreaLossPercent.Name = "lblAreaLossPercent";
			this.lblAreaLossPercent.Size = new System.Drawing.Size(28, 13);
			this.lblAreaLossPercent.TabIndex = 19;
			this.lblAreaLossPercent.Text = "___";
			// 
			// lblMeasurementCount
			// 
			this.lblMeasurementCount.AutoSize = true;
			this.lblMeasurementCount.Location = new System.Drawing.Point(472, 8);
			this.lblMeasurementCount.Name = "lblMeasurementCount";
			this.lblMeasurementCount.Size = new System.Drawing.Size(28, 13);
			this.lblMeasurementCount.TabIndex = 20;
			this.lblMeasurementCount.Text = "___";
			// 
			// btnClose
			// 
			this.btnClose.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnClose.Location = new System.Drawing.Point(200, 488);
			this.btnClose.Name = "btnClose";
			this.btnClose.Size = new System.Drawing.Size(56, 56);
			this.btnClose.TabIndex = 42;
			this.btnClose.Text = "Close";
			this.btnClose.UseVisualStyleBackColor = true;
			// 
			// chkDrawMinMaxAv
			// 
			this.chkDrawMinMaxAv.AutoSize = true;
			this.chkDrawMinMaxAv.Location = new System.Drawing.Point(8, 96);
			this.chkDrawMinMaxAv.Name = "chkDrawMinMaxAv";
			this.chkDrawMinMaxAv.Size = new System.Drawing.Size(120, 17);
			this.chkDrawMinMaxAv.TabIndex = 43;
			this.chkDrawMinMaxAv.Text = "Min/Max/Average";
			this.chkDrawMinMaxAv.UseVisualStyleBackColor = true;
			this.chkDrawMinMaxAv.CheckedChanged += new System.EventHandler(ON_Redraw);
			// 
			// btnSaveScan
			// 
			this.btnSaveScan.Location = new System.Drawing.Point(360, 496);
			this.btnSaveScan.Name = "btnSaveScan";
			this.btnSaveScan.Size = new System.Drawing.Size(96, 23);
			this.btnSaveScan.TabIndex = 44;
			this.btnSaveScan.Text = "Save Scan";
			this.btnSaveScan.UseVisualStyleBackColor = true;
			this.btnSaveScan.Click += new System.EventHandler(btnSaveScan_Click);
			// 
			// btnLoadScan
			// 
			this.btnLoadScan.Location = new System.Drawing.Point(8, 184);
			this.btnLoadScan.Name = "btnLoadScan";
			this.btnLoadScan.Size = new System.Drawing.Size(96, 23);
			this.btnLoadScan.TabIndex = 45;
			this.btnLoadScan.Text = "Load Scan";
			this.btnLoadScan.UseVisualStyleBackColor = true;
			this.btnLoadScan.Click += new System.EventHandler(btnLoadScan_Click);
			// 
			// openFileDialog1
			// 
			this.openFileDialog1.FileName = "openFileDialog1";
			// 
			// chkDrawLines
			// 
			this.chkDrawLines.AutoSize = true;
			this.chkDrawLines.Checked = true;
			this.chkDrawLines.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkDrawLines.Location = new System.Drawing.Point(8, 24);
			this.chkDrawLines.Name = "chkDrawLines";
			this.chkDrawLines.Size = new System.Drawing.Size(75, 17);
			this.chkDrawLines.TabIndex = 46;
			this.chkDrawLines.Text = "Draw lines";
			this.chkDrawLines.UseVisualStyleBackColor = true;
			this.chkDrawLines.CheckedChanged += new System.EventHandler(ON_Redraw);
			// 
			// grpService
			// 
			this.grpService.Controls.Add(this.btnRecalc);
			this.grpService.Controls.Add(this.chkDrawCaclulatedCircle);
			this.grpService.Controls.Add(this.chkDrawAllFoundCircles);
			this.grpService.Controls.Add(this.txtLogging);
			this.grpService.Controls.Add(this.btnPerfectCircle);
			this.grpService.Controls.Add(this.chkDrawMinMaxAv);
			this.grpService.Controls.Add(this.chkDrawLines);
			this.grpService.Controls.Add(this.btnLoadScan);
			this.grpService.Location = new System.Drawing.Point(472, 128);
			this.grpService.Name = "grpService";
			this.grpService.Size = new System.Drawing.Size(392, 328);
			this.grpService.TabIndex = 47;
			this.grpService.TabStop = false;
			this.grpService.Text = "Service";
			// 
			// btnRecalc
			// 
			this.btnRecalc.Location = new System.Drawing.Point(8, 296);
			this.btnRecalc.Name = "btnRecalc";
			this.btnRecalc.Size = new System.Drawing.Size(96, 24);
			this.btnRecalc.TabIndex = 56;
			this.btnRecalc.Text = "Recalc";
			this.btnRecalc.UseVisualStyleBackColor = true;
			this.btnRecalc.Click += new System.EventHandler(ON_Redraw);
			// 
			// chkDrawCaclulatedCircle
			// 
			this.chkDrawCaclulatedCircle.AutoSize = true;
			this.chkDrawCaclulatedCircle.Checked = true;
			this.chkDrawCaclulatedCircle.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkDrawCaclulatedCircle.Location = new System.Drawing.Point(8, 72);
			this.chkDrawCaclulatedCircle.Name = "chkDrawCaclulatedCircle";
			this.chkDrawCaclulatedCircle.Size = new System.Drawing.Size(131, 17);
			this.chkDrawCaclulatedCircle.TabIndex = 53;
			this.chkDrawCaclulatedCircle.Text = "Draw calculated circle";
			this.chkDrawCaclulatedCircle.UseVisualStyleBackColor = true;
			this.chkDrawCaclulatedCircle.CheckedChanged += new System.EventHandler(ON_Redraw);
			// 
			// chkDrawAllFoundCircles
			// 
			this.chkDrawAllFoundCircles.AutoSize = true;
			this.chkDrawAllFoundCircles.Location = new System.Drawing.Point(8, 48);
			this.chkDrawAllFoundCircles.Name = "chkDrawAllFoundCircles";
			this.chkDrawAllFoundCircles.Size = new System.Drawing.Size(114, 17);
			this.chkDrawAllFoundCircles.TabIndex = 52;
			this.chkDrawAllFoundCircles.Text = "Draw all found circle";
			this.chkDrawAllFoundCircles.UseVisualStyleBackColor = true;
			this.chkDrawAllFoundCircles.CheckedChanged += new System.EventHandler(ON_Redraw);
			// 
			// txtLogging
			// 
			this.txtLogging.Location = new System.Drawing.Point(152, 16);
			this.txtLogging.Multiline = true;
			this.txtLogging.Name = "txtLogging";
			this.txtLogging.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.txtLogging.Size = new System.Drawing.Size(232, 312);
			this.txtLogging.TabIndex = 51;
			this.txtLogging.WordWrap = false;
			// 
			// btnPerfectCircle
			// 
			this.btnPerfectCircle.Location = new System.Drawing.Point(8, 216);
			this.btnPerfectCircle.Name = "btnPerfectCircle";
			this.btnPerfectCircle.Size = new System.Drawing.Size(96, 24);
			this.btnPerfectCircle.TabIndex = 50;
			this.btnPerfectCircle.Text = "Perfect Circle";
			this.btnPerfectCircle.UseVisualStyleBackColor = true;
			this.btnPerfectCircle.Click += new System.EventHandler(btnPerfectCircle_Click);
			// 
			// lblManualDiameter
			// 
			this.lblManualDiameter.AutoSize = true;
			this.lblManualDiameter.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblManualDiameter.Location = new System.Drawing.Point(208, 464);
			this.lblManualDiameter.Name = "lblManualDiameter";
			this.lblManualDiameter.Size = new System.Drawing.Size(43, 16);
			this.lblManualDiameter.TabIndex = 49;
			this.lblManualDiameter.Text = "____";
			// 
			// lblCalculatedDiameter
			// 
			this.lblCalculatedDiameter.AutoSize = true;
			this.lblCalculatedDiameter.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblCalculatedDiameter.Location = new System.Drawing.Point(8, 464);
			this.lblCalculatedDiameter.Name = "lblCalculatedDiameter";
			this.lblCalculatedDiameter.Size = new System.Drawing.Size(43, 16);
			this.lblCalculatedDiameter.TabIndex = 48;
			this.lblCalculatedDiameter.Text = "____";
			// 
			// lblCalculatedDiameters
			// 
			this.lblCalculatedDiameters.AutoSize = true;
			this.lblCalculatedDiameters.Location = new System.Drawing.Point(472, 24);
			this.lblCalculatedDiameters.Name = "lblCalculatedDiameters";
			this.lblCalculatedDiameters.Size = new System.Drawing.Size(28, 13);
			this.lblCalculatedDiameters.TabIndex = 50;
			this.lblCalculatedDiameters.Text = "____";
			// 
			// lblOvalityPercent
			// 
			this.lblOvalityPercent.AutoSize = true;
			this.lblOvalityPercent.Location = new System.Drawing.Point(472, 96);
			this.lblOvalityPercent.Name = "lblOvalityPercent";
			this.lblOvalityPercent.Size = new System.Drawing.Size(28, 13);
			this.lblOvalityPercent.TabIndex = 51;
			this.lblOvalityPercent.Text = "____";
			// 
			// btnSaveScanPic
			// 
			this.btnSaveScanPic.Location = new System.Drawing.Point(360, 464);
			this.btnSaveScanPic.Name = "btnSaveScanPic";
			this.btnSaveScanPic.Size = new System.Drawing.Size(96, 23);
			this.btnSaveScanPic.TabIndex = 52;
			this.btnSaveScanPic.Text = "Save Result";
			this.btnSaveScanPic.UseVisualStyleBackColor = true;
			this.btnSaveScanPic.Click += new System.EventHandler(btnSaveScanPic_Click);
			// 
			// btnRightBorder
			// 
			this.btnRightBorder.Location = new System.Drawing.Point(632, 464);
			this.btnRightBorder.Name = "btnRightBorder";
			this.btnRightBorder.Size = new System.Drawing.Size(16, 24);
			this.btnRightBorder.TabIndex = 53;
			this.btnRightBorder.Text = "||||";
			this.btnRightBorder.UseVisualStyleBackColor = true;
			// 
			// panelResult
			// 
			this.panelResult.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panelResult.CausesValidation = false;
			this.panelResult.Location = new System.Drawing.Point(8, 8);
			this.panelResult.Name = "panelResult";
			this.panelResult.Size = new System.Drawing.Size(450, 450);
			this.panelResult.TabIndex = 54;
			// 
			// dlgScanResult
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(873, 544);
			this.Controls.Add(this.panelResult);
			this.Controls.Add(this.btnRightBorder);
			this.Controls.Add(this.btnSaveScanPic);
			this.Controls.Add(this.lblOvalityPercent);
			this.Controls.Add(this.lblCalculatedDiameters);
			this.Controls.Add(this.grpService);
			this.Controls.Add(this.lblCalculatedDiameter);
			this.Controls.Add(this.btnSaveScan);
			this.Controls.Add(this.lblManualDiameter);
			this.Controls.Add(this.btnClose);
			this.Controls.Add(this.lblMeasurementCount);
			this.Controls.Add(this.lblAreaLossPercent);
			this.Controls.Add(this.lblMaxDiameter);
			this.Controls.Add(this.lblMinDiameter);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "dlgScanResult";
			this.ShowInTaskbar = false;
			this.Text = "Scan result";
			this.Load += new System.EventHandler(dlgScanResult_Load);
			this.grpService.ResumeLayout(false);
			this.grpService.PerformLayout();
			this.ResumeLayout(false);
		    this.PerformLayout();
		}

		/// <summary>
		/// Messbereich: die Messpunkte von idxFromTo[0] vorwärts bis idxFromTo[1], über das Listenende hinweg
		/// </summary>
		private class MeasurementRegion {
		    /// <summary>
		    /// idxFromTo[0] is the start and [1] the end, both list indices; dragFromTo (0 or 1)
		    /// marks which end a drag moves.
		    /// </summary>
		    public int[] idxFromTo = new int[2];
		    public int dragFromTo;

		    public bool IsInRegion(int idx) {
		        // From 3 to 7 holds 3 through 7; from 8 to 2 in a 10-point list holds 8, 9, 0, 1,
		        // 2.
		        if (idxFromTo[0] < idxFromTo[1]) return idxFromTo[0] <= idx && idx <= idxFromTo[1];
		        return idx >= idxFromTo[0] || idx <= idxFromTo[1]; // über das Listenende (gleiche Enden: ganzer Ring)
		    }
		}

		private class DoubleBufferedPanel : Panel {
		    /// <summary>
		    /// Double buffering avoids flicker, since the panel repaints on every drag step.
		    /// </summary>
		    public DoubleBufferedPanel() {
		        DoubleBuffered = true;
		    }
		}

		/// <summary>
		/// Circle through three points; Center and Radius are meaningful only after CalcCircle.
		/// </summary>
		private class Circle {
		    private readonly PointF p1;
		    private readonly PointF p2;
		    private readonly PointF p3;
		    private float m_dRadius;
		    private PointF m_Center;

            public Circle(PointF A, PointF B, PointF C) {
                this.p1 = A;
                this.p2 = B;
                this.p3 = C;
                this.m_dRadius = -1;
            }

            public PointF Center {
                get { return m_Center; }

            }

            public float Radius {
                get { return m_dRadius; }
            }


            /// <summary>
            /// Circumcentre relative to p1: with V1 = p2 - p1 and V2 = p3 - p1, fI is the inverse
            /// of twice their cross product and k1, k2 their squared lengths. Example: (0,0),
            /// (2,0), (0,2) give fI = 1/8, k1 = k2 = 4, centre (1, 1) and radius √2.
            /// </summary>
            public void CalcCircle() {
                PointF V1 = new PointF(p2.X - p1.X, (p2.Y - p1.Y));
                PointF V2 = new PointF(p3.X - p1.X, (p3.Y - p1.Y));

                float fI = 1f/(2f*(V1.X*V2.Y - V1.Y*V2.X));

                float k1 = V1.X*V1.X + V1.Y*V1.Y;
                float k2 = V2.X*V2.X + V2.Y*V2.Y;

                m_Center.X = (V2.Y*k1 - V1.Y*k2)*fI;
                m_Center.Y = (V1.X*k2 - V2.X*k1)*fI;

                 m_Center.X += p1.X; 
                 m_Center.Y += p1.Y; 

                 m_dRadius = length(m_Center, p1);
            }
		      
	        private float length(PointF A, PointF B) {
		        float distY = B.Y-A.Y;
		        float distX = B.X-A.X;
		        return ( (float) Math.Sqrt(distY*distY+distX*distX));
	        }
		}
	}
}
