/*
 * Tracks the editor's 3D cursor and keeps two engine markers in step with it: a box around the
 * cursor's extent and an arrow showing its orientation. Setting Position rounds the value,
 * rebuilds the box, moves the arrow's start and then reapplies Orientation so the arrow's end
 * follows. When a painting face is chosen, the padded box is flattened into a thin slab on one
 * side, picked relative to the camera's Forward and Down vectors.
 */
using AlriVik.SOLVEDOR.Framework;
using Microsoft.Xna.Framework;
using AlriVik.SOLVEDOR.Graphics;

namespace AlriVik.SOLVEDOR.MapEditor {
    public class LevelEditorCursor {
        public enum PaintingFaces {
            NONE,
            FRONT,
            BACK,
            TOP,
            BOTTOM,
            LEFT,
            RIGHT
        };

        private GraphicsEngine.MarkedBox marker;
        private GraphicsEngine.MarkedArrow arrow;

        private Vector3 position;

        /// <summary>
        /// Padding on every side, so a cursor of size 1 gives a marker box 1 + 2/64 wide, slightly
        /// larger than the cursor's extent.
        /// </summary>
        static public Vector3 markBorder = new Vector3(1f/64, 1f/64, 1f/64);

        private Vector3 size;

        private Quaternion orientation;

        private readonly LevelEditorCamera camera;

        private PaintingFaces paintingFace;

        // This is the painting face of the marker. It is useful for placing entities on walls, ramps, or other structures.
        public PaintingFaces PaintingFace {
            get { return paintingFace; }
            set {
                paintingFace = value;
                UpdateMarkerBounds();
            }
        }

        // Flattens the box between p1 (its maximum) and p2 into a thin slab around its face on the axis side
        private void NarrowOnAxis(ref Vector3 p1, ref Vector3 p2, Vector3 axis) {
            // Worked example with axis (0,1,0), p1 (1,2,1) and p2 (-1,0,-1): the componentwise
            // product gives projection (0,2,0), and p2 moves up to (-1,2,-1). The normalized step
            // (0,1,0) then yields p1 (1,3,1) and p2 (-1,1,-1), a slab reaching one unit either
            // side of the face at y = 2.
            IntVector3 sign = new IntVector3(axis);

            // We want p1 to be further out the the purported axis
            if (sign.X < 0 || sign.Y < 0 || sign.Z < 0) {
                NarrowOnAxis(ref p2, ref p1, -axis);
                return;
            }

            // Projection of p1 - p2 onto the axis
            // (also used as a normal)
            Vector3 projection = (p1 - p2) * axis;

            p2 = p2 + projection;
            projection.Normalize();
            p1 = p1 + projection;
            p2 = p2 - projection;
        }

        /// <summary>
        /// The padded box is rebuilt from position and size on every call, so narrowing never
        /// builds up across calls; NONE matches no case and leaves the whole box.
        /// </summary>
        public void UpdateMarkerBounds() {
            marker.bbox.Min = position - size * 0.5f - markBorder;
            marker.bbox.Max = position + size * 0.5f + markBorder;

            switch (paintingFace) {
                case PaintingFaces.FRONT:
                    NarrowOnAxis(ref marker.bbox.Max, ref marker.bbox.Min, -camera.Forward);
                    break;
                case PaintingFaces.BACK:
                    NarrowOnAxis(ref marker.bbox.Max, ref marker.bbox.Min, camera.Forward);
                    break;
                case PaintingFaces.TOP:
                    NarrowOnAxis(ref marker.bbox.Max, ref marker.bbox.Min, -camera.Down);
                    break;
                case PaintingFaces.BOTTOM:
                    NarrowOnAxis(ref marker.bbox.Max, ref marker.bbox.Min, camera.Down);
                    break;
                case PaintingFaces.LEFT:
                    NarrowOnAxis(ref marker.bbox.Max, ref marker.bbox.Min, Vector3.Cross(camera.Down, camera.Forward));
                    break;
                case PaintingFaces.RIGHT:
                    NarrowOnAxis(ref marker.bbox.Max, ref marker.bbox.Min, Vector3.Cross(camera.Forward, camera.Down));
                    break;
            }
        }

        public GraphicsEngine.MarkedBox Marker { get { return marker; } }
        public GraphicsEngine.MarkedArrow Arrow { get { return arrow; } }


        public Vector3 Position {
            get { return position; }
            set {
                position = GameMath.Round(value);
                UpdateMarkerBounds();
                arrow.start = position;
                // Reassigning the current orientation recomputes the arrow's end from the start
                // set just above, so the arrow follows the cursor without turning.
                Orientation = orientation;
            }
        }

        public Vector3 Size {
            get { return size; }
            set {
                size = value;
                // The full box is rebuilt, then narrowed again to the painting face.
                marker.bbox.Min = position - size * 0.5f - markBorder;
                marker.bbox.Max = position + size * 0.5f + markBorder;
                UpdateMarkerBounds();
            }
        }

        // Constructor
        public LevelEditorCursor(GraphicsEngine ge, Vector3 pos, Vector3 sz, Quaternion orient, LevelEditorCamera cam) {
            camera = cam;

            marker = new GraphicsEngine.MarkedBox(Color.White, Color.Yellow);
            arrow = new GraphicsEngine.MarkedArrow(Vector3.Zero, Vector3.Zero, 2f, new Color(200, 200, 255), new Color(50, 200, 50));

            size = sz;
            orientation = orient;

            // Size and orientation are stored first because the setter reads them; it rounds pos
            // and fills in the box and both arrow endpoints, which start at zero.
            Position = pos;
            
            ge.AddBoxMarker(marker);
            ge.AddArrowMarker(arrow);
        }

        public Quaternion Orientation {
            get { return orientation; }
            set {
                orientation = value;
                // The end lies 12 units from the start, along Up rotated by the orientation.
                arrow.end = arrow.start + 12 * Vector3.Transform(Vector3.Up, orientation);
            }
        }
    }
}
