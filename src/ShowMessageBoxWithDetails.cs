/*
 * A modal dialog like a message box, with a collapsible read-only details box, used to ask Retry
 * or Cancel while the export file already exists. Show builds the form, runs it modally, disposes
 * it and maps the OK button's result to the affirmative answer of the requested button set. The
 * constructor sizes the message area to the text and hides one of two icon labels.
 * detailsBtn_Click grows or shrinks the form to show the details.
 */
using System;
using System.Windows.Forms;
using ExportMetadata.Properties;
using System.Drawing;
using FileHold.DesktopApplication;

namespace ExportMetadata
{
   public class ShowMessageBoxWithDetails : Form
   {
      private Label labelMessage;
      private Button buttonOK;
      private Button buttonCancel;
      private Label labelWarning;
      private Button detailsBtn;
      private Label labelInformation;
      private TextBox detailsTextBox;
      private Panel panelMain;
      private System.ComponentModel.IContainer components = null;

      public static DialogResult Show(IWin32Window owner, string details, string text, string caption)
      {
         return Show(owner, details, text, caption, MessageBoxButtons.OK, MessageBoxIcon.Information);
      }

      public static DialogResult Show(IWin32Window owner, string details, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
      {
         ShowMessageBoxWithDetails messageBox = new ShowMessageBoxWithDetails(details, text, caption, buttons, icon);
         DialogResult result = messageBox.ShowDialog(owner);
         messageBox.Dispose();

         // Only buttonOK returns OK, and for these button sets it stands for Retry or Yes, so
         // callers get the answer they asked for.
         if (result == DialogResult.OK)
         {
            if (buttons == MessageBoxButtons.RetryCancel || buttons == MessageBoxButtons.AbortRetryIgnore)
               result = DialogResult.Retry;
            else if (buttons == MessageBoxButtons.YesNo || buttons == MessageBoxButtons.YesNoCancel)
               result = DialogResult.Yes;
         }

         return result;
      }
      
      private ShowMessageBoxWithDetails(string details, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
      {
         InitializeComponent();

         // Runs after the designer setup so resource texts replace the designer ones, and before
         // the relabelling below so Yes, No and Retry are kept.
         InitializeGlobalResources();

         detailsTextBox.Text = details;
         this.Text = caption;
         labelMessage.Text = text;
         // The label takes fixed fractions of the form's size. If the text, wrapped at that width,
         // is taller, the form grows by the difference: a 115-pixel label and text measuring 150.4
         // give vertChange 151 and 36 more pixels.
         labelMessage.Width = (int)(0.8044444444444444 * this.Width);
         labelMessage.Height = (int)(0.359375 * this.Height);

         Graphics g = Graphics.FromHwnd(this.Handle);
         g.PageUnit = GraphicsUnit.Pixel;
         SizeF sf = g.MeasureString(text, labelMessage.Font, labelMessage.Width);
         g.Dispose();
         int vertChange = (int)(sf.Height) + 1;

         if (vertChange > labelMessage.Height)
            this.Height += vertChange - labelMessage.Height;

         if (buttons == MessageBoxButtons.YesNo)
         {
            buttonOK.Text = Resources.Yes;
            buttonCancel.Text = Resources.No;
            buttonCancel.DialogResult = DialogResult.No;
         }
         else if (buttons == MessageBoxButtons.RetryCancel)
            buttonOK.Text = Resources.Retry;

         // Only Information and Warning are accepted; each one hides the other's label.
         if(icon == MessageBoxIcon.Information)
            labelWarning.Visible = false;
         else if (icon == MessageBoxIcon.Warning)
            labelInformation.Visible = false;
         else
            throw new ArgumentException("Unsupported value", "icon");

         // The details box is sized from the measured message size and stays hidden until the
         // button is pressed.
         detailsTextBox.Size = detailsTextBox.GetPreferredSize(sf.ToSize());
         detailsTextBox.Visible = false;
      }

      private void InitializeGlobalResources()
      {
         buttonOK.Text = Resources.buttonOK;
         buttonCancel.Text = Resources.buttonCancel;
         detailsBtn.Text = Resources.ShowDetails;
      }

      private void detailsBtn_Click(object sender, EventArgs e)
      {
         // The form height changes by the box height plus its vertical margins, and the box is
         // placed just below panelMain on every toggle.
         int expandedTextBoxHeight = detailsTextBox.Height + detailsTextBox.Margin.Vertical;

         if (detailsTextBox.Visible)
         {
            detailsBtn.Text = Resources.ShowDetails;
            this.Height -= expandedTextBoxHeight;
         }
         else
         {
            detailsBtn.Text = Resources.HideDetails;
            this.Height += expandedTextBoxHeight;
         }

         // Update TextBox position
         int xLocation = detailsTextBox.Location.X;
         int yLocation = panelMain.Location.Y + panelMain.Size.Height + panelMain.Margin.Bottom + detailsTextBox.Margin.Top;
         detailsTextBox.Location = new Point(xLocation, yLocation);

         // Toggle details box visibility
         detailsTextBox.Visible = !detailsTextBox.Visible;
      }

      protected override void Dispose(bool disposing)
      {
         if (disposing && (components != null))
            components.Dispose();

         base.Dispose(disposing);
      }

      /// <summary>
      /// Designer-style setup that applies localized resources to each control; buttonOK and
      /// buttonCancel return the OK and Cancel results that Show relies on.
      /// </summary>
      private void InitializeComponent()
      {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ShowMessageBoxWithDetails));
            this.labelMessage = new System.Windows.Forms.Label();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.labelWarning = new System.Windows.Forms.Label();
            this.detailsBtn = new System.Windows.Forms.Button();
            this.labelInformation = new System.Windows.Forms.Label();
            this.detailsTextBox = new System.Windows.Forms.TextBox();
            this.panelMain = new System.Windows.Forms.Panel();
            this.panelMain.SuspendLayout();
            this.SuspendLayout();
            // 
            // labelMessage
            // 
            resources.ApplyResources(this.labelMessage, "labelMessage");
            this.labelMessage.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(76)))), ((int)(((byte)(76)))), ((int)(((byte)(76)))));
            this.labelMessage.Name = "labelMessage";
            // 
            // buttonOK
            // 
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.UseVisualStyleBackColor = true;
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // labelWarning
            // 
            resources.ApplyResources(this.labelWarning, "labelWarning");
            this.labelWarning.Name = "labelWarning";
            // 
            // detailsBtn
            // 
            resources.ApplyResources(this.detailsBtn, "detailsBtn");
            this.detailsBtn.Name = "detailsBtn";
            this.detailsBtn.UseVisualStyleBackColor = true;
            this.detailsBtn.Click += new System.EventHandler(this.detailsBtn_Click);
            // 
            // labelInformation
            // 
            resources.ApplyResources(this.labelInformation, "labelInformation");
            this.labelInformation.Name = "labelInformation";
            // 
            // detailsTextBox
            // 
            resources.ApplyResources(this.detailsTextBox, "detailsTextBox");
            this.detailsTextBox.Name = "detailsTextBox";
            this.detailsTextBox.ReadOnly = true;
            // 
            // panelMain
            // 
            this.panelMain.Controls.Add(this.labelMessage);
            this.panelMain.Controls.Add(this.buttonOK);
            this.panelMain.Controls.Add(this.labelWarning);
            this.panelMain.Controls.Add(this.labelInformation);
            this.panelMain.Controls.Add(this.buttonCancel);
            this.panelMain.Controls.Add(this.detailsBtn);
            resources.ApplyResources(this.panelMain, "panelMain");
            this.panelMain.Name = "panelMain";
            // 
            // ShowMessageBoxWithDetails
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ControlLight;
            this.Controls.Add(this.panelMain);
            this.Controls.Add(this.detailsTextBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ShowMessageBoxWithDetails";
            this.ShowInTaskbar = false;
            this.panelMain.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

      }
   }
}
