namespace WELVALIA.Management.ADUC.SingleUser
{
	partial class MrkWindow
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.machinesBox = new System.Windows.Forms.ComboBox();
			this.showMrk = new System.Windows.Forms.Button();
			this.resultText = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.componentsBox = new System.Windows.Forms.ComboBox();
			this.label3 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(27, 41);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(93, 13);
			this.label1.TabIndex = 2;
			this.label1.Text = "Choose computer:";
			// 
			// machinesBox
			// 
			this.machinesBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.machinesBox.FormattingEnabled = true;
			this.machinesBox.Location = new System.Drawing.Point(137, 39);
			this.machinesBox.Name = "machinesBox";
			this.machinesBox.Size = new System.Drawing.Size(258, 21);
			this.machinesBox.TabIndex = 3;
			this.machinesBox.SelectedIndexChanged += new System.EventHandler(this.machinesBox_SelectedIndexChanged);
			// 
			// showMrk
			// 
			this.showMrk.Location = new System.Drawing.Point(165, 95);
			this.showMrk.Name = "showMrk";
			this.showMrk.Size = new System.Drawing.Size(100, 23);
			this.showMrk.TabIndex = 6;
			this.showMrk.UseVisualStyleBackColor = true;
			this.showMrk.Click += new System.EventHandler(this.showMrk_Click);
			// 
			// resultText
			// 
			this.resultText.Location = new System.Drawing.Point(137, 66);
			this.resultText.Name = "resultText";
			this.resultText.ReadOnly = true;
			this.resultText.Size = new System.Drawing.Size(258, 20);
			this.resultText.TabIndex = 5;
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(27, 69);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(28, 13);
			this.label2.TabIndex = 4;
			this.label2.Text = "Key:";
			// 
			// componentsBox
			// 
			this.componentsBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.componentsBox.FormattingEnabled = true;
			this.componentsBox.Location = new System.Drawing.Point(137, 12);
			this.componentsBox.Name = "componentsBox";
			this.componentsBox.Size = new System.Drawing.Size(258, 21);
			this.componentsBox.TabIndex = 1;
			this.componentsBox.SelectedIndexChanged += new System.EventHandler(this.componentsBox_SelectedIndexChanged);
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(27, 14);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(102, 13);
			this.label3.TabIndex = 0;
			this.label3.Text = "Choose component:";
			// 
			// MrkWindow
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(409, 141);
			this.Controls.Add(this.componentsBox);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.resultText);
			this.Controls.Add(this.showMrk);
			this.Controls.Add(this.machinesBox);
			this.Controls.Add(this.label1);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "MrkWindow";
			this.ShowIcon = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Master Recovery Key";
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ComboBox machinesBox;
		private System.Windows.Forms.Button showMrk;
		private System.Windows.Forms.TextBox resultText;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.ComboBox componentsBox;
		private System.Windows.Forms.Label label3;
	}
}
