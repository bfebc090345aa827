/*
 * Holds one laser-scan measurement as public fields. It carries a radius, a time stamp and a spot
 * count, and can also carry two midpoint pairs and the picture size. Neither constructor sets
 * angle, x, y, oradius, oangle, screenCoord or worldCoord, so those keep their default zero values
 * until other code writes them.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Drawing;

namespace TORLATIX.LaserScan {
    public class LaserScanMeasurementData {
        public double rad;
        public long   time;
        public double angle;
        public int    spots;
        public float  mid0X;
        public float  mid1X;
        public float  mid0Y;
        public float  mid1Y;
        public int    picWidth;
        public int    picHeight;
        public double x;
        public double y;
        public double oradius;
        public double oangle;
        public PointF screenCoord;
        public PointF worldCoord;

        /// <summary>
        /// Short form: the midpoints and picture size stay zero.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public LaserScanMeasurementData(double _rad, long _time, int _spots) {
            rad   = _rad;
            time  = _time;
            spots = _spots;
        }

        /// <summary>
        /// Full form, for when spot midpoints and the size of the source picture are known.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public LaserScanMeasurementData(double _rad, long _time, int _spots, float _mid0X, float _mid1X, float _mid0Y, float _mid1Y, int _picWidth, int _picHeight) {
            rad   = _rad;
            time  = _time;
            spots = _spots;
            mid0X = _mid0X;
            mid1X = _mid1X;
            mid0Y = _mid0Y;
            mid1Y = _mid1Y;
            picWidth = _picWidth;
            picHeight = _picHeight;
        }
    }
}
