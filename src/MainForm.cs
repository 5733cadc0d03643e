/*
 * Copies a chosen preset's Option.ini and l2.ini from a subfolder of Other into the system folder
 * beside the executable. The preset list is the subfolder names of Other, read at construction,
 * and it replaces the fixed items set in InitializeComponent, which runs first because it creates
 * the controls. Clicking the button builds source paths from the selected name and overwrites each
 * target file that has a source. Errors are shown in message boxes rather than thrown.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace ScreenResolutionChanger
{
    public class MainForm : Form
    {
        private System.Windows.Forms.Label instructionLabel;
        private System.Windows.Forms.ComboBox resolutionComboBox;
        private System.Windows.Forms.Button applyButton;

        /// <summary>
        /// Paths start from the executable's folder, not the working directory, so launching from
        /// elsewhere still finds them.
        /// </summary>
        private readonly string replaceableOptionsFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "system", "Option.ini");
        private readonly string replaceableL2FilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "system", "l2.ini");
        private readonly string sourceFilesDirectory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Other");

        public MainForm()
        {
            InitializeComponent();
            PopulateResolutionComboBox();

            // The guard is needed because setting SelectedIndex to 0 throws on an empty list,
            // which happens when Other has no subfolders or is missing.
            if (resolutionComboBox.Items.Count > 0)
            {
                resolutionComboBox.SelectedIndex = 0;
            }
        }

        private void PopulateResolutionComboBox()
        {
            try
            {
                // Removes the fixed list from InitializeComponent; because this runs before the
                // directory read, a failed read leaves the list empty.
                resolutionComboBox.Items.Clear(); // Очистка перед заполнением

                foreach (var directory in Directory.GetDirectories(sourceFilesDirectory))
                {
                    var resolution = Path.GetFileName(directory);
                    resolutionComboBox.Items.Add(resolution);
                }
            }
            catch (DirectoryNotFoundException)
            {
                MessageBox.Show("Директория с исходными файлами не найдена.", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Произошла ошибка при загрузке разрешений: {ex.Message}", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void ApplyButton_Click(object sender, EventArgs e)
        {
            var selectedResolution = resolutionComboBox.SelectedItem?.ToString();
            if (selectedResolution == null)
            {
                MessageBox.Show("Пожалуйста, выберите разрешение.", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            var sourceOptionsFilePath = GetSourceFilePath(selectedResolution, "Option.ini");
            var sourceL2FilePath = GetSourceFilePath(selectedResolution, "l2.ini");

            try
            {
                bool optionFilesExist = File.Exists(sourceOptionsFilePath);
                bool l2FilesExist = File.Exists(sourceL2FilePath);

                // Both targets share the system folder, so one call makes sure it exists for
                // either copy, and it does nothing if the folder is already there.
                Directory.CreateDirectory(Path.GetDirectoryName(replaceableOptionsFilePath));

                // Success is reported if at least one source exists, so a preset with only l2.ini
                // updates that file and leaves Option.ini as it was.
                if (optionFilesExist || l2FilesExist)
                {
                    if (optionFilesExist)
                    {
                        File.Copy(sourceOptionsFilePath, replaceableOptionsFilePath, true);
                    }

                    if (l2FilesExist)
                    {
                        File.Copy(sourceL2FilePath, replaceableL2FilePath, true);
                    }

                    MessageBox.Show("Файлы заменены успешно.", "Успех", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                else
                {
                    MessageBox.Show($"Исходные файлы для разрешения {selectedResolution} не найдены.", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            catch (IOException ioEx)
            {
                // Catches write failures such as a target file held open by another process, hence
                // the advice to close the game.
                MessageBox.Show($"Не удается записать файлы. Попробуйте закрыть игру.\nОшибка: {ioEx.Message}", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Произошла ошибка: {ex.Message}", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// For example, resolution 1920x1080 and l2.ini give BaseDirectory\Other\1920x1080\l2.ini.
        /// </summary>
        private string GetSourceFilePath(string resolution, string fileName)
        {
            return Path.Combine(sourceFilesDirectory, resolution, fileName);
        }

        private void InitializeComponent()
        {
            instructionLabel = new System.Windows.Forms.Label();
            resolutionComboBox = new System.Windows.Forms.ComboBox();
            applyButton = new System.Windows.Forms.Button();

            SuspendLayout();

            // 
            // instructionLabel
            // 
            instructionLabel.Text = "Выберите разрешение экрана:";
            instructionLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            instructionLabel.Width = 380;
            instructionLabel.Height = 30;
            instructionLabel.Left = 10;
            instructionLabel.Top = 30;
            instructionLabel.AutoSize = false;

            // 
            // resolutionComboBox
            // 
            resolutionComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resolutionComboBox.Width = 180;
            resolutionComboBox.Left = 110;
            resolutionComboBox.Top = 70;
            resolutionComboBox.Items.AddRange(new object[] { "1280x1024", "1366x768", "1400x1050", "1680x1050", "1920x1080" });
            resolutionComboBox.SelectedIndex = 0;

            // 
            // applyButton
            // 
            applyButton.Text = "Применить";
            applyButton.Width = 180;
            applyButton.Left = 110;
            applyButton.Top = 120;
            applyButton.Click += new System.EventHandler(ApplyButton_Click);

            // 
            // MainForm
            // 
            this.Text = "ScreenResolutionChanger";
            Width = 400;
            Height = 200;
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            StartPosition = FormStartPosition.CenterScreen;

            Controls.Add(instructionLabel);
            Controls.Add(resolutionComboBox);
            Controls.Add(applyButton);

            ResumeLayout(false);
        }
    }
}
