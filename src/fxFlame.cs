/*
 * Steers a ParticleSystem's emission angle and start speed over time so a flame wavers. Each
 * ApplyEffect call moves a current angle in degrees by a random step toward a target. Once it
 * arrives, it picks new targets around a base direction, and now and then it rerolls
 * maxInitialSpeed. Finally it writes the angle to SparkleAngle in radians. Only directional
 * systems read SparkleAngle, and both settings reach only particles spawned afterwards.
 */
using System;
using Microsoft.Xna.Framework;

namespace CALVOBEX.Monogame.ParticleSystem
{
    public class fxFlame : GxParticleEffect
    {
        private float _Direction = -90;
        private float _DirectionTarget = -90;
        private float _DirectionCur = -90;

        private float _Speed = 1f;
        private float _MaxAngle = 20f;
        /// <summary>
        /// Rerolls of maxInitialSpeed land in [MinPower, MinPower + MaxPower), which is [10, 160)
        /// with these defaults.
        /// </summary>
        private float _MinPower = 10f;
        private float _MaxPower = 150f;

        public float WindDirecton = -90f;
        /// <summary>
        /// A roll of NextDouble() &gt; WindChangeIndex passes with probability 1 - WindChangeIndex,
        /// so 0.5 gives even odds. PowerIndex 0.9 likewise gives a 10% chance per call of a new
        /// start speed.
        /// </summary>
        public float WindChangeIndex = 0.5f;
        public float PowerIndex = 0.9f;

        /// <summary>
        /// Still and keep times are both drawn as Min + random × Max, so the defaults give values
        /// from 1 up to 4 seconds.
        /// </summary>
        public float StillTimeMax = 3f;
        public float StillTimeMin = 1f;

        public float KeepTimeMax = 3f;  // Time to keep it in a tuffed position
        public float KeepTimeMin = 1f;

        private float _KeepTo;
        private float _StillTo;

        private float _DirectionKeep;

        private float _Timer;
        private float _KeepTimer;
        /// <summary>
        /// Turn step in degrees used by the next call. It starts at 1, so the first call that moves
        /// the angle moves it by one degree.
        /// </summary>
        private float _CurSpeed = 1f;

        public float KeepDivider = 2f;

        public Random DirectionalRandom
        {
            get { return _DirectionalRandom; }
            set { _DirectionalRandom = value; }
        }

        public Random PowerRandom
        {
            get { return _PowerRandom; }
            set { _PowerRandom = value; }
        }

        public float Direction
        {
            get { return _Direction; }
            set { _Direction = value; }
        }

        public float DirectionTarget
        {
            get { return _DirectionTarget; }
            set { _DirectionTarget = value; }
        }

        public float MinPower
        {
            get { return _MinPower; }
            set { _MinPower = value; }
        }

        public float MaxPower
        {
            get { return _MaxPower; }
            set { _MaxPower = value; }
        }

        public float Speed
        {
            get { return _Speed; }
            set { _Speed = value; }
        }

        public float MaxAngleModifier
        {
            get { return _MaxAngle; }
            set { _MaxAngle = value; }
        }

        private Random _DirectionalRandom = new Random();
        private Random _PowerRandom = new Random();
        private Random random = new Random();

        public string Key { get; set; }

        public string Name { get; set; }

        public fxFlame()
        {
        }

        public fxFlame(Random directionalRandom, Random powerRandom)
        {
            _DirectionalRandom = directionalRandom;
            _PowerRandom = powerRandom;
        }

        /// <summary>
        /// Direction also sets the current and target angles, so the flame starts settled on it. A
        /// maxAngleModifier of 0 with a Direction of 0 switches ApplyEffect to endless spinning.
        /// </summary>
        public fxFlame(float maxAngleModifier, float speed, float Direction, float minPower, float maxPower)
        {
            this.MaxAngleModifier = maxAngleModifier;
            _Speed = speed;
            _Direction = Direction;
            _DirectionCur = Direction;
            _DirectionTarget = Direction;
            _MinPower = minPower;
            _MaxPower = maxPower;
        }

        public fxFlame(float maxAngleModifier, float speed, float Direction, float minPower, float maxPower, float windChangeIndex, float stillTimeMin, float stillTimeMax)
        {
            this.MaxAngleModifier = maxAngleModifier;
            _Speed = speed;
            _Direction = Direction;
            _DirectionCur = Direction;
            _DirectionTarget = Direction;
            _MinPower = minPower;
            _MaxPower = maxPower;
            this.StillTimeMax = stillTimeMax;
            this.StillTimeMin = stillTimeMin;
            this.WindChangeIndex = windChangeIndex;
        }

        public fxFlame(float maxAngleModifier, float speed, float Direction, float minPower, float maxPower, Random directionalRandom, Random powerRandom)
        {
            this.MaxAngleModifier = maxAngleModifier;
            _Speed = speed;
            _Direction = Direction;
            _DirectionCur = Direction;
            _DirectionTarget = Direction;
            _MinPower = minPower;
            _MaxPower = maxPower;
            _DirectionalRandom = directionalRandom;
            _PowerRandom = powerRandom;
        }

        public void ApplyEffect(ParticleSystem particleSystem, GameTime gametime)
        {
            float dt = (float)gametime.ElapsedGameTime.TotalSeconds;

            float r = (float)_DirectionalRandom.NextDouble() * _MaxAngle;

            // Spin mode: the angle grows by a random step each call and wraps back to 0 once past
            // 360. The step added here was computed on the previous call.
            if (_MaxAngle == 0f && _Direction == 0)
            {
                _DirectionCur += _CurSpeed;
                _CurSpeed = _Speed * (float)_DirectionalRandom.NextDouble() * dt;

                if (_DirectionalRandom.NextDouble() > PowerIndex)
                {
                    particleSystem.maxInitialSpeed = _MinPower +
                        (float)_PowerRandom.NextDouble() * _MaxPower;
                }

                if (_DirectionCur > 360)
                {
                    _DirectionCur = 0f;
                }
            }
            else
            {
                // Steps toward the target and clamps, so the angle never overshoots. For example,
                // current -81, target -80 and step 1.5 end at -80 rather than -79.5.
                if (_DirectionCur < _DirectionTarget)
                {
                    _DirectionCur += _CurSpeed;

                    if (_DirectionCur > _DirectionTarget)
                    {
                        _DirectionCur = _DirectionTarget;
                    }
                }
                else if (_DirectionCur > _DirectionTarget)
                {
                    _DirectionCur -= _CurSpeed;

                    if (_DirectionCur < _DirectionTarget)
                    {
                        _DirectionCur = _DirectionTarget;
                    }
                }
                else
                {
                    // Arrived at the target. Once the keep time has run out, a new swing of up to
                    // _MaxAngle around the base direction may start; before that, only small
                    // nudges happen.
                    if (_KeepTimer >= _KeepTo)
                    {
                        r = (float)_DirectionalRandom.NextDouble() * _MaxAngle;

                        // A swing needs both a passed roll and an elapsed still time. Otherwise
                        // the target falls back to WindDirecton and the keep timer is not reset,
                        // so the check repeats on the next arrival.
                        if (_DirectionalRandom.NextDouble() > WindChangeIndex && _Timer >= _StillTo)
                        {
                            _Timer = 0f;

                            // With the same odds, the next swing must first wait out a still time.
                            // Otherwise a _StillTo of 0 lets it start as soon as the keep time
                            // ends.
                            if (_DirectionalRandom.NextDouble() > WindChangeIndex)
                            {
                                _StillTo = StillTimeMin + (float)_DirectionalRandom.NextDouble() * StillTimeMax;
                            }
                            else
                            {
                                _StillTo = 0f;
                            }

                            if (_DirectionalRandom.NextDouble() > 0.5)
                            {
                                // A base direction of 0 is replaced by a random direction in [0,
                                // 360). Example: base -90 and r 12 give a target of -78 or -102.
                                _DirectionTarget = (_Direction != 0 ? _Direction : PickRandomDirection()) + r;
                            }
                            else
                            {
                                _DirectionTarget = (_Direction != 0 ? _Direction : PickRandomDirection()) - r;
                            }

                            // Each new swing starts at full MaxPower speed, which the reroll below
                            // may replace in the same call.
                            particleSystem.maxInitialSpeed = _MaxPower;

                            _KeepTimer = 0f;
                            _KeepTo = KeepTimeMin + (float)_DirectionalRandom.NextDouble() * KeepTimeMax;
                        }
                        else
                        {
                            _DirectionTarget = WindDirecton;
                        }

                        _DirectionKeep = _DirectionTarget;
                    }
                    else
                    {
                        // Within the keep time, the target shifts by at most _MaxAngle /
                        // KeepDivider and stays clamped to the base direction ± _MaxAngle. With
                        // -90, 20 and 2, a nudge is under 10 degrees and the target stays in
                        // [-110, -70].
                        r = (float)_DirectionalRandom.NextDouble() * _MaxAngle / KeepDivider;

                        if (_DirectionalRandom.NextDouble() > WindChangeIndex)
                        {
                            _Timer = 0f;

                            if (_DirectionalRandom.NextDouble() > 0.5)
                            {
                                _DirectionTarget =
                                    MathHelper.Clamp(_DirectionTarget + r,
                                        _Direction - _MaxAngle, _Direction + _MaxAngle);
                            }
                            else
                            {
                                _DirectionTarget =
                                    MathHelper.Clamp(_DirectionTarget - r,
                                        _Direction - _MaxAngle, _Direction + _MaxAngle);
                            }
                        }
                        else
                        {
                            // A failed roll returns the target to the angle chosen at the last
                            // arrival, undoing earlier nudges.
                            _DirectionTarget = _DirectionKeep;
                        }
                    }
                }

                if (_DirectionalRandom.NextDouble() > PowerIndex)
                {
                    particleSystem.maxInitialSpeed = _MinPower +
                        (float)_PowerRandom.NextDouble() * _MaxPower;
                }

                // The step scales with dt, so turning speed is per second: Speed 120 at dt 0.016
                // gives a step below 1.92 degrees.
                _CurSpeed = this._Speed * (float)_DirectionalRandom.NextDouble() * dt;
            }


            _Timer += dt;
            _KeepTimer += dt;

            // SparkleAngle feeds Math.Cos and Math.Sin, which take radians.
            particleSystem.SparkleAngle = MathHelper.ToRadians(_DirectionCur);
        }

        private float PickRandomDirection()
        {
            return MathHelper.ToDegrees(RandomBetween(0f, MathHelper.TwoPi));
        }

        private float RandomBetween(float min, float max)
        {
            return min + (float)random.NextDouble() * (max - min);
        }
    }
}
