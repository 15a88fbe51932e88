/*
 * Finds the extent of a block reference by exploding it and merging the geometric extents of its
 * curves into caller-held minimum X, minimum Y and maximum Y, descending into nested block
 * references.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;


namespace syteria
{
    /// <summary>
    /// get Blockreference extent
    /// </summary>
    public class getBrBoundary
    {
        /// <summary>
        /// Values are only ever widened, so the caller must seed dminx and dminy with large values
        /// and dmaxy with a small one. Maximum X is not tracked. ptbase accumulates the positions
        /// of the references passed through on the way down.
        /// </summary>
        public static void getBoun(BlockReference br, Point3d ptbase, ref double dminx, ref double dminy, ref double dmaxy)
        {
            DBObjectCollection dbs = new DBObjectCollection();
            br.Explode(dbs);
            foreach (DBObject db in dbs)
            {
                Entity ent = (Entity)db;

                // Leaders and dimensions are skipped, and only curves such as lines, arcs and
                // polylines count, so text and other entity types never change the bounds.
                if (ent is Leader || ent is Dimension )
                {
                    continue;
                }
                else if (ent is BlockReference)
                {
                    BlockReference breNext = ( BlockReference)ent;
                    getBoun(breNext, ptbase.Add(br.Position.GetAsVector()), ref dminx, ref dminy, ref dmaxy);
                }
                else if(ent is Curve)
                {
                    double tempx = ent.GeometricExtents.MinPoint.X;
                    if (dminx > ent.GeometricExtents.MinPoint.X)
                    {
                        dminx = ent.GeometricExtents.MinPoint.X;
                    }
                    if (dminy > ent.GeometricExtents.MinPoint.Y)
                    {
                        dminy = ent.GeometricExtents.MinPoint.Y;
                    }
                    if (dmaxy < ent.GeometricExtents.MaxPoint.Y)
                    {
                        dmaxy = ent.GeometricExtents.MaxPoint.Y;
                    }
                }
            }
            // The exploded copies are in no database, so they are freed here.
            foreach (DBObject db in dbs)
            {
                db.Dispose();
            }
        }
    }
}
