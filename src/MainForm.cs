/*
 * Builds the launcher window in code and opens websites through a detected browser. The
 * constructor lays out a card with one row per entry in sites, a card with one line per entry in
 * news, and a bottom status bar that a one-second timer rewrites. Every button goes through Open,
 * which calls FindBrowser on each click. FindBrowser checks App Paths registry entries through
 * FindViaAppPaths, then known install folders, for Chrome, Firefox and Internet Explorer in that
 * order. With no browser found, Open hands the URL to the shell; a launch failure is shown in a
 * message box.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;

namespace UiDornelor
{
    class MainForm : Form
    {
        /// <summary>
        /// Shared palette: Bg fills the window and site rows, Card the panels and status bar,
        /// Accent primary buttons, Line secondary button borders, Muted secondary text.
        /// </summary>
        static readonly Color Bg = Color.FromArgb(14, 14, 20);
        static readonly Color Card = Color.FromArgb(23, 23, 31);
        static readonly Color Line = Color.FromArgb(39, 39, 51);
        static readonly Color Accent = Color.FromArgb(138, 108, 255);
        static readonly Color Muted = Color.FromArgb(154, 154, 171);

        /// <summary>
        /// Each entry becomes one row in the website card and one target of the open-all button;
        /// rows sit at a fixed 58-pixel step, and the card is 220 pixels high.
        /// </summary>
        readonly List<Site> sites = new List<Site>
        {
            new Site { Name = "Dornelor VIP",    Url = "https://members.example" },
            new Site { Name = "Payment Order",  Url = "https://checkout.example" },
            new Site { Name = "Jual PB",        Url = "https://shop-one.example" }
        };

        /// <summary>
        /// Each string is shown as one dash-prefixed line in the announcement card, 26 pixels below
        /// the previous one.
        /// </summary>
        readonly string[] news = new string[]
        {
            "Launcher siap dipakai",
            "Edit daftar sites di Program.cs untuk menambah website"
        };

        readonly Label clock = new Label();
        /// <summary>
        /// A Windows Forms timer, so Tick runs on the UI thread and may set clock.Text directly.
        /// </summary>
        readonly Timer timer = new Timer();

        public MainForm()
        {
            Text = "UiDornelor";
            ClientSize = new Size(720, 480);
            MinimumSize = new Size(600, 440);
            StartPosition = FormStartPosition.CenterScreen;
            BackColor = Bg;
            ForeColor = Color.White;
            Font = new Font("Segoe UI", 10f);

            var title = new Label { Text = "UiDornelor",
                Font = new Font("Segoe UI", 18f, FontStyle.Bold),
                AutoSize = true,
                Location = new Point(24, 18),
                ForeColor = Color.White
            };
            Controls.Add(title);

            var subtitle = new Label { Text = "Buka semua website kamu dari satu tempat.", AutoSize = true,
                Location = new Point(26, 58), ForeColor = Muted };
            Controls.Add(subtitle);

            var websitesCard = MakeCard(24, 92, 672, 220);
            // Anchored left and right so the card widens with the window while keeping its height;
            // right-anchored buttons inside it follow its right edge.
            websitesCard.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;

            var cardTitle = new Label { Text = "Website", Font = new Font("Segoe UI", 11f, FontStyle.Bold),
                AutoSize = true, Location = new Point(16, 14) };
            websitesCard.Controls.Add(cardTitle);

            var openAll = MakeButton("Buka semua 3 website", true);
            openAll.Size = new Size(190, 32);
            openAll.Location = new Point(458, 10);
            openAll.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            // Opens the sites in list order with one Open call each; Open catches its own errors,
            // so a failure shows a message box and the loop then continues with the next site.
            openAll.Click += (s, e) => { foreach (var site in sites) Open(site.Url); };
            websitesCard.Controls.Add(openAll);

            // Row tops run 48, 106, 164 for three sites: 54 pixels of row plus a 4-pixel gap, so
            // the third row ends at 218, inside the 220-pixel card.
            int y = 48;
            foreach (var s in sites)
            {
                var row = new Panel { Location = new Point(16, y), Size = new Size(640, 54), BackColor = Bg };
                row.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;

                var siteName = new Label { Text = s.Name, Font = new Font("Segoe UI", 10.5f, FontStyle.Bold),
                    AutoSize = true, Location = new Point(12, 6) };
                var siteUrl = new Label { Text = s.Url, ForeColor = Muted, AutoSize = true,
                    Location = new Point(12, 28), Font = new Font("Segoe UI", 8.5f) };
                var openBtn = MakeButton("Buka", true);
                openBtn.Size = new Size(90, 32);
                openBtn.Location = new Point(540, 11);
                openBtn.Anchor = AnchorStyles.Top | AnchorStyles.Right;
                // Each button's handler captures this row's site, so clicking it opens that row's
                // URL.
                openBtn.Click += (sender, ev) => Open(s.Url);

                row.Controls.Add(siteName);
                row.Controls.Add(siteUrl);
                row.Controls.Add(openBtn);
                websitesCard.Controls.Add(row);
                y += 58;
            }

            Controls.Add(websitesCard);

            var newsCard = MakeCard(24, 326, 672, 110);
            // Anchored on all four sides, so this card takes up any extra height when the window
            // grows.
            newsCard.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;

            var newsTitle = new Label { Text = "Pengumuman", Font = new Font("Segoe UI", 11f, FontStyle.Bold),
                AutoSize = true, Location = new Point(16, 14) };
            newsCard.Controls.Add(newsTitle);

            int ny = 46;
            foreach (var item in news)
            {
                var line = new Label { Text = "-  " + item, AutoSize = true, Location = new Point(16, ny),
                    ForeColor = Color.FromArgb(220, 220, 230) };
                newsCard.Controls.Add(line);
                ny += 26;
            }

            Controls.Add(newsCard);

            clock.AutoSize = false;
            // Docked to the bottom, the 32-pixel bar spans the window's width at every size.
            clock.Dock = DockStyle.Bottom;
            clock.Height = 32;
            clock.TextAlign = ContentAlignment.MiddleCenter;
            clock.ForeColor = Muted;
            clock.BackColor = Card;
            Controls.Add(clock);

            timer.Interval = 1000;
            timer.Tick += (s, e) => clock.Text = "V1.0  |  " + DateTime.Now.ToString("dd MMM yyyy HH:mm:ss");
            timer.Start();
            // Set once right away because the first Tick arrives only after one second; the month
            // abbreviation follows the current culture.
            clock.Text = "V1.0  |  " + DateTime.Now.ToString("dd MMM yyyy HH:mm:ss");
        }

        static Panel MakeCard(int x, int y, int w, int h)
        {
            return new Panel { Location = new Point(x, y), Size = new Size(w, h), BackColor = Card };
        }

        static Button MakeButton(string text, bool primary)
        {
            var b = new Button();
            b.Text = text;
            // Default width follows text length, e.g. "Buka" (4 characters) gets 100; every caller
            // here then sets its own Size.
            b.Size = new Size(text.Length <= 8 ? 100 : 140, 32);
            b.FlatStyle = FlatStyle.Flat;
            b.Cursor = Cursors.Hand;
            b.BackColor = primary ? Accent : Card;
            b.ForeColor = Color.White;
            b.Font = new Font("Segoe UI", 9.5f, FontStyle.Bold);
            b.FlatAppearance.BorderColor = primary ? Accent : Line;
            b.FlatAppearance.BorderSize = 1;
            return b;
        }

        /// <summary>
        /// Returns the default value of the App Paths key for exeName, checking the machine hive
        /// before the user hive, only when that value names an existing file. A missing key, a
        /// non-string or empty value, or a registry error falls through to the next hive and
        /// finally to null.
        /// </summary>
        static string FindViaAppPaths(string exeName)
        {
            string keyPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\" + exeName;
            try
            {
                using (RegistryKey k = Registry.LocalMachine.OpenSubKey(keyPath))
                {
                    if (k != null)
                    {
                        string v = k.GetValue(null) as string;
                        if (!string.IsNullOrEmpty(v) && File.Exists(v)) return v;
                    }
                }
            }
            catch { }
            try
            {
                using (RegistryKey k = Registry.CurrentUser.OpenSubKey(keyPath))
                {
                    if (k != null)
                    {
                        string v = k.GetValue(null) as string;
                        if (!string.IsNullOrEmpty(v) && File.Exists(v)) return v;
                    }
                }
            }
            catch { }
            return null;
        }

        /// <summary>
        /// Returns the first existing executable in a fixed order: Chrome by App Paths, then
        /// Program Files, Program Files (x86) and local app data. Firefox and Internet Explorer
        /// follow the same way, without the per-user folder. Null means none was found.
        /// </summary>
        static string FindBrowser()
        {
            string found = FindViaAppPaths("chrome.exe");
            if (found != null) return found;
            string pf = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
            string pfx86 = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86);
            string local = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            string[] chromePaths = new string[]
            {
                Path.Combine(pf, @"Google\Chrome\Application\chrome.exe"),
                Path.Combine(pfx86, @"Google\Chrome\Application\chrome.exe"),
                Path.Combine(local, @"Google\Chrome\Application\chrome.exe"),
            };
            foreach (string p in chromePaths) if (File.Exists(p)) return p;

            found = FindViaAppPaths("firefox.exe");
            if (found != null) return found;
            string[] firefoxPaths = new string[]
            {
                Path.Combine(pf, @"Mozilla Firefox\firefox.exe"),
                Path.Combine(pfx86, @"Mozilla Firefox\firefox.exe"),
            };
            foreach (string p in firefoxPaths) if (File.Exists(p)) return p;

            found = FindViaAppPaths("iexplore.exe");
            if (found != null) return found;
            string[] iePaths = new string[]
            {
                Path.Combine(pf, @"Internet Explorer\iexplore.exe"),
                Path.Combine(pfx86, @"Internet Explorer\iexplore.exe"),
            };
            foreach (string p in iePaths) if (File.Exists(p)) return p;
            return null;
        }

        static void Open(string url)
        {
            try
            {
                // The search runs again on every call, so a browser installed while the launcher
                // is open is picked up on the next click.
                string browser = FindBrowser();
                if (browser != null)
                {
                    // The URL is wrapped in quotes so the browser receives it as a single
                    // command-line argument.
                    ProcessStartInfo psi = new ProcessStartInfo(browser, "\"" + url + "\"");
                    psi.UseShellExecute = true;
                    Process.Start(psi);
                }
                else
                {
                    // With no browser found, the shell opens the URL with whatever handler is
                    // registered for it.
                    ProcessStartInfo psi = new ProcessStartInfo(url);
                    psi.UseShellExecute = true;
                    Process.Start(psi);
                }
            }
            catch (Exception ex)
            {
                // Any start failure is reported with the URL and the exception text instead of
                // ending the application.
                MessageBox.Show("Gagal membuka " + url + "\n" + ex.Message);
            }
        }
    }
}
