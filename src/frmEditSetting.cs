/*
 * Collects a setting's name, type and value in three text boxes on a fixed-size modal dialog
 * centred on its owner. The three properties read and write the boxes' Text directly, with no copy
 * kept. Whatever the caller sets becomes the starting text, and whatever is in a box when it is
 * read comes back unchanged, with no trimming or checks. OK and Cancel close the dialog through
 * their DialogResult, and as AcceptButton and CancelButton they also answer Enter and Escape.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;


namespace CDRSettings
{
	/// <summary>
	/// The Insert and Modify Setting dialog. frmMain sets the three properties from the selected
	/// row before ShowDialog and reads them back after OK.
	/// </summary>
	public class frmEditSetting : System.Windows.Forms.Form
	{
		#region Private Data Members
		private System.Windows.Forms.Label labelName;
		private System.Windows.Forms.TextBox textName;
		private System.Windows.Forms.Label labelType;
		private System.Windows.Forms.TextBox textType;
		private System.Windows.Forms.Label labelValue;
		private System.Windows.Forms.TextBox textValue;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button buttonCancel;
		/// <summary>
		/// Stays null here, since the designer code adds nothing to it, and Dispose checks for
		/// that.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		#endregion

		#region Constructors and Destructors

		public frmEditSetting()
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

		#region Properties
		public string SettingName
		{
			get { return textName.Text; }
			set { textName.Text = value; }
		}

		public string SettingType
		{
			get { return textType.Text; }
			set { textType.Text = value; }
		}

		public string SettingValue
		{
			get { return textValue.Text; }
			set { textValue.Text = value; }
		}
		#endregion

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.labelName = new System.Windows.Forms.Label();
			this.textName = new System.Windows.Forms.TextBox();
			this.labelType = new System.Windows.Forms.Label();
			this.textType = new System.Windows.Forms.TextBox();
			this.labelValue = new System.Windows.Forms.Label();
			this.textValue = new System.Windows.Forms.TextBox();
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// labelName
			// 
			this.labelName.Location = new System.Drawing.Point(12, 15);
			this.labelName.Name = "labelName";
			this.labelName.Size = new System.Drawing.Size(60, 16);
			this.labelName.TabIndex = 0;
			this.labelName.Text = "&Name:";
			// 
			// textName
			// 
			this.textName.Location = new System.Drawing.Point(78, 12);
			this.textName.Name = "textName";
			this.textName.Size = new System.Drawing.Size(310, 20);
			this.textName.TabIndex = 1;
			// 
			// labelType
			// 
			this.labelType.Location = new System.Drawing.Point(12, 41);
			this.labelType.Name = "labelType";
			this.labelType.Size = new System.Drawing.Size(60, 16);
			this.labelType.TabIndex = 2;
			this.labelType.Text = "&Type:";
			// 
			// textType
			// 
			this.textType.Location = new System.Drawing.Point(78, 38);
			this.textType.Name = "textType";
			this.textType.Size = new System.Drawing.Size(310, 20);
			this.textType.TabIndex = 3;
			// 
			// labelValue
			// 
			this.labelValue.Location = new System.Drawing.Point(12, 67);
			this.labelValue.Name = "labelValue";
			this.labelValue.Size = new System.Drawing.Size(60, 16);
			this.labelValue.TabIndex = 4;
			this.labelValue.Text = "&Value:";
			// 
			// textValue
			// 
			this.textValue.Location = new System.Drawing.Point(78, 64);
			this.textValue.Name = "textValue";
			this.textValue.Size = new System.Drawing.Size(310, 20);
			this.textValue.TabIndex = 5;
			// 
			// buttonOK
			// 
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Location = new System.Drawing.Point(232, 98);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(75, 23);
			this.buttonOK.TabIndex = 6;
			this.buttonOK.Text = "OK";
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(313, 98);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(75, 23);
			this.buttonCancel.TabIndex = 7;
			this.buttonCancel.Text = "Cancel";
			// 
			// frmEditSetting
			// 
			this.AcceptButton = this.buttonOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(400, 133);
			this.Controls.Add(this.labelName);
			this.Controls.Add(this.textName);
			this.Controls.Add(this.labelType);
			this.Controls.Add(this.textType);
			this.Controls.Add(this.labelValue);
			this.Controls.Add(this.textValue);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.buttonCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmEditSetting";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Edit Setting";
			this.ResumeLayout(false);

		}
		#endregion
	}
}
