namespace TORLATIX.LaserScan {
    partial class dlgLaserScanService {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        protected internal System.Windows.Forms.PictureBox picFrameColor;
        protected internal System.Windows.Forms.PictureBox picFrameGrey;
        protected internal System.Windows.Forms.TextBox txtOutput;
        private System.Windows.Forms.GroupBox grpTesting;
        private System.Windows.Forms.CheckBox chkLogging;
        private System.Windows.Forms.Button btnLoadTestPic;
        private System.Windows.Forms.Button btnGC;
        protected internal System.Windows.Forms.CheckBox chkUnsorted;
        private System.Windows.Forms.Button btnUnloadPic;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        protected internal System.Windows.Forms.Label lblFoundSpots;
        protected internal System.Windows.Forms.Label lblGrabTime;
        protected internal System.Windows.Forms.Label lblSearchTime;
        protected internal System.Windows.Forms.Label lblDrawTime;
        protected internal System.Windows.Forms.Label lblScanTime;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button btnLoadClip;
        private System.Windows.Forms.OpenFileDialog openFileDialog1;
        private System.Windows.Forms.Button btnPlayClip;
        private System.Windows.Forms.GroupBox grpClip;
        private System.Windows.Forms.Button btnResume;
        private System.Windows.Forms.Button btnPause;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.picFrameColor = new System.Windows.Forms.PictureBox();
            this.picFrameGrey = new System.Windows.Forms.PictureBox();
            this.txtOutput = new System.Windows.Forms.TextBox();
            this.grpTesting = new System.Windows.Forms.GroupBox();
            this.chkLogging = new System.Windows.Forms.CheckBox();
            this.btnLoadTestPic = new System.Windows.Forms.Button();
            this.btnGC = new System.Windows.Forms.Button();
            this.chkUnsorted = new System.Windows.Forms.CheckBox();
            this.btnUnloadPic = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label2 = new System.Windows.Forms.Label();
            this.lblScanTime = new System.Windows.Forms.Label();
            this.lblDrawTime = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.lblSearchTime = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.lblGrabTime = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.lblFoundSpots = new System.Windows.Forms.Label();
            this.btnLoadClip = new System.Windows.Forms.Button();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.btnPlayClip = new System.Windows.Forms.Button();
            this.grpClip = new System.Windows.Forms.GroupBox();
            this.btnResume = new System.Windows.Forms.Button();
            this.btnPause = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.picFrameColor)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picFrameGrey)).BeginInit();
            this.grpTesting.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.grpClip.SuspendLayout();
            this.SuspendLayout();
            // 
            // picFrameColor
            // 
            this.picFrameColor.Location = new System.Drawing.Point(8, 8);
            this.picFrameColor.Name = "picFrameColor";
            this.picFrameColor.Size = new System.Drawing.Size(243, 184);
            this.picFrameColor.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.picFrameColor.TabIndex = 16;
            this.picFrameColor.TabStop = false;
            // 
            // picFrameGrey
            // 
            this.picFrameGrey.Location = new System.Drawing.Point(8, 200);
            this.picFrameGrey.Name = "picFrameGrey";
            this.picFrameGrey.Size = new System.Drawing.Size(244, 184);
            this.picFrameGrey.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.picFrameGrey.TabIndex = 17;
            this.picFrameGrey.TabStop = false;
            // 
            // txtOutput
            // 
            this.txtOutput.Location = new System.Drawing.Point(256, 8);
            this.txtOutput.Multiline = true;
            this.txtOutput.Name = "txtOutput";
            this.txtOutput.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtOutput.Size = new System.Drawing.Size(120, 376);
            this.txtOutput.TabIndex = 31;
            // 
            // grpTesting
            // 
            this.grpTesting.Controls.Add(this.chkLogging);
            this.grpTesting.Controls.Add(this.btnLoadTestPic);
            this.grpTesting.Controls.Add(this.btnGC);
            this.grpTesting.Controls.Add(this.chkUnsorted);
            this.grpTesting.Controls.Add(this.btnUnloadPic);
            this.grpTesting.Location = new System.Drawing.Point(392, 248);
            this.grpTesting.Name = "grpTesting";
            this.grpTesting.Size = new System.Drawing.Size(168, 128);
            this.grpTesting.TabIndex = 45;
            this.grpTesting.TabStop = false;
            this.grpTesting.Text = "Testing";
            // 
            // chkLogging
            // 
            this.chkLogging.AutoSize = true;
            this.chkLogging.Location = new System.Drawing.Point(8, 96);
            this.chkLogging.Name = "chkLogging";
            this.chkLogging.Size = new System.Drawing.Size(60, 17);
            this.chkLogging.TabIndex = 43;
            this.chkLogging.Text = "Logging";
            this.chkLogging.UseVisualStyleBackColor = true;
            this.chkLogging.CheckedChanged += new System.EventHandler(this.chkLogging_CheckedChanged);
            // 
            // btnLoadTestPic
            // 
            this.btnLoadTestPic.Location = new System.Drawing.Point(6, 17);
            this.btnLoadTestPic.Name = "btnLoadTestPic";
            this.btnLoadTestPic.Size = new System.Drawing.Size(75, 23);
            this.btnLoadTestPic.TabIndex = 22;
            this.btnLoadTestPic.Text = "Load Pic";
            this.btnLoadTestPic.UseVisualStyleBackColor = true;
            this.btnLoadTestPic.Click += new System.EventHandler(this.btnLoadTestPic_Click);
            // 
            // btnGC
            // 
            this.btnGC.Location = new System.Drawing.Point(89, 17);
            this.btnGC.Name = "btnGC";
            this.btnGC.Size = new System.Drawing.Size(47, 23);
            this.btnGC.TabIndex = 25;
            this.btnGC.Text = "GC";
            this.btnGC.UseVisualStyleBackColor = true;
            this.btnGC.Click += new System.EventHandler(this.btnGC_Click);
            // 
            // chkUnsorted
            // 
            this.chkUnsorted.AutoSize = true;
            this.chkUnsorted.Location = new System.Drawing.Point(8, 72);
            this.chkUnsorted.Name = "chkUnsorted";
            this.chkUnsorted.Size = new System.Drawing.Size(93, 17);
            this.chkUnsorted.TabIndex = 26;
            this.chkUnsorted.Text = "Unsorted";
            this.chkUnsorted.UseVisualStyleBackColor = true;
            // 
            // btnUnloadPic
            // 
            this.btnUnloadPic.Location = new System.Drawing.Point(6, 45);
            this.btnUnloadPic.Name = "btnUnloadPic";
            this.btnUnloadPic.Size = new System.Drawing.Size(75, 23);
            this.btnUnloadPic.TabIndex = 27;
            this.btnUnloadPic.Text = "Unload Pic";
            this.btnUnloadPic.UseVisualStyleBackColor = true;
            this.btnUnloadPic.Click += new System.EventHandler(this.btnUnloadPic_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.lblScanTime);
            this.groupBox1.Controls.Add(this.lblDrawTime);
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.lblSearchTime);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.lblGrabTime);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.label5);
            this.groupBox1.Controls.Add(this.lblFoundSpots);
            this.groupBox1.Location = new System.Drawing.Point(392, 8);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(168, 160);
            this.groupBox1.TabIndex = 46;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Info";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(8, 128);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(52, 13);
            this.label2.TabIndex = 21;
            this.label2.Text = "ScanTime";
            // 
            // lblScanTime
            // 
            this.lblScanTime.AutoSize = true;
            this.lblScanTime.Location = new System.Drawing.Point(96, 128);
            this.lblScanTime.Name = "lblScanTime";
            this.lblScanTime.Size = new System.Drawing.Size(25, 13);
            this.lblScanTime.TabIndex = 20;
            this.lblScanTime.Text = "-";
            // 
            // lblDrawTime
            // 
            this.lblDrawTime.AutoSize = true;
            this.lblDrawTime.Location = new System.Drawing.Point(96, 88);
            this.lblDrawTime.Name = "lblDrawTime";
            this.lblDrawTime.Size = new System.Drawing.Size(25, 13);
            this.lblDrawTime.TabIndex = 18;
            this.lblDrawTime.Text = "-";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(8, 88);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(67, 13);
            this.label4.TabIndex = 19;
            this.label4.Text = "DrawTime";
            // 
            // lblSearchTime
            // 
            this.lblSearchTime.AutoSize = true;
            this.lblSearchTime.Location = new System.Drawing.Point(96, 72);
            this.lblSearchTime.Name = "lblSearchTime";
            this.lblSearchTime.Size = new System.Drawing.Size(25, 13);
            this.lblSearchTime.TabIndex = 16;
            this.lblSearchTime.Text = "-";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(8, 72);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(76, 13);
            this.label3.TabIndex = 17;
            this.label3.Text = "SearchTime";
            // 
            // lblGrabTime
            // 
            this.lblGrabTime.AutoSize = true;
            this.lblGrabTime.Location = new System.Drawing.Point(96, 56);
            this.lblGrabTime.Name = "lblGrabTime";
            this.lblGrabTime.Size = new System.Drawing.Size(25, 13);
            this.lblGrabTime.TabIndex = 14;
            this.lblGrabTime.Text = "-";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(8, 56);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(65, 13);
            this.label1.TabIndex = 15;
            this.label1.Text = "GrabTime";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(8, 24);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(62, 13);
            this.label5.TabIndex = 12;
            this.label5.Text = "FoundSpots";
            // 
            // lblFoundSpots
            // 
            this.lblFoundSpots.AutoSize = true;
            this.lblFoundSpots.Location = new System.Drawing.Point(96, 24);
            this.lblFoundSpots.Name = "lblFoundSpots";
            this.lblFoundSpots.Size = new System.Drawing.Size(25, 13);
            this.lblFoundSpots.TabIndex = 13;
            this.lblFoundSpots.Text = "-";
            // 
            // btnLoadClip
            // 
            this.btnLoadClip.Location = new System.Drawing.Point(8, 16);
            this.btnLoadClip.Name = "btnLoadClip";
            this.btnLoadClip.Size = new System.Drawing.Size(64, 23);
            this.btnLoadClip.TabIndex = 47;
            this.btnLoadClip.Text = "Load clip";
            this.btnLoadClip.UseVisualStyleBackColor = true;
            this.btnLoadClip.Click += new System.EventHandler(this.btnLoadClip_Click);
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.FileName = "openFileDialog1";
            // 
            // btnPlayClip
            // 
            this.btnPlayClip.Location = new System.Drawing.Point(8, 40);
            this.btnPlayClip.Name = "btnPlayClip";
            this.btnPlayClip.Size = new System.Drawing.Size(48, 23);
            this.btnPlayClip.TabIndex = 48;
            this.btnPlayClip.Text = "Play";
            this.btnPlayClip.UseVisualStyleBackColor = true;
            this.btnPlayClip.Click += new System.EventHandler(this.btnPlayClip_Click);
            // 
            // grpClip
            // 
            this.grpClip.Controls.Add(this.btnResume);
            this.grpClip.Controls.Add(this.btnPause);
            this.grpClip.Controls.Add(this.btnPlayClip);
            this.grpClip.Controls.Add(this.btnLoadClip);
            this.grpClip.Location = new System.Drawing.Point(392, 168);
            this.grpClip.Name = "grpClip";
            this.grpClip.Size = new System.Drawing.Size(168, 72);
            this.grpClip.TabIndex = 48;
            this.grpClip.TabStop = false;
            this.grpClip.Text = "Clip";
            // 
            // btnResume
            // 
            this.btnResume.Location = new System.Drawing.Point(104, 40);
            this.btnResume.Name = "btnResume";
            this.btnResume.Size = new System.Drawing.Size(48, 23);
            this.btnResume.TabIndex = 50;
            this.btnResume.Text = "Resume";
            this.btnResume.UseVisualStyleBackColor = true;
            this.btnResume.Click += new System.EventHandler(this.btnResume_Click);
            // 
            // btnPause
            // 
            this.btnPause.Location = new System.Drawing.Point(56, 40);
            this.btnPause.Name = "btnPause";
            this.btnPause.Size = new System.Drawing.Size(48, 23);
            this.btnPause.TabIndex = 49;
            this.btnPause.Text = "Pause";
            this.btnPause.UseVisualStyleBackColor = true;
            this.btnPause.Click += new System.EventHandler(this.btnPause_Click);
            // 
            // dlgLaserScanService
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(568, 392);
            this.Controls.Add(this.grpClip);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.grpTesting);
            this.Controls.Add(this.txtOutput);
            this.Controls.Add(this.picFrameGrey);
            this.Controls.Add(this.picFrameColor);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Name = "dlgLaserScanService";
            this.ShowInTaskbar = false;
            this.Text = "dlgLaserScanAlgo";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.dlgLaserScanService_FormClosing);
            this.Load += new System.EventHandler(this.dlgLaserScanService_Load);
            ((System.ComponentModel.ISupportInitialize)(this.picFrameColor)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picFrameGrey)).EndInit();
            this.grpTesting.ResumeLayout(false);
            this.grpTesting.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.grpClip.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
