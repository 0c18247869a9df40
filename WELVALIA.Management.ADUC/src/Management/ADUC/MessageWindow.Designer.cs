namespace WELVALIA.Management.ADUC
{
	partial class MessageWindow
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MessageWindow));
			this.Message = new System.Windows.Forms.TextBox();
			this.IconImage = new System.Windows.Forms.PictureBox();
			this.Panel = new System.Windows.Forms.Panel();
			this.Button = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.IconImage)).BeginInit();
			this.Panel.SuspendLayout();
			this.SuspendLayout();
			// 
			// Message
			// 
			this.Message.BackColor = System.Drawing.SystemColors.Window;
			this.Message.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.Message.Location = new System.Drawing.Point(62, 25);
			this.Message.Multiline = true;
			this.Message.Name = "Message";
			this.Message.ReadOnly = true;
			this.Message.Size = new System.Drawing.Size(313, 34);
			this.Message.TabIndex = 0;
			this.Message.TabStop = false;
			// 
			// IconImage
			// 
			this.IconImage.BackColor = System.Drawing.SystemColors.Window;
			this.IconImage.Image = ((System.Drawing.Image)(resources.GetObject("IconImage.Image")));
			this.IconImage.Location = new System.Drawing.Point(12, 15);
			this.IconImage.Name = "IconImage";
			this.IconImage.Size = new System.Drawing.Size(50, 46);
			this.IconImage.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.IconImage.TabIndex = 3;
			this.IconImage.TabStop = false;
			// 
			// Panel
			// 
			this.Panel.BackColor = System.Drawing.SystemColors.Window;
			this.Panel.Controls.Add(this.Message);
			this.Panel.Controls.Add(this.IconImage);
			this.Panel.Location = new System.Drawing.Point(0, 1);
			this.Panel.Name = "Panel";
			this.Panel.Size = new System.Drawing.Size(398, 77);
			this.Panel.TabIndex = 1;
			// 
			// Button
			// 
			this.Button.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.Button.Location = new System.Drawing.Point(314, 88);
			this.Button.Name = "Button";
			this.Button.Size = new System.Drawing.Size(75, 23);
			this.Button.TabIndex = 0;
			this.Button.Text = "OK";
			this.Button.UseVisualStyleBackColor = true;
			this.Button.Click += new System.EventHandler(this.button_Click);
			// 
			// MessageWindow
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.Button;
			this.ClientSize = new System.Drawing.Size(398, 120);
			this.Controls.Add(this.Button);
			this.Controls.Add(this.Panel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "MessageWindow";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Shown += new System.EventHandler(this.MessageWindow_Shown);
			((System.ComponentModel.ISupportInitialize)(this.IconImage)).EndInit();
			this.Panel.ResumeLayout(false);
			this.Panel.PerformLayout();
			this.ResumeLayout(false);

		}

		#endregion

		private System.Windows.Forms.TextBox Message;
		private System.Windows.Forms.PictureBox IconImage;
		private System.Windows.Forms.Panel Panel;
		private System.Windows.Forms.Button Button;
	}
}
