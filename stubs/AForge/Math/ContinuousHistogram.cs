// Stand-in for AForge.NET's AForge.Math.ContinuousHistogram: counts of values spread evenly over a range.
namespace AForge.Math
{
    public class ContinuousHistogram
    {
        private readonly int[] values;
        private readonly Range range;

        public ContinuousHistogram(int[] values, Range range)
        {
            this.values = values;
            this.range = range;
        }

        /// <summary>
        /// The range around the median that holds the given fraction of the values; an empty
        /// histogram gives the median point of the whole range.
        /// </summary>
        public Range GetRange(float percent)
        {
            long total = 0;
            foreach (int v in values) total += v;
            int last = values.Length - 1;
            if (total == 0)
            {
                float mid = (range.Min + range.Max) / 2;
                return new Range(mid, mid);
            }

            // Drop (1 - percent) / 2 of the values from each end.
            long outside = (long)((1 - percent) * total / 2);
            int low = 0;
            long sum = 0;
            while (low < last && sum + values[low] <= outside) sum += values[low++];
            int high = last;
            sum = 0;
            while (high > low && sum + values[high] <= outside) sum += values[high--];

            float step = (range.Max - range.Min) / last;
            return new Range(range.Min + low * step, range.Min + high * step);
        }
    }
}
