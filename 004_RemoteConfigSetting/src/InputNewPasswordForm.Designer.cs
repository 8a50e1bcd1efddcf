namespace RemoteConfigSetting
{
    partial class InputNewPasswordForm
    {
        /// <summary>
        /// 必要なデザイナー変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージド リソースを破棄する場合は true を指定し、その他の場合は false を指定します。</param>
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InputNewPasswordForm));
            this.Input_New_Password_Title = new System.Windows.Forms.Label();
            this.Cancel_button = new System.Windows.Forms.Button();
            this.OK_button = new System.Windows.Forms.Button();
            this.PlaceholderNewPasswordTextBox = new RemoteConfigSetting.PlaceholderTextBox();
            this.placeholderConfirmInputPasswordTextBox = new RemoteConfigSetting.PlaceholderTextBox();
            this.InpuNewPasswordlabel = new System.Windows.Forms.Label();
            this.InputConfirmNewPassworlabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // Input_New_Password_Title
            // 
            resources.ApplyResources(this.Input_New_Password_Title, "Input_New_Password_Title");
            this.Input_New_Password_Title.Name = "Input_New_Password_Title";
            // 
            // Cancel_button
            // 
            resources.ApplyResources(this.Cancel_button, "Cancel_button");
            this.Cancel_button.Name = "Cancel_button";
            this.Cancel_button.UseVisualStyleBackColor = true;
            this.Cancel_button.Click += new System.EventHandler(this.Cancel_button_Click);
            // 
            // OK_button
            // 
            resources.ApplyResources(this.OK_button, "OK_button");
            this.OK_button.Name = "OK_button";
            this.OK_button.UseVisualStyleBackColor = true;
            this.OK_button.Click += new System.EventHandler(this.OK_button_Click);
            // 
            // PlaceholderNewPasswordTextBox
            // 
            resources.ApplyResources(this.PlaceholderNewPasswordTextBox, "PlaceholderNewPasswordTextBox");
            this.PlaceholderNewPasswordTextBox.Name = "PlaceholderNewPasswordTextBox";
            this.PlaceholderNewPasswordTextBox.Placeholder = "新しいパスワード";
            this.PlaceholderNewPasswordTextBox.ShortcutsEnabled = false;
            this.PlaceholderNewPasswordTextBox.TextChanged += new System.EventHandler(this.placeholderConfirmInputPasswordTextBox_TextChanged);
            // 
            // placeholderConfirmInputPasswordTextBox
            // 
            resources.ApplyResources(this.placeholderConfirmInputPasswordTextBox, "placeholderConfirmInputPasswordTextBox");
            this.placeholderConfirmInputPasswordTextBox.Name = "placeholderConfirmInputPasswordTextBox";
            this.placeholderConfirmInputPasswordTextBox.Placeholder = "新しいパスワード(確認)";
            this.placeholderConfirmInputPasswordTextBox.ShortcutsEnabled = false;
            this.placeholderConfirmInputPasswordTextBox.TextChanged += new System.EventHandler(this.placeholderConfirmInputPasswordTextBox_TextChanged);
            // 
            // InpuNewPasswordlabel
            // 
            resources.ApplyResources(this.InpuNewPasswordlabel, "InpuNewPasswordlabel");
            this.InpuNewPasswordlabel.Name = "InpuNewPasswordlabel";
            // 
            // InputConfirmNewPassworlabel
            // 
            resources.ApplyResources(this.InputConfirmNewPassworlabel, "InputConfirmNewPassworlabel");
            this.InputConfirmNewPassworlabel.Name = "InputConfirmNewPassworlabel";
            // 
            // InputNewPasswordForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ControlBox = false;
            this.Controls.Add(this.InputConfirmNewPassworlabel);
            this.Controls.Add(this.InpuNewPasswordlabel);
            this.Controls.Add(this.placeholderConfirmInputPasswordTextBox);
            this.Controls.Add(this.PlaceholderNewPasswordTextBox);
            this.Controls.Add(this.OK_button);
            this.Controls.Add(this.Cancel_button);
            this.Controls.Add(this.Input_New_Password_Title);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "InputNewPasswordForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.TopMost = true;
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label Input_New_Password_Title;
        private System.Windows.Forms.Button Cancel_button;
        private System.Windows.Forms.Button OK_button;
        private PlaceholderTextBox PlaceholderNewPasswordTextBox;
        private PlaceholderTextBox placeholderConfirmInputPasswordTextBox;
        private System.Windows.Forms.Label InpuNewPasswordlabel;
        private System.Windows.Forms.Label InputConfirmNewPassworlabel;
    }
}
