/*
 * Exercises the helpers that read diffed content, measure file sizes, decide whether a diff is big
 * and build its message, all against files written into a per-instance temporary folder. The
 * single test builds a DiffViewerData over two files with the same text, one saved without a BOM
 * and one with it. It then checks editability on read and the maximum file size. It checks the
 * big-file decision under a temporary mergetool.conf threshold of 12 bytes, including an entry the
 * downloader reports as pending, and finally the appended identical-contents and encoding notes.
 */
using System;
using System.IO;
using System.Text;

using Codice.CM.Client.Differences;
using Codice.CM.Client.Differences.Graphic;
using MergetoolGui;
using XDiffGui;
using Xunit;

namespace PlasticGui.Tests
{
    [Collection("ConfigFolder")]
    public class DiffMessagesTests
    {
        /// <summary>
        /// A fresh GUID per instance keeps runs from sharing files; the folder is created at the
        /// start of the test, and Write needs it to exist.
        /// </summary>
        readonly string mDir = Path.Combine(Path.GetTempPath(), "diffmsg-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// Treats any entry whose file ends in .remote as pending with size 5000; every other entry
        /// gets -1 and false.
        /// </summary>
        class PendingDownloads : IBigFileDownloader
        {
            public bool ContainsPath(EntryData entry)
            {
                return entry.File.EndsWith(".remote");
            }

            public bool TryGetDownloadSize(EntryData entry, out long size)
            {
                size = ContainsPath(entry) ? 5000 : -1;
                return ContainsPath(entry);
            }
        }

        /// <summary>
        /// Writes the text with the given encoding into mDir and returns the full path.
        /// </summary>
        string Write(string name, string text, Encoding encoding)
        {
            string path = Path.Combine(mDir, name);
            File.WriteAllText(path, text, encoding);
            return path;
        }

        [Fact]
        public void BigFilesEncodingsAndIdenticalContentsAreReported()
        {
            Directory.CreateDirectory(mDir);
            DiffViewerData data = new DiffViewerData(
                new EntryData { File = Write("left.txt", "same text\n", new UTF8Encoding(false)), Encoding = new UTF8Encoding(false) },
                new EntryData { File = Write("right.txt", "same text\n", new UTF8Encoding(true)), Encoding = new UTF8Encoding(true) });
            data.Extension = ".txt";
            data.Message = "Revision 2.";

            bool allowEdit;
            Assert.Equal("same text\n", ContentDataReader.GetContent(data.Left.File, data.Left.Encoding, null, out allowEdit));
            Assert.False(allowEdit);
            ContentDataReader.GetContent(data.Right.File, data.Right.Encoding, data.Right.File, out allowEdit);
            Assert.True(allowEdit);

            // "same text\n" is 10 bytes without a BOM and 13 with the 3-byte UTF-8 BOM, so the
            // right file sets the maximum; the missing third path does not raise it.
            Assert.Equal(13, FileSizeCalculator.GetMaxFileSize(data.Left.File, data.Right.File, Path.Combine(mDir, "missing")));
            TextDiffToolTests.WithConfigFolder("mergetool.conf", "big_file_size=12\n", () =>
            {
                IBigFileChecker checker = new BigFileChecker();
                // 13 bytes exceeds the 12-byte threshold, so the diff is big; rewriting the right
                // file without a BOM makes it 10 bytes and no longer big.
                Assert.True(BigFileDiffCalculator.IsBigFileDiff(data, null, checker));
                File.WriteAllText(data.Right.File, "same text\n", new UTF8Encoding(false));
                Assert.False(BigFileDiffCalculator.IsBigFileDiff(data, null, checker));

                // The .remote path is never written to disk, so the size of 5000 comes from
                // PendingDownloads through the out parameter.
                data.Right.File = Path.Combine(mDir, "right.remote");
                long size;
                Assert.True(BigFileDiffCalculator.IsBigFileDiff(data, new PendingDownloads(), checker, out size));
                Assert.Equal(5000, size);
                Assert.True(BigFileDiffCalculator.IsBigFileDiff(data, new PendingDownloads(), checker));
            });

            // The encoding note compares the Encoding objects on the entries, not the files on
            // disk, so it still names the BOM difference.
            Assert.Equal(
                "Revision 2. Both contents are identical " +
                "The encodings differ: Unicode (UTF-8) on the left, Unicode (UTF-8) with BOM on the right",
                DiffMessageBuilder.AppendContentRelatedMessages(data, false));
            // With matching encodings and true as the flag, the result is the bare message with
            // nothing appended.
            data.Right.Encoding = new UTF8Encoding(false);
            Assert.Equal("Revision 2.", DiffMessageBuilder.AppendContentRelatedMessages(data, true));
            // A null encoding is named None in the message.
            Assert.Equal("The encodings differ: None on the left, Unicode (UTF-8) with BOM on the right",
                EncodingDifferenceMessage.GetEncodingDifferencesMessage(null, Encoding.UTF8));
        }
    }
}
