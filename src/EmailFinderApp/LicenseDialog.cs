/*
 * Shows and changes the stored license through a fixed-size form whose buttons call the static
 * license store and then redraw the form's state. The constructor sets the window style and calls
 * BuildUI once. BuildUI creates a header panel and a body panel, fills the key box from the saved
 * key, and wires three click handlers. Activate sends the trimmed text to the store and shows its
 * message in green or red. Deactivate clears the store and the box. Both then refresh the status
 * line, which rereads the saved key each time.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace EmailFinderApp
{
    public class LicenseDialog : Form
    {
        /// <summary>
        /// Holds the key the user types; it starts with the saved license and is emptied on
        /// deactivation.
        /// </summary>
        private TextBox txtKey;
        /// <summary>
        /// Top line of the body showing whether a verified key is saved; only UpdateStatusLabel
        /// writes to it.
        /// </summary>
        private Label lblStatus;
        /// <summary>
        /// Result line for the last Activate or Deactivate click, colored green, red or amber by
        /// outcome.
        /// </summary>
        private Label lblMsg;

        public LicenseDialog()
        {
            this.Text = "Email Finder PRO — Commercial Licensing";
            this.Size = new Size(580, 420);
            this.StartPosition = FormStartPosition.CenterParent;
            this.BackColor = Color.FromArgb(15, 23, 42);
            this.ForeColor = Color.White;
            this.Font = new Font("Segoe UI", 9.5f);
            // The body's controls use fixed pixel positions, so the window is kept at one size
            // rather than resizable.
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;

            BuildUI();
        }

        /// <summary>
        /// Header and body are docked, while the controls inside the body sit at absolute points in
        /// a 510-pixel-wide column starting at x=24.
        /// </summary>
        private void BuildUI()
        {
            Panel header = new Panel { Dock = DockStyle.Top, Height = 65, Padding = new Padding(20, 12, 20, 8), BackColor = Color.FromArgb(30, 41, 59) };
            Label lblTitle = new Label { Text = "🔑 Email Finder PRO Licensing", Font = new Font("Segoe UI", 13f, FontStyle.Bold), ForeColor = Color.White, Dock = DockStyle.Top, AutoSize = true };
            Label lblSub = new Label { Text = "Unlock up to 500 pages per search and 1,000+ extracted email contacts.", Font = new Font("Segoe UI", 9f), ForeColor = Color.FromArgb(148, 163, 184), Dock = DockStyle.Bottom, AutoSize = true };
            header.Controls.Add(lblTitle);
            header.Controls.Add(lblSub);
            this.Controls.Add(header);

            Panel body = new Panel { Dock = DockStyle.Fill, Padding = new Padding(24, 16, 24, 16) };

            // With UseMnemonic off, an ampersand in the status text is shown as written rather
            // than taken as an access-key marker.
            lblStatus = new Label { Dock = DockStyle.Top, Height = 36, UseMnemonic = false, Font = new Font("Segoe UI", 10f, FontStyle.Bold), TextAlign = ContentAlignment.MiddleLeft };
            // This call has to come after lblStatus is assigned, because UpdateStatusLabel writes
            // to that field.
            UpdateStatusLabel();
            body.Controls.Add(lblStatus);

            // The docked status label takes the body's top 16 padding plus 36 height, which is 52
            // pixels, so y=60 places this label just below it.
            Label lblKey = new Label { Text = "Enter License Key (Format: SELDAREN-EMAIL-XXXXXXXX-XXXXXXXX):", Font = new Font("Segoe UI", 9f, FontStyle.Bold), ForeColor = Color.FromArgb(203, 213, 225), Location = new Point(24, 60), AutoSize = true };
            body.Controls.Add(lblKey);

            // Starts with whatever key is saved, or empty when none can be read, even if that key
            // no longer verifies.
            txtKey = new TextBox
            {
                Font = new Font("Consolas", 11f),
                BackColor = Color.FromArgb(30, 41, 59),
                ForeColor = Color.White,
                BorderStyle = BorderStyle.FixedSingle,
                Location = new Point(24, 86),
                Width = 510,
                Text = LicenseManager.GetSavedKey()
            };
            body.Controls.Add(txtKey);

            lblMsg = new Label { Location = new Point(24, 122), Width = 510, Height = 30, Font = new Font("Segoe UI", 9f), ForeColor = Color.FromArgb(148, 163, 184) };
            body.Controls.Add(lblMsg);

            Button btnActivate = new Button
            {
                Text = "⚡ Activate PRO",
                Font = new Font("Segoe UI", 10f, FontStyle.Bold),
                BackColor = Color.FromArgb(16, 185, 129),
                ForeColor = Color.White,
                FlatStyle = FlatStyle.Flat,
                Location = new Point(24, 160),
                Size = new Size(160, 38),
                Cursor = Cursors.Hand
            };
            btnActivate.FlatAppearance.BorderSize = 0;
            btnActivate.Click += (s, e) =>
            {
                // The store trims again and uppercases before verifying and saving, so surrounding
                // spaces or lowercase letters never cause a rejection.
                string key = txtKey.Text.Trim();
                string m;
                // m carries the store's message in both outcomes, so the same label shows either
                // the success text or the failure reason.
                if (LicenseManager.ActivateKey(key, out m))
                {
                    lblMsg.ForeColor = Color.FromArgb(16, 185, 129);
                    lblMsg.Text = "✅ " + m;
                    // Refreshing after a successful save makes the status line reread the file
                    // just written.
                    UpdateStatusLabel();
                    MessageBox.Show("Email Finder PRO activated successfully!", "PRO Active", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                else
                {
                    // On failure nothing was saved, so the status line is left unchanged.
                    lblMsg.ForeColor = Color.FromArgb(239, 68, 68);
                    lblMsg.Text = "❌ " + m;
                }
            };
            body.Controls.Add(btnActivate);

            Button btnBuy = new Button
            {
                Text = "💳 Buy PRO License ($19.00 - PayPal)",
                Font = new Font("Segoe UI", 10f, FontStyle.Bold),
                BackColor = Color.FromArgb(2, 132, 199),
                ForeColor = Color.White,
                FlatStyle = FlatStyle.Flat,
                Location = new Point(196, 160),
                Size = new Size(245, 38),
                Cursor = Cursors.Hand
            };
            btnBuy.FlatAppearance.BorderSize = 0;
            btnBuy.Click += (s, e) =>
            {
                try
                {
                    // Opening the URL depends on the shell handing it to a browser; any exception
                    // is caught and shown in a message box instead of escaping the click handler.
                    System.Diagnostics.Process.Start(LicenseManager.BuyUrl);
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Could not open browser: " + ex.Message);
                }
            };
            body.Controls.Add(btnBuy);

            Button btnDeact = new Button
            {
                Text = "Deactivate",
                Font = new Font("Segoe UI", 9f),
                BackColor = Color.FromArgb(51, 65, 85),
                ForeColor = Color.FromArgb(203, 213, 225),
                FlatStyle = FlatStyle.Flat,
                Location = new Point(452, 160),
                Size = new Size(82, 38),
                Cursor = Cursors.Hand
            };
            btnDeact.FlatAppearance.BorderSize = 0;
            btnDeact.Click += (s, e) =>
            {
                // Afterwards the status line is refreshed from disk, so it shows what is actually
                // saved.
                LicenseManager.Deactivate();
                txtKey.Text = "";
                lblMsg.ForeColor = Color.FromArgb(234, 179, 8);
                lblMsg.Text = "License deactivated. Reverted to trial mode.";
                UpdateStatusLabel();
            };
            body.Controls.Add(btnDeact);

            Label lblLimits = new Label
            {
                Text = "⭐ PRO Features:\n• Up to 500 search pages per query\n• Up to 1,000+ verified email contacts parsed per query\n• Multi-threaded asynchronous deep scraping\n• Unlimited CSV / TXT list exports without watermarks",
                Font = new Font("Segoe UI", 9f),
                ForeColor = Color.FromArgb(148, 163, 184),
                Location = new Point(24, 214),
                Size = new Size(510, 80)
            };
            body.Controls.Add(lblLimits);

            this.Controls.Add(body);
            // Docked last, the body fills what the header leaves instead of lying under it.
            body.BringToFront();
        }

        /// <summary>
        /// IsLicensed reads and verifies the saved file on every call, so the label reflects what
        /// is on disk, not a cached flag.
        /// </summary>
        private void UpdateStatusLabel()
        {
            if (LicenseManager.IsLicensed())
            {
                lblStatus.Text = "🌟 PRO Active — Fully Unlocked Commercial License";
                lblStatus.ForeColor = Color.FromArgb(16, 185, 129);
            }
            else
            {
                lblStatus.Text = "⚠️ Trial Mode — Capped at 20 pages & 25 emails per search";
                lblStatus.ForeColor = Color.FromArgb(234, 179, 8);
            }
        }
    }
}
