/*
 * Wraps an ActiveX DVD ripper in a WinForms user control that fills its area, restores the
 * ripper's saved OCX state from resources, and then sets its license key once construction
 * finishes.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DVDRipperLibrary {
    public class DVDRipperControl : System.Windows.Forms.UserControl {
        private System.ComponentModel.IContainer components;
        public AxdvdripperLib.Axdvdripper axdvdripper;

        public DVDRipperControl() {
            InitializeComponent();
            // This must follow InitializeComponent, which creates axdvdripper; before that call
            // the field is null.
            axdvdripper.LicenseKey = "YOUR_LICENSE_KEY";
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            // Only the designer container is disposed here; base.Dispose releases the child
            // controls, including axdvdripper.
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DVDRipperControl));
            this.axdvdripper = new AxdvdripperLib.Axdvdripper();
            ((System.ComponentModel.ISupportInitialize)(this.axdvdripper)).BeginInit();
            this.SuspendLayout();
            // 
            // axdvdripper
            // 
            this.axdvdripper.Dock = System.Windows.Forms.DockStyle.Fill;
            this.axdvdripper.Enabled = true;
            this.axdvdripper.Location = new System.Drawing.Point(0, 0);
            this.axdvdripper.Name = "axdvdripper";
            this.axdvdripper.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("axdvdripper.OcxState")));
            this.axdvdripper.Size = new System.Drawing.Size(300, 200);
            this.axdvdripper.TabIndex = 0;
            // 
            // DVDRipperControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.axdvdripper);
            this.Name = "DVDRipperControl";
            this.Size = new System.Drawing.Size(300, 200);
            ((System.ComponentModel.ISupportInitialize)(this.axdvdripper)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
