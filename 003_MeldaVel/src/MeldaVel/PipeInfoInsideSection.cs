/*
 * Describes one pipe inside a section: number, name and diameter as text, plus one integer value.
 */
namespace MeldaVel
{
    public class CPipeInfoInsideSection:CBase
    {
        public string Num { get; set; }
        public string Name { get; set; }
        public string Diameter { get; set; }
        public int ValueNumber { get; set; }
    }
}
