/*
 * Extension method that converts a point from world coordinates to the active document's current
 * user coordinate system.
 */
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using System.Runtime.CompilerServices;

namespace syteria
{
    /// <summary>
    /// 坐标转换
    /// </summary>
    public static class uTl
    {
        /// <summary>
        /// 世界坐标系转用户坐标系
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Point3d Wcs2Ucs(this Point3d point)
        {
            Editor editor = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            // The UCS matrix maps user coordinates to world, so its inverse gives the
            // world-to-user transform.
            return point.TransformBy(editor.CurrentUserCoordinateSystem.Inverse());
        }
    }
}
