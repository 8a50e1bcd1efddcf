/*
 * Holds a color as four fixed integer channels and derives values from them: a scaled brightness,
 * a test of the channel average against an alpha-weighted level, and exact four-channel equality
 * used to recognise opaque black and white.
 */
using System;

namespace MivaDex.VelvoRia.Internal.Util
{
    class ArgbColor
    {
        public static readonly ArgbColor Black = new ArgbColor(255, 0, 0, 0); // Opaque Black
        public static readonly ArgbColor White = new ArgbColor(255, 255, 255, 255); // Opaque White

        readonly int alpha; // 0 ~ 255
        readonly int red; 
        readonly int green;
        readonly int blue;

        public int Alpha => this.alpha; // Alpha
        public int Red => this.red;
        public int Green => this.green;
        public int Blue => this.blue;

        public int Brightness
        {
            get
            {
                float lightFactor = 1.5f;    // Strong effect for monochrome
                if (this.Alpha == 0) return 255; // Convert transparent to white
                // Dividing by 3.0 keeps the fraction before scaling; channels 100,100,100 give
                // 150, while 200,200,200 give 300, clamped below.
                int lightness = (int)((float)((this.Red + this.Green + this.Blue) / 3.0) * lightFactor); // Average lightness over 3 colors
                if (lightness > 255) lightness = 255;
                return lightness;
            }
        }
        
        public ArgbColor(int alpha, int red, int green, int blue)
        {
            this.alpha = alpha;
            this.red = red;
            this.green = green;
            this.blue = blue;
        }

        public ArgbColor(int red, int green, int blue) : this(255, red, green, blue)
        {
        }

        public bool IsBelowLevel(int level)
        {
            // Opacity scales the level: level 128 stays 128 at alpha 255 but becomes 0 at alpha 0,
            // which any non-negative average meets.
            var t = (double)Alpha / 255 * level;

            return t <= ((double)(Red + Green + Blue) / 3);
        }

        public bool IsBlack()
        {
            return this.MatchesColor(Black);
        }

        public bool IsWhite()
        {
            return this.MatchesColor(White);
        }

        public bool MatchesColor(ArgbColor other)
        {
            // Alpha is compared too, so a fully transparent color with zero RGB does not match
            // Black.
            return Alpha == other.Alpha && Red == other.Red && Green == other.Green && Blue == other.Blue;
        }
    }
}
