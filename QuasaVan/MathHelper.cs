using System;

namespace QuasaVan
{
    /// <summary>
    /// Angles in radians used by the hide and show animations.
    /// </summary>
    static class MathHelper
    {
        public const double PiOver2 = Math.PI / 2;
        public const double TwoPi = Math.PI * 2;
    }
}
