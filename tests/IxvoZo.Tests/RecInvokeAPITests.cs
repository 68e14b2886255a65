/*
 * Drives RecInvokeAPI's screen recorder through its calls, in order and out of order, checking
 * each call's bool result and the status GetRecStatus reports after it.
 */
using System.IO;
using IxvoZo.Modules.Classes;
using Xunit;

namespace IxvoZo.Tests
{
    // RecInvokeAPI keeps static state: each test leaves the recorder stopped and uninitialised.
    public class RecInvokeAPITests
    {
        private static string NewPath()
        {
            // Only a name is made, not a file, so the length check after stopping sees what the
            // recorder wrote.
            return Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".mp4");
        }

        [Fact]
        public void Recording_StartPauseResumeStop_WritesTheFile()
        {
            string path = NewPath();
            Assert.True(RecInvokeAPI.InitializeRec());

            Assert.True(RecInvokeAPI.StartScreenRec(path));
            // Right after starting, the status must equal 1 when read as a plain int.
            Assert.Equal(1, (int)RecInvokeAPI.GetRecStatus());
            Assert.True(RecInvokeAPI.PauseScreenRec());
            Assert.Equal(RecStatus.Rec_Pause, RecInvokeAPI.GetRecStatus());
            Assert.True(RecInvokeAPI.ResumeScreenRec());
            Assert.Equal(RecStatus.Rec_Doing, RecInvokeAPI.GetRecStatus());
            Assert.True(RecInvokeAPI.StopScreenRec());

            // Idle reads as 0 for LanvaTo's MainWindow and as "nothing to stop" for EMarkerControl.StopScreenRec.
            Assert.Equal(RecStatus.Rec_NoRecord, RecInvokeAPI.GetRecStatus());
            Assert.Equal(0, (int)RecInvokeAPI.GetRecStatus());
            Assert.True(new FileInfo(path).Length > 0);
            Assert.True(RecInvokeAPI.UnInitializeRec());
        }

        [Fact]
        public void Recording_RefusesCallsOutOfOrder_AndKeepsItsState()
        {
            // Before InitializeRec, start and the status query are refused and the status reads
            // Rec_Normal; this depends on every test leaving the recorder uninitialised.
            Assert.False(RecInvokeAPI.StartScreenRec(NewPath()));
            Assert.False(RecInvokeAPI.GetScreenRecStatus(1));
            Assert.Equal(RecStatus.Rec_Normal, RecInvokeAPI.GetRecStatus());

            Assert.True(RecInvokeAPI.InitializeRec());
            Assert.False(RecInvokeAPI.PauseScreenRec());
            Assert.False(RecInvokeAPI.StopScreenRec());
            Assert.Equal(RecStatus.Rec_Normal, RecInvokeAPI.GetRecStatus());

            Assert.True(RecInvokeAPI.StartScreenRec(NewPath()));
            // A second start while recording and a resume while not paused are both refused, and
            // Rec_Doing stays.
            Assert.False(RecInvokeAPI.StartScreenRec(NewPath()));
            Assert.False(RecInvokeAPI.ResumeScreenRec());
            Assert.Equal(RecStatus.Rec_Doing, RecInvokeAPI.GetRecStatus());

            Assert.True(RecInvokeAPI.StopScreenRec());
            Assert.True(RecInvokeAPI.UnInitializeRec());
            Assert.False(RecInvokeAPI.StopScreenRec());
        }
    }
}
