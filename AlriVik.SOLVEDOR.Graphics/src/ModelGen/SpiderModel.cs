/*
 * Builds a spider from two sphere meshes made once and two cylinders per leg made fresh in world
 * space on each call, and draws them through a BasicEffect. GoKaboom turns the current parts into
 * pieces; UpdateBrokenSpiders moves them one step per call, with no time scaling, and
 * DrawBrokenSpiders draws each one faded and spun about its own centre until it has had
 * BROKEN_FRAMES updates. The broken list is the only state carried between calls, and each piece
 * holds its own world-space mesh, so it needs nothing further from the spider.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using AlriVik.SOLVEDOR.Framework;
using AlriVik.SOLVEDOR.GameCore;

namespace AlriVik.SOLVEDOR.Graphics.ModelGen
{
    /// <summary>
    /// Draws spiders: an abdomen and a head, and eight legs of two 4-unit segments each, from the
    /// abdomen base through a knee to the foot. A removed spider breaks into its pieces, which fly
    /// apart, fall and fade.
    /// </summary>
    class SpiderModel
    {
        /// <summary>
        /// Length of the upper leg segment; the knee formula below writes its square as the literal
        /// 16.
        /// </summary>
        private const float SEGMENT = 4;
        private const float LEG_RADIUS = 0.3f;
        /// <summary>
        /// A piece is dropped after this many updates, so its alpha falls from 1 to 1/90 on the
        /// last frame it is drawn.
        /// </summary>
        private const int BROKEN_FRAMES = 90;
        private static readonly Color bodyColor = new Color(40, 30, 30);
        private static readonly Color legColor = new Color(70, 55, 50);

        /// <summary>
        /// A piece of a broken spider: its mesh in world space at the moment it broke, and how it
        /// has moved since.
        /// </summary>
        private sealed class Piece
        {
            public GraphicsUtil.ModelColorNormal model;
            /// <summary>
            /// Centroid of the piece's vertices at break time, used as the pivot for its spin.
            /// </summary>
            public Vector3 origin;
            /// <summary>
            /// Displacement built up so far; velocity is added to it once per update.
            /// </summary>
            public Vector3 offset;
            public Vector3 velocity;
            public Vector3 gravity;
            public Vector3 axis;
            public float angle;
            public float spin;
            public int frames;
        }

        private readonly GraphicsDevice device;
        private readonly GraphicsUtil.ModelColorNormal abdomen;
        private readonly GraphicsUtil.ModelColorNormal head;
        private readonly List<Piece> broken = new List<Piece>();
        /// <summary>
        /// Fixed seed, so every run produces the same sequence of throws.
        /// </summary>
        private readonly Random random = new Random(1);

        public SpiderModel(GraphicsDevice graphicsDevice)
        {
            device = graphicsDevice;
            // Unit meshes built once here; Parts only moves copies of them into world space.
            abdomen = GraphicsUtil.SphereColored(2, bodyColor);
            head = GraphicsUtil.SphereColored(1.2f, bodyColor);
        }

        /// <summary>
        /// The body parts and leg segments of the spider as it stands now, in world space.
        /// </summary>
        private IEnumerable<GraphicsUtil.ModelColorNormal> Parts(ISpider spider)
        {
            Vector3 up = Vector3.Transform(Vector3.Up, spider.Rotation);
            Vector3 right = Vector3.Transform(Vector3.Right, spider.Rotation);
            Vector3 forward = Vector3.Transform(Vector3.Forward, spider.Rotation);
            // The same abdomen base the renderer's spider-joint overlay uses.
            Vector3 abdomenBase = Vector3.Transform(new Vector3(0, 4.125f, 0) - new Vector3(0, 1.775f, 0), spider.Rotation) + spider.Position;

            // The radius 2 sphere is squashed to 2 by 1.6 by 2.6 and set 1.5 behind the base.
            yield return Transformed(abdomen, Matrix.CreateScale(1, 0.8f, 1.3f) * spider.Rotation * Matrix.CreateTranslation(abdomenBase - forward * 1.5f));
            yield return Transformed(head, spider.Rotation * Matrix.CreateTranslation(abdomenBase + forward * 1.6f));

            foreach (SpiderLeg leg in spider.Legs)
            {
                Vector3 foot = leg.footPosition + leg.footHeight * up;
                // Knee angle from the law of cosines with two segments of 4, as the overlay has it.
                float reach = Vector3.Distance(abdomenBase, leg.footPosition - leg.footHeight * up);
                // With both sides 4, (a² + c² - b²) / 2ac reduces to reach / 8; a reach of 4 gives
                // acos(0.5), 60 degrees, and the clamp keeps Acos defined once reach passes 8,
                // where the knee is 0.
                float knee = (float)Math.Acos(MathHelper.Clamp((16 + reach * reach - 16) / (8 * reach), -1, 1));
                float lift = -(GameMath.AngleBetween(up, leg.footPosition - abdomenBase) - knee - HelperConstants.PI / 2) - HelperConstants.PI / 4;
                Matrix yaw = Matrix.CreateFromAxisAngle(Vector3.Up, GameMath.AngleBetweenComplete(right, leg.footPosition - spider.Position, forward));
                // The point SEGMENT out along X, tilted by lift about Forward and turned by yaw,
                // before the spider's rotation and base are applied.
                Vector3 joint = Vector3.Transform(new Vector3(SEGMENT, 0, 0), Matrix.CreateFromAxisAngle(Vector3.Forward, lift) * yaw * spider.Rotation * Matrix.CreateTranslation(abdomenBase));

                yield return GraphicsUtil.CylinderColored(LEG_RADIUS, abdomenBase, joint, legColor, legColor);
                // The lower segment is 0.7 as thick and runs from the joint to the raised foot
                // point.
                yield return GraphicsUtil.CylinderColored(LEG_RADIUS * 0.7f, joint, foot, legColor, legColor);
            }
        }

        private static GraphicsUtil.ModelColorNormal Transformed(GraphicsUtil.ModelColorNormal model, Matrix transform)
        {
            var verts = new VertexPositionColorNormal[model.verts.Length];
            for (int i = 0; i < verts.Length; i++)
            {
                // Copies colour along with the rest; normals skip translation in TransformNormal
                // and are renormalised because the abdomen scale changes their length.
                verts[i] = model.verts[i];
                verts[i].Position = Vector3.Transform(model.verts[i].Position, transform);
                verts[i].Normal = Vector3.Normalize(Vector3.TransformNormal(model.verts[i].Normal, transform));
            }
            // The new model shares the source's index array rather than copying it.
            return new GraphicsUtil.ModelColorNormal(verts, model.inds);
        }

        private void DrawModel(GraphicsUtil.ModelColorNormal model)
        {
            device.DrawUserIndexedPrimitives(PrimitiveType.TriangleList, model.verts, 0, model.verts.Length, model.inds, 0, model.inds.Length / 3);
        }

        public void Draw(BasicEffect effect, EffectPass pass, ISpider spider, GameTime gameTime)
        {
            effect.LightingEnabled = true;
            effect.VertexColorEnabled = true;
            effect.TextureEnabled = false;
            // Pass 0 of the current technique is applied once, and all parts are drawn under it.
            effect.CurrentTechnique.Passes[0].Apply();

            // Parts builds every mesh anew, so each Draw call rebuilds all the geometry.
            foreach (var part in Parts(spider))
                DrawModel(part);
        }

        /// <summary>
        /// Breaks the spider into its pieces, each thrown out from the body.
        /// </summary>
        public void GoKaboom(ISpider spider)
        {
            Vector3 down = Vector3.Transform(Vector3.Down, spider.Rotation);
            foreach (var part in Parts(spider))
            {
                // Average of all vertex positions, seam duplicates included.
                Vector3 center = Vector3.Zero;
                foreach (var v in part.verts)
                    center += v.Position;
                center /= part.verts.Length;

                broken.Add(new Piece
                {
                    model = part,
                    origin = center,
                    velocity = (center - spider.Position) * 0.05f + random.NextUnitVector3() * 0.3f - down * 0.4f,
                    gravity = down * 0.02f,
                    axis = random.NextUnitVector3(),
                    spin = (float)random.NextDouble() * 0.2f
                });
            }
        }

        /// <summary>
        /// Moves every piece one frame on; pieces that have faded out are dropped.
        /// </summary>
        public void UpdateBrokenSpiders()
        {
            foreach (var piece in broken)
            {
                // Gravity goes into velocity before velocity moves the piece, so the first step
                // already falls slightly.
                piece.velocity += piece.gravity;
                piece.offset += piece.velocity;
                piece.angle += piece.spin;
                piece.frames++;
            }
            // Removal happens after stepping, so a piece is drawn at most with frames 89.
            broken.RemoveAll(p => p.frames >= BROKEN_FRAMES);
        }

        public void DrawBrokenSpiders(BasicEffect effect, EffectPass pass)
        {
            if (broken.Count == 0)
                return;

            // Saved so the effect can be restored after the per-piece worlds; the early return
            // above leaves it untouched.
            Matrix world = effect.World;
            effect.LightingEnabled = true;
            effect.VertexColorEnabled = true;
            effect.TextureEnabled = false;
            foreach (var piece in broken)
            {
                effect.Alpha = 1 - (float)piece.frames / BROKEN_FRAMES;
                // Moves the centroid to the origin, spins about axis, then puts it back plus
                // offset, all inside the saved world; frames 45 gives alpha 0.5.
                effect.World = Matrix.CreateTranslation(-piece.origin) * Matrix.CreateFromAxisAngle(piece.axis, piece.angle)
                    * Matrix.CreateTranslation(piece.origin + piece.offset) * world;
                // Applied after each change so the new alpha and world reach the device before the
                // draw.
                effect.CurrentTechnique.Passes[0].Apply();
                DrawModel(piece.model);
            }
            effect.Alpha = 1;
            effect.World = world;
            // Reapplies the restored values so later draws are neither faded nor offset.
            effect.CurrentTechnique.Passes[0].Apply();
        }
    }
}
