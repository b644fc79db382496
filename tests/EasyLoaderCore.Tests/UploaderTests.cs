/*
 * Checks the lifecycle of Uploader through TestUploader, a subclass that writes its protected
 * fields. A new instance clears the shared HaveOracle flag. FinishUpload writes the closing
 * summary to the log and ends the upload, but only when one was started. Term frees an open log
 * stream and connection. Blocks are allocated with Marshal.AllocHGlobal, which matches the
 * FreeHGlobal call used when they are deleted.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using EasyLoaderCore;
using Xunit;

// HaveOracle is one flag for every Uploader, so the tests that touch it must not run side by side.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace EasyLoaderCore.Tests
{
    /// <summary>
    /// Sets what the native engine would set: that it has Oracle, and an upload in progress.
    /// </summary>
    internal class TestUploader : Uploader
    {
        public static void SetHaveOracle(bool haveOracle)
        {
            m_bHaveOracle = haveOracle;
        }

        public unsafe void Begin(string logPath, bool started)
        {
            this.m_LogPath = logPath;
            this.m_UploadStarted = started;
            this.m_SuccessTablesLoaded = 2;
            this.m_pStartTime = DateTime.Now;
            // 264 bytes matches the declared size of the options block.
            this.m_pOptions = (CMIOptions*)Marshal.AllocHGlobal(264);
        }

        public unsafe void Open()
        {
            // Eight bytes holds each block's single long field. Term frees these blocks, so they
            // must come from AllocHGlobal.
            this.m_ofs = (std.ofstream*)Marshal.AllocHGlobal(8);
            this.m_DBConn = (CMIDBConn*)Marshal.AllocHGlobal(8);
        }

        public unsafe bool Closed()
        {
            return this.m_ofs == null && this.m_DBConn == null;
        }
    }

    public class UploaderTests
    {
        [Fact]
        public void NewInstanceResetsHaveOracleAndRunsUntilTerm()
        {
            TestUploader.SetHaveOracle(true);
            Uploader uploader = new Uploader();
            // The constructor resets the static flag even though it was just set to true.
            Assert.False(Uploader.HaveOracle());

            uploader.SetNetworkStatusChanged(true);
            Assert.True(uploader.IsNetworkStatusChanged());
            Assert.False(uploader.IsUploading());
            Assert.Null(uploader.GetLogFullPath());
            uploader.Term();
        }

        [Fact]
        public void FinishUploadClosesOutOnlyAStartedUpload()
        {
            // The temp file starts empty, so finishing an upload that never started must leave it
            // empty. Finishing the started one appends the count of 2 that Begin set.
            string log = Path.GetTempFileName();
            TestUploader uploader = new TestUploader();

            uploader.Begin(log, false);
            uploader.FinishUpload(new UploadSettings(), false);
            Assert.Equal("", File.ReadAllText(log));

            uploader.Begin(log, true);
            Assert.True(uploader.IsUploading());
            uploader.FinishUpload(new UploadSettings(), false);
            Assert.False(uploader.IsUploading());
            Assert.Contains("Tables loaded: 2", File.ReadAllText(log));
            File.Delete(log);
        }

        [Fact]
        public void TermClosesTheOpenLogAndConnection()
        {
            TestUploader uploader = new TestUploader();
            uploader.Open();
            Assert.False(uploader.Closed());

            uploader.Term();

            Assert.True(uploader.Closed());
        }
    }
}
