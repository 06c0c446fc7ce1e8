/*
 * Dialog that reports progress of a long run. The worker writes the public counters directly and
 * then calls UpdatePercentDone. Unless forced, that method refreshes at most every 500 ms. It
 * rewrites only the labels whose counter changed, moves the bar and the time labels, and pumps
 * messages so that Cancel or closing the window can set bCancel. StartTimer should come first,
 * because the elapsed time and the throttle are measured from the times it records.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace VALSANO.FuzzyDupesNet
{
    /// <summary>
    /// Summary description for ProgressForm.
    /// </summary>
    public class ProgressForm : Form
    {
        /// <summary>
        /// Set by the Cancel button or by closing the form; nothing here resets it, so a reused
        /// form keeps it true.
        /// </summary>
        public bool bCancel;
		public long NormalizeCount;
		/// <summary>
		/// Each Last* field remembers the value last shown, so a label is rewritten only when its
		/// counter has changed.
		/// </summary>
		private long LastNormalizeCount;
		public long TrigramCount;
		private long LastTrigramCount;
		public long TrigramChecked;
		private long LastTrigramChecked;
		public long DeepMatchCount;
		private long LastDeepMatchCount;
		public int DupeCount;
		private int LastDupeCount;
		/// <summary>
		/// Shown in brackets beside DupeCount, but refreshed only when DupeCount changes.
		/// </summary>
		public int FoundCount;
		public int ClusterCurrent;
		private int LastClusterCurrent;
		public int ClusterMax;
		private int LastClusterMax;
		public double ClusterAverage;
		private double LastClusterAverage;
		private DateTime StartTime;
		private DateTime LastProgress;

		private System.ComponentModel.IContainer components;
		private ProgressBar PB;
		private Button cmdCancel;
		private GroupBox grpCluster;
		private Label label3;
		private Label label2;
		private Label label1;
		private Label lblClusterAverage;
		private Label lblClusterMax;
		private Label lblClusterCurrent;
		private Label lblStatus;
		private Label label4;
		private Label label5;
		private Label label6;
		private Label label7;
		private Label lblElapsed;
		private Label lblETA;
		private Label lblRecord;
		private Label lblFound;
		private GroupBox groupBox1;
		private Label lblTrigramChecked;
		private Label label8;
		private Label lblTrigramms;
		private Label lblHashSize;
		private GroupBox groupBox2;
		private Label label9;
		private Label lblDeepMatches;
		private GroupBox groupBox3;
		private Label lblNormalizeCount;
		private Label label11;
		private Label lblPercent;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose ( bool disposing )
		{
			if( disposing && components != null )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProgressForm));
			this.PB = new System.Windows.Forms.ProgressBar();
			this.cmdCancel = new System.Windows.Forms.Button();
			this.grpCluster = new System.Windows.Forms.GroupBox();
			this.label3 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.lblClusterAverage = new System.Windows.Forms.Label();
			this.lblClusterMax = new System.Windows.Forms.Label();
			this.lblClusterCurrent = new System.Windows.Forms.Label();
			this.lblStatus = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.label7 = new System.Windows.Forms.Label();
			this.lblElapsed = new System.Windows.Forms.Label();
			this.lblETA = new System.Windows.Forms.Label();
			this.lblRecord = new System.Windows.Forms.Label();
			this.lblFound = new System.Windows.Forms.Label();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.label8 = new System.Windows.Forms.Label();
			this.lblHashSize = new System.Windows.Forms.Label();
			this.lblTrigramChecked = new System.Windows.Forms.Label();
			this.lblTrigramms = new System.Windows.Forms.Label();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.lblDeepMatches = new System.Windows.Forms.Label();
			this.label9 = new System.Windows.Forms.Label();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.lblNormalizeCount = new System.Windows.Forms.Label();
			this.label11 = new System.Windows.Forms.Label();
			this.lblPercent = new System.Windows.Forms.Label();
			this.grpCluster.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.groupBox3.SuspendLayout();
			this.SuspendLayout();
			// 
			// PB
			// 
			resources.ApplyResources(this.PB, "PB");
			this.PB.Name = "PB";
			// 
			// cmdCancel
			// 
			this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			resources.ApplyResources(this.cmdCancel, "cmdCancel");
			this.cmdCancel.Name = "cmdCancel";
			this.cmdCancel.UseVisualStyleBackColor = true;
			this.cmdCancel.Click += new System.EventHandler(this.cmdCancel_Click);
			// 
			// grpCluster
			// 
			this.grpCluster.Controls.Add(this.label3);
			this.grpCluster.Controls.Add(this.label2);
			this.grpCluster.Controls.Add(this.label1);
			this.grpCluster.Controls.Add(this.lblClusterMax);
			this.grpCluster.Controls.Add(this.lblClusterCurrent);
			this.grpCluster.Controls.Add(this.lblClusterAverage);
			resources.ApplyResources(this.grpCluster, "grpCluster");
			this.grpCluster.Name = "grpCluster";
			this.grpCluster.TabStop = false;
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// lblClusterAverage
			// 
			resources.ApplyResources(this.lblClusterAverage, "lblClusterAverage");
			this.lblClusterAverage.BackColor = System.Drawing.Color.Transparent;
			this.lblClusterAverage.Name = "lblClusterAverage";
			// 
			// lblClusterMax
			// 
			resources.ApplyResources(this.lblClusterMax, "lblClusterMax");
			this.lblClusterMax.BackColor = System.Drawing.Color.Transparent;
			this.lblClusterMax.Name = "lblClusterMax";
			// 
			// lblClusterCurrent
			// 
			resources.ApplyResources(this.lblClusterCurrent, "lblClusterCurrent");
			this.lblClusterCurrent.BackColor = System.Drawing.Color.Transparent;
			this.lblClusterCurrent.Name = "lblClusterCurrent";
			// 
			// lblStatus
			// 
			resources.ApplyResources(this.lblStatus, "lblStatus");
			this.lblStatus.Name = "lblStatus";
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			// 
			// label5
			// 
			resources.ApplyResources(this.label5, "label5");
			this.label5.Name = "label5";
			// 
			// label6
			// 
			resources.ApplyResources(this.label6, "label6");
			this.label6.Name = "label6";
			// 
			// label7
			// 
			resources.ApplyResources(this.label7, "label7");
			this.label7.Name = "label7";
			// 
			// lblElapsed
			// 
			resources.ApplyResources(this.lblElapsed, "lblElapsed");
			this.lblElapsed.BackColor = System.Drawing.Color.Transparent;
			this.lblElapsed.Name = "lblElapsed";
			// 
			// lblETA
			// 
			resources.ApplyResources(this.lblETA, "lblETA");
			this.lblETA.BackColor = System.Drawing.Color.Transparent;
			this.lblETA.Name = "lblETA";
			// 
			// lblRecord
			// 
			resources.ApplyResources(this.lblRecord, "lblRecord");
			this.lblRecord.BackColor = System.Drawing.Color.Transparent;
			this.lblRecord.Name = "lblRecord";
			// 
			// lblFound
			// 
			resources.ApplyResources(this.lblFound, "lblFound");
			this.lblFound.BackColor = System.Drawing.Color.Transparent;
			this.lblFound.Name = "lblFound";
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.label8);
			this.groupBox1.Controls.Add(this.lblHashSize);
			this.groupBox1.Controls.Add(this.lblTrigramChecked);
			this.groupBox1.Controls.Add(this.lblTrigramms);
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// label8
			// 
			resources.ApplyResources(this.label8, "label8");
			this.label8.Name = "label8";
			// 
			// lblHashSize
			// 
			resources.ApplyResources(this.lblHashSize, "lblHashSize");
			this.lblHashSize.Name = "lblHashSize";
			// 
			// lblTrigramChecked
			// 
			resources.ApplyResources(this.lblTrigramChecked, "lblTrigramChecked");
			this.lblTrigramChecked.BackColor = System.Drawing.Color.Transparent;
			this.lblTrigramChecked.Name = "lblTrigramChecked";
			// 
			// lblTrigramms
			// 
			resources.ApplyResources(this.lblTrigramms, "lblTrigramms");
			this.lblTrigramms.BackColor = System.Drawing.Color.Transparent;
			this.lblTrigramms.Name = "lblTrigramms";
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.label9);
			this.groupBox2.Controls.Add(this.lblDeepMatches);
			resources.ApplyResources(this.groupBox2, "groupBox2");
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.TabStop = false;
			// 
			// lblDeepMatches
			// 
			resources.ApplyResources(this.lblDeepMatches, "lblDeepMatches");
			this.lblDeepMatches.BackColor = System.Drawing.Color.Transparent;
			this.lblDeepMatches.Name = "lblDeepMatches";
			// 
			// label9
			// 
			resources.ApplyResources(this.label9, "label9");
			this.label9.Name = "label9";
			// 
			// groupBox3
			// 
			this.groupBox3.Controls.Add(this.label11);
			this.groupBox3.Controls.Add(this.lblNormalizeCount);
			resources.ApplyResources(this.groupBox3, "groupBox3");
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.TabStop = false;
			// 
			// lblNormalizeCount
			// 
			resources.ApplyResources(this.lblNormalizeCount, "lblNormalizeCount");
			this.lblNormalizeCount.BackColor = System.Drawing.Color.Transparent;
			this.lblNormalizeCount.Name = "lblNormalizeCount";
			// 
			// label11
			// 
			resources.ApplyResources(this.label11, "label11");
			this.label11.Name = "label11";
			// 
			// lblPercent
			// 
			resources.ApplyResources(this.lblPercent, "lblPercent");
			this.lblPercent.BackColor = System.Drawing.Color.Transparent;
			this.lblPercent.Name = "lblPercent";
			// 
			// ProgressForm
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.groupBox3);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.label7);
			this.Controls.Add(this.label6);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.grpCluster);
			this.Controls.Add(this.cmdCancel);
			this.Controls.Add(this.PB);
			this.Controls.Add(this.lblStatus);
			this.Controls.Add(this.lblElapsed);
			this.Controls.Add(this.lblETA);
			this.Controls.Add(this.lblRecord);
			this.Controls.Add(this.lblFound);
			this.Controls.Add(this.lblPercent);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ProgressForm";
			this.ShowInTaskbar = false;
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ProgressForm_FormClosing);
			this.Load += new System.EventHandler(this.ProgressForm_Load);
			this.grpCluster.ResumeLayout(false);
			this.grpCluster.PerformLayout();
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			this.groupBox3.ResumeLayout(false);
			this.groupBox3.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		public ProgressForm()
		{
			InitializeComponent();
		}
		private void ProgressForm_Load(object sender, System.EventArgs e)
		{
		}
        /// <summary>
        /// Left-pads with zeros to Digits characters, e.g. ("7", 2) gives "07", while a longer
        /// string such as "123" comes back unchanged.
        /// </summary>
        public static string LeadingZero(string S, int Digits)
        {
            while (S.Length < Digits)
            {
                S = "0" + S;
            }
            return S;
        }
        /// <summary>
        /// Rounds to whole seconds, then splits into hours, minutes and seconds, e.g. 3725.4 gives
        /// 01:02:05; hours are not capped at 24.
        /// </summary>
        private string FormatSekunden2hms(double Sekunden)
        {
            if (Sekunden == 0) return "00:00:00";

            Sekunden = Math.Round(Sekunden);
            double Std = Math.Floor(Sekunden / 3600);
            Sekunden = Sekunden % 3600;

            double Min = Math.Floor(Sekunden / 60);
            double Sek = Math.Floor(Sekunden % 60);

            return (LeadingZero(Convert.ToInt32(Std).ToString(), 2) + ":" + LeadingZero(Convert.ToInt32(Min).ToString(), 2) + ":" + LeadingZero(Convert.ToInt32(Sek).ToString(), 2));
        }
        public string Caption
        {
            get { return this.Text; }
            set { this.Text = value; }
        }
        public string Status
        {
            get { return lblStatus.Text; }
            set { lblStatus.Text = value; }
        }
        private void cmdCancel_Click(object sender, EventArgs e)
        {
            this.bCancel = true;
        }

		/// <summary>
		/// Also restarts the 500 ms throttle window, so the first unforced update waits that long.
		/// </summary>
		public void StartTimer()
		{
			StartTime = DateTime.Now;
			lblETA.Text = "00:00:00";
			lblElapsed.Text = "00:00:00";
			lblETA.Update();
			lblElapsed.Update();
			LastProgress = DateTime.Now;
		}

		/// <summary>
		/// Remaining time is extrapolated linearly as elapsed*100/percent minus elapsed, e.g. 30 s
		/// at 25 % gives 120 - 30 = 90 s, shown as 00:01:30; zero percent returns early and keeps
		/// the previous labels.
		/// </summary>
		private void UpdateTimer(double PercentDone)
		{
			if (PercentDone == 0) return;

			TimeSpan T = DateTime.Now - StartTime;
			string S2 = FormatSekunden2hms(T.TotalSeconds);
			string S1;
			if (PercentDone == 0)
			{
				S1 = "-";
			}
			else
			{
				double Wait = (T.TotalSeconds * 100 / PercentDone) - T.TotalSeconds;
				if (Wait < 0) Wait = 0;
				S1 = FormatSekunden2hms(Wait);
			}
			lblElapsed.Text = S2;
			lblETA.Text = S1;
			lblElapsed.Update();
			lblETA.Update();
		}

		public void UpdatePercentDone(int CurrentValue, int MaxValue)
		{
			UpdatePercentDone(CurrentValue, MaxValue, false);
		}
		/// <summary>
		/// A MaxValue of 0 only sets the percent label, which avoids dividing by zero; Force
		/// bypasses the 500 ms throttle.
		/// </summary>
		public void UpdatePercentDone(int CurrentValue, int MaxValue, bool Force)
		{
			if (MaxValue == 0) { 
				lblPercent.Text = "0 %";
				return;
			}
			TimeSpan T = DateTime.Now - LastProgress;
			if (Force || (T.TotalMilliseconds > 500))
			{
				double PercentDone = (double)CurrentValue * 100 / MaxValue;
				PB.Minimum = 0;
				// Maximum is set before Value because ProgressBar rejects a Value outside
				// Minimum..Maximum, so CurrentValue must lie in 0..MaxValue.
				PB.Maximum = MaxValue;
				PB.Value = CurrentValue;

				lblPercent.Text = (Math.Floor(PercentDone)).ToString() + " %";			
                lblRecord.Text = CurrentValue.ToString("n0") + " / " + MaxValue.ToString("n0");
                if (NormalizeCount != LastNormalizeCount) {
					lblNormalizeCount.Text = NormalizeCount.ToString("n0");
					LastNormalizeCount = NormalizeCount;
				}
				if (TrigramCount != LastTrigramCount)
				{
					lblTrigramms.Text = TrigramCount.ToString("n0");
					LastTrigramCount = TrigramCount;
				}
				if (TrigramChecked != LastTrigramChecked)
				{
					lblTrigramChecked.Text = TrigramChecked.ToString("n0");
					LastTrigramChecked = TrigramChecked;
				}
				if (DeepMatchCount != LastDeepMatchCount)
				{
					lblDeepMatches.Text = DeepMatchCount.ToString("n0");
					LastDeepMatchCount = DeepMatchCount;
				}
				if (DupeCount != LastDupeCount)
				{
					lblFound.Text = DupeCount.ToString("n0") + "   (" + FoundCount.ToString("n0") + ")";
					LastDupeCount = DupeCount;
				}
				if (ClusterCurrent != LastClusterCurrent)
				{
					lblClusterCurrent.Text = ClusterCurrent.ToString("n0");
					LastClusterCurrent = ClusterCurrent;
				}
				if (ClusterMax != LastClusterMax) {
					lblClusterMax.Text = ClusterMax.ToString("n0");
					LastClusterMax = ClusterMax;
				}
				if (ClusterAverage != LastClusterAverage) {
					lblClusterAverage.Text = ClusterAverage.ToString("n1");
					LastClusterAverage = ClusterAverage;
				}
				UpdateTimer(PercentDone);
				this.Update();
				// Processes pending window messages, so the form repaints and a Cancel click can
				// run cmdCancel_Click while the caller's loop is running.
				Application.DoEvents();
				// Stamped after the refresh, so the next interval is measured from the end of this
				// one.
				LastProgress = DateTime.Now;
			}
		}

		public void EndTimer()
		{

		}

		/// <summary>
		/// Closing the window counts as cancelling; the close itself still goes ahead.
		/// </summary>
		private void ProgressForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			bCancel = true;
		}
    }
}
