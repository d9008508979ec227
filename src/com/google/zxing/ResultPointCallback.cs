namespace com.google.zxing
{
    /// <summary>
    /// Callback which is invoked when a possible result point (significant
    /// point in the barcode image such as a corner) is found.
    /// </summary>
    public interface ResultPointCallback
    {
        /// <summary>
        /// Invoked for each candidate point, so it may run many times during a single decode.
        /// </summary>
        void foundPossibleResultPoint(ResultPoint point);
    }
}
