/*
 * Checks fxFlame as an effect on a host and how it moves a system's emission angle. One test looks
 * an effect up by key and by index. The other two call ApplyEffect directly over many 1/60 second
 * frames with seeded Random instances, so each run gives the same sequence. They track
 * SparkleAngle in degrees: with a maximum angle it must sway both ways inside its bounds, and with
 * none it must keep turning and wrap back to 0.
 */
using System;
using Microsoft.Xna.Framework;
using CALVOBEX.Monogame.ParticleSystem;
using Xunit;

namespace CALVOBEX.Monogame.ParticleSystem.Tests
{
    /// <summary>
    /// Effects on a host and the flame's sway and spin.
    /// </summary>
    public class FlameTests
    {
        [Fact]
        public void HostFindsAnFxFlameByKeyIgnoringCase()
        {
            ParticleSystemHost host = new ParticleSystemHost("Flame", TestGraphics.Make(1, false, Color.White));
            fxFlame flame = new fxFlame { Key = "Flame" };
            host.Effects.Add(flame);

            // Key lookup ignores case, so "FLAME" finds "Flame".
            Assert.Same(flame, host["FLAME"]);
            Assert.Same(flame, host[0]);
            Assert.Equal(-1, host.KeyToIndex("smoke"));
        }

        [Fact]
        public void SwayStaysWithinDirectionPlusOrMinusMaxAngle()
        {
            ParticleSystem system = TestGraphics.Make(1, false, Color.White);
            // Around -90 degrees with a maximum angle of 20, the sway must stay in [-110, -70].
            // The starting extremes of 0 and -180 are replaced on the first frame.
            fxFlame flame = new fxFlame(20f, 600f, -90f, 10f, 150f, new Random(1), new Random(2));
            float lowest = 0f;
            float highest = -180f;

            for (int frame = 0; frame < 3000; frame++)
            {
                flame.ApplyEffect(system, TestGraphics.Frame(1f / 60));
                float degrees = MathHelper.ToDegrees(system.SparkleAngle);
                lowest = Math.Min(lowest, degrees);
                highest = Math.Max(highest, degrees);
                Assert.InRange(system.maxInitialSpeed, 0f, 160f);
            }

            // These bounds also require the angle to reach at least a degree past -90 on each
            // side, proving it really sways.
            Assert.InRange(lowest, -110.01f, -91f);
            Assert.InRange(highest, -89f, -69.99f);
            Assert.InRange(system.maxInitialSpeed, 10f, 160f);
        }

        [Fact]
        public void WithNoMaxAngleAndNoDirectionTheFlameSpinsAndWraps()
        {
            ParticleSystem system = TestGraphics.Make(1, false, Color.White);
            // 100 frames cover about 1.7 seconds.
            fxFlame flame = new fxFlame(0f, 3600f, 0f, 10f, 150f, new Random(1), new Random(2));
            float previous = 0f;
            int wraps = 0;

            for (int frame = 0; frame < 100; frame++)
            {
                flame.ApplyEffect(system, TestGraphics.Frame(1f / 60));
                float degrees = MathHelper.ToDegrees(system.SparkleAngle);
                Assert.InRange(degrees, 0f, 420f);
                // Any drop between frames must land exactly on 0, so the angle resets to 0 instead
                // of going negative; values up to 420 are allowed before the wrap.
                if (degrees < previous)
                {
                    Assert.Equal(0f, degrees);
                    wraps++;
                }
                previous = degrees;
            }

            Assert.True(wraps > 0);
        }
    }
}
