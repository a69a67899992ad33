/*
 * One grid row of pipe data; coordinates and length are held as preformatted strings.
 */
namespace MeldaVel
{
    public class CPipeInfo
    {
        public string PipeName { get; set; }
        public string StartPos { get; set; }
        public string EndPos { get; set; }
        public string Length { get; set; }
        public string Diameter { get; set; }
    }
}
