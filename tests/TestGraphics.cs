using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CALVOBEX.Monogame.ParticleSystem;
using Xunit;

// GL calls must stay on the thread that made the device, so the tests run one at a time on
// one thread.
[assembly: CollectionBehavior(DisableTestParallelization = true, MaxParallelThreads = 1)]

namespace CALVOBEX.Monogame.ParticleSystem.Tests
{
    /// <summary>
    /// One GraphicsDevice for the whole run (Mesa's software OpenGL under Xvfb), a white
    /// texture, and a render target whose pixels are read back after drawing.
    /// </summary>
    internal static class TestGraphics
    {
        #region Fields

        public const int Size = 64;

        private static readonly Game game = new Game();

        private static readonly GraphicsDeviceManager graphics = CreateDevice();

        public static readonly GraphicsDevice Device = game.GraphicsDevice;

        public static readonly SpriteBatch SpriteBatch = new SpriteBatch(Device);

        /// <summary>
        /// 4x4 white pixels: drawn at scale 1 a particle covers about 3.5 pixels around its
        /// position.
        /// </summary>
        public static readonly Texture2D Texture = CreateTexture();

        private static readonly RenderTarget2D target = new RenderTarget2D(Device, Size, Size);

        #endregion

        #region Methods

        private static GraphicsDeviceManager CreateDevice()
        {
            GraphicsDeviceManager manager = new GraphicsDeviceManager(game);
            ((IGraphicsDeviceManager)manager).CreateDevice();
            return manager;
        }

        private static Texture2D CreateTexture()
        {
            Texture2D texture = new Texture2D(Device, 4, 4);
            Color[] white = new Color[16];
            Array.Fill(white, Color.White);
            texture.SetData(white);
            return texture;
        }

        /// <summary>
        /// A frame of the given length.
        /// </summary>
        public static GameTime Frame(float seconds)
        {
            return new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(seconds));
        }

        /// <summary>
        /// A directional system with one colour emitting along +x from exactly where it is
        /// told, with a fixed count, lifetime and speed, at scale 1.
        /// </summary>
        public static ParticleSystem Make(int count, bool typeIsSmoke, Color color,
            float lifetime = 1f, float speed = 0f)
        {
            ParticleSystem system = new ParticleSystem(1, Texture, count, count,
                lifetime, lifetime, speed, speed, 0, 0, 0, 0, 1, 1, typeIsSmoke, color, 0f, 1f, 0f);
            system.SparkleBaseWidth = 0;
            return system;
        }

        /// <summary>
        /// Clears the render target to the background, runs the drawing and returns its pixels,
        /// row by row.
        /// </summary>
        public static Color[] Render(Color background, Action<SpriteBatch> draw)
        {
            Device.SetRenderTarget(target);
            Device.Clear(background);
            draw(SpriteBatch);
            Device.SetRenderTarget(null);

            Color[] pixels = new Color[Size * Size];
            target.GetData(pixels);
            return pixels;
        }

        #endregion
    }
}
