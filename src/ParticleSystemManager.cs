/*
 * Keeps a keyed list of ParticleSystemHost objects and drives them each frame. Add rejects null
 * keys and keys that match an existing one without regard to case. It then calls Initialize on the
 * new host's system to build its pool, so spawn settings must be final by then. Update runs a
 * host's effects and particles only while its system is Enabled, and Draw renders only Visible
 * systems. AddParticles turns both flags on, and the system's own Update turns them off once no
 * particle is active.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections;
using System.Collections.Generic;

namespace CALVOBEX.Monogame.ParticleSystem
{

    /// <summary>
    /// Manager for all particle systems in the game.
    /// </summary>
    public class ParticleSystemManager : IEnumerable
    {
        private Matrix globalTransformation;

        public void Reset()
        {
            // Works only on hosts that went through Add, since Reset walks the particle pool that
            // Initialize creates.
            foreach (ParticleSystemHost particleSystemHost in this)
            {
                particleSystemHost.ParticleSystem.Reset();
            }
        }

        #region Public Properties

        public Game game { get; set; }

        public Random random = new Random();

        #endregion

        #region private Members

        private List<ParticleSystemHost> ParticleSystems = new List<ParticleSystemHost>();
     
        #endregion

        /// <summary>
        /// Constructor.
        /// </summary>
        public ParticleSystemManager()
        {
        }

        #region Update and Draw

        /// <summary>
        /// Updates all the enabled particle systems and applies their effects.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            foreach (ParticleSystemHost psh in ParticleSystems)
            {
                if (psh.ParticleSystem.Enabled)
                {
                    // Effects run before the particle update, so a speed or angle they set applies
                    // to particles spawned after this call. Particles already in flight keep their
                    // velocity.
                    psh.ApplyEffects(gameTime);

                    psh.ParticleSystem.Update(gameTime);
                }
            }
        }

        public void Draw(GameTime gameTime, Matrix globalTransformation,
            SpriteBatch spriteBatch)
        {
            foreach (ParticleSystemHost psh in ParticleSystems)
            {
                if (psh.ParticleSystem.Visible)
                {
                    // Each system begins and ends its own SpriteBatch with its own blend state, so
                    // the batch passed in must not already be inside Begin/End. The matrix
                    // argument is used here, not GlobalTransformation.
                    psh.ParticleSystem.Draw(gameTime, globalTransformation,
                        spriteBatch);
                }
            }
        }

        #endregion

        public IEnumerator GetEnumerator()
        {
            return ParticleSystems.GetEnumerator();
        }

        public ParticleSystemHost this[string key]
        {
            get
            {
                int index = KeyToIndex(key);

                if (index > -1)
                {
                    return this[index];
                }
                // A missing key throws a plain Exception here, while a bad position in the integer
                // indexer throws ArgumentOutOfRangeException from the list.
                throw new Exception("Key not found");
            }
        }

        public ParticleSystemHost this[int index]
        {
            get
            {               
                return ParticleSystems[index];
            }
            set
            {               
                ParticleSystems[index] = value;
            }
        }

        #region Extras

        

        public Matrix GlobalTransformation
        {
            get
            {
                return globalTransformation;
            }

            // Copies the matrix into the CameraMatrix of each host in the list at the time of the
            // set. Hosts added later keep their own value until it is set again.
            set
            {
                globalTransformation = value;

                foreach (ParticleSystemHost psh in ParticleSystems)
                {
                    psh.ParticleSystem.CameraMatrix = globalTransformation;
                }
            }
        }
      
        public void Clear()
        {
            ParticleSystems.Clear();
        }

        public int Count
        {
            get 
            {
                return ParticleSystems.Count;      
            }        
        }

        public bool Remove(ParticleSystemHost item)
        {
            return ParticleSystems.Remove(item);          
        }

        public  void RemoveAt( string key)
        {
            // An unknown key becomes index -1, which makes List.RemoveAt throw
            // ArgumentOutOfRangeException.
            RemoveAt(KeyToIndex(key));            
        }

        public void RemoveAt(int index)
        {
            ParticleSystems.RemoveAt(index);       
        }

        public int KeyToIndex(string key)
        {
            for (int i = 0; i < ParticleSystems.Count; i++)
            {
                if(  ParticleSystems[i].Key.ToLower() == key.ToLower() )
                {
                    return i;
                }               
            }

            return -1;
        }

        public void Add(ParticleSystemHost system)
        {
            if (system.Key == null)
            {
                throw new InvalidOperationException(
                             "Key cannot be null!");                
            }
           
            foreach ( ParticleSystemHost item in this.ParticleSystems)
            {
                // Example: with "Fire" already present, adding "FIRE" throws
                // IndexOutOfRangeException, because both lower-case to "fire".
                if( item.Key.ToLower() == system.Key.ToLower() )
                {
                    throw new IndexOutOfRangeException(
                        "Key already exists in this unique collection.");                
                }
            }

            ParticleSystems.Add(system);
            ParticleSystems[ParticleSystems.Count - 1].ParticleSystem.Initialize();
        }  
  
        #endregion


    }
}
