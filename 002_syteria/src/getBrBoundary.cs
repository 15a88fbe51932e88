/*
 * Finds the smallest X and the smallest and largest Y reached by the curves inside a block
 * reference by exploding it and descending into nested blocks. The three bounds are shared by
 * reference and only pushed outward, so they can gather results across nesting levels and several
 * calls.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using System.Runtime.CompilerServices;

namespace syteria
{
    public class getBrBoundary
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void getBoun(BlockReference br, Point3d ptbase, ref double dminx, ref double dminy, ref double dmaxy)
        {
            DBObjectCollection dbObjectCollection = new DBObjectCollection();
            br.Explode(dbObjectCollection);
            foreach (DBObject item in dbObjectCollection)
            {
                Entity entity = (Entity)(object)item;
                // Leaders and dimensions are skipped, so their extents never widen the bounds.
                if (entity is Leader || entity is Dimension)
                {
                    continue;
                }

                // Nested block references are not measured directly; the else branch recurses into
                // them with the same bounds.
                if (!(entity is BlockReference blockReference))
                {
                    if (entity is Curve)
                    {
                        _ = entity.GeometricExtents;
                        // Each bound only moves outward: with dminx at 10, a curve starting at X 4
                        // sets it to 4, while one starting at X 12 leaves it. The caller must seed
                        // the bounds beforehand.
                        if (dminx > entity.GeometricExtents.MinPoint.X)
                        {
                            dminx = entity.GeometricExtents.MinPoint.X;
                        }

                        if (dminy > entity.GeometricExtents.MinPoint.Y)
                        {
                            dminy = entity.GeometricExtents.MinPoint.Y;
                        }

                        if (dmaxy < entity.GeometricExtents.MaxPoint.Y)
                        {
                            dmaxy = entity.GeometricExtents.MaxPoint.Y;
                        }
                    }
                }
                else
                {
                    getBoun(blockReference, ptbase.Add(br.Position.GetAsVector()), ref dminx, ref dminy, ref dmaxy);
                }
            }
            // The exploded copies are in no database, so they are freed here.
            foreach (DBObject item in dbObjectCollection)
            {
                item.Dispose();
            }
        }
    }
}
