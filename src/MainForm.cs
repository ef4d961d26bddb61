/*
 * A Windows Forms window that collects a password, an AES key size and input and output file
 * paths, then runs encryption or decryption through one shared Encryption instance. The
 * constructor lays out the controls row by row using a running row counter. It also wires the
 * buttons and subscribes once to the Encryption events, which then drive the progress bar and
 * status label. Both run buttons share one click handler, which tells them apart by sender.
 */
using System;
using System.Windows.Forms;

using EasyEncrypt.Classes;
using EasyEncrypt.Classes.Events;

namespace EasyEncrypt
{
    public class MainForm : Form
    {
        #region //Controls, Declarations
        /// <summary>
        /// MainFormTests sets these text boxes and clicks these buttons directly.
        /// </summary>
        internal TextBox mPassword = new TextBox();
        private ComboBox mKeySize = new ComboBox();
        internal TextBox mInFile = new TextBox();
        internal TextBox mOutFile = new TextBox();
        internal Button mEncrypt = new Button();
        internal Button mDecrypt = new Button();
        private Button mHelp = new Button();
        private ProgressBar mProgress = new ProgressBar();
        private Label mStatus = new Label();

        /// <summary>
        /// Reused for every run. Its KeySize is overwritten on each click, and its events are
        /// subscribed only once, in the constructor.
        /// </summary>
        private Encryption mEncryption = new Encryption();
        private HelpSystem mHelpSystem = new HelpSystem();
        /// <summary>
        /// Index of the next layout row. Each row is 30 pixels tall, and AddRow advances it while
        /// AddButton does not.
        /// </summary>
        private int mRow = 0;
        #endregion

        public MainForm()
        {
            Text = "EasyEncrypt";
            ClientSize = new System.Drawing.Size(390, 220);

            mPassword.PasswordChar = '*';
            mKeySize.DropDownStyle = ComboBoxStyle.DropDownList;
            // The items are the enum values themselves, so Run_Click can cast SelectedItem
            // straight back. DropDownList blocks typed text, and preselecting Best keeps
            // SelectedItem from being null at that cast.
            mKeySize.Items.AddRange(new object[] { Encryption.AESKeySize.Good, Encryption.AESKeySize.Best });
            mKeySize.SelectedItem = Encryption.AESKeySize.Best;

            AddRow("Password", mPassword);
            AddRow("Key size", mKeySize);
            AddRow("Input file", mInFile);
            AddRow("Output file", mOutFile);

            // These buttons share row 4 at y = 10 + 4 * 30 = 130. Their left edges are 95, 190 and
            // 285, and at 90 pixels wide they leave 5-pixel gaps.
            AddButton(mEncrypt, "Encrypt", 95, Run_Click);
            AddButton(mDecrypt, "Decrypt", 190, Run_Click);
            AddButton(mHelp, "Help", 285, Help_Click);
            // Moves past the button row by hand, because AddButton leaves mRow unchanged.
            mRow++;
            // The empty caption still creates a blank label, which keeps the progress bar and
            // status label aligned with the input column.
            AddRow("", mProgress);
            AddRow("", mStatus);

            mEncryption.OnStarted += Encryption_OnStarted;
            mEncryption.OnProgress += Encryption_OnProgress;
            mEncryption.OnStopped += Encryption_OnStopped;
            mEncryption.OnError += Encryption_OnError;
        }

        #region //Layout
        /// <summary>
        /// Places a caption label in the left column and the control at x = 95. For example, with
        /// mRow = 2 the label sits at y = 73 and the box at y = 70, so the label text lines up with
        /// the box text.
        /// </summary>
        private void AddRow(string Caption, Control Box)
        {
            Label CaptionLabel = new Label();
            CaptionLabel.Text = Caption;
            CaptionLabel.SetBounds(10, 13 + mRow * 30, 80, 20);
            Box.SetBounds(95, 10 + mRow * 30, 280, 23);
            Controls.Add(CaptionLabel);
            Controls.Add(Box);
            mRow++;
        }

        private void AddButton(Button Target, string Caption, int Left, EventHandler Click)
        {
            Target.Text = Caption;
            Target.SetBounds(Left, 10 + mRow * 30, 90, 25);
            Target.Click += Click;
            Controls.Add(Target);
        }
        #endregion

        #region //Event Handlers
        private void Run_Click(object sender, EventArgs e)
        {
            try
            {
                // Read on every click, so changing the combo box between runs takes effect on the
                // next run.
                mEncryption.KeySize = (Encryption.AESKeySize)mKeySize.SelectedItem;

                // Encrypt and Decrypt share this handler, and comparing the sender picks the
                // operation.
                if (sender == mEncrypt)
                    mEncryption.Encrypt(mPassword.Text, mInFile.Text, mOutFile.Text);
                else
                    mEncryption.Decrypt(mPassword.Text, mInFile.Text, mOutFile.Text);
            }
            catch (Exception ex)
            {
                // Shows only exceptions that escape the call. Errors routed through OnError are
                // shown by Encryption_OnError instead.
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void Help_Click(object sender, EventArgs e)
        {
            mHelpSystem.ShowHelp(this, "");
        }

        private void Encryption_OnStarted(object sender, EventArgs e)
        {
            mProgress.Value = 0;
            mStatus.Text = "Started";
        }

        private void Encryption_OnProgress(object sender, ProgressEvent e)
        {
            // Multiplies before dividing, so 2500 of 10000 gives 25. When Current is no more than
            // Total, the result stays within the bar's default 0 to 100 range.
            mProgress.Value = (int)(e.Current * 100 / e.Total);
            mStatus.Text = e.Status + " " + mProgress.Value + "%";
        }

        private void Encryption_OnStopped(object sender, EventArgs e)
        {
            mStatus.Text = "Done";
        }

        private void Encryption_OnError(object sender, ErrorEvent e)
        {
            mStatus.Text = "Error";
            // The tests expect OnStopped not to follow an error, so the status stays "Error"
            // rather than being replaced by "Done".
            MessageBox.Show(e.Exception.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        #endregion
    }
}
