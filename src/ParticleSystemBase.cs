using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace CALVOBEX.Monogame.ParticleSystem
{
    #region Particle System Base Class
    /// <summary>
    /// Base class for the Particle Systems, holds config for a new Particle System
    /// </summary>
    public abstract class ParticleSystemBase
    {
        #region Fields
        /// <summary>
        /// One generator is shared by every system, by RandomBetween and by the public Random
        /// property.
        /// </summary>
        private static Random random = new Random();

        /// <summary>
        /// Min numbers of particles to spawn every "fire"
        /// </summary>
        public int minNumParticles;
        /// <summary>
        /// Max numbers of particles to spawn every "fire"
        /// </summary>
        public int maxNumParticles;

        public float minLifeTime;
        public float maxLifeTime;
        protected Texture2D texture;

        /// <summary>
        /// Location of particles origin on texture
        /// </summary>
        private Vector2 origin;

        public float minInitialSpeed;
        public float maxInitialSpeed;

        public float minAcceleration;
        public float maxAcceleration;

        public float minRotationSpeed;
        public float maxRotationSpeed;

        public float minScale;
        public float maxScale;

        public Color BaseColor;

        public Color[] BaseColorArray;

        public bool TypeIsSmoke;

        public float SparkleAngle;

        public float SparkleBaseWidth;

        public bool IsDirectional;

        public float SparkleInterval;

        public float SparkleMaxSizeMultiplier;

        public float Glitter;

        public float Alpha = 1.0f;

        private int howManyEffects;

        //This is Public so we can access it from out side with speed
        public Matrix CameraMatrix;

        private Particle[] particles;
        protected BlendState blendState;
        #endregion

        #region Public Properties

        public static Random Random
        {
            get
            {
                return random;
            }
        }

        /// <summary>
        /// Location of particles origin on texture
        /// </summary>
        public Vector2 Origin
        {
            get
            {
                return origin;
            }
            set
            {
                origin = value;
            }
        }

        /// <summary>
        /// if the particle system is enabled. Disabled systems arn't updated
        /// </summary>
        public bool Enabled { get; set; }

        /// <summary>
        /// if the particle system is visible, invisible systems are however updated. 
        /// Ie.Tail system that are position at 0,0 of the rocket only updates untill max age is reach then it hides
        /// </summary>
        public bool Visible { get; set; }

        /// <summary>
        /// How many active particles are in the use
        /// </summary>
        public int TotalActive
        {
            get
            {
                int total = 0;

                for (int i = 0; i < particles.Length; i++)
                {
                    if (particles[i].Active)
                        total++;
                }

                return total;
            }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Constructor for the particlesystem
        /// </summary>
        /// <param name="howManyEffects">How many effects the particle pool is sized for</param>
        /// <param name="texture">Texture to to use for the particles</param>
        protected ParticleSystemBase(int howManyEffects, Texture2D texture)
        {
            this.howManyEffects = howManyEffects;

            this.texture = texture;

            // Integer division puts the origin at the texture centre, rounded down, e.g. width 5
            // gives 2. Particles rotate and scale about this point.
            this.origin.X = texture.Width / 2;
            this.origin.Y = texture.Height / 2;

            // A new system stays idle until AddParticles switches it on.
            this.Enabled = false;
            this.Visible = false;
        }
        #endregion 
        #region Methods

        /// <summary>
        /// This should be called to setup the particle system
        /// </summary>
        public void Initialize()
        {
            // This must run first because subclasses set blendState here. maxNumParticles must
            // already be set, since it sizes the pool, e.g. 4 effects * 50 gives 200 particles.
            InitializeConstants();

            particles = new Particle[howManyEffects * maxNumParticles];

            for (int i = 0; i < particles.Length; i++)
            {
                particles[i] = new Particle();
            }
        }

        /// <summary>
        /// Sets all particles to be unactive
        /// </summary>
        public void Reset()
        {
            // Needs Initialize to have built the pool first.
            foreach (Particle particle in particles)
            {
                particle.Reset();
            }
        }

        /// <summary>
        /// Ignite a number of particles
        /// </summary>
        /// <param name="where">Start position</param>
        public void AddParticles(Vector2 where)
        {
            // Switching on here makes the manager update and draw this system.
            this.Enabled = true;
            this.Visible = true;

            int count = 0;

            // The upper bound of Random.Next is exclusive.
            int num_particles = random.Next(this.minNumParticles, this.maxNumParticles);

            // Only inactive slots are reused. When the pool is full, the burst just comes out
            // smaller.
            for (int i = 0; i < particles.Length; i++)
            {
                if (!particles[i].Active)
                {
                    count++;

                    if (count > num_particles) break;

                    if (IsDirectional)
                    {
                        particles[i].SparkleInterval = SparkleInterval;
                        // A random phase keeps the sparkles from flashing in unison.
                        particles[i].SparkleTimer = (float)random.NextDouble() * this.SparkleInterval;

                        // Spreads the start x uniformly over [-width/2, width/2), e.g. width 10
                        // gives -5..5.
                        InitializeParticle(particles[i], where +
                            new Vector2((float)random.NextDouble() * SparkleBaseWidth - SparkleBaseWidth / 2, 0));
                    }
                    else
                    {
                        InitializeParticle(particles[i], where);
                    }
                }
            }
        }

        protected virtual Vector2 PickDirection()
        {
            // The angle is in radians. A value of -1 means no fixed angle, so a random one is
            // used.
            float angle = SparkleAngle != -1 ? SparkleAngle : (float)Random.NextDouble() * 360;

            return new Vector2(
              (float)Math.Cos(angle),
              (float)Math.Sin(angle));
        }

        protected virtual Vector2 PickRandomDirection()
        {
            float angle = RandomBetween(0, MathHelper.TwoPi);

            return new Vector2(
              (float)Math.Cos(angle),
              (float)Math.Sin(angle));
        }

        /// <summary>
        /// Returns a value in [min, max). When min &gt; max it returns one in (max, min].
        /// </summary>
        public static float RandomBetween(float min, float max)
        {
            return min + (float)random.NextDouble() * (max - min);
        }

        protected abstract void InitializeConstants();

        /// <summary>
        /// Take a particle and randomizes its initial speed, accelation, scale and rotationspeed
        /// </summary>
        /// <param name="p">Particle to initialise/prepare</param>
        /// <param name="where">Initial position</param>
        protected virtual void InitializeParticle(Particle p, Vector2 where)
        {
            Vector2 direction;

            if (IsDirectional)
            {
                direction = PickDirection();
            }
            else
            {
                direction = PickRandomDirection();
            }

            float velocity = RandomBetween(minInitialSpeed, maxInitialSpeed);
            float acceleration = RandomBetween(minAcceleration, maxAcceleration);
            float lifetime = RandomBetween(minLifeTime, maxLifeTime);
            float scale = RandomBetween(minScale, maxScale);
            float rotationSpeed = RandomBetween(minRotationSpeed, maxRotationSpeed);

            p.Initialize(where, velocity * direction, acceleration * direction,
                lifetime, scale, rotationSpeed);
        }

        /// <summary>
        /// Updates the particles
        /// </summary>
        /// <param name="gameTime">GameTime the for the system</param>
        public void Update(GameTime gameTime)
        {
            // Once nothing is alive, the system disables and hides itself. The manager then skips
            // it until the next AddParticles.
            float dt = (float)gameTime.ElapsedGameTime.TotalSeconds;

            bool isActive = false;

            foreach (Particle p in particles)
            {
                if (p.Active)
                {
                    p.Update(dt);
                    isActive = true;
                }
            }

            if (!isActive)
            {
                this.Enabled = false;
                this.Visible = false;
            }
        }

        /// <summary>
        /// Draws the particles on a SpriteBatch
        /// </summary>
        /// <param name="gameTime">GameTime for this system</param>
        /// <param name="spriteBatch">SpriteBatch to draw with</param>
        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            Draw(gameTime, CameraMatrix, spriteBatch);
        }


        public void Draw(GameTime gameTime, Matrix globalTransformation,
            SpriteBatch spriteBatch)
        {
            float dt = (float)gameTime.ElapsedGameTime.TotalSeconds;

            // Deferred mode draws in pool order. blendState comes from InitializeConstants.
            spriteBatch.Begin(SpriteSortMode.Deferred, blendState, SamplerState.LinearClamp, DepthStencilState.DepthRead,
                RasterizerState.CullNone, null, globalTransformation);

            // The finally block makes sure End runs even if a draw throws, so the batch is not
            // left open.
            try
            {
                foreach (Particle p in particles)
                {
                    if (p.Active)
                    {
                        // Life fraction from 0 to 1. Active guarantees the lifetime is above zero
                        // here.
                        float a = p.timeSinceStart / p.lifetime;

                        float alpha = 0;
                        float scale = 0;
                        Color baseColor = Color.White;

                        // Fades in and out along 4a(1-a). This peaks at Alpha at mid-life (a=0.5)
                        // and gives 0.75*Alpha at a=0.25. It is capped at 1 when Alpha > 1.
                        alpha = 4 * this.Alpha * a * (1 - a);
                        if (alpha > 1) alpha = 1;

                        if (this.Glitter > 0)
                        {
                            // Glitter sets a random base in [0.75*Glitter, 0.75), e.g. 0.375..0.75
                            // for Glitter 0.5. A growth of up to 0.25 is added over life.
                            scale = p.scale * (RandomBetween(0.75f * Glitter, .75f) + (0.25f * a));
                        }
                        else
                        {
                            // Grows from 75% to 100% of the particle's own scale over its life.
                            scale = p.scale * (0.75f + 0.25f * a);
                        }

                        // Flashes need a directional system with a non-zero interval and
                        // multiplier. In that case BaseColorArray is read unchecked, so it must be
                        // non-empty.
                        if (IsDirectional && this.SparkleInterval != 0f && this.SparkleMaxSizeMultiplier != 0)
                        {
                            p.SparkleTimer += dt;

                            if (p.SparkleTimer >= p.SparkleInterval)
                            {
                                p.SparkleTimer = (float)random.NextDouble() * this.SparkleInterval;
                                // A flash ignores the particle's own scale and is drawn at full
                                // alpha with the colour's own alpha.
                                scale = maxScale * SparkleMaxSizeMultiplier;

                                int index = random.Next(0, this.BaseColorArray.Length);
                                baseColor = this.BaseColorArray[index];

                                alpha = 1; // Must match max alpha
                            }
                            else
                            {
                                int index = random.Next(0, this.BaseColorArray.Length);
                                baseColor = CE.FromColor(this.BaseColorArray[index], alpha);
                            }
                        }
                        else if (this.BaseColorArray != null && this.BaseColorArray.Length > 0)
                        {
                            int index = random.Next(0, this.BaseColorArray.Length);
                            baseColor = CE.FromColor(this.BaseColorArray[index], alpha);
                        }
                        else
                        {
                            // BaseColor's own alpha is dropped and the faded alpha is used
                            // instead.
                            baseColor = new Color(new Vector4(this.BaseColor.R / 255f, this.BaseColor.G / 255f,
                                this.BaseColor.B / 255f, alpha));
                        }

                        spriteBatch.Draw(texture, p.position, null, baseColor,
                            p.rotation, this.origin, scale, SpriteEffects.None, 0.0f);
                    }
                }
            }
            finally
            {
                spriteBatch.End();
            }
        }
        #endregion
    }
    #endregion
}
