using System;
using Microsoft.Xna.Framework;

namespace CALVOBEX.Monogame.ParticleSystem
{
    #region Particle Structure

    /// <summary>
    /// Holds the state of a particle.
    /// </summary>
    public class Particle
    {
        public Vector2 position;
        public Vector2 velocity;
        public Vector2 acceleration;

        public float lifetime;
        public float timeSinceStart;

        public float scale;

        public float rotation;
        public float rotationSpeed;

        public float SparkleTimer;
        public float SparkleInterval;

        /// <summary>
        /// A zero lifetime makes Active false, which returns the particle to the pool.
        /// </summary>
        public void Reset()
        {
            timeSinceStart = 0f;
            lifetime = 0;
        }

        public bool Active
        {
            // A particle with lifetime of zero or less is never active.
            get { return timeSinceStart < lifetime; }
        }

        // Sets the properties that define how a particle behaves.
        public void Initialize(Vector2 position, Vector2 velocity,
            Vector2 acceleration, float lifetime, float scale,
            float rotationSpeed)
        {
            this.position = position;
            this.velocity = velocity;
            this.acceleration = acceleration;
            this.lifetime = lifetime;
            this.scale = scale;
            this.rotationSpeed = rotationSpeed;

            // We use time since initialize to check if a particle is
            // still active so this must be set to zero.
            this.timeSinceStart = 0f;

            // Random start rotation in [0, 255) radians, the unit SpriteBatch takes.
            this.rotation = (float)(RND.NextDouble() * 255);
        }

        private Random RND = new Random();

        // Updates the particle's position, scale and rotation 
        // based on how much time has passed.
        public void Update(float dt)
        {
            // Velocity is updated before position, so the position step already uses the new
            // velocity.
            this.velocity += this.acceleration * dt;
            this.position += this.velocity * dt;
            this.rotation += this.rotationSpeed * dt;

            this.timeSinceStart += dt;
        }
    }
    #endregion
}
