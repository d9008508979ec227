// Stand-in for AForge.NET's AForge.Range (AForge.NET is served by no registry here): a float interval.
namespace AForge
{
    public struct Range
    {
        public Range(float min, float max)
        {
            Min = min;
            Max = max;
        }

        public float Min { get; set; }
        public float Max { get; set; }
    }
}
