/*
 * Sets up a particle pool from ParticleSystemBase and decides how its particles blend and slow
 * down. Each constructor copies spawn ranges and color options into the base's public fields.
 * ParticleSystemManager.Add then calls Initialize, which runs InitializeConstants to choose the
 * blend state before the pool is allocated. Every particle spawned by AddParticles passes through
 * InitializeParticle, where non-smoke particles get a braking acceleration. Draw uses the chosen
 * blend state for the whole batch.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace CALVOBEX.Monogame.ParticleSystem
{
    public class ParticleSystem : ParticleSystemBase
    {
        #region Constructors

        /// <summary>
        /// Leaves every tuning field at its default. maxNumParticles is 0, so Initialize would
        /// allocate an empty pool unless the public fields are filled in first. IsDirectional stays
        /// false.
        /// </summary>
        public ParticleSystem(int howManyEffects, Texture2D texture)
            : base(howManyEffects, texture)
        {

        }

        /// <summary>
        /// The only constructor that turns sparkles on. IsDirectional is true, and a nonzero
        /// interval and multiplier let Draw now and then flash a particle at maxScale times the
        /// multiplier in a random array color. That path indexes basecolorArray, so it needs at
        /// least one color. sparkleBaseWidth spreads spawn points sideways: a width of 20 places
        /// them from 10 left to just under 10 right of the spawn point.
        /// </summary>
        public ParticleSystem(int howManyEffects, Texture2D texture,
            int minnumparticles, int maxnumparticles, float minlifetime,
            float maxlifetime, float mininitialspeed, float maxinitialspeed,
            float minacceleration, float maxacceleration,
            float minrotationspeed, float maxrotationspeed,
            float minscale, float maxscale, bool typeissmoke,
            Color[] basecolorArray, float sparkleAngle,
            float sparkleBaseWidth, float sparkleIntervalMax, float sparkleMaxScaleMultiplier, 
            float alpha, float glitter)
            : base(howManyEffects, texture)
        {
            this.minNumParticles = minnumparticles;
            this.maxNumParticles = maxnumparticles;
            this.minLifeTime = minlifetime;
            this.maxLifeTime = maxlifetime;
            this.minInitialSpeed = mininitialspeed;
            this.maxInitialSpeed = maxinitialspeed;
            this.minAcceleration = minacceleration;
            this.maxAcceleration = maxacceleration;
            this.minRotationSpeed = minrotationspeed;
            this.maxRotationSpeed = maxrotationspeed;
            this.minScale = minscale;
            this.maxScale = maxscale;
            this.TypeIsSmoke = typeissmoke;
            this.BaseColorArray = basecolorArray;
            // PickDirection passes SparkleAngle straight to Math.Cos and Math.Sin, so it is read
            // as radians. A value of -1 asks for a new random angle for each particle.
            this.SparkleAngle = sparkleAngle;
            this.SparkleBaseWidth = sparkleBaseWidth;
            this.SparkleInterval = sparkleIntervalMax;
            this.SparkleMaxSizeMultiplier = sparkleMaxScaleMultiplier;
            this.IsDirectional = true;
            this.Alpha = alpha;
            this.Glitter = glitter;
        }

        /// <summary>
        /// Directional with one base color. The zero interval and multiplier keep sparkles off, and
        /// a base width of 1 jitters spawn points by up to half a unit either way. BaseColorArray
        /// stays null, so Draw tints with BaseColor.
        /// </summary>
        public ParticleSystem(int howManyEffects, Texture2D texture,
            int minnumparticles, int maxnumparticles, float minlifetime,
            float maxlifetime, float mininitialspeed, float maxinitialspeed,
            float minacceleration, float maxacceleration,
            float minrotationspeed, float maxrotationspeed,
            float minscale, float maxscale, bool typeissmoke,
            Color baseColor, 
            float sparkleAngle, float alpha, float glitter)
            : base(howManyEffects, texture)
        {
            this.minNumParticles = minnumparticles;
            this.maxNumParticles = maxnumparticles;
            this.minLifeTime = minlifetime;
            this.maxLifeTime = maxlifetime;
            this.minInitialSpeed = mininitialspeed;
            this.maxInitialSpeed = maxinitialspeed;
            this.minAcceleration = minacceleration;
            this.maxAcceleration = maxacceleration;
            this.minRotationSpeed = minrotationspeed;
            this.maxRotationSpeed = maxrotationspeed;
            this.minScale = minscale;
            this.maxScale = maxscale;
            this.TypeIsSmoke = typeissmoke;
            this.BaseColor = baseColor;
            this.SparkleAngle = sparkleAngle;
            this.SparkleBaseWidth = 1;
            this.SparkleInterval = 0;
            this.SparkleMaxSizeMultiplier = 0;
            this.IsDirectional = true;
            this.Alpha = alpha;
            this.Glitter = glitter;
        }

        /// <summary>
        /// Like the single-color directional constructor, but with a color array. Because sparkles
        /// stay off, Draw picks a random array entry for each particle on every frame, so colors
        /// flicker between the given entries.
        /// </summary>
        public ParticleSystem(int howManyEffects, Texture2D texture,
            int minnumparticles, int maxnumparticles, float minlifetime,
            float maxlifetime, float mininitialspeed, float maxinitialspeed,
            float minacceleration, float maxacceleration,
            float minrotationspeed, float maxrotationspeed,
            float minscale, float maxscale, bool typeissmoke,
            Color[] basecolorArray,
            float sparkleAngle, float alpha, float glitter)
            : base(howManyEffects, texture)
        {
            this.minNumParticles = minnumparticles;
            this.maxNumParticles = maxnumparticles;
            this.minLifeTime = minlifetime;
            this.maxLifeTime = maxlifetime;
            this.minInitialSpeed = mininitialspeed;
            this.maxInitialSpeed = maxinitialspeed;
            this.minAcceleration = minacceleration;
            this.maxAcceleration = maxacceleration;
            this.minRotationSpeed = minrotationspeed;
            this.maxRotationSpeed = maxrotationspeed;
            this.minScale = minscale;
            this.maxScale = maxscale;
            this.TypeIsSmoke = typeissmoke;
            this.BaseColorArray = basecolorArray;
            this.SparkleAngle = sparkleAngle;
            this.SparkleBaseWidth = 1;
            this.SparkleInterval = 0;
            this.SparkleMaxSizeMultiplier = 0;
            this.IsDirectional = true;
            this.Alpha = alpha;
            this.Glitter = glitter;
        }

        /// <summary>
        /// IsDirectional stays false here, so particles fly in random directions over the full
        /// circle and the sparkle settings and SparkleAngle are never read.
        /// </summary>
        public ParticleSystem(int howManyEffects, Texture2D texture,
            int minnumparticles, int maxnumparticles, float minlifetime,
            float maxlifetime, float mininitialspeed, float maxinitialspeed,
            float minacceleration, float maxacceleration,
            float minrotationspeed, float maxrotationspeed,
            float minscale, float maxscale, bool typeissmoke,
            Color basecolor, float alpha, float glitter)
            : base(howManyEffects, texture)
        {
            this.minNumParticles = minnumparticles;
            this.maxNumParticles = maxnumparticles;
            this.minLifeTime = minlifetime;
            this.maxLifeTime = maxlifetime;
            this.minInitialSpeed = mininitialspeed;
            this.maxInitialSpeed = maxinitialspeed;
            this.minAcceleration = minacceleration;
            this.maxAcceleration = maxacceleration;
            this.minRotationSpeed = minrotationspeed;
            this.maxRotationSpeed = maxrotationspeed;
            this.minScale = minscale;
            this.maxScale = maxscale;
            this.TypeIsSmoke = typeissmoke;
            this.BaseColor = basecolor;
            this.Alpha = alpha;
            this.Glitter = glitter;
        }

        /// <summary>
        /// Non-directional like the previous constructor, with the tint fixed to white so the
        /// texture's own colors are drawn unchanged.
        /// </summary>
        public ParticleSystem(int howManyEffects, Texture2D texture,
            int minnumparticles, int maxnumparticles, float minlifetime,
            float maxlifetime, float mininitialspeed, float maxinitialspeed,
            float minacceleration, float maxacceleration,
            float minrotationspeed, float maxrotationspeed,
            float minscale, float maxscale, bool typeissmoke,
            float alpha, float glitter)
            : base(howManyEffects, texture)
        {
            this.minNumParticles = minnumparticles;
            this.maxNumParticles = maxnumparticles;
            this.minLifeTime = minlifetime;
            this.maxLifeTime = maxlifetime;
            this.minInitialSpeed = mininitialspeed;
            this.maxInitialSpeed = maxinitialspeed;
            this.minAcceleration = minacceleration;
            this.maxAcceleration = maxacceleration;
            this.minRotationSpeed = minrotationspeed;
            this.maxRotationSpeed = maxrotationspeed;
            this.minScale = minscale;
            this.maxScale = maxscale;
            this.TypeIsSmoke = typeissmoke;
            this.BaseColor = Color.White;
            this.Alpha = alpha;
            this.Glitter = glitter;
        }

        #endregion

        /// <summary>
        /// Runs from Initialize before the pool is allocated and sets the BlendState that Draw
        /// passes to SpriteBatch.Begin for all of this system's particles. Additive blending sums
        /// overlapping particles' colors and brightens them, while alpha blending lets smoke layers
        /// cover what lies behind.
        /// </summary>
        protected override void InitializeConstants()
        {
            if (TypeIsSmoke)
            {
                blendState = BlendState.AlphaBlend;
            }
            else
            {
                blendState = BlendState.Additive;
            }
        }

        /// <summary>
        /// The base call must come first: it sets p.velocity and p.lifetime, which the braking rule
        /// below reads.
        /// </summary>
        protected override void InitializeParticle(Particle p, Vector2 where)
        {
            base.InitializeParticle(p, where);

            // For non-smoke particles, the random acceleration is replaced by a constant pull
            // against the velocity. It is sized so that the speed lost over the whole lifetime is
            // a fifth of the start speed. Example: velocity (100, 0) and lifetime 2 give
            // acceleration (-10, 0), so after 2 seconds the velocity is (80, 0). A lifetime of 0
            // makes this division give infinity or NaN, but such a particle is never Active, so it
            // is neither updated nor drawn.
            if (!TypeIsSmoke)
                p.acceleration = -p.velocity / p.lifetime / 5;
        }
    }
}
