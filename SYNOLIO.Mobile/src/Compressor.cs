namespace SYNOLIO.Mobile
{
    /// <summary>
    /// Utility class for compressing and decompressing using GZip compression.
    /// </summary>
    public static class Compressor
    {
        /// <summary>
        /// Compress some binary data.
        /// </summary>
        /// <param name="uncompressed">The uncompressed data you want to compress.</param>
        /// <returns>Compressed data.</returns>
        public static byte[] Compress(byte[] uncompressed)
        {
            byte[] compressed;

            using (System.IO.MemoryStream memoryStream = new System.IO.MemoryStream())
            {
                // Disposing the GZipStream writes the gzip trailer, so the result must be read
                // only after this using block ends.
                using (System.IO.Compression.GZipStream gzipStream = new System.IO.Compression.GZipStream(memoryStream, System.IO.Compression.CompressionMode.Compress))
                {
                    // input stream to compress
                    gzipStream.Write(uncompressed, 0, uncompressed.Length);
                    gzipStream.Flush();
                }

                // output stream of compressed data
                compressed = memoryStream.ToArray();
            }

            return compressed;
        }

        /// <summary>
        /// Decompress something that was compressed with the Compress method.
        /// </summary>
        /// <param name="compressed">The compressed binary data.</param>
        /// <returns>Decompressed data.</returns>
        public static byte[] Decompress(byte[] compressed)
        {
            // Input must be a complete gzip stream; corrupt data throws from Read.
            using (System.IO.MemoryStream compressedStream = new System.IO.MemoryStream(compressed))
            {
                using (System.IO.MemoryStream decompressedStream = new System.IO.MemoryStream())
                {
                    // 4 KB working buffer; output of any size builds up in decompressedStream.
                    byte[] decompressed = new byte[4096];

                    using (System.IO.Compression.GZipStream gzipStream = new System.IO.Compression.GZipStream(compressedStream, System.IO.Compression.CompressionMode.Decompress))
                    {
                        // decompress the stream
                        int readCnt = -1;
                        // Read returns 0 only at the end of the compressed data, and that ends the
                        // loop. The last Write of zero bytes adds nothing.
                        while (readCnt != 0)
                        {
                            readCnt = gzipStream.Read(decompressed, 0, decompressed.Length);
                            decompressedStream.Write(decompressed, 0, readCnt);
                        }

                        gzipStream.Flush();
                    }

                    // decompressed data
                    return decompressedStream.ToArray();
                }
            }
        }
    }

}
