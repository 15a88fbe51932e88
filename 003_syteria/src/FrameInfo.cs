/*
 * Holds a pair of AutoCAD 3D points, Min and Max, with plain read and write access; nothing keeps
 * Min below Max or sets them.
 */
using Autodesk.AutoCAD.Geometry;

namespace syteria
{
    public class FrameInfo
    {
        Point3d mpmin;
        public Point3d Min
        {
            get
            {
                return mpmin;
            }
            set
            {
                mpmin = value;
            }
        }
        Point3d mpmax;
        public Point3d Max
        {
            get
            {
                return mpmax;
            }
            set
            {
                mpmax = value;
            }
        }
    }
}
