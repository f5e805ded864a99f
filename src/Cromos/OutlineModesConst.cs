/*
 * Holds OutlineModes constants: a count matching the enum's four members, and a NotSet sentinel
 * cast from -1, outside the defined values.
 */
namespace Cromos
{
    public static class OutlineModesConst
    {
        public const int NumberOfOutlineModes = 4;
        public const OutlineModes NotSet = (OutlineModes) (-1);
    }
}
