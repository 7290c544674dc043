namespace DwarfInn
{
    public static class StainSurface
    {
        // Stain decals have colliders on their own layer; solid-geometry queries leave it out.
        private const int StainLayer = 8;

        public static int WithoutStains(int mask)
        {
            return mask & ~(1 << StainLayer);
        }
    }
}
