/*
 * Checks the manager's handling of particle system hosts: registration, bursts, updates and
 * collection access. Registering a host is what creates a system's pool, and before that
 * TotalActive throws. Keys must be non-null and unique ignoring case. A burst adds its picked
 * count up to the free slots. An Update applies the host's effects and switches an empty system
 * off, and a switched-off host's effects no longer run. Lookups, enumeration and removal work by
 * key ignoring case or by index, in the order of adding.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using CALVOBEX.Monogame.ParticleSystem;
using Xunit;

namespace CALVOBEX.Monogame.ParticleSystem.Tests
{
    /// <summary>
    /// Registering systems, emitting bursts, updating and managing the collection.
    /// </summary>
    public class ManagerTests
    {
        #region Register

        [Fact]
        public void AddInitializesThePoolAndRejectsNullAndDuplicateKeys()
        {
            ParticleSystemManager manager = new ParticleSystemManager();
            ParticleSystem system = new ParticleSystem(2, TestGraphics.Texture);
            // Set before Add, this value sizes the pool that Add creates; until then the pool does
            // not exist.
            system.maxNumParticles = 5;

            Assert.Throws<NullReferenceException>(() => system.TotalActive);
            manager.Add(new ParticleSystemHost("Flame", system));
            Assert.Equal(0, system.TotalActive);

            ParticleSystem other = TestGraphics.Make(1, false, Color.White);
            // A null key is refused with InvalidOperationException, and a key differing only in
            // case with IndexOutOfRangeException; neither is added.
            Assert.Throws<InvalidOperationException>(() => manager.Add(new ParticleSystemHost(null, other)));
            Assert.Throws<IndexOutOfRangeException>(() => manager.Add(new ParticleSystemHost("FLAME", other)));
            Assert.Equal(1, manager.Count);
        }

        #endregion

        #region Burst

        [Fact]
        public void BurstHoldsThePickedNumberAndShrinksWhenThePoolIsFull()
        {
            ParticleSystemManager manager = new ParticleSystemManager();
            ParticleSystem system = new ParticleSystem(1, TestGraphics.Texture);
            system.maxNumParticles = 3;
            // With a one second life and no Update, no particle expires between bursts.
            system.maxLifeTime = system.minLifeTime = 1f;
            manager.Add(new ParticleSystemHost("Sparks", system));
            // Set after Add, these fields give the burst size without resizing the three-slot
            // pool.
            system.minNumParticles = system.maxNumParticles = 2;

            system.AddParticles(Vector2.Zero);
            Assert.True(system.Enabled);
            Assert.True(system.Visible);
            Assert.Equal(2, system.TotalActive);

            // Only one slot is free, so this burst adds 1 and the next adds none.
            system.AddParticles(Vector2.Zero);
            Assert.Equal(3, system.TotalActive);
            system.AddParticles(Vector2.Zero);
            Assert.Equal(3, system.TotalActive);
        }

        #endregion

        #region Update

        [Fact]
        public void UpdateAppliesEffectsAndSwitchesOffAnEmptySystem()
        {
            ParticleSystemManager manager = new ParticleSystemManager();
            ParticleSystem system = TestGraphics.Make(4, false, Color.White);
            ParticleSystemHost host = new ParticleSystemHost("Flame", system);
            host.Effects.Add(new fxFlame { Key = "sway" });
            manager.Add(host);

            system.AddParticles(new Vector2(32, 32));
            manager.Update(TestGraphics.Frame(0.5f));
            // After half a second the default fxFlame still holds the angle at -PiOver2.
            Assert.Equal(-MathHelper.PiOver2, system.SparkleAngle, 4);
            Assert.Equal(4, system.TotalActive);

            manager.Reset();
            Assert.Equal(0, system.TotalActive);
            // Reset empties the pool, and this Update then finds nothing active and turns off both
            // Enabled and Visible.
            manager.Update(TestGraphics.Frame(0.5f));
            Assert.False(system.Enabled);
            Assert.False(system.Visible);

            // A disabled host's effects are not run.
            system.SparkleAngle = 0f;
            manager.Update(TestGraphics.Frame(0.5f));
            Assert.Equal(0f, system.SparkleAngle);
        }

        #endregion

        #region Collection

        [Fact]
        public void CollectionFindsKeysIgnoringCaseAndRemoves()
        {
            ParticleSystemManager manager = new ParticleSystemManager();
            ParticleSystemHost flame = new ParticleSystemHost("Flame", TestGraphics.Make(1, false, Color.White));
            ParticleSystemHost smoke = new ParticleSystemHost("Smoke", TestGraphics.Make(1, true, Color.Gray));
            manager.Add(flame);
            manager.Add(smoke);

            Assert.Same(smoke, manager["SMOKE"]);
            Assert.Same(flame, manager[0]);
            Assert.Equal(1, manager.KeyToIndex("smoke"));
            Assert.Equal(-1, manager.KeyToIndex("rain"));
            // A missing key returns -1 from KeyToIndex but throws a plain Exception from the
            // indexer.
            Assert.Equal("Key not found", Assert.Throws<Exception>(() => manager["rain"]).Message);

            List<ParticleSystemHost> hosts = new List<ParticleSystemHost>();
            foreach (ParticleSystemHost host in manager)
            {
                hosts.Add(host);
            }
            Assert.Equal(new[] { flame, smoke }, hosts);

            // Removing "flame" ignoring case shifts smoke down to index 0.
            manager.RemoveAt("flame");
            Assert.Same(smoke, manager[0]);
            Assert.True(manager.Remove(smoke));
            Assert.Equal(0, manager.Count);

            manager.Add(flame);
            manager.Add(smoke);
            // Removing index 1 drops smoke, the second host added.
            manager.RemoveAt(1);
            Assert.Same(flame, manager[0]);
            manager.Clear();
            Assert.Equal(0, manager.Count);
        }

        #endregion
    }
}
