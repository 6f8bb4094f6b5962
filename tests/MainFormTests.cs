/*
 * Drives MainForm as Program.Main creates it: the window's content, and its buttons against the
 * stand-in browser in stubs/, registered through Mono's registry for the length of each test.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace UiDornelor.Tests
{
    /// <summary>
    /// Each test builds a new MainForm, shows it, and points the launched program's log at a fresh
    /// temporary folder through the BROWSER_LOG environment variable. A 100 ms timer records the
    /// text of every other open form and closes it, so a modal message box ends up in messages
    /// instead of blocking the test. Tests register a program path under App Paths in the machine
    /// or user hive, click buttons found by their text, then poll with Until while pumping
    /// messages. Dispose undoes the registry keys and the folder, and parallel runs are disabled
    /// because the environment variable and registry keys are shared by all tests.
    /// </summary>
    public class MainFormTests : IDisposable
    {
        /// <summary>
        /// Register and Dispose append an executable name to this prefix to get the full key path.
        /// </summary>
        const string AppPaths = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\";
        /// <summary>
        /// Four levels up from the test output folder; the path is made absolute so that it can be
        /// stored in the registry and copied.
        /// </summary>
        static readonly string Stub = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory,
            "..", "..", "..", "..", "stubs", "browser"));
        /// <summary>
        /// The order must match the rows on the form: the first test compares the rows against it,
        /// and index 1 is expected to be the checkout row.
        /// </summary>
        static readonly string[] Urls = { "https://members.example", "https://checkout.example", "https://shop-one.example" };

        /// <summary>
        /// A random name, so each test gets its own folder.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        readonly string log;
        readonly MainForm form = new MainForm();
        readonly System.Windows.Forms.Timer closer = new System.Windows.Forms.Timer { Interval = 100 };
        readonly List<string> messages = new List<string>();

        public MainFormTests()
        {
            Directory.CreateDirectory(dir);
            log = Path.Combine(dir, "browser.log");
            // This is set process-wide and stays set after the test, so the one test that needs it
            // unset clears it itself.
            Environment.SetEnvironmentVariable("BROWSER_LOG", log);
            form.Show();
            // Closes every message box as it comes, so that a test reads it instead of hanging.
            closer.Tick += (s, e) =>
            {
                // ToList takes a copy first, because closing a box removes it from OpenForms while
                // that collection is being enumerated.
                foreach (var box in Application.OpenForms.Cast<Form>().Where(f => f != form).ToList())
                {
                    // This reads the non-public field msgbox_text by reflection; a form without
                    // that field makes GetField return null, and the call then throws.
                    messages.Add((string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box));
                    box.Close();
                }
            };
            closer.Start();
        }

        public void Dispose()
        {
            closer.Dispose();
            form.Close();
            // With false, DeleteSubKeyTree ignores missing keys, so tests that registered one key
            // or none still clean up.
            foreach (var hive in new[] { Registry.LocalMachine, Registry.CurrentUser })
                foreach (var exe in new[] { "chrome.exe", "firefox.exe" })
                    hive.DeleteSubKeyTree(AppPaths + exe, false);
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// The search is pre-order, giving each control before its descendants, so First in Named
        /// finds the earliest match in that order.
        /// </summary>
        static IEnumerable<Control> All(Control parent) =>
            parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));

        /// <summary>
        /// Several rows share the text "Buka", so this returns the first row's button; it throws if
        /// no button has the text.
        /// </summary>
        Button Named(string text) => All(form).OfType<Button>().First(b => b.Text == text);

        static void Register(RegistryKey hive, string exe, string path)
        {
            // The empty name sets the key's default value, which holds the program path.
            using (var k = hive.CreateSubKey(AppPaths + exe)) k.SetValue("", path);
        }

        // A copy of the stand-in browser in a folder of its own, which logs beside itself.
        string Browser(string name)
        {
            string copy = Path.Combine(dir, name, "browser");
            Directory.CreateDirectory(Path.GetDirectoryName(copy));
            File.Copy(Stub, copy);
            return copy;
        }

        /// <summary>
        /// A missing log counts as zero lines, so polling can start before the program has written
        /// anything.
        /// </summary>
        static string[] Lines(string file) => File.Exists(file) ? File.ReadAllLines(file) : new string[0];

        // Waits until done holds, for ten seconds at most, while the form's timers go on.
        static void Until(Func<bool> done)
        {
            var watch = Stopwatch.StartNew();
            // On timeout the loop just ends, and the assertions that follow report the failure.
            while (!done() && watch.Elapsed < TimeSpan.FromSeconds(10))
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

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
                // Substring(9) skips "V1.0  |  ", which is nine characters; ParseExact throws,
                // failing the test, if the rest is not a date in that format.
                DateTime.ParseExact(clock.Text.Substring(9), "dd MMM yyyy HH:mm:ss", CultureInfo.CurrentCulture);
            };
            assertClock();
            // Blanking the label and then waiting shows that the form's own timer rewrites it.
            clock.Text = "";
            Until(() => clock.Text != "");
            assertClock();
        }

        [Fact]
        public void BukaOpensItsRowsSiteInTheRegisteredBrowser()
        {
            Register(Registry.CurrentUser, "chrome.exe", Stub);
            All(form).OfType<Button>().Where(b => b.Text == "Buka").ElementAt(1).PerformClick();
            Until(() => Lines(log).Length >= 1);
            Assert.Equal(new[] { "https://checkout.example" }, Lines(log));
        }

        // The three browsers run at once, so their lines may land in any order; the order of the
        // starts themselves shows in OpenAllReportsEachFailureAndCarriesOn, whose boxes are modal.
        [Fact]
        public void OpenAllOpensEverySite()
        {
            Register(Registry.CurrentUser, "chrome.exe", Stub);
            Named("Buka semua 3 website").PerformClick();
            Until(() => Lines(log).Length >= 3);
            Assert.Equal(Urls.OrderBy(u => u), Lines(log).OrderBy(u => u));
        }

        [Fact]
        public void SearchPrefersMachineHiveThenChromeAndSkipsMissingFiles()
        {
            // With the variable unset, each copy writes its own log, which is checked as path +
            // ".log".
            Environment.SetEnvironmentVariable("BROWSER_LOG", null);
            string first = Browser("first"), second = Browser("second");
            var browsers = new[] { first, second };
            Func<string> openedBy = () =>
            {
                // Old logs are deleted so that the previous round's log is not counted.
                foreach (var b in browsers) File.Delete(b + ".log");
                Named("Buka").PerformClick();
                Until(() => browsers.Any(b => File.Exists(b + ".log")));
                // This gives null if neither copy wrote within ten seconds, and the Assert.Equal
                // then fails.
                return browsers.FirstOrDefault(b => File.Exists(b + ".log"));
            };

            Register(Registry.LocalMachine, "chrome.exe", first);
            Register(Registry.CurrentUser, "chrome.exe", second);
            Assert.Equal(first, openedBy());

            // The machine entry now names a file that does not exist, so the search must fall
            // through to the user entry.
            Register(Registry.LocalMachine, "chrome.exe", Path.Combine(dir, "missing.exe"));
            Assert.Equal(second, openedBy());

            // Only a firefox.exe key is left in the machine hive, and second still wins, so the
            // user hive's chrome.exe key ranks above it.
            Registry.LocalMachine.DeleteSubKeyTree(AppPaths + "chrome.exe");
            Register(Registry.LocalMachine, "firefox.exe", first);
            Assert.Equal(second, openedBy());
        }

        [Fact]
        public void OpenAllReportsEachFailureAndCarriesOn()
        {
            string notExecutable = Path.Combine(dir, "chrome.exe");
            // A text file cannot be started, so every launch fails.
            File.WriteAllText(notExecutable, "not a program");
            Register(Registry.CurrentUser, "chrome.exe", notExecutable);
            Named("Buka semua 3 website").PerformClick();
            // The closer timer runs inside each modal box's loop, so all three messages are
            // already collected when PerformClick returns, in URL order.
            Assert.Equal(Urls.Select(u => "Gagal membuka " + u), messages.Select(m => m.Split('\n')[0]));
        }
    }
}
