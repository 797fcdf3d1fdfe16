using System.IO;
using Microsoft.Win32;
using Xunit;

namespace MyMusicTutor.Tests
{
    public class ActivationTests
    {
        /// <summary>
        /// MainScreen.ActivationOk shows the activation screen when PromptForActivation returns
        /// true. A file with neither a code nor an expiration, and no lock flag stored, is not
        /// activated; its days left are not worked out.
        /// </summary>
        [Fact]
        public void EmptyActivationFileAsksForActivation()
        {
            var lockKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\TaldeRio\\My Music Tutor\\");
            Assert.True(lockKey == null || lockKey.GetValue("LOC") == null, "a lock flag is stored on this machine");
            var fileName = Path.GetTempFileName();
            File.WriteAllLines(fileName, new[] { "", "" });
            string productKey = "";
            string expirationDate = "";
            string lockedFlag = "";
            var daysUntilSoftwareExpires = 7;

            var prompt = Activation.PromptForActivation(fileName, ref productKey, ref daysUntilSoftwareExpires, ref expirationDate, ref lockedFlag);

            File.Delete(fileName);
            Assert.True(prompt);
            Assert.Equal(7, daysUntilSoftwareExpires);
        }
    }
}
