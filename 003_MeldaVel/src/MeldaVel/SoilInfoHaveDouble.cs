/*
 * Extends CSoilInfo with a depth held as a double.
 */
namespace MeldaVel
{
    public class CSoilInfoHaveDouble: CSoilInfo
    {
        public double dblDepth { get; set; }
    }
}
