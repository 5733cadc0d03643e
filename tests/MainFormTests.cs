/*
 * Tests drive MainForm against real folders next to the test binaries: each preset is a folder
 * under Other/ holding files, and applying a preset copies them into system/. Both folders are
 * wiped before and after every test. Each test builds its presets first, then opens the form and
 * reads the titles of the message boxes it raises. Answer reads a title by closing every window
 * other than MainForm from a WinForms timer, whose ticks are pumped by the message box's modal
 * loop. The entry-point test instead closes MainForm itself from the timer so the invoked call can
 * return.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace ScreenResolutionChanger.Tests
{
    // MainForm's paths hang off the tests' bin folder: every test makes Other/ and system/ there, so they stay in one class.
    public class MainFormTests : IDisposable
    {
        private static readonly string OtherDirectory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Other");
        private static readonly string SystemDirectory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "system");

        /// <summary>
        /// Clearing in the constructor too means leftovers from an aborted earlier run cannot leak
        /// into this test.
        /// </summary>
        public MainFormTests() => Dispose();

        public void Dispose()
        {
            foreach (var directory in new[] { OtherDirectory, SystemDirectory })
            {
                if (Directory.Exists(directory)) Directory.Delete(directory, true);
            }
        }

        /// <summary>
        /// Each file's text is "resolution fileName", so Preset("1920x1080", "l2.ini") writes
        /// "1920x1080 l2.ini" and later asserts can tell which preset a copied file came from; with
        /// no file names only an empty folder is made.
        /// </summary>
        private static void Preset(string resolution, params string[] fileNames)
        {
            Directory.CreateDirectory(Path.Combine(OtherDirectory, resolution));
            foreach (var fileName in fileNames)
            {
                File.WriteAllText(Path.Combine(OtherDirectory, resolution, fileName), resolution + " " + fileName);
            }
        }

        // Runs the action while a timer closes each message box it opens; returns the last box's title, or null.
        private static string Answer(Action action)
        {
            string title = null;
            // A Windows Forms timer ticks on the UI thread only while a message loop runs, which
            // the modal box supplies; every 50 ms any open box is found and closed.
            using (var timer = new Timer { Interval = 50 })
            {
                timer.Tick += (sender, e) =>
                {
                    // ToArray takes a snapshot because Close changes OpenForms during the loop;
                    // with several boxes, the last one closed sets title.
                    foreach (var box in Application.OpenForms.Cast<Form>().Where(form => !(form is MainForm)).ToArray())
                    {
                        title = box.Text;
                        box.Close();
                    }
                };
                timer.Start();
                action();
            }
            return title;
        }

        /// <summary>
        /// The constructor can already show a box (e.g. when Other/ is missing), so construction
        /// goes through Answer; a null title means no box appeared.
        /// </summary>
        private static MainForm Open(out string title)
        {
            MainForm form = null;
            title = Answer(() => form = new MainForm());
            form.Show();
            return form;
        }

        /// <summary>
        /// Single also asserts the form has exactly one button, as List does for combo boxes.
        /// </summary>
        private static string Apply(MainForm form) => Answer(() => form.Controls.OfType<Button>().Single().PerformClick());

        private static ComboBox List(MainForm form) => form.Controls.OfType<ComboBox>().Single();

        [Fact]
        public void MainOpensTheWindowWithLabelListAndButton()
        {
            Preset("1920x1080");
            string title = null;
            string[] texts = null;
            using (var timer = new Timer { Interval = 50 })
            {
                timer.Tick += (sender, e) =>
                {
                    var form = Application.OpenForms.OfType<MainForm>().FirstOrDefault();
                    if (form == null) return;
                    title = form.Text;
                    texts = form.Controls.Cast<Control>().Select(control => control.Text).ToArray();
                    form.Close();
                };
                timer.Start();
                typeof(MainForm).Assembly.EntryPoint.Invoke(null, null);
            }

            Assert.Equal("ScreenResolutionChanger", title);
            // The expected order is the order of the form's Controls collection: label, list, then
            // button.
            Assert.Equal(new[] { "Выберите разрешение экрана:", "1920x1080", "Применить" }, texts);
        }

        [Fact]
        public void ListHoldsThePresetFoldersWithTheFirstSelected_OrIsEmptyWithAnErrorWithoutOther()
        {
            using (var form = Open(out var title))
            {
                Assert.Equal("Ошибка", title);
                Assert.Empty(List(form).Items);
            }

            Preset("1920x1080");
            Preset("1280x1024");
            using (var form = Open(out var title))
            {
                Assert.Null(title);
                // Sorting keeps the check independent of the order in which the folders are
                // listed.
                Assert.Equal(new[] { "1280x1024", "1920x1080" }, List(form).Items.Cast<string>().OrderBy(name => name));
                Assert.Equal(0, List(form).SelectedIndex);
            }
        }

        [Fact]
        public void ApplyCopiesThePresetFilesThatExistIntoSystem()
        {
            Preset("1920x1080", "Option.ini", "l2.ini");
            Preset("1280x1024", "Option.ini");
            using (var form = Open(out _))
            {
                List(form).SelectedItem = "1920x1080";
                Assert.Equal("Успех", Apply(form));
                Assert.Equal("1920x1080 Option.ini", File.ReadAllText(Path.Combine(SystemDirectory, "Option.ini")));
                Assert.Equal("1920x1080 l2.ini", File.ReadAllText(Path.Combine(SystemDirectory, "l2.ini")));

                List(form).SelectedItem = "1280x1024";
                Assert.Equal("Успех", Apply(form));
                Assert.Equal("1280x1024 Option.ini", File.ReadAllText(Path.Combine(SystemDirectory, "Option.ini")));
                // l2.ini still holds the 1920x1080 text because the 1280x1024 preset lacks it, so
                // files already in system/ are not removed.
                Assert.Equal("1920x1080 l2.ini", File.ReadAllText(Path.Combine(SystemDirectory, "l2.ini")));
            }
        }

        [Fact]
        public void ApplyShowsAnErrorAndWritesNothing_WhenNothingIsChosenOrThePresetHasNeitherFile()
        {
            // Other/ exists but holds no preset, so the list is empty and nothing is selected when
            // the button is clicked.
            Directory.CreateDirectory(OtherDirectory);
            using (var form = Open(out _))
            {
                Assert.Equal("Ошибка", Apply(form));
                Assert.False(Directory.Exists(SystemDirectory));
            }

            Preset("1920x1080");
            using (var form = Open(out _))
            {
                Assert.Equal("Ошибка", Apply(form));
                // GetFiles throws on a missing folder, so this also requires system/ to exist,
                // though empty, after an apply that found neither file.
                Assert.Empty(Directory.GetFiles(SystemDirectory));
            }
        }
    }
}
