/*
 * Describes how one kind of block is rendered: a procedural texture, face and border colors, bevel
 * settings, lighting colors and an optional custom shader. Begin prepares the graphics state for
 * drawing cubes of this type. It either configures the supplied BasicEffect or copies that
 * effect's matrices and light directions into the custom shader. End undoes the sampler change
 * made on the BasicEffect path. Begin and End must be called as a pair on the same instance,
 * because the sampler saved by Begin is held in a field. loadCubeTypes builds the lookup from each
 * tile texture kind to its render settings.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using AlriVik.SOLVEDOR.Graphics.TexGen;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using AlriVik.SOLVEDOR.DataContracts;

namespace AlriVik.SOLVEDOR.Graphics
{
    class CubeType
    {
        private static readonly Color defFaceColor = Color.White;
        private static readonly Color defBorderColor = new Color(128, 128, 128);
        /// <summary>
        /// Holds the sampler of slot 0 captured by Begin on the BasicEffect path and restored by
        /// End; every such Begin overwrites it.
        /// </summary>
        private SamplerState savedSampler;

        public IProceduralTexture texture;
        public Color faceColor = defFaceColor;
        public Color borderColor = defBorderColor;

        public float bevelAmount = 0.1f;
        public float bevelRaise;

        /// <summary>
        /// Default light colors are built from floats, so 0.25 becomes a channel value of about 64.
        /// They feed both the BasicEffect lights and the custom shader parameters.
        /// </summary>
        public Color specular = new Color(0.25f, 0.25f, 0.25f);
        public Color diffuse = new Color(0.75f, 0.75f, 0.75f);
        public Color ambient = new Color(0.1f, 0.1f, 0.1f);

        /// <summary>
        /// When null, Begin and End take the BasicEffect path; otherwise this effect is set up and
        /// applied instead.
        /// </summary>
        public Effect shader = null;

        public CubeType()
        {
        }

        public CubeType(IProceduralTexture tex)
        {
            texture = tex;
        }

        public CubeType(IProceduralTexture tex, Color facec, Color borderc)
        {
            texture = tex;
            faceColor = facec;
            borderColor = borderc;
        }

        public CubeType(IProceduralTexture tex, Color facec, Color borderc, Color specc, Color diffusec, Color ambientc)
        {
            texture = tex;
            faceColor = facec;
            borderColor = borderc;
            ambient = ambientc;
            specular = specc;
            diffuse = diffusec;
        }

        public CubeType(IProceduralTexture tex, Color facec, Color borderc, Effect shade)
        {
            texture = tex;
            faceColor = facec;
            borderColor = borderc;
            shader = shade;
        }

        public CubeType(IProceduralTexture tex, Effect shade)
        {
            texture = tex;
            shader = shade;
        }

        public virtual void Begin(GraphicsDevice device, BasicEffect effect, EffectPass pass)
        {
            effect.Texture = texture.GetTexture();
            if (shader == null)
            {
                savedSampler = device.SamplerStates[0];
                // Wrap addressing makes texture coordinates outside 0 to 1 repeat the texture
                // rather than stretch its edge pixels.
                device.SamplerStates[0] = SamplerState.LinearWrap;
                // All three BasicEffect lights get the same diffuse and specular colors; their
                // directions are left as already set on the effect.
                effect.DirectionalLight0.DiffuseColor = diffuse.ToVector3();
                effect.DirectionalLight1.DiffuseColor = diffuse.ToVector3();
                effect.DirectionalLight2.DiffuseColor = diffuse.ToVector3();

                effect.DirectionalLight0.SpecularColor = specular.ToVector3();
                effect.DirectionalLight1.SpecularColor = specular.ToVector3();
                effect.DirectionalLight2.SpecularColor = specular.ToVector3();

                effect.AmbientLightColor = ambient.ToVector3();

                // Applied after the texture and lights are set so that these values reach the
                // device for the following draw calls.
                pass.Apply();
            }
            else
            {
                // Matrices and the first two light directions are read from the BasicEffect, so
                // the caller sets up camera and lights on it for both paths. The shader must
                // declare every parameter named here, and only pass 0 of its current technique is
                // applied.
                shader.Parameters["Projection"].SetValue(effect.Projection);
                shader.Parameters["World"].SetValue(effect.World);
                shader.Parameters["View"].SetValue(effect.View);
                shader.Parameters["DLight0Direction"].SetValue(effect.DirectionalLight0.Direction);
                shader.Parameters["DLight1Direction"].SetValue(effect.DirectionalLight1.Direction);
                shader.Parameters["DLight0Diffuse"].SetValue(this.diffuse.ToVector3());
                shader.Parameters["DLight1Diffuse"].SetValue(this.diffuse.ToVector3());
                shader.Parameters["DLight0Specular"].SetValue(this.specular.ToVector3());
                shader.Parameters["DLight1Specular"].SetValue(this.specular.ToVector3());
                shader.Parameters["LightAmbient"].SetValue(this.ambient.ToVector3());
                shader.Parameters["Texture"].SetValue(texture.GetTexture());
                shader.CurrentTechnique.Passes[0].Apply();
            }
        }

        public virtual void End(GraphicsDevice device, BasicEffect effect, EffectPass pass)
        {
            if (shader == null)
                device.SamplerStates[0] = savedSampler == null ? SamplerState.LinearClamp : savedSampler;

        }

        /// <summary>
        /// Creates the cube type for each tile texture.
        /// The content manager is currently unused.
        /// </summary>
        /// <param name="graphicsDevice"></param>
        /// <param name="content"></param>
        /// <param name="texdim"></param>
        public static Dictionary<TileTexture, CubeType> loadCubeTypes(GraphicsDevice graphicsDevice, ContentManager content, int texdim)
        {
            Dictionary<TileTexture, CubeType> dict = new Dictionary<TileTexture, CubeType>();
            // Metal, Wood, Brick and Concrete are generated at texdim pixels. Lava always uses
            // 256, and the remaining kinds take no size.
            dict[TileTexture.Metal] = new CubeType(Metal.GetInstance(graphicsDevice, texdim));
            dict[TileTexture.Wood] = new CubeType(AlriVik.SOLVEDOR.Graphics.TexGen.Wood.GetInstance(graphicsDevice, texdim));
            dict[TileTexture.Brick] = new CubeType(AlriVik.SOLVEDOR.Graphics.TexGen.Brick.GetInstance(graphicsDevice, texdim));
            // Concrete keeps the white face but gets a darker, slightly blue border in place of
            // the default gray.
            dict[TileTexture.Concrete] = new CubeType(AlriVik.SOLVEDOR.Graphics.TexGen.Concrete.GetInstance(graphicsDevice, texdim), Color.White, new Color(64, 64, 80));
            dict[TileTexture.Lava] = new CubeType(AlriVik.SOLVEDOR.Graphics.TexGen.Lava.GetInstance(graphicsDevice, 256)); 
            dict[TileTexture.Rubber] = new CubeType(AlriVik.SOLVEDOR.Graphics.TexGen.Rubber.GetInstance(graphicsDevice));
            dict[TileTexture.SixSidedTurret] = new CubeType(AlriVik.SOLVEDOR.Graphics.TexGen.SixSidedTurret.GetInstance(graphicsDevice));
            dict[TileTexture.RotatingTurret] = new CubeType(AlriVik.SOLVEDOR.Graphics.TexGen.RotatingTurret.GetInstance(graphicsDevice));
            return dict;
        }

    }
}
