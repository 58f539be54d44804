using System.Collections;
using System.Configuration.Install;
using System.Diagnostics;
using System.Windows.Forms;
using flickrLightning.Tools;

namespace flickrParserInstall
{
	[System.ComponentModel.RunInstaller (true)]
	public class flickrParserInstaller : System.Configuration.Install.Installer
	{

		private System.ComponentModel.IContainer components = null;

		public flickrParserInstaller()
		{
            // This call is required by the Designer.
			InitializeComponent();
		}

        public override void Install (IDictionary savedState )
        {
        }

        public override void Uninstall(IDictionary savedState) {
            // Runs before the shortcut to the feedback page, and the page opens whichever answer
            // is chosen.
            if (MessageBox.Show("Do you want to Delete user data?", "Confirm", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                Trace.WriteLine("Delete dir=" + AppDataPath.BaseDir());
                // The return value is ignored, so a failed or cancelled recycle does not stop the
                // uninstall.
                FileOperationAPIWrapper.MoveToRecycleBinWithConfirmation(AppDataPath.BaseDir());
            }

            // Opens the page in the default browser; an exception thrown here is not caught inside
            // this method.
            Process.Start("http://www.caldenex.com/eng/suggestion_form.asp");
        }

        private static void Main()
        {
        }

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}
		#endregion
	}
}
