/*
 * Thresholds a 24-bit frame into a map of white pixels and finds the connected white regions in
 * it. The constructor reads the bitmap once and keeps one flag per pixel, row by row, so pixel (x,
 * y) sits at index y * width + x. FindWhiteRegions then flood-fills that map, counting the pixels
 * and tracking the bounding box of each region, and filters the regions by size and number. Later
 * calls never touch the bitmap again.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Runtime.InteropServices;

namespace TORLATIX.LaserScan
{
    /// <summary>
    /// The white pixels of a thresholded frame and the regions they form.
    /// </summary>
    public class clsBMP
    {
        #region Public Variables

        public int width;
        public int height;

        #endregion //Public Variables

        #region Members

        private bool[] m_white;

        #endregion //Members

        #region Methods

        public clsBMP(Bitmap bmp)
        {
            width = bmp.Width;
            height = bmp.Height;
            // Locking as Format24bppRgb gives 3 bytes per pixel whatever the source format is.
            // Rows are copied one at a time because Stride can be larger than width * 3 (rows are
            // padded).
            BitmapData data = bmp.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
            byte[] row = new byte[width * 3];
            m_white = new bool[width * height];
            for (int y = 0; y < height; y++)
            {
                Marshal.Copy(data.Scan0 + y * data.Stride, row, 0, row.Length);
                // Only the first byte of each pixel is tested; in the 24bpp layout that byte is
                // blue, so for grey frames it equals the brightness. A value of 128 or more counts
                // as white.
                for (int x = 0; x < width; x++)
                    m_white[y * width + x] = row[x * 3] > 127;
            }
            bmp.UnlockBits(data);
        }

        /// <summary>
        /// Finds the connected (8-neighbour) white regions inside <paramref name="searchRegion"/> (empty: the whole frame)
        /// with <paramref name="minSpotSize"/> to <paramref name="maxSpotSize"/> pixels; at most <paramref name="maxRegions"/>, the largest.
        /// </summary>
        /// <param name="sortRects"><c>true</c>: ordered by size, the largest last; else in the order found.</param>
        /// <returns>The bounding rectangles of the regions.</returns>
        public List<Rectangle> FindWhiteRegions(uint minSpotSize, uint maxSpotSize, uint maxRegions, bool sortRects, Rectangle searchRegion)
        {
            // An empty searchRegion means the whole frame. Any region is clipped to the frame, so
            // a rectangle reaching past the edge only searches its inside part.
            Rectangle area = Rectangle.Intersect(searchRegion.IsEmpty ? new Rectangle(0, 0, width, height) : searchRegion, new Rectangle(0, 0, width, height));
            bool[] visited = new bool[width * height];
            Stack<int> todo = new Stack<int>();
            List<KeyValuePair<int, Rectangle>> found = new List<KeyValuePair<int, Rectangle>>();

            for (int y0 = area.Top; y0 < area.Bottom; y0++)
                for (int x0 = area.Left; x0 < area.Right; x0++)
                {
                    if (!m_white[y0 * width + x0] || visited[y0 * width + x0]) continue;
                    int count = 0, left = x0, right = x0, top = y0, bottom = y0;
                    visited[y0 * width + x0] = true;
                    todo.Push(y0 * width + x0);
                    while (todo.Count > 0)
                    {
                        int p = todo.Pop(), x = p % width, y = p / width;
                        count++;
                        left = Math.Min(left, x); right = Math.Max(right, x);
                        top = Math.Min(top, y); bottom = Math.Max(bottom, y);
                        // Neighbours are clamped to the search area, so a region that leaves the
                        // area is split there and counted only inside it.
                        for (int ny = Math.Max(y - 1, area.Top); ny <= Math.Min(y + 1, area.Bottom - 1); ny++)
                            for (int nx = Math.Max(x - 1, area.Left); nx <= Math.Min(x + 1, area.Right - 1); nx++)
                            {
                                int n = ny * width + nx;
                                if (m_white[n] && !visited[n])
                                {
                                    visited[n] = true;
                                    todo.Push(n);
                                }
                            }
                    }
                    if (count >= minSpotSize && count <= maxSpotSize)
                        found.Add(new KeyValuePair<int, Rectangle>(count, Rectangle.FromLTRB(left, top, right + 1, bottom + 1)));
                }

            // Sorted ascending by pixel count, only the last maxRegions stay. For example, counts
            // 5, 30 and 12 with maxRegions 2 keep 12 and 30. With sortRects false the result is
            // 30, 12, the order found. A maxRegions of 0 returns nothing.
            List<KeyValuePair<int, Rectangle>> kept = found.OrderBy(f => f.Key).Skip(Math.Max(0, found.Count - (int)maxRegions)).ToList();
            return (sortRects ? kept : found.Where(kept.Contains)).Select(f => f.Value).ToList();
        }

        #endregion //Methods
    }
}
