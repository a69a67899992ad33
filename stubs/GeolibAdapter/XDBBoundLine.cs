// Stand-in for GeolibAdapter's line segment XDBBoundLine: a start and an end point.
namespace GeolibAdapter
{
    public class XDBBoundLine
    {
        public XDBXYZ startPoint { get; set; }
        public XDBXYZ endPoint { get; set; }
    }
}
