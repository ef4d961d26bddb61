/*
 * Integration tests that drive MainForm the way a user would, filling its fields and clicking
 * Encrypt and then Decrypt on temporary files. A second test checks that a compiled help file sits
 * beside the assembly.
 */
using System;
using System.IO;

using Xunit;

namespace EasyEncrypt.Tests
{
    public class MainFormTests
    {
        [Fact]
        public void EncryptThenDecryptFromTheWindowGivesTheBytesBack()
        {
            string InFile = Path.GetTempFileName();
            string CipherFile = Path.GetTempFileName();
            string PlainFile = Path.GetTempFileName();
            byte[] Data = new byte[10000];
            // A fixed seed makes the random data the same on every run.
            new Random(1).NextBytes(Data);
            File.WriteAllBytes(InFile, Data);

            using (MainForm Form = new MainForm())
            {
                // Button.PerformClick raises Click only on a selectable button, which requires the
                // form to be shown.
                Form.Show();
                Form.mPassword.Text = "secret";
                Form.mInFile.Text = InFile;
                Form.mOutFile.Text = CipherFile;
                // The files are read right afterwards, so the test relies on each run finishing
                // before PerformClick returns.
                Form.mEncrypt.PerformClick();

                Form.mInFile.Text = CipherFile;
                Form.mOutFile.Text = PlainFile;
                Form.mDecrypt.PerformClick();
            }

            Assert.NotEqual(Data, File.ReadAllBytes(CipherFile));
            Assert.Equal(Data, File.ReadAllBytes(PlainFile));
        }

        [Fact]
        public void HelpFileIsCompiledBesideTheExe()
        {
            // CodeBase is a URI, and converting it to a local path gives the folder the assembly
            // was loaded from.
            string ExeFolder = Path.GetDirectoryName(new Uri(typeof(MainForm).Assembly.CodeBase).LocalPath);
            byte[] Help = File.ReadAllBytes(Path.Combine(ExeFolder, "EasyEncrypt.chm"));

            // Compiled HTML Help files begin with the ASCII signature ITSF.
            Assert.Equal("ITSF", System.Text.Encoding.ASCII.GetString(Help, 0, 4));
        }
    }
}
