using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;


namespace CDRSettings
{
	/// <summary>
	/// A small modal dialog that asks for one line of text, such as the name of a new key.
	/// </summary>
	public class frmInputText : System.Windows.Forms.Form
	{
		#region Private Data Members
		private System.Windows.Forms.Label labelPrompt;
		private System.Windows.Forms.TextBox textInput;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button buttonCancel;
		private System.ComponentModel.IContainer components = null;
		#endregion

		#region Constructors and Destructors

		private frmInputText()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.labelPrompt = new System.Windows.Forms.Label();
			this.textInput = new System.Windows.Forms.TextBox();
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// labelPrompt
			// 
			this.labelPrompt.Location = new System.Drawing.Point(12, 12);
			this.labelPrompt.Name = "labelPrompt";
			this.labelPrompt.Size = new System.Drawing.Size(376, 32);
			this.labelPrompt.TabIndex = 0;
			// 
			// textInput
			// 
			this.textInput.Location = new System.Drawing.Point(12, 48);
			this.textInput.Name = "textInput";
			this.textInput.Size = new System.Drawing.Size(376, 20);
			this.textInput.TabIndex = 1;
			// 
			// buttonOK
			// 
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Location = new System.Drawing.Point(232, 80);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(75, 23);
			this.buttonOK.TabIndex = 2;
			this.buttonOK.Text = "OK";
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(313, 80);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(75, 23);
			this.buttonCancel.TabIndex = 3;
			this.buttonCancel.Text = "Cancel";
			// 
			// frmInputText
			// 
			this.AcceptButton = this.buttonOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(400, 115);
			this.Controls.Add(this.labelPrompt);
			this.Controls.Add(this.textInput);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.buttonCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmInputText";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "CDR Settings Editor";
			this.ResumeLayout(false);

		}
		#endregion

		#region Public Methods
		/// <summary>
		/// Shows the prompt modal to owner. OK returns the text typed, and Cancel returns
		/// string.Empty.
		/// </summary>
		public static string ShowInputDialog(IWin32Window owner, string strPrompt, string strDefaultText)
		{
			using(frmInputText frmInput = new frmInputText())
			{
				frmInput.labelPrompt.Text = strPrompt;
				frmInput.textInput.Text = strDefaultText;
				if(frmInput.ShowDialog(owner) == DialogResult.OK)
					return frmInput.textInput.Text;
			}
			return string.Empty;
		}
		#endregion
	}
}
