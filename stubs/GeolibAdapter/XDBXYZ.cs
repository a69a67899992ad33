// Stand-in for GeolibAdapter's point type XDBXYZ: a plain x, y, z triple.
namespace GeolibAdapter
{
    public class XDBXYZ
    {
        public double x { get; set; }
        public double y { get; set; }
        public double z { get; set; }
    }
}
