namespace CbirDemo
{
  partial class Form1
  {
    private System.ComponentModel.IContainer components = null;

    private System.Windows.Forms.Button openImageButton;

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      this.openImageButton = new System.Windows.Forms.Button();
      this.SuspendLayout();
      // 
      // openImageButton
      // 
      this.openImageButton.Location = new System.Drawing.Point(12, 12);
      this.openImageButton.Name = "openImageButton";
      this.openImageButton.Size = new System.Drawing.Size(29, 23);
      this.openImageButton.TabIndex = 0;
      this.openImageButton.Text = "...";
      this.openImageButton.UseVisualStyleBackColor = true;
      this.openImageButton.Click += new System.EventHandler(this.openImageButton_Click);
      // 
      // Form1
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(350, 252);
      this.Controls.Add(this.openImageButton);
      this.Name = "Form1";
      this.Text = "CBIR limited demo. Copyright www.vendor.example";
      this.ResumeLayout(false);
    }
  }
}
