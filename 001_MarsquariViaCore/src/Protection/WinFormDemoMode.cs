/*
 * Fixed-size dialog with two labels and three buttons whose texts and layout come from resources.
 * Each button sets DialogResult, which closes a modally shown form and hands Retry, OK or Cancel
 * back to the caller. DisableContinue, called before showing the dialog, removes the OK path.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Mars.quariVia.Core.Protection
{
    public class WinFormDemoMode : Form
    {
        private IContainer components;
        private Label label1;
        private Label label2;
        private Button btnRetry;
        private Button btnContinue;
        private Button btnClose;

        public WinFormDemoMode()
        {
            InitializeComponent();
        }

        private void btnRetry_Click( object sender, EventArgs e )
        {
            this.DialogResult = DialogResult.Retry;
        }

        private void btnContinue_Click( object sender, EventArgs e )
        {
            DialogResult = DialogResult.OK;
        }

        private void btnClose_Click( object sender, EventArgs e )
        {
            DialogResult = DialogResult.Cancel;
        }

        public void DisableContinue()
        {
            btnContinue.Enabled = false;
        }

        protected override void Dispose( bool disposing )
        {
            if ( disposing && components != null )
                components.Dispose();

            base.Dispose( disposing );
        }

        /// <summary>
        /// ApplyResources looks up each control by the key given, so these keys must match the
        /// entries in the form's resource file.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager( typeof( WinFormDemoMode ) );
            label1 = new Label();
            label2 = new Label();
            btnRetry = new Button();
            btnContinue = new Button();
            btnClose = new Button();
            SuspendLayout();

            resources.ApplyResources( label1, "label1" );
            label1.Name = "label1";

            resources.ApplyResources( label2, "label2" );
            label2.Name = "label2";

            resources.ApplyResources( btnRetry, "btnRetry" );
            btnRetry.Name = "btnRetry";
            btnRetry.UseVisualStyleBackColor = true;
            btnRetry.Click += btnRetry_Click;

            resources.ApplyResources( btnContinue, "btnContinue" );
            btnContinue.Name = "btnContinue";
            btnContinue.UseVisualStyleBackColor = true;
            btnContinue.Click += btnContinue_Click;

            resources.ApplyResources( btnClose, "btnClose" );
            btnClose.Name = "btnClose";
            btnClose.UseVisualStyleBackColor = true;
            btnClose.Click += btnClose_Click;

            resources.ApplyResources( this, "$this" );
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add( btnClose );
            Controls.Add( btnContinue );
            Controls.Add( btnRetry );
            Controls.Add( label2 );
            Controls.Add( label1 );
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "WinFormDemoMode";
            ResumeLayout( false );
            PerformLayout();
        }
    }
}
