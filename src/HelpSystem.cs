/*
 * Builds the path of a compiled help file next to the running executable, then opens either its
 * index or a named topic. Failures are shown in a message box instead of being thrown. The path is
 * fixed once in the constructor, while ShowHelp checks on every call that the file exists.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace EasyEncrypt.Classes
{
    class HelpSystem
    {
        public string mHelpFile = "";
        public string mHelpTopic = "";

        public HelpSystem()
        {
            mHelpFile = GetAppPath();

            // GetAppPath already ends in a backslash on success; on failure it returns an empty
            // string, and the path becomes "\EasyEncrypt.chm".
            if (!mHelpFile.EndsWith(@"\"))
                mHelpFile += @"\";

            mHelpFile += "EasyEncrypt.chm";
        }

        private string GetAppPath()
        {
            try
            {
                string sAppPath = Path.GetDirectoryName(Application.ExecutablePath);
                if (!sAppPath.EndsWith(@"\"))
                    sAppPath += @"\";
                return sAppPath;
            }
            catch (Exception ex)
            {
                // Reports the failure and returns an empty directory, so the constructor still
                // completes.
                MessageBox.Show(ex.ToString(), "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return "";
            }
        }

        public void ShowHelp(Control parent, string sSection)
        {
            try
            {
                // A missing file is reported once per call, and nothing is opened.
                if (!File.Exists(mHelpFile))
                {
                    MessageBox.Show("Help file not found!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                // An empty section opens the help index; any other string is passed on as a topic
                // name.
                if (sSection == "")
                { 
                    Help.ShowHelpIndex(parent, mHelpFile);
                }
                else
                {
                    Help.ShowHelp(parent, mHelpFile, sSection);
                }

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString(), "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}
