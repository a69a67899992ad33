/*
 * Plain holder for five text fields describing a declaration, with the date kept as a string
 * rather than a date type.
 */
namespace MeldaVel
{
    public class BaseInfo
    {
        public string DeclareName { get; set; }
        public string DesignName { get; set; }
        public string ProjectName { get; set; }
        public string ProjectLocation { get; set; }
        public string DeclareDate { get; set; }
    }
}
