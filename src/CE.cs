/*
 * Builds a color with another color's red, green and blue and a new alpha given as a float.
 */
using Microsoft.Xna.Framework;

namespace CALVOBEX.Monogame.ParticleSystem
{
    public static class CE
    {
        public static Color FromColor(Color fromColor, float alpha)
        {
            return new Color(new Vector4(fromColor.R / 255f,
                    fromColor.G / 255f, fromColor.B / 255f, alpha));
        }
    }
}
