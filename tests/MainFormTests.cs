/*
 * Drives MainForm as Program.Main creates it: the window's content.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace UiDornelor.Tests
{
    public class MainFormTests : IDisposable
    {
        static readonly string[] Urls = { "https://members.example", "https://checkout.example", "https://shop-one.example" };

        readonly MainForm form = new MainForm();

        public MainFormTests()
        {
            form.Show();
        }

        public void Dispose()
        {
            form.Close();
        }

        static IEnumerable<Control> All(Control parent) =>
            parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));

        [Fact]
        public void WindowShowsSitesNewsAndTickingClock()
        {
            var rows = All(form).OfType<Panel>().Where(p => p.Controls.OfType<Button>().Any(b => b.Text == "Buka")).ToList();
            Assert.Equal(new[] { "Dornelor VIP", "Payment Order", "Jual PB" }, rows.Select(r => r.Controls[0].Text));
            Assert.Equal(Urls, rows.Select(r => r.Controls[1].Text));
            Assert.Single(All(form).OfType<Button>(), b => b.Text == "Buka semua 3 website");
            Assert.Equal(new[] { "-  Launcher siap dipakai", "-  Edit daftar sites di Program.cs untuk menambah website" },
                All(form).OfType<Label>().Select(l => l.Text).Where(t => t.StartsWith("-  ")));

            var clock = All(form).OfType<Label>().Single(l => l.Dock == DockStyle.Bottom);
            Action assertClock = () =>
            {
                Assert.StartsWith("V1.0  |  ", clock.Text);
                DateTime.ParseExact(clock.Text.Substring(9), "dd MMM yyyy HH:mm:ss", CultureInfo.CurrentCulture);
            };
            assertClock();
            clock.Text = "";
            var watch = Stopwatch.StartNew();
            while (clock.Text == "" && watch.Elapsed < TimeSpan.FromSeconds(3))
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
            assertClock();
        }
    }
}
