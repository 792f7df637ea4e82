/*
 * Carries one download-progress report, a percentage plus downloaded and total sizes, as event
 * data set once in the constructor and read-only afterwards.
 */
using System;

namespace CyroTra
{
    public class DownloadProgressEventArgs : EventArgs
    {
        public int Percentage { get; }
        public long DownloadedSize { get; }
        public long TotalSize { get; }

        public DownloadProgressEventArgs(int percentage, long downloadedSize, long totalSize)
        {
            Percentage = percentage;
            DownloadedSize = downloadedSize;
            TotalSize = totalSize;
        }
    }
}
