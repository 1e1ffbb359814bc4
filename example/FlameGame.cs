/*
 * Runs a MonoGame window showing a swaying flame with smoke above it, both drawn from one 8x8
 * white texture that each system tints. LoadContent builds the two particle systems and registers
 * them with the manager under the keys "Flame" and "Smoke". Update then looks each one up by key,
 * emits a flame burst every frame and a smoke burst whenever smokeTimer runs out, and lets the
 * manager advance the particles and run the flame's effect. Draw clears to black and hands all
 * drawing to the manager.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using CALVOBEX.Monogame.ParticleSystem;

namespace CALVOBEX.Monogame.ParticleSystem.Example
{
    /// <summary>
    /// A flame swayed by an fxFlame, with smoke rising above it. Escape exits.
    /// </summary>
    public class FlameGame : Game
    {
        #region Fields

        private GraphicsDeviceManager graphics;
        private SpriteBatch spriteBatch;
        private ParticleSystemManager manager = new ParticleSystemManager();

        /// <summary>
        /// Seconds until the next smoke burst.
        /// </summary>
        private float smokeTimer;

        #endregion

        public FlameGame()
        {
            this.graphics = new GraphicsDeviceManager(this);
        }

        #region Methods

        protected override void LoadContent()
        {
            this.spriteBatch = new SpriteBatch(GraphicsDevice);

            // A plain white placeholder; the systems tint it.
            Texture2D texture = new Texture2D(GraphicsDevice, 8, 8);
            // 64 entries give one colour for each pixel of the 8x8 texture.
            Color[] white = new Color[64];
            Array.Fill(white, Color.White);
            texture.SetData(white);

            // Read against TestGraphics.Make, this asks for 4 to 10 particles per burst, living
            // 0.6 to 1.2 seconds at speeds of 40 to 150, aimed at -PiOver2, which points up the
            // screen because y grows downward.
            ParticleSystem flame = new ParticleSystem(60, texture, 4, 10, 0.6f, 1.2f, 40f, 150f,
                0f, 0f, -2f, 2f, 0.6f, 1.4f, false,
                new[] { Color.OrangeRed, Color.Orange, Color.Yellow }, -MathHelper.PiOver2, 1f, 0f);
            // As DrawTests shows for a width of 40, start points spread over this many pixels
            // around the emit point.
            flame.SparkleBaseWidth = 24f;
            ParticleSystemHost flameHost = new ParticleSystemHost("Flame", flame);
            // The host runs this effect on each manager Update, swaying the flame's SparkleAngle
            // around its direction.
            flameHost.Effects.Add(new fxFlame { Key = "Sway" });
            this.manager.Add(flameHost);

            ParticleSystem smoke = new ParticleSystem(40, texture, 2, 4, 2f, 3f, 10f, 30f,
                5f, 15f, -1f, 1f, 2f, 4f, true, Color.DimGray, -MathHelper.PiOver2, 0.6f, 0f);
            smoke.SparkleBaseWidth = 30f;
            this.manager.Add(new ParticleSystemHost("Smoke", smoke));
        }

        protected override void Update(GameTime gameTime)
        {
            if (Keyboard.GetState().IsKeyDown(Keys.Escape))
            {
                Exit();
            }

            // For an 800x480 viewport the fire sits at (400, 360), and smoke starts 120 pixels
            // higher, at (400, 240).
            Vector2 fire = new Vector2(GraphicsDevice.Viewport.Width / 2f, GraphicsDevice.Viewport.Height * 0.75f);
            // Each burst through AddParticles also re-enables a system that the manager switched
            // off for being empty.
            this.manager["Flame"].ParticleSystem.AddParticles(fire);

            // smokeTimer starts at 0, so smoke appears on the first frame. It is reset to 0.1
            // rather than increased by 0.1, so any overshoot is dropped, and bursts come about
            // every sixth or seventh frame at 60 fps.
            this.smokeTimer -= (float)gameTime.ElapsedGameTime.TotalSeconds;
            if (this.smokeTimer <= 0f)
            {
                this.smokeTimer = 0.1f;
                this.manager["Smoke"].ParticleSystem.AddParticles(fire - new Vector2(0f, 120f));
            }

            this.manager.Update(gameTime);
            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.Black);
            this.manager.Draw(gameTime, Matrix.Identity, this.spriteBatch);
            base.Draw(gameTime);
        }

        #endregion

        public static void Main()
        {
            // Disposing the game after Run returns releases its graphics resources.
            using (FlameGame game = new FlameGame())
            {
                game.Run();
            }
        }
    }
}
