using System.Drawing;
using System.Windows.Forms;

namespace Zallanex.Automation.OEM.IXMETORDeviceEditor
{
    partial class CustomButtonPanel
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

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this._customButton = new System.Windows.Forms.Button();
            this._lblDescription = new System.Windows.Forms.TextBox();
            this.SuspendLayout();

            this._customButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this._customButton.Location = new System.Drawing.Point( 218, 3 );
            this._customButton.Name = "_customButton";
            this._customButton.Size = new System.Drawing.Size( 144, 22 );
            this._customButton.TabIndex = 0;
            this._customButton.UseVisualStyleBackColor = true;
            this._customButton.Click += new System.EventHandler(this._customButton_Click);

            this._lblDescription.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            this._lblDescription.BackColor = System.Drawing.SystemColors.Control;
            this._lblDescription.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this._lblDescription.Location = new Point( 3, 8 );
            this._lblDescription.Name = "_lblDescription";
            this._lblDescription.ReadOnly = true;
            this._lblDescription.Size = new Size( 209, 13 );
            this._lblDescription.TabIndex = 2;
            this._lblDescription.TabStop = false;

            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add( this._lblDescription );
            this.Controls.Add( this._customButton );
            this.Margin = new Padding( 0 );
            this.Name = "CustomButtonPanel";
            this.Size = new System.Drawing.Size( 362, 24 );
            this.Load += new System.EventHandler(this.CustomButtonPanel_Load);
            this.ResumeLayout( false );
            this.PerformLayout();
        }
        #endregion

        private System.Windows.Forms.Button _customButton;
        private System.Windows.Forms.TextBox _lblDescription;
    }
}
