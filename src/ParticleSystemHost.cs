/*
 * Bundles one ParticleSystem with a key and a list of effects, which can be looked up by position
 * or by key without regard to case. ParticleSystemManager calls ApplyEffects once per frame for
 * each enabled system, before updating it, so effects can change its spawn settings.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;


namespace CALVOBEX.Monogame.ParticleSystem
{
    public interface GxParticleEffect
    {
        string Key { get; set; }

        string Name { get; set; }

        void ApplyEffect(ParticleSystem particleSystem, GameTime gameTime);
    }

    public class ParticleSystemHost
    {
        public ParticleSystem ParticleSystem { get; set; }

        public List<object> Effects = new List<object>();

        public string Key { get; set; }

        public ParticleSystemHost() { }

        public ParticleSystemHost(string key, ParticleSystem particleSystem)
        {
            Key = key;
            this.ParticleSystem = particleSystem;
        }

        public object this[string key]
        {
            get
            {
                int index = KeyToIndex(key);
                return this[index];
            }
        }

        public object this[int index]
        {
            get
            {               
                return Effects[index];
            }
            set
            {
                Effects[index] = value;
            }
        }

        public int KeyToIndex(string key)
        {
            for (int i = 0; i < Effects.Count; i++)
            {
                // Every entry must implement GxParticleEffect and have a non-null Key, since each
                // one is cast and its Key is lower-cased. A missing key returns -1, which the
                // string indexer passes on to the list, where it throws.
                if (((GxParticleEffect)Effects[i]).Key.ToLower() == key.ToLower())
                {
                    return i;
                }
            }

            return -1;
        }

        internal void ApplyEffects(GameTime gametime)
        {
            if (Effects != null && Effects.Count > 0) 
            {
                for (int i = 0; i < Effects.Count; i++)
                {
                    // Only entries whose exact runtime type is fxFlame run. Null entries and any
                    // other type, subclasses included, are skipped.
                    if (Effects[i] != null 
                        && Effects[i].GetType() == typeof(fxFlame))
                    {
                        ((fxFlame)Effects[i]).ApplyEffect(this.ParticleSystem, gametime);
                    }
                }
            }
        }
    }
}
