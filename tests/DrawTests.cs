/*
 * Checks what particle systems put on screen by drawing them into a 64x64 render target and
 * reading the pixels back. Each test registers one system with a manager, which sets up its pool
 * before AddParticles. It then advances the system with manager.Update and inspects the pixels:
 * brightness for fading, red and blue channels for smoke against additive blending, and the
 * red-weighted column or the lit extent for motion and spread.
 */
using System;
using Microsoft.Xna.Framework;
using CALVOBEX.Monogame.ParticleSystem;
using Xunit;

namespace CALVOBEX.Monogame.ParticleSystem.Tests
{
    /// <summary>
    /// Drawing through SpriteBatch, read back from a render target, the motion it shows, and the
    /// colour helper.
    /// </summary>
    public class DrawTests
    {
        #region Helpers

        /// <summary>
        /// Pixels come back row by row, so (x, y) sits at y * 64 + x.
        /// </summary>
        private static Color At(Color[] pixels, int x, int y)
        {
            return pixels[y * TestGraphics.Size + x];
        }

        /// <summary>
        /// Registering creates the particle pool, so AddParticles works only after this call.
        /// </summary>
        private static ParticleSystemManager Register(ParticleSystem system)
        {
            ParticleSystemManager manager = new ParticleSystemManager();
            manager.Add(new ParticleSystemHost("System", system));
            return manager;
        }

        private static Color[] DrawAll(ParticleSystemManager manager, Color background)
        {
            // A zero-length frame keeps drawing from advancing any particle.
            return TestGraphics.Render(background,
                spriteBatch => manager.Draw(TestGraphics.Frame(0f), Matrix.Identity, spriteBatch));
        }

        #endregion

        #region Draw

        [Fact]
        public void DrawFadesAlongTheLifeAndUsesThePushedCameraMatrix()
        {
            ParticleSystem system = TestGraphics.Make(1, false, Color.White);
            ParticleSystemManager manager = Register(system);
            system.AddParticles(new Vector2(32, 32));
            // A quarter of the one second life passes.
            manager.Update(TestGraphics.Frame(0.25f));

            // 4 * 0.25 * (1 - 0.25) = 0.75 of full white.
            Color[] pixels = DrawAll(manager, Color.Black);
            Assert.InRange(At(pixels, 32, 32).R, 189, 193);

            // A 16 pixel shift moves the particle from x 32 to 48. The system is then drawn
            // directly, yet it still picks up the manager's transformation.
            manager.GlobalTransformation = Matrix.CreateTranslation(16, 0, 0);
            pixels = TestGraphics.Render(Color.Black,
                spriteBatch => system.Draw(TestGraphics.Frame(0f), spriteBatch));
            Assert.Equal(Color.Black, At(pixels, 32, 32));
            Assert.InRange(At(pixels, 48, 32).R, 189, 193);
        }

        [Theory]
        [InlineData(true, 0)]
        [InlineData(false, 200)]
        public void SmokeCoversWhatLiesBeneathWhileOthersAdd(bool typeIsSmoke, int red)
        {
            ParticleSystem system = TestGraphics.Make(1, typeIsSmoke, Color.Blue);
            ParticleSystemManager manager = Register(system);
            system.AddParticles(new Vector2(32, 32));
            manager.Update(TestGraphics.Frame(0.5f));

            Color pixel = At(DrawAll(manager, new Color(200, 0, 0)), 32, 32);

            Assert.Equal(255, pixel.B);
            Assert.InRange(pixel.R, red - 2, red + 2);
        }

        [Fact]
        public void HiddenSystemIsUpdatedButNotDrawn()
        {
            ParticleSystem system = TestGraphics.Make(1, false, Color.White);
            ParticleSystemManager manager = Register(system);
            system.AddParticles(new Vector2(32, 32));
            // Hidden only after the burst, because AddParticles sets Visible back to true.
            system.Visible = false;
            manager.Update(TestGraphics.Frame(0.5f));

            Assert.All(DrawAll(manager, Color.Black), pixel => Assert.Equal(Color.Black, pixel));

            // By 1.5 seconds the one second particle has expired. Only the next Update, finding
            // the system empty, switches it off.
            manager.Update(TestGraphics.Frame(1f));
            Assert.Equal(0, system.TotalActive);
            manager.Update(TestGraphics.Frame(1f));
            Assert.False(system.Enabled);
        }

        #endregion

        #region Motion

        /// <summary>
        /// Speed 20 along +x for one second of a two second life: non-smoke slows to 18 on the
        /// way, smoke keeps 20.
        /// </summary>
        [Theory]
        [InlineData(false, 28f)]
        [InlineData(true, 30f)]
        public void NonSmokeLosesAFifthOfItsSpeedOverItsLife(bool typeIsSmoke, float expectedX)
        {
            ParticleSystem system = TestGraphics.Make(1, typeIsSmoke, Color.White, 2f, 20f);
            ParticleSystemManager manager = Register(system);
            system.AddParticles(new Vector2(10, 32));
            manager.Update(TestGraphics.Frame(1f));

            Color[] pixels = DrawAll(manager, Color.Black);
            float weight = 0f;
            float sum = 0f;
            // The red-weighted mean column finds the particle's centre; the 0.5 moves each index
            // to its pixel's middle.
            for (int i = 0; i < pixels.Length; i++)
            {
                weight += pixels[i].R;
                sum += pixels[i].R * (i % TestGraphics.Size + 0.5f);
            }

            Assert.InRange(sum / weight, expectedX - 0.5f, expectedX + 0.5f);
        }

        [Fact]
        public void DirectionalBurstSpreadsItsStartOverTheBaseWidth()
        {
            // Speed is 0, so the 30 particles stay where they started.
            ParticleSystem system = TestGraphics.Make(30, false, Color.White);
            system.SparkleBaseWidth = 40f;
            ParticleSystemManager manager = Register(system);
            system.AddParticles(new Vector2(32, 32));
            manager.Update(TestGraphics.Frame(0.5f));

            Color[] pixels = DrawAll(manager, Color.Black);
            int left = TestGraphics.Size;
            int right = 0;
            for (int i = 0; i < pixels.Length; i++)
            {
                if (pixels[i].R > 0)
                {
                    // At angle 0 there is no vertical spread, so lit rows stay within about 3.5
                    // pixels of y 32.
                    Assert.InRange(i / TestGraphics.Size, 29, 35);
                    left = Math.Min(left, i % TestGraphics.Size);
                    right = Math.Max(right, i % TestGraphics.Size);
                }
            }

            // Starts lie in [12, 52), each drawn about 3.5 pixels wide.
            Assert.InRange(left, 10, 21);
            Assert.InRange(right, 43, 54);
        }

        #endregion

        #region Colour

        [Fact]
        public void FromColorKeepsRgbAndReplacesAlpha()
        {
            // Alpha becomes 0.2 * 255 = 51.
            Assert.Equal(new Color(10, 20, 30, 51), CE.FromColor(new Color(10, 20, 30, 255), 0.2f));
        }

        #endregion
    }
}
