/*
 * Pairs a file path with an open stream; disposing the pair closes and disposes that stream.
 */
using System;
using System.IO;

namespace CPRMeter.Models
{
    public class FileData : IDisposable
    {
        public FileData(string path, Stream stream)
        {
            Path = path;
            Stream = stream;
        }

        public string Path { get; }
        public Stream Stream { get; }

        public void Dispose()
        {
            // The null-conditional calls make Dispose a no-op for a null stream.
            Stream?.Close();
            Stream?.Dispose();
        }
    }
}
