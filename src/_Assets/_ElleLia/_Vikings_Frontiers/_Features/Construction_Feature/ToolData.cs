/*
 * Declares the tool tier enum, ordered Stone, Bronze, Iron, so the default value is Stone.
 */
namespace ElleLia.VF.Construction.Data
{
    public class ToolData
    {
        public enum Tier
        {
            Stone,
            Bronze,
            Iron
        }
    }
}
