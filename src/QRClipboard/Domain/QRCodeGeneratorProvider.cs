namespace QRClipboard.Domain
{
    /// <summary>
    /// QRCode Generator provider
    /// </summary>
    public class QRCodeGeneratorProvider
    {
        /// <summary>
        /// protected constructor
        /// </summary>
        protected QRCodeGeneratorProvider()
        {
        }

        /// <summary>
        /// instance
        /// </summary>
        private static QRCodeGeneratorProvider _Instance = new QRCodeGeneratorProvider();

        /// <summary>
        /// Retrieves an instance of the QRCodeGeneratorProvider
        /// </summary>
        public static QRCodeGeneratorProvider Instance
        {
            // The instance is created when the type initializes, so every caller gets the same
            // provider object.
            get { return _Instance; }
        }

        /// <summary>
        /// returns an instance of the default QR Code generator
        /// </summary>
        /// <returns>default QR code generator</returns>
        public IQRCodeGenerator GetGenerator()
        {
            // Each call builds a new generator, so an ImageSize set on one generator does not
            // carry over to the next.
            return new NativeQRCodeGenerator(); 
        }
    } 
}
