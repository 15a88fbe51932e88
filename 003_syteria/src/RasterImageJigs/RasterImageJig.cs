/*
 * Lets the user drag out a square raster image from a fixed base point, using an AutoCAD entity
 * jig. The constructor wraps a new RasterImage bound to the image definition. On each cursor move,
 * Sampler records the picked corner in UCS coordinates and Update builds a square orientation from
 * the base and corner, transformed back to world coordinates. GetEntity hands the sized image back
 * once the drag ends.
 */
using System;
using System.Runtime.CompilerServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using SyteRiaPluginR17.SyteRiaPlugin.Helpers;

namespace RasterImageJigs
{
    internal class RasterImageJig : Autodesk.AutoCAD.EditorInput.EntityJig
    {
        Matrix3d ucs;
        Autodesk.AutoCAD.Geometry.Point3d basePoint;
        /// <summary>
        /// Last sampled corner in UCS coordinates. basePoint is subtracted from it directly, so the
        /// base point is treated as UCS too.
        /// </summary>
        Autodesk.AutoCAD.Geometry.Point3d cornerPoint;

        /// <summary>
        /// Starts a new raster image of the given image definition, to be sized from basePoint.
        /// </summary>
        public RasterImageJig(ObjectId defId, Matrix3d ucs, Autodesk.AutoCAD.Geometry.Point3d basePoint)
            : base(new RasterImage { ImageDefId = defId })
        {
            this.ucs = ucs;
            this.basePoint = basePoint;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override Autodesk.AutoCAD.EditorInput.SamplerStatus Sampler(Autodesk.AutoCAD.EditorInput.JigPrompts prompts)
        {
            var options = new Autodesk.AutoCAD.EditorInput.JigPromptPointOptions();
            options.UserInputControls = Autodesk.AutoCAD.EditorInput.UserInputControls.Accept3dCoordinates | Autodesk.AutoCAD.EditorInput.UserInputControls.NoNegativeResponseAccepted;
            options.Message = Strings.Lng(@"select.resize");//Define second diagonal point
            var result = prompts.AcquirePoint(options);

            if (result.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
            {
                // Prompt points come back in world coordinates, so they are moved into the UCS
                // before being compared and stored.
                var pt = result.Value.TransformBy(ucs.Inverse());
                // An unmoved cursor returns NoChange, which skips a redundant Update.
                if (cornerPoint == pt)
                {
                    return Autodesk.AutoCAD.EditorInput.SamplerStatus.NoChange;
                }
                else
                {
                    cornerPoint = pt;
                    return Autodesk.AutoCAD.EditorInput.SamplerStatus.OK;
                }
            }
            // Any status other than OK ends the drag.
            return Autodesk.AutoCAD.EditorInput.SamplerStatus.Cancel;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override bool Update()
        {
            var image = (RasterImage)Entity;
            var delta = cornerPoint - basePoint;
            // The smaller absolute offset sets the side, which keeps the image square and inside
            // the dragged rectangle.
            var distance = System.Math.Min(System.Math.Abs(delta.X), System.Math.Abs(delta.Y));
            // A corner level with or above the base avoids a zero-size image, and guarantees both
            // offsets are non-zero below.
            if (distance < Autodesk.AutoCAD.Geometry.Tolerance.Global.EqualPoint)
            {
                return false;
            }
            var origin = default(Autodesk.AutoCAD.Geometry.Point3d);
            var xAxis = new Autodesk.AutoCAD.Geometry.Vector3d(distance, 0, 0);
            var yAxis = new Autodesk.AutoCAD.Geometry.Vector3d(0, distance, 0);
            if (delta.X > 0 && delta.Y > 0)
            {
                origin = basePoint;
            }
            else if (delta.X < 0 && delta.Y > 0)
            {
                origin = basePoint + new Vector3d(-distance, 0, 0);
            }
            else if (delta.X > 0 && delta.Y < 0)
            {
                origin = basePoint + new Vector3d(0, -distance, 0);
            }
            else
            {
                // Reached only when both offsets are negative. For example, base (0,0) and corner
                // (-3,-5) give side 3 and origin (-3,-3).
                origin = basePoint - new Vector3d(distance, distance, 0);
            }
            image.Orientation = new Autodesk.AutoCAD.Geometry.CoordinateSystem3d(origin.TransformBy(ucs), xAxis.TransformBy(ucs), yAxis.TransformBy(ucs));

            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Autodesk.AutoCAD.DatabaseServices.Entity GetEntity()
        {
            return Entity;
        }
    }
}
