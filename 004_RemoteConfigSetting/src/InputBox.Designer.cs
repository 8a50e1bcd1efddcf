namespace RemoteConfigSetting
{
    partial class InputBox
    {
        /// <summary>
        /// 必要なデザイナー変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージ リソースを破棄する場合は true を指定し、その他の場合は false を指定します。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows フォーム デザイナーで生成されたコード

        /// <summary>
        /// デザイナー サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディターで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.button_Top = new System.Windows.Forms.Button();
            this.button_Middle = new System.Windows.Forms.Button();
            this.button_Bottom = new System.Windows.Forms.Button();
            this.label_Prompt = new System.Windows.Forms.Label();
            this.textBox_Input = new System.Windows.Forms.TextBox();
            this.pictureBox_Icon = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_Icon)).BeginInit();
            this.SuspendLayout();
            // 
            // button_Top
            // 
            this.button_Top.Location = new System.Drawing.Point(352, 9);
            this.button_Top.Name = "button_Top";
            this.button_Top.Size = new System.Drawing.Size(100, 28);
            this.button_Top.TabIndex = 2;
            this.button_Top.Text = "top - dynamic";
            this.button_Top.UseVisualStyleBackColor = true;
            this.button_Top.Click += new System.EventHandler(this.button_Top_Click);
            this.button_Top.KeyDown += new System.Windows.Forms.KeyEventHandler(this.button_Top_KeyDown);
            // 
            // button_Middle
            // 
            this.button_Middle.Location = new System.Drawing.Point(352, 43);
            this.button_Middle.Name = "button_Middle";
            this.button_Middle.Size = new System.Drawing.Size(100, 28);
            this.button_Middle.TabIndex = 3;
            this.button_Middle.Text = "mid - dynamic";
            this.button_Middle.UseVisualStyleBackColor = true;
            this.button_Middle.Click += new System.EventHandler(this.button_Middle_Click);
            this.button_Middle.KeyDown += new System.Windows.Forms.KeyEventHandler(this.button_Middle_KeyDown);
            // 
            // button_Bottom
            // 
            this.button_Bottom.Location = new System.Drawing.Point(352, 77);
            this.button_Bottom.Name = "button_Bottom";
            this.button_Bottom.Size = new System.Drawing.Size(100, 28);
            this.button_Bottom.TabIndex = 4;
            this.button_Bottom.Text = "bot - dynamic";
            this.button_Bottom.UseVisualStyleBackColor = true;
            this.button_Bottom.Click += new System.EventHandler(this.button_Bottom_Click);
            this.button_Bottom.KeyDown += new System.Windows.Forms.KeyEventHandler(this.button_Bottom_KeyDown);
            // 
            // label_Prompt
            // 
            this.label_Prompt.AutoEllipsis = true;
            this.label_Prompt.Location = new System.Drawing.Point(75, 9);
            this.label_Prompt.Name = "label_Prompt";
            this.label_Prompt.Size = new System.Drawing.Size(271, 71);
            this.label_Prompt.TabIndex = 0;
            this.label_Prompt.Text = "prompt - dynamic";
            // 
            // textBox_Input
            // 
            this.textBox_Input.ImeMode = System.Windows.Forms.ImeMode.Disable;
            this.textBox_Input.Location = new System.Drawing.Point(12, 83);
            this.textBox_Input.Name = "textBox_Input";
            this.textBox_Input.ShortcutsEnabled = false;
            this.textBox_Input.Size = new System.Drawing.Size(334, 22);
            this.textBox_Input.TabIndex = 1;
            this.textBox_Input.Text = "input - dynamic";
            this.textBox_Input.TextChanged += new System.EventHandler(this.textBox_Input_TextChanged);
            this.textBox_Input.KeyDown += new System.Windows.Forms.KeyEventHandler(this.textBox_Input_KeyDown);
            // 
            // pictureBox_Icon
            // 
            this.pictureBox_Icon.Location = new System.Drawing.Point(12, 9);
            this.pictureBox_Icon.Name = "pictureBox_Icon";
            this.pictureBox_Icon.Size = new System.Drawing.Size(57, 50);
            this.pictureBox_Icon.TabIndex = 5;
            this.pictureBox_Icon.TabStop = false;
            // 
            // InputBox
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(464, 113);
            this.ControlBox = false;
            this.Controls.Add(this.pictureBox_Icon);
            this.Controls.Add(this.textBox_Input);
            this.Controls.Add(this.label_Prompt);
            this.Controls.Add(this.button_Middle);
            this.Controls.Add(this.button_Bottom);
            this.Controls.Add(this.button_Top);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Margin = new System.Windows.Forms.Padding(4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "InputBox";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "title - dynamic";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.InputBox_FormClosing);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.InputBox_KeyDown);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_Icon)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button button_Top;
        private System.Windows.Forms.Button button_Middle;
        private System.Windows.Forms.Button button_Bottom;
        private System.Windows.Forms.Label label_Prompt;
        private System.Windows.Forms.TextBox textBox_Input;
        private System.Windows.Forms.PictureBox pictureBox_Icon;
    }
}
